namespace WEBBL.ALNETROService {
    
    /// <remarks/>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.4161.0")]
    public delegate void AddHoldCompletedEventHandler(object sender, AddHoldCompletedEventArgs e);
}
