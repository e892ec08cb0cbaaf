/*
 * Carries the outcome of the asynchronous proxy calls to their handlers. The abstract base takes
 * the call's return-value array together with the error, cancel flag and caller state, and hands
 * the last three to AsyncCompletedEventArgs. Its Result getter first lets the framework raise any
 * failure or cancellation, and only then casts the first return value to string. The derived
 * classes add no state and no logic; they exist so that each operation's handler delegate has an
 * args type of its own. Building an args object never throws, so a failed call shows up only when
 * a handler reads Result.
 */
namespace WEBBL.SecondLevelAuth {
    
    // The Completed events of the Service proxy (Reference.cs): one delegate and one event-args
    // class per operation, each handing on the operation's string result.
    
    /// <remarks/>
    public abstract class StringCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        /// <summary>
        /// The call's return values as they were handed over. Result looks only at index 0, so any
        /// further entries are never exposed. If the array is null or empty while there is no error
        /// and no cancellation, reading Result fails on the indexing.
        /// </summary>
        private object[] results;
        
        /// <summary>
        /// Internal, so only code in this assembly can create these args. The exception, cancelled
        /// flag and userState go to AsyncCompletedEventArgs unchanged, where handlers see them as
        /// Error, Cancelled and UserState.
        /// </summary>
        internal StringCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            // The array reference itself is kept. It is read lazily in Result, not unpacked here.
            this.results = results;
        }
        
        /// <remarks/>
        public string Result {
            // Each read repeats the check below. A handler that reads Result after a failed call
            // gets the exception on every read, never a default string.
            get {
                // AsyncCompletedEventArgs throws here when the call failed or was cancelled: a set
                // Error comes back wrapped in a TargetInvocationException, and a cancelled call
                // gives an InvalidOperationException. A handler should therefore test Error and
                // Cancelled before touching Result.
                this.RaiseExceptionIfNecessary();
                // For example, results = { "OK" } gives "OK", and a null first entry gives null. A
                // first entry that is not a string throws InvalidCastException rather than being
                // converted.
                return ((string)(this.results[0]));
            }
        }
    }
    
    /// <remarks/>
    public delegate void AuthenticateCompletedEventHandler(object sender, AuthenticateCompletedEventArgs e);
    
    /// <remarks/>
    public class AuthenticateCompletedEventArgs : StringCompletedEventArgs {
        /// <summary>
        /// Passes its four arguments straight to the base in the same order (results, exception,
        /// cancelled, userState). The same holds for every constructor below, so a change to the
        /// base signature has to be repeated in each of them.
        /// </summary>
        internal AuthenticateCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) { }
    }
    
    /// <remarks/>
    public delegate void ActivateTokenCompletedEventHandler(object sender, ActivateTokenCompletedEventArgs e);
    
    /// <remarks/>
    public class ActivateTokenCompletedEventArgs : StringCompletedEventArgs {
        /// <summary>
        /// No members of its own: a handler for this operation reads the same string Result as
        /// every other operation does.
        /// </summary>
        internal ActivateTokenCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) { }
    }
    
    /// <remarks/>
    public delegate void DeActivateTokenCompletedEventHandler(object sender, DeActivateTokenCompletedEventArgs e);
    
    /// <remarks/>
    public class DeActivateTokenCompletedEventArgs : StringCompletedEventArgs {
        internal DeActivateTokenCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) { }
    }
    
    /// <remarks/>
    public delegate void EnableTokenCompletedEventHandler(object sender, EnableTokenCompletedEventArgs e);
    
    /// <remarks/>
    public class EnableTokenCompletedEventArgs : StringCompletedEventArgs {
        /// <summary>
        /// Being internal like the base constructor, this cannot be created outside the assembly.
        /// Test code in another assembly has to raise the event through the proxy instead.
        /// </summary>
        internal EnableTokenCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) { }
    }
    
    /// <remarks/>
    public delegate void DisableTokenCompletedEventHandler(object sender, DisableTokenCompletedEventArgs e);
    
    /// <remarks/>
    public class DisableTokenCompletedEventArgs : StringCompletedEventArgs {
        internal DisableTokenCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) { }
    }
    
    /// <remarks/>
    public delegate void CreateTokenCompletedEventHandler(object sender, CreateTokenCompletedEventArgs e);
    
    /// <remarks/>
    public class CreateTokenCompletedEventArgs : StringCompletedEventArgs {
        /// <summary>
        /// The string is handed over as the service returned it. Nothing in these classes parses or
        /// checks it, so any status codes inside it are the handler's to interpret.
        /// </summary>
        internal CreateTokenCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) { }
    }
    
    /// <remarks/>
    public delegate void DeleteTokenCompletedEventHandler(object sender, DeleteTokenCompletedEventArgs e);
    
    /// <remarks/>
    public class DeleteTokenCompletedEventArgs : StringCompletedEventArgs {
        internal DeleteTokenCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) { }
    }
    
    /// <remarks/>
    public delegate void SynchronizeCompletedEventHandler(object sender, SynchronizeCompletedEventArgs e);
    
    /// <remarks/>
    public class SynchronizeCompletedEventArgs : StringCompletedEventArgs {
        /// <summary>
        /// A cancelled call still builds these args normally; the cancellation is reported only
        /// through Cancelled and when Result is read.
        /// </summary>
        internal SynchronizeCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) { }
    }
    
    /// <remarks/>
    public delegate void UnLockTokenCompletedEventHandler(object sender, UnLockTokenCompletedEventArgs e);
    
    /// <remarks/>
    public class UnLockTokenCompletedEventArgs : StringCompletedEventArgs {
        internal UnLockTokenCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) { }
    }
    
    /// <remarks/>
    public delegate void CheckTokenAndAuthStatusCompletedEventHandler(object sender, CheckTokenAndAuthStatusCompletedEventArgs e);
    
    /// <remarks/>
    public class CheckTokenAndAuthStatusCompletedEventArgs : StringCompletedEventArgs {
        /// <summary>
        /// The userState given to the asynchronous call comes back unchanged as UserState. This is
        /// how a handler shared by several pending calls tells them apart.
        /// </summary>
        internal CheckTokenAndAuthStatusCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) { }
    }
    
    /// <remarks/>
    public delegate void ReGenerateCipherCompletedEventHandler(object sender, ReGenerateCipherCompletedEventArgs e);
    
    /// <remarks/>
    public class ReGenerateCipherCompletedEventArgs : StringCompletedEventArgs {
        internal ReGenerateCipherCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) { }
    }
    
    /// <remarks/>
    public delegate void GenerateValidCipherCompletedEventHandler(object sender, GenerateValidCipherCompletedEventArgs e);
    
    /// <remarks/>
    public class GenerateValidCipherCompletedEventArgs : StringCompletedEventArgs {
        /// <summary>
        /// Like its siblings, this type only narrows the handler's parameter type; swapping it for
        /// the base class would change the public delegate signature.
        /// </summary>
        internal GenerateValidCipherCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) { }
    }
    
    /// <remarks/>
    public delegate void AuthenticateMCompletedEventHandler(object sender, AuthenticateMCompletedEventArgs e);
    
    /// <remarks/>
    public class AuthenticateMCompletedEventArgs : StringCompletedEventArgs {
        internal AuthenticateMCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) { }
    }
    
    /// <remarks/>
    public delegate void GenerateValidCipherMCompletedEventHandler(object sender, GenerateValidCipherMCompletedEventArgs e);
    
    /// <remarks/>
    public class GenerateValidCipherMCompletedEventArgs : StringCompletedEventArgs {
        /// <summary>
        /// The result is still read from index 0 only, so a service answer with more than one
        /// return value would lose the rest here.
        /// </summary>
        internal GenerateValidCipherMCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) { }
    }
    
    /// <remarks/>
    public delegate void UpdatePTNCompletedEventHandler(object sender, UpdatePTNCompletedEventArgs e);
    
    /// <remarks/>
    public class UpdatePTNCompletedEventArgs : StringCompletedEventArgs {
        internal UpdatePTNCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) { }
    }
    
    /// <remarks/>
    public delegate void ReturnGridSizeCompletedEventHandler(object sender, ReturnGridSizeCompletedEventArgs e);
    
    /// <remarks/>
    public class ReturnGridSizeCompletedEventArgs : StringCompletedEventArgs {
        /// <summary>
        /// The error passed in is the one the call produced. Result wraps it rather than throwing
        /// it unchanged, so handlers must look at InnerException, or read Error directly, for the
        /// original.
        /// </summary>
        internal ReturnGridSizeCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) { }
    }
    
    /// <remarks/>
    public delegate void AuthenticateNumericGridCompletedEventHandler(object sender, AuthenticateNumericGridCompletedEventArgs e);
    
    /// <remarks/>
    public class AuthenticateNumericGridCompletedEventArgs : StringCompletedEventArgs {
        internal AuthenticateNumericGridCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) { }
    }
    
    /// <remarks/>
    public delegate void SendCipherGridByAdminCompletedEventHandler(object sender, SendCipherGridByAdminCompletedEventArgs e);
    
    /// <remarks/>
    public class SendCipherGridByAdminCompletedEventArgs : StringCompletedEventArgs {
        /// <summary>
        /// No validation happens on construction: a null results array is accepted here and causes
        /// a failure only later, in Result.
        /// </summary>
        internal SendCipherGridByAdminCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) { }
    }
    
    /// <remarks/>
    public delegate void GetRegenerateCoolingPeriodCompletedEventHandler(object sender, GetRegenerateCoolingPeriodCompletedEventArgs e);
    
    /// <remarks/>
    public class GetRegenerateCoolingPeriodCompletedEventArgs : StringCompletedEventArgs {
        internal GetRegenerateCoolingPeriodCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) { }
    }
    
    /// <remarks/>
    public delegate void GetTokenAndAuthStatusCompletedEventHandler(object sender, GetTokenAndAuthStatusCompletedEventArgs e);
    
    /// <remarks/>
    public class GetTokenAndAuthStatusCompletedEventArgs : StringCompletedEventArgs {
        /// <summary>
        /// Same pattern as the others. Reading Result from a handler for a call that was never
        /// completed successfully always throws, and never returns an empty string.
        /// </summary>
        internal GetTokenAndAuthStatusCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) { }
    }
    
    /// <remarks/>
    public delegate void AuthenticateWithSSOParamsCompletedEventHandler(object sender, AuthenticateWithSSOParamsCompletedEventArgs e);
    
    /// <remarks/>
    public class AuthenticateWithSSOParamsCompletedEventArgs : StringCompletedEventArgs {
        /// <summary>
        /// The last of the per-operation types. A new operation added to the proxy needs both a
        /// delegate and an args class following this same shape, with an internal constructor that
        /// forwards to the base.
        /// </summary>
        internal AuthenticateWithSSOParamsCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) { }
    }
}
