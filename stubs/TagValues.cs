// Stand-in for the maker's FT.Constant.TagValues: the tag numbers of request and response fields.
// Where src writes a field as a literal too (GetLoginResponse), that literal is the value.
namespace FT.Constant
{
    public static class TagValues
    {
        public enum Login
        {
            NewsVendorID = 1,
            OCToken = 4,
            OrderCount = 10,
            AuthMsg = 19,
            IsNSEFAOCOLAllowed = 57,
            MessageType = 64,
            LoginID = 67,
            PassWord = 68,
            NewPassword = 69,
            AuthCode = 70,
            PwdExpiryDays = 97,
            GroupId = 300,
            DateLastLogin = 326,
            ActLogonId = 397,
            NSEEQParticipantID = 402,
            NSEDERVParticipantID = 403,
            BSEPartType = 404,
            DGCXParticipantID = 407,
            NewsCategories = 424,
            MarketProtectionPercentage = 486,
            AllowedMessages = 1234,
            LoginMode = 5001,
            UserName = 5003,
            GroupCode = 5004,
            UserProduct = 5006,
            ISLOGONSUCCESS = 5007,
            OCIPAddress = 5008,
            OCInteractivePort1 = 5009,
            OCInteractivePort2 = 5010,
            OCBcastIPAddress = 5011,
            OCBroadcastPort = 5012,
            OCPolicyPort = 5014,
            TemplateId = 5015,
            ManagerVersion = 5016,
            COUserId = 5017,
            IsLoginThroughOdin = 5018,
            IsAllowedProduct = 5019,
            LastLoginIpAddr = 5020,
            LastLoginMACAddr = 5021,
            StreamingAllowed = 5023,
            AdminSquareOffAllowed = 5024,
            AllowedProduct = 5026,
            OMIPAdress = 5027,
            AMOLicenseAllowed = 5028,
            NSXParticipantID = 5029,
            VendorID = 5030,
            VendorCode = 5030,
            CRPProductTypesAllowed = 5036,
            OCBcastPolicyPort = 5037,
            MPlusExchgAllowed = 5038,
            MCXSXEQ_DQPerc = 5043,
            SBSBINARYIP = 5044,
            SBSBINARYPort = 5045,
            MultiOC = 5046,
            MCXSXFAO_DQPerc = 5047,
            IsJUMPBothLTPAndTrigPrice = 5051,
            SklLoginMode = 5060,
            LogOutAllContainers = 5061,
            OCIPWSSInteractivePort = 5091,
            OCWSSBcastPort = 5092,
            PTNType = -110
        }

        public enum Order
        {
            MaxSORId = 410
        }

        public enum Other
        {
            BSEBinaryReq = 5062,
            CO_DB_CurrentDateTime = 5080,
            Col_DateTimeDifference = 5081
        }

        public enum Common
        {
            RecordCount = 305
        }

        public enum Profile
        {
            ProfileId = 301,
            ProfileName = 302,
            RenamedUserProfileName = 303,
            TemplateId = 304
        }
    }
}
