namespace Evteria.LanguageManager.Dictionaries {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class DictionaryEn {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal DictionaryEn() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Evteria.LanguageManager.Dictionaries.DictionaryEn", global::System.Reflection.IntrospectionExtensions.GetTypeInfo(typeof(DictionaryEn)).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

        internal static string Add_from_list {
            get {
                return ResourceManager.GetString("Add_from_list", resourceCulture);
            }
        }
        internal static string Add_Group {
            get {
                return ResourceManager.GetString("Add_Group", resourceCulture);
            }
        }

        internal static string Add_new_PLC {
            get {
                return ResourceManager.GetString("Add_new_PLC", resourceCulture);
            }
        }

        internal static string Add_to_Favorites {
            get {
                return ResourceManager.GetString("Add_to_Favorites", resourceCulture);
            }
        }

        internal static string Additional_info {
            get {
                return ResourceManager.GetString("Additional_info", resourceCulture);
            }
        }

        internal static string Address {
            get {
                return ResourceManager.GetString("Address", resourceCulture);
            }
        }

        internal static string Alert {
            get {
                return ResourceManager.GetString("Alert", resourceCulture);
            }
        }

        internal static string Alert_GetCachFail {
            get {
                return ResourceManager.GetString("Alert_GetCachFail", resourceCulture);
            }
        }

        internal static string Alert_GetCachFail_Title {
            get {
                return ResourceManager.GetString("Alert_GetCachFail_Title", resourceCulture);
            }
        }

        internal static string Alert_Message_1 {
            get {
                return ResourceManager.GetString("Alert_Message_1", resourceCulture);
            }
        }

        internal static string Alert_Message_10 {
            get {
                return ResourceManager.GetString("Alert_Message_10", resourceCulture);
            }
        }

        internal static string Alert_Message_11 {
            get {
                return ResourceManager.GetString("Alert_Message_11", resourceCulture);
            }
        }

        internal static string Alert_Message_12 {
            get {
                return ResourceManager.GetString("Alert_Message_12", resourceCulture);
            }
        }

        internal static string Alert_Message_13 {
            get {
                return ResourceManager.GetString("Alert_Message_13", resourceCulture);
            }
        }

        internal static string Alert_Message_14 {
            get {
                return ResourceManager.GetString("Alert_Message_14", resourceCulture);
            }
        }

        internal static string Alert_Message_2 {
            get {
                return ResourceManager.GetString("Alert_Message_2", resourceCulture);
            }
        }

        internal static string Alert_Message_3 {
            get {
                return ResourceManager.GetString("Alert_Message_3", resourceCulture);
            }
        }

        internal static string Alert_Message_4 {
            get {
                return ResourceManager.GetString("Alert_Message_4", resourceCulture);
            }
        }

        internal static string Alert_Message_5 {
            get {
                return ResourceManager.GetString("Alert_Message_5", resourceCulture);
            }
        }

        internal static string Alert_Message_6 {
            get {
                return ResourceManager.GetString("Alert_Message_6", resourceCulture);
            }
        }

        internal static string Alert_Message_7 {
            get {
                return ResourceManager.GetString("Alert_Message_7", resourceCulture);
            }
        }

        internal static string Alert_Message_8 {
            get {
                return ResourceManager.GetString("Alert_Message_8", resourceCulture);
            }
        }

        internal static string Alert_Message_9 {
            get {
                return ResourceManager.GetString("Alert_Message_9", resourceCulture);
            }
        }

        internal static string Alert_Message_Title_14 {
            get {
                return ResourceManager.GetString("Alert_Message_Title_14", resourceCulture);
            }
        }

        internal static string Alert_Question_1 {
            get {
                return ResourceManager.GetString("Alert_Question_1", resourceCulture);
            }
        }

        internal static string Alert_Question_2 {
            get {
                return ResourceManager.GetString("Alert_Question_2", resourceCulture);
            }
        }

        internal static string Alert_Question_3 {
            get {
                return ResourceManager.GetString("Alert_Question_3", resourceCulture);
            }
        }

        internal static string Alert_Question_Title_3 {
            get {
                return ResourceManager.GetString("Alert_Question_Title_3", resourceCulture);
            }
        }

        internal static string Alert_Wait_Message_1 {
            get {
                return ResourceManager.GetString("Alert_Wait_Message_1", resourceCulture);
            }
        }

        internal static string Alert_Wait_Message_2 {
            get {
                return ResourceManager.GetString("Alert_Wait_Message_2", resourceCulture);
            }
        }

        internal static string Application_Settings {
            get {
                return ResourceManager.GetString("Application_Settings", resourceCulture);
            }
        }

        internal static string BinLib_Version {
            get {
                return ResourceManager.GetString("BinLib_Version", resourceCulture);
            }
        }

        internal static string Boot_Version {
            get {
                return ResourceManager.GetString("Boot_Version", resourceCulture);
            }
        }

        internal static string CancelButton {
            get {
                return ResourceManager.GetString("CancelButton", resourceCulture);
            }
        }

        internal static string Change_password {
            get {
                return ResourceManager.GetString("Change_password", resourceCulture);
            }
        }

        internal static string Check_PLC_connection {
            get {
                return ResourceManager.GetString("Check_PLC_connection", resourceCulture);
            }
        }

        internal static string City {
            get {
                return ResourceManager.GetString("City", resourceCulture);
            }
        }

        internal static string Comment {
            get {
                return ResourceManager.GetString("Comment", resourceCulture);
            }
        }

        internal static string Confirm_Password {
            get {
                return ResourceManager.GetString("Confirm_Password", resourceCulture);
            }
        }

        internal static string Contact_Person {
            get {
                return ResourceManager.GetString("Contact_Person", resourceCulture);
            }
        }

        internal static string Country {
            get {
                return ResourceManager.GetString("Country", resourceCulture);
            }
        }

        internal static string Delete {
            get {
                return ResourceManager.GetString("Delete", resourceCulture);
            }
        }

        internal static string Enter_Password {
            get {
                return ResourceManager.GetString("Enter_Password", resourceCulture);
            }
        }

        internal static string ExitQuestion {
            get {
                return ResourceManager.GetString("ExitQuestion", resourceCulture);
            }
        }

        internal static string ExitTitle {
            get {
                return ResourceManager.GetString("ExitTitle", resourceCulture);
            }
        }

        internal static string Factory_Boot {
            get {
                return ResourceManager.GetString("Factory_Boot", resourceCulture);
            }
        }

        internal static string Favorites {
            get {
                return ResourceManager.GetString("Favorites", resourceCulture);
            }
        }

        internal static string Forgot_your_password {
            get {
                return ResourceManager.GetString("Forgot_your_password", resourceCulture);
            }
        }

        internal static string Forgot_your_password_Explain {
            get {
                return ResourceManager.GetString("Forgot_your_password_Explain", resourceCulture);
            }
        }

        internal static string Get_PLC_Information {
            get {
                return ResourceManager.GetString("Get_PLC_Information", resourceCulture);
            }
        }

        internal static string Group_name {
            get {
                return ResourceManager.GetString("Group_name", resourceCulture);
            }
        }

        internal static string Groups {
            get {
                return ResourceManager.GetString("Groups", resourceCulture);
            }
        }

        internal static string Help {
            get {
                return ResourceManager.GetString("Help", resourceCulture);
            }
        }

        internal static string HelpContext {
            get {
                return ResourceManager.GetString("HelpContext", resourceCulture);
            }
        }

        internal static string HW_Revision {
            get {
                return ResourceManager.GetString("HW_Revision", resourceCulture);
            }
        }

        internal static string IncorrectPassword {
            get {
                return ResourceManager.GetString("IncorrectPassword", resourceCulture);
            }
        }

        internal static string Info {
            get {
                return ResourceManager.GetString("Info", resourceCulture);
            }
        }

        internal static string InfoContext {
            get {
                return ResourceManager.GetString("InfoContext", resourceCulture);
            }
        }

        internal static string Information {
            get {
                return ResourceManager.GetString("Information", resourceCulture);
            }
        }

        internal static string IP_address {
            get {
                return ResourceManager.GetString("IP_address", resourceCulture);
            }
        }

        internal static string Language {
            get {
                return ResourceManager.GetString("Language", resourceCulture);
            }
        }

        internal static string Location {
            get {
                return ResourceManager.GetString("Location", resourceCulture);
            }
        }

        internal static string Move_PLC_to {
            get {
                return ResourceManager.GetString("Move_PLC_to", resourceCulture);
            }
        }

        internal static string Network_ID {
            get {
                return ResourceManager.GetString("Network_ID", resourceCulture);
            }
        }

        internal static string No {
            get {
                return ResourceManager.GetString("No", resourceCulture);
            }
        }

        internal static string OkButton {
            get {
                return ResourceManager.GetString("OkButton", resourceCulture);
            }
        }

        internal static string On_startup_show {
            get {
                return ResourceManager.GetString("On_startup_show", resourceCulture);
            }
        }

        internal static string Open {
            get {
                return ResourceManager.GetString("Open", resourceCulture);
            }
        }

        internal static string Options {
            get {
                return ResourceManager.GetString("Options", resourceCulture);
            }
        }

        internal static string OS_Version {
            get {
                return ResourceManager.GetString("OS_Version", resourceCulture);
            }
        }

        internal static string Phone {
            get {
                return ResourceManager.GetString("Phone", resourceCulture);
            }
        }

        internal static string PLC_Communication {
            get {
                return ResourceManager.GetString("PLC_Communication", resourceCulture);
            }
        }

        internal static string PLC_Information {
            get {
                return ResourceManager.GetString("PLC_Information", resourceCulture);
            }
        }

        internal static string PLC_Location_info {
            get {
                return ResourceManager.GetString("PLC_Location_info", resourceCulture);
            }
        }

        internal static string PLC_Model {
            get {
                return ResourceManager.GetString("PLC_Model", resourceCulture);
            }
        }

        internal static string PLC_name {
            get {
                return ResourceManager.GetString("PLC_name", resourceCulture);
            }
        }

        internal static string PLC_nickname {
            get {
                return ResourceManager.GetString("PLC_nickname", resourceCulture);
            }
        }

        internal static string PLC_System_Information {
            get {
                return ResourceManager.GetString("PLC_System_Information", resourceCulture);
            }
        }

        internal static string Question {
            get {
                return ResourceManager.GetString("Question", resourceCulture);
            }
        }

        internal static string Remember_Password {
            get {
                return ResourceManager.GetString("Remember_Password", resourceCulture);
            }
        }

        internal static string Remote_Operator_Mobile_Application {
            get {
                return ResourceManager.GetString("Remote_Operator_Mobile_Application", resourceCulture);
            }
        }

        internal static string ResourceFlowDirection {
            get {
                return ResourceManager.GetString("ResourceFlowDirection", resourceCulture);
            }
        }

        internal static string ResourceLanguage {
            get {
                return ResourceManager.GetString("ResourceLanguage", resourceCulture);
            }
        }

        internal static string Retries {
            get {
                return ResourceManager.GetString("Retries", resourceCulture);
            }
        }

        internal static string Return_to_login {
            get {
                return ResourceManager.GetString("Return_to_login", resourceCulture);
            }
        }

        internal static string Security_Question {
            get {
                return ResourceManager.GetString("Security_Question", resourceCulture);
            }
        }

        internal static string Security_Question_1 {
            get {
                return ResourceManager.GetString("Security_Question_1", resourceCulture);
            }
        }

        internal static string Security_Question_2 {
            get {
                return ResourceManager.GetString("Security_Question_2", resourceCulture);
            }
        }

        internal static string Security_Question_3 {
            get {
                return ResourceManager.GetString("Security_Question_3", resourceCulture);
            }
        }

        internal static string Security_Question_4 {
            get {
                return ResourceManager.GetString("Security_Question_4", resourceCulture);
            }
        }

        internal static string Security_Question_5 {
            get {
                return ResourceManager.GetString("Security_Question_5", resourceCulture);
            }
        }

        internal static string Security_Question_6 {
            get {
                return ResourceManager.GetString("Security_Question_6", resourceCulture);
            }
        }

        internal static string Security_Question_Explain {
            get {
                return ResourceManager.GetString("Security_Question_Explain", resourceCulture);
            }
        }

        internal static string Setup_password_recovery {
            get {
                return ResourceManager.GetString("Setup_password_recovery", resourceCulture);
            }
        }

        internal static string Share {
            get {
                return ResourceManager.GetString("Share", resourceCulture);
            }
        }

        internal static string Show_touch {
            get {
                return ResourceManager.GetString("Show_touch", resourceCulture);
            }
        }

        internal static string Sound {
            get {
                return ResourceManager.GetString("Sound", resourceCulture);
            }
        }

        internal static string State {
            get {
                return ResourceManager.GetString("State", resourceCulture);
            }
        }

        internal static string System_Name {
            get {
                return ResourceManager.GetString("System_Name", resourceCulture);
            }
        }

        internal static string TCP_port {
            get {
                return ResourceManager.GetString("TCP_port", resourceCulture);
            }
        }

        internal static string Time_zone {
            get {
                return ResourceManager.GetString("Time_zone", resourceCulture);
            }
        }

        internal static string Timeout {
            get {
                return ResourceManager.GetString("Timeout", resourceCulture);
            }
        }

        internal static string View_mode_when_connecting {
            get {
                return ResourceManager.GetString("View_mode_when_connecting", resourceCulture);
            }
        }

        internal static string View_mode_when_connecting_Full_control {
            get {
                return ResourceManager.GetString("View_mode_when_connecting_Full_control", resourceCulture);
            }
        }

        internal static string View_mode_when_connecting_View_Only {
            get {
                return ResourceManager.GetString("View_mode_when_connecting_View_Only", resourceCulture);
            }
        }

        internal static string Warning {
            get {
                return ResourceManager.GetString("Warning", resourceCulture);
            }
        }

        internal static string Welcome_chose_password {
            get {
                return ResourceManager.GetString("Welcome_chose_password", resourceCulture);
            }
        }

        internal static string Yes {
            get {
                return ResourceManager.GetString("Yes", resourceCulture);
            }
        }

        internal static string Your_answer_is {
            get {
                return ResourceManager.GetString("Your_answer_is", resourceCulture);
            }
        }

        internal static string Your_password_is {
            get {
                return ResourceManager.GetString("Your_password_is", resourceCulture);
            }
        }
    }
}
