#pragma warning disable 1591

namespace Evteria
{
	[System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Android.Build.Tasks", "1.0.0.0")]
	public partial class Resource
	{
		static Resource()
		{
			global::Android.Runtime.ResourceIdManager.UpdateIdValues();
		}

		public static void UpdateIdValues()
		{
		}

		public partial class Animation
		{
			public const int left_slide_in = 2130968576;
			public const int left_slide_out = 2130968577;
			public const int right_slide_in = 2130968578;
			public const int right_slide_out = 2130968579;
			public const int fade_in = 2130968580;
			public const int fade_out = 2130968581;
			public const int fadein = 2130968582;
			public const int fadeout = 2130968583;
			public const int slide_from_left_in = 2130968584;
			public const int slide_from_right_in = 2130968585;
			public const int slide_to_left_out = 2130968586;
			public const int slide_to_right_out = 2130968587;

			static Animation()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}

			private Animation()
			{
			}
		}

		public partial class Attribute
		{
			static Attribute()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}

			private Attribute()
			{
			}
		}

		public partial class Color
		{
			public const int app_background = 2131099648;
			public const int function_button_background = 2131099650;
			public const int function_button_selected = 2131099651;
			public const int title_background = 2131099649;

			static Color()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}

			private Color()
			{
			}
		}

		public partial class Dimension
		{
			public const int checkbox_margin = 2131165185;
			public const int input_width = 2131165184;

			static Dimension()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}

			private Dimension()
			{
			}
		}

		public partial class Drawable
		{
			public const int AddIcon = 2130837504;
			public const int back = 2130837505;
			public const int button_red = 2130837506;
			public const int button_white = 2130837507;
			public const int dialog = 2130837508;
			public const int ExitIcon = 2130837509;
			public const int FunctionButtonSelector = 2130837510;
			public const int gradient_gray = 2130837511;
			public const int gradient_red = 2130837512;
			public const int GroupIcon = 2130837513;
			public const int hand = 2130837514;
			public const int hand1 = 2130837515;
			public const int HelpIcon = 2130837516;
			public const int Icon = 2130837517;
			public const int infoIcon = 2130837518;
			public const int MenuIcon = 2130837519;
			public const int MLIcon = 2130837520;
			public const int MRIcon = 2130837521;
			public const int OpenGlLoading = 2130837522;
			public const int pause = 2130837523;
			public const int play = 2130837524;
			public const int PLCIcon = 2130837525;
			public const int PLCinitIcon = 2130837526;
			public const int PLConIcon = 2130837527;
			public const int refresh = 2130837528;
			public const int RefreshIcon = 2130837529;
			public const int rounded_corners = 2130837530;
			public const int selectedListItem = 2130837531;
			public const int SettingsIcon = 2130837532;
			public const int splash = 2130837533;
			public const int Textures_CALIBRATION = 2130837534;
			public const int Textures_INFO_MODE = 2130837535;
			public const int Textures_KP_CD = 2130837536;
			public const int Textures_KP_CM = 2130837537;
			public const int Textures_KP_CW = 2130837538;
			public const int Textures_KP_DEC = 2130837539;
			public const int Textures_KP_HEX = 2130837540;
			public const int Textures_KP_LIMIT_BS = 2130837541;
			public const int Textures_KP_LIMIT_DEL = 2130837542;
			public const int Textures_RedX = 2130837543;
			public const int Textures_SD_BROWSE = 2130837544;
			public const int Textures_SYSTEM_MODE = 2130837545;
			public const int TouchView = 2130837546;
			public const int EvteriaLogo = 2130837547;
			public const int backtouchablesmall = 2130837548;
			public const int bound_line = 2130837549;
			public const int bound_line_none = 2130837550;
			public const int canprint = 2130837551;
			public const int canprint_checked = 2130837552;
			public const int connectedtouchablesmall = 2130837553;
			public const int connecting = 2130837554;
			public const int disconnectedtouchablesmall = 2130837555;
			public const int GrayLogo = 2130837556;
			public const int GreenLogo = 2130837557;
			public const int led_0 = 2130837558;
			public const int led_1 = 2130837559;
			public const int led_2 = 2130837560;
			public const int led_3 = 2130837561;
			public const int led_4 = 2130837562;
			public const int led_5 = 2130837563;
			public const int led_6 = 2130837564;
			public const int led_7 = 2130837565;
			public const int led_8 = 2130837566;
			public const int led_9 = 2130837567;
			public const int Led_Green = 2130837568;
			public const int Led_Grey = 2130837569;
			public const int Led_Red = 2130837570;
			public const int opengl_icon = 2130837571;
			public const int pauseplayer = 2130837572;
			public const int RedLogo = 2130837573;
			public const int rowBackground = 2130837574;
			public const int startplayer = 2130837575;

			static Drawable()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}

			private Drawable()
			{
			}
		}

		public partial class Id
		{
			public const int btn_add = 2131361821;
			public const int btn_back = 2131361838;
			public const int btn_cancel = 2131361796;
			public const int btn_changePass = 2131361909;
			public const int btn_check_conn = 2131361817;
			public const int btn_exit = 2131361823;
			public const int btn_get_info = 2131361889;
			public const int btn_help = 2131361794;
			public const int btn_info = 2131361825;
			public const int btn_menu = 2131361818;
			public const int btn_menuleft = 2131361819;
			public const int btn_menuright = 2131361836;
			public const int btn_ok = 2131361797;
			public const int btn_plc_info = 2131361892;
			public const int btn_refresh = 2131361820;
			public const int btn_settings = 2131361824;
			public const int btn_share = 2131361908;
			public const int button2 = 2131361912;
			public const int chk_addtofavorites = 2131361816;
			public const int chk_remember = 2131361840;
			public const int chk_sound = 2131361905;
			public const int chk_touch = 2131361907;
			public const int content_com = 2131361802;
			public const int content_loc = 2131361846;
			public const int content_sys = 2131361844;
			public const int divider = 2131361827;
			public const int footer = 2131361795;
			public const int group_list = 2131361837;
			public const int grp_ic = 2131361834;
			public const int grp_name = 2131361835;
			public const int header = 2131361792;
			public const int item_name = 2131361910;
			public const int l_buttons = 2131361832;
			public const int lbl_additional = 2131361875;
			public const int lbl_address = 2131361865;
			public const int lbl_answer = 2131361898;
			public const int lbl_binver = 2131361885;
			public const int lbl_bootver = 2131361883;
			public const int lbl_city = 2131361867;
			public const int lbl_comment = 2131361800;
			public const int lbl_confirm = 2131361893;
			public const int lbl_contact = 2131361861;
			public const int lbl_country = 2131361871;
			public const int lbl_facboot = 2131361887;
			public const int lbl_favorites = 2131361815;
			public const int lbl_forgot = 2131361841;
			public const int lbl_group = 2131361813;
			public const int lbl_groupName = 2131361798;
			public const int lbl_hwrev = 2131361879;
			public const int lbl_ip = 2131361807;
			public const int lbl_language = 2131361902;
			public const int lbl_location = 2131361859;
			public const int lbl_model = 2131361877;
			public const int lbl_name = 2131361851;
			public const int lbl_network = 2131361811;
			public const int lbl_nickname = 2131361853;
			public const int lbl_osver = 2131361881;
			public const int lbl_password = 2131361830;
			public const int lbl_phone = 2131361863;
			public const int lbl_plcname = 2131361805;
			public const int lbl_plcnick = 2131361803;
			public const int lbl_port = 2131361809;
			public const int lbl_question = 2131361828;
			public const int lbl_retries = 2131361847;
			public const int lbl_sound = 2131361904;
			public const int lbl_startup = 2131361900;
			public const int lbl_state = 2131361869;
			public const int lbl_sysname = 2131361857;
			public const int lbl_timeout = 2131361849;
			public const int lbl_timezone = 2131361873;
			public const int lbl_touch = 2131361906;
			public const int lbl_viewmode = 2131361855;
			public const int logo = 2131361826;
			public const int numberPicker1 = 2131361911;
			public const int pass_recovery = 2131361895;
			public const int plc_ic = 2131361890;
			public const int plc_list = 2131361822;
			public const int plc_name = 2131361891;
			public const int questionList = 2131361897;
			public const int spinner_group = 2131361814;
			public const int spinner_timezone = 2131361874;
			public const int spinner_viewmode = 2131361856;
			public const int startup_list = 2131361899;
			public const int subtitle = 2131361896;
			public const int title = 2131361793;
			public const int title_com = 2131361842;
			public const int title_loc = 2131361845;
			public const int title_sys = 2131361843;
			public const int txt_additional = 2131361876;
			public const int txt_address = 2131361866;
			public const int txt_answer = 2131361829;
			public const int txt_binver = 2131361886;
			public const int txt_bootver = 2131361884;
			public const int txt_city = 2131361868;
			public const int txt_comment = 2131361801;
			public const int txt_confirm = 2131361894;
			public const int txt_contact = 2131361862;
			public const int txt_country = 2131361872;
			public const int txt_facboot = 2131361888;
			public const int txt_function_button = 2131361833;
			public const int txt_groupName = 2131361799;
			public const int txt_hwrev = 2131361880;
			public const int txt_ip = 2131361808;
			public const int txt_language = 2131361903;
			public const int txt_location = 2131361860;
			public const int txt_model = 2131361878;
			public const int txt_name = 2131361852;
			public const int txt_network = 2131361812;
			public const int txt_nickname = 2131361854;
			public const int txt_osver = 2131361882;
			public const int txt_password = 2131361831;
			public const int txt_phone = 2131361864;
			public const int txt_plcname = 2131361806;
			public const int txt_plcnick = 2131361804;
			public const int txt_port = 2131361810;
			public const int txt_retries = 2131361848;
			public const int txt_startup = 2131361901;
			public const int txt_state = 2131361870;
			public const int txt_sysname = 2131361858;
			public const int txt_timeout = 2131361850;
			public const int web_content = 2131361839;
			public const int add = 2131361913;
			public const int additional = 2131361914;
			public const int addPlcButton = 2131361915;
			public const int address = 2131361916;
			public const int autoConnect = 2131361917;
			public const int back = 2131361918;
			public const int binlib = 2131361919;
			public const int boot = 2131361920;
			public const int bottomButtonLeft = 2131361921;
			public const int bottomButtonRight = 2131361922;
			public const int btnReset = 2131361923;
			public const int button_help = 2131361924;
			public const int cancel = 2131361925;
			public const int cancel_button = 2131361926;
			public const int cancel_button_Login = 2131361927;
			public const int cancelButton = 2131361928;
			public const int checkBoxAutoPassword_Login = 2131361929;
			public const int chkShowTouchesOnScreen = 2131361930;
			public const int chkSound = 2131361931;
			public const int city = 2131361932;
			public const int close = 2131361933;
			public const int confirmPasswordText = 2131361934;
			public const int connectionTestButton = 2131361935;
			public const int contact = 2131361936;
			public const int country = 2131361937;
			public const int create = 2131361938;
			public const int devicelist = 2131361939;
			public const int expand = 2131361940;
			public const int factoryboot = 2131361941;
			public const int favorite_checkbox = 2131361942;
			public const int favoritesCheckBox = 2131361943;
			public const int footerButton = 2131361944;
			public const int forgotText = 2131361945;
			public const int groupname = 2131361946;
			public const int groups = 2131361947;
			public const int groups_list_view = 2131361948;
			public const int groupsButton = 2131361949;
			public const int groupSpinner = 2131361950;
			public const int headerBackButton = 2131361951;
			public const int headerHelpButton = 2131361952;
			public const int help = 2131361953;
			public const int help_button = 2131361954;
			public const int hostText = 2131361955;
			public const int hwrevision = 2131361956;
			public const int icon = 2131361957;
			public const int imageView1 = 2131361958;
			public const int info = 2131361959;
			public const int infoButton = 2131361960;
			public const int infoImageView = 2131361961;
			public const int languageSpinner = 2131361962;
			public const int location = 2131361963;
			public const int model = 2131361964;
			public const int name = 2131361965;
			public const int networkIDText = 2131361966;
			public const int nicknameText = 2131361967;
			public const int ok_button_Login = 2131361968;
			public const int os = 2131361969;
			public const int pageTitle = 2131361970;
			public const int passwordText = 2131361971;
			public const int phone = 2131361972;
			public const int plcControl = 2131361973;
			public const int plcinfo_ip = 2131361974;
			public const int plcinfo_name = 2131361975;
			public const int plcinfo_network = 2131361976;
			public const int plcinfo_nickname = 2131361977;
			public const int plcinfo_port = 2131361978;
			public const int plcinfo_retries = 2131361979;
			public const int plcinfo_timeout = 2131361980;
			public const int plcListView = 2131361981;
			public const int plcNameText = 2131361982;
			public const int portText = 2131361983;
			public const int project = 2131361984;
			public const int questionsList = 2131361985;
			public const int quitButton = 2131361986;
			public const int quitImageView = 2131361987;
			public const int rbOk = 2131361988;
			public const int refresh = 2131361989;
			public const int refresh_button = 2131361990;
			public const int refreshButton = 2131361991;
			public const int save_button = 2131361992;
			public const int selHour = 2131361993;
			public const int settings = 2131361994;
			public const int settings_from_get_data = 2131361995;
			public const int settingsButton = 2131361996;
			public const int settingsHelpImageView = 2131361997;
			public const int ShareSettings = 2131361998;
			public const int startupItemText = 2131361999;
			public const int startupList = 2131362000;
			public const int state = 2131362001;
			public const int tab1ImageView = 2131362002;
			public const int tabViewButton = 2131362003;
			public const int test_button = 2131362004;
			public const int textView1 = 2131362005;
			public const int timezone = 2131362006;
			public const int txtAddGroupComment = 2131362007;
			public const int txtAddGroupName = 2131362008;
			public const int txtAnswer = 2131362009;
			public const int txtOpen = 2131362010;
			public const int txtPassword = 2131362011;
			public const int txtQuestionName = 2131362012;
			public const int txtStartupPage = 2131362013;
			public const int webContent = 2131362014;

			static Id()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}

			private Id()
			{
			}
		}

		public partial class Layout
		{
			public const int addGroup = 2130903040;
			public const int AddPlc = 2130903041;
			public const int Favorites = 2130903042;
			public const int forgotPassword = 2130903043;
			public const int FunctionButton = 2130903044;
			public const int GroupListItem = 2130903045;
			public const int Groups = 2130903046;
			public const int help = 2130903047;
			public const int info = 2130903048;
			public const int Login = 2130903049;
			public const int PlcInfo = 2130903050;
			public const int PlcInfoComm = 2130903051;
			public const int PlcInfoLoc = 2130903052;
			public const int PlcInfoSys = 2130903053;
			public const int PlcListItem = 2130903054;
			public const int Register = 2130903055;
			public const int securityQuestion = 2130903056;
			public const int SelectStartup = 2130903057;
			public const int settings = 2130903058;
			public const int spinner_view = 2130903059;
			public const int Splash = 2130903060;
			public const int startupItem = 2130903061;
			public const int activity_add_plc = 2130903062;
			public const int activity_favorites = 2130903063;
			public const int activity_splash = 2130903064;
			public const int ButtonLayout = 2130903065;
			public const int group = 2130903066;
			public const int languageSpinner = 2130903067;
			public const int listitem = 2130903068;
			public const int Refresh = 2130903069;
			public const int PlcInfoLayout = 2130903070;
			public const int PlcInfoCommunitionPage = 2130903071;
			public const int PlcInfoLocationPage = 2130903072;
			public const int PlcInfoSystemPage = 2130903073;
			public const int listview_item_plc = 2130903074;
			public const int startupSettings = 2130903075;

			static Layout()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}

			private Layout()
			{
			}
		}

		public partial class Raw
		{
			public const int Click = 2131034112;
			public const int Indication = 2131034113;
			public const int TodoSQLite = 2131034114;
			public const int Button = 2131034115;

			static Raw()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}

			private Raw()
			{
			}
		}

		public partial class String
		{
			public const int ApplicationName = 2131230720;

			static String()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}

			private String()
			{
			}
		}

		public partial class Style
		{
			public const int AppTheme = 2131296256;
			public const int Theme_Splash = 2131296257;

			static Style()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}

			private Style()
			{
			}
		}
	}
}
