#pragma warning disable 1591
namespace Forms.Mobile.Droid
{
	[System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Android.Build.Tasks", "13.1.0.5")]
	public partial class Resource : ResourceConstant
	{
		
		static Resource()
		{
			global::Android.Runtime.ResourceIdManager.UpdateIdValues();
		}
		
		private Resource()
		{
		}
		
		public partial class Array
		{
			
			// aapt resource value: 0x7f030000
			public const int job_tabs = 2130903040;
			
			static Array()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Array()
			{
			}
		}
		
		public partial class Drawable
		{
			
			// aapt resource value: 0x7f070000
			public const int button_border = 2131165184;
			
			// aapt resource value: 0x7f070001
			public const int ic_dialog_alert = 2131165185;
			
			// aapt resource value: 0x7f070002
			public const int ic_done_black_24dp = 2131165186;
			
			// aapt resource value: 0x7f070003
			public const int ic_mobile_24dp_blue = 2131165187;
			
			// aapt resource value: 0x7f070004
			public const int ic_sync_98x90_orange = 2131165188;
			
			// aapt resource value: 0x7f070005
			public const int loading = 2131165189;
			
			// aapt resource value: 0x7f070006
			public const int spin_logo = 2131165190;
			
			static Drawable()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Drawable()
			{
			}
		}
		
		public partial class Font
		{
			
			// aapt resource value: 0x7f080000
			public const int material_icons_outlined = 2131230720;
			
			static Font()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Font()
			{
			}
		}
		
		public partial class Id
		{
			
			// aapt resource value: 0x7f090000
			public const int accept = 2131296256;
			
			// aapt resource value: 0x7f090001
			public const int acceptButton = 2131296257;
			
			// aapt resource value: 0x7f090002
			public const int add = 2131296258;
			
			// aapt resource value: 0x7f090003
			public const int addFilterButton = 2131296259;
			
			// aapt resource value: 0x7f090004
			public const int AddSubmissionLayout = 2131296260;
			
			// aapt resource value: 0x7f090005
			public const int barcodeScan = 2131296261;
			
			// aapt resource value: 0x7f090006
			public const int btnLookupBack = 2131296262;
			
			// aapt resource value: 0x7f090007
			public const int btnLookupClear = 2131296263;
			
			// aapt resource value: 0x7f090008
			public const int btnSend = 2131296264;
			
			// aapt resource value: 0x7f090009
			public const int cancel = 2131296265;
			
			// aapt resource value: 0x7f09000a
			public const int cancel_inprogress = 2131296266;
			
			// aapt resource value: 0x7f09000b
			public const int cancelButton = 2131296267;
			
			// aapt resource value: 0x7f09000c
			public const int change_company = 2131296268;
			
			// aapt resource value: 0x7f09000d
			public const int check_box = 2131296269;
			
			// aapt resource value: 0x7f09000e
			public const int Chev = 2131296270;
			
			// aapt resource value: 0x7f09000f
			public const int clearButton = 2131296271;
			
			// aapt resource value: 0x7f090010
			public const int cloneDBMenuItem = 2131296272;
			
			// aapt resource value: 0x7f090011
			public const int closeButton = 2131296273;
			
			// aapt resource value: 0x7f090012
			public const int company = 2131296274;
			
			// aapt resource value: 0x7f090013
			public const int company_error = 2131296275;
			
			// aapt resource value: 0x7f090014
			public const int company_layout = 2131296276;
			
			// aapt resource value: 0x7f090015
			public const int company_name = 2131296277;
			
			// aapt resource value: 0x7f090016
			public const int complete = 2131296278;
			
			// aapt resource value: 0x7f090017
			public const int container = 2131296279;
			
			// aapt resource value: 0x7f090018
			public const int Container = 2131296280;
			
			// aapt resource value: 0x7f090019
			public const int controls = 2131296281;
			
			// aapt resource value: 0x7f09001a
			public const int copyButton = 2131296282;
			
			// aapt resource value: 0x7f09001b
			public const int Count = 2131296283;
			
			// aapt resource value: 0x7f09001c
			public const int Date = 2131296284;
			
			// aapt resource value: 0x7f09001d
			public const int delete = 2131296285;
			
			// aapt resource value: 0x7f09001e
			public const int deleteItem = 2131296286;
			
			// aapt resource value: 0x7f09001f
			public const int Description = 2131296287;
			
			// aapt resource value: 0x7f090020
			public const int description = 2131296288;
			
			// aapt resource value: 0x7f090021
			public const int details = 2131296289;
			
			// aapt resource value: 0x7f090022
			public const int dialogContainer = 2131296290;
			
			// aapt resource value: 0x7f090023
			public const int DocumentHolder = 2131296291;
			
			// aapt resource value: 0x7f090024
			public const int drawer_layout = 2131296292;
			
			// aapt resource value: 0x7f090025
			public const int empty = 2131296293;
			
			// aapt resource value: 0x7f090026
			public const int etLookupFilter = 2131296294;
			
			// aapt resource value: 0x7f090027
			public const int filesHeading = 2131296295;
			
			// aapt resource value: 0x7f090028
			public const int filter = 2131296296;
			
			// aapt resource value: 0x7f090029
			public const int filterLabelView = 2131296297;
			
			// aapt resource value: 0x7f09002a
			public const int filterView = 2131296298;
			
			// aapt resource value: 0x7f09002b
			public const int form_list = 2131296299;
			
			// aapt resource value: 0x7f09002c
			public const int FormActivityLoading = 2131296300;
			
			// aapt resource value: 0x7f09002d
			public const int FormActivityLoadingProgress = 2131296301;
			
			// aapt resource value: 0x7f09002e
			public const int FormActivitySaving = 2131296302;
			
			// aapt resource value: 0x7f09002f
			public const int FormClose = 2131296303;
			
			// aapt resource value: 0x7f090030
			public const int FormCloseBtn = 2131296304;
			
			// aapt resource value: 0x7f090031
			public const int FormConfirm = 2131296305;
			
			// aapt resource value: 0x7f090032
			public const int FormControlList = 2131296306;
			
			// aapt resource value: 0x7f090033
			public const int FormControls = 2131296307;
			
			// aapt resource value: 0x7f090034
			public const int FormDelete = 2131296308;
			
			// aapt resource value: 0x7f090035
			public const int FormDocumentList = 2131296309;
			
			// aapt resource value: 0x7f090036
			public const int FormDocumentWarning = 2131296310;
			
			// aapt resource value: 0x7f090037
			public const int FormDocumentWarningViewDocumentButton = 2131296311;
			
			// aapt resource value: 0x7f090038
			public const int formItemCard = 2131296312;
			
			// aapt resource value: 0x7f090039
			public const int formItemContainer = 2131296313;
			
			// aapt resource value: 0x7f09003a
			public const int FormMessage = 2131296314;
			
			// aapt resource value: 0x7f09003b
			public const int FormMode = 2131296315;
			
			// aapt resource value: 0x7f09003c
			public const int FormOpen = 2131296316;
			
			// aapt resource value: 0x7f09003d
			public const int FormSubmit = 2131296317;
			
			// aapt resource value: 0x7f09003e
			public const int FormSuccess = 2131296318;
			
			// aapt resource value: 0x7f09003f
			public const int FormSyncBtn = 2131296319;
			
			// aapt resource value: 0x7f090040
			public const int FormSyncImage = 2131296320;
			
			// aapt resource value: 0x7f090041
			public const int FormUploadHeader = 2131296321;
			
			// aapt resource value: 0x7f090042
			public const int gif = 2131296322;
			
			// aapt resource value: 0x7f090043
			public const int gifImageView = 2131296323;
			
			// aapt resource value: 0x7f090044
			public const int heading = 2131296324;
			
			// aapt resource value: 0x7f090045
			public const int holder_background = 2131296325;
			
			// aapt resource value: 0x7f090046
			public const int home = 2131296326;
			
			// aapt resource value: 0x7f090047
			public const int Icon = 2131296327;
			
			// aapt resource value: 0x7f090048
			public const int image = 2131296328;
			
			// aapt resource value: 0x7f090049
			public const int imageItemCollection = 2131296329;
			
			// aapt resource value: 0x7f09004a
			public const int images = 2131296330;
			
			// aapt resource value: 0x7f09004b
			public const int imageView = 2131296331;
			
			// aapt resource value: 0x7f09004c
			public const int imageViewPreview = 2131296332;
			
			// aapt resource value: 0x7f09004d
			public const int Info = 2131296333;
			
			// aapt resource value: 0x7f09004e
			public const int infoBackground = 2131296334;
			
			// aapt resource value: 0x7f09004f
			public const int input_error = 2131296335;
			
			// aapt resource value: 0x7f090050
			public const int input_label = 2131296336;
			
			// aapt resource value: 0x7f090051
			public const int itemBase = 2131296337;
			
			// aapt resource value: 0x7f090052
			public const int job_badge = 2131296338;
			
			// aapt resource value: 0x7f090053
			public const int job_detail = 2131296339;
			
			// aapt resource value: 0x7f090054
			public const int JobColour = 2131296340;
			
			// aapt resource value: 0x7f090055
			public const int joblist = 2131296341;
			
			// aapt resource value: 0x7f090056
			public const int jobList = 2131296342;
			
			// aapt resource value: 0x7f090057
			public const int JobNumber = 2131296343;
			
			// aapt resource value: 0x7f090058
			public const int label = 2131296344;
			
			// aapt resource value: 0x7f090059
			public const int layout_holder_label = 2131296345;
			
			// aapt resource value: 0x7f09005a
			public const int layout_holder_wrapper = 2131296346;
			
			// aapt resource value: 0x7f09005b
			public const int libraries = 2131296347;
			
			// aapt resource value: 0x7f09005c
			public const int linearLayout24 = 2131296348;
			
			// aapt resource value: 0x7f09005d
			public const int linearLayout4 = 2131296349;
			
			// aapt resource value: 0x7f09005e
			public const int linearLayout60 = 2131296350;
			
			// aapt resource value: 0x7f09005f
			public const int linearLayout8 = 2131296351;
			
			// aapt resource value: 0x7f090060
			public const int list = 2131296352;
			
			// aapt resource value: 0x7f090061
			public const int livestats = 2131296353;
			
			// aapt resource value: 0x7f090062
			public const int llLibrary = 2131296354;
			
			// aapt resource value: 0x7f090063
			public const int llRecent = 2131296355;
			
			// aapt resource value: 0x7f090064
			public const int llRecentSubmissions = 2131296356;
			
			// aapt resource value: 0x7f090065
			public const int loader = 2131296357;
			
			// aapt resource value: 0x7f090066
			public const int login = 2131296358;
			
			// aapt resource value: 0x7f090067
			public const int login_accept = 2131296359;
			
			// aapt resource value: 0x7f090068
			public const int login_error = 2131296360;
			
			// aapt resource value: 0x7f090069
			public const int login_layout = 2131296361;
			
			// aapt resource value: 0x7f09006a
			public const int lookupSelection = 2131296362;
			
			// aapt resource value: 0x7f09006b
			public const int map = 2131296363;
			
			// aapt resource value: 0x7f09006c
			public const int mapWrapper = 2131296364;
			
			// aapt resource value: 0x7f09006d
			public const int menu_logout = 2131296365;
			
			// aapt resource value: 0x7f09006e
			public const int Name = 2131296366;
			
			// aapt resource value: 0x7f09006f
			public const int nav_view = 2131296367;
			
			// aapt resource value: 0x7f090070
			public const int NewSubmission = 2131296368;
			
			// aapt resource value: 0x7f090071
			public const int noJobView = 2131296369;
			
			// aapt resource value: 0x7f090072
			public const int numberItemEntry = 2131296370;
			
			// aapt resource value: 0x7f090073
			public const int pager = 2131296371;
			
			// aapt resource value: 0x7f090074
			public const int password = 2131296372;
			
			// aapt resource value: 0x7f090075
			public const int pbFromLoad = 2131296373;
			
			// aapt resource value: 0x7f090076
			public const int pbRecent = 2131296374;
			
			// aapt resource value: 0x7f090077
			public const int predicate = 2131296375;
			
			// aapt resource value: 0x7f090078
			public const int progress = 2131296376;
			
			// aapt resource value: 0x7f090079
			public const int radioItemContainer = 2131296377;
			
			// aapt resource value: 0x7f09007a
			public const int rcForm = 2131296378;
			
			// aapt resource value: 0x7f09007b
			public const int rcForms = 2131296379;
			
			// aapt resource value: 0x7f09007c
			public const int rcOptions = 2131296380;
			
			// aapt resource value: 0x7f09007d
			public const int RecyclerView = 2131296381;
			
			// aapt resource value: 0x7f09007e
			public const int resetButton = 2131296382;
			
			// aapt resource value: 0x7f09007f
			public const int retake = 2131296383;
			
			// aapt resource value: 0x7f090080
			public const int root = 2131296384;
			
			// aapt resource value: 0x7f090081
			public const int rv = 2131296385;
			
			// aapt resource value: 0x7f090082
			public const int rvMenu = 2131296386;
			
			// aapt resource value: 0x7f090083
			public const int rvRecent = 2131296387;
			
			// aapt resource value: 0x7f090084
			public const int searchEditText = 2131296388;
			
			// aapt resource value: 0x7f090085
			public const int SectionHeader = 2131296389;
			
			// aapt resource value: 0x7f090086
			public const int seekBar1 = 2131296390;
			
			// aapt resource value: 0x7f090087
			public const int signatureView = 2131296391;
			
			// aapt resource value: 0x7f090088
			public const int smallLayout = 2131296392;
			
			// aapt resource value: 0x7f090089
			public const int start = 2131296393;
			
			// aapt resource value: 0x7f09008a
			public const int StatsHolder = 2131296394;
			
			// aapt resource value: 0x7f09008b
			public const int StatusBarHolder = 2131296395;
			
			// aapt resource value: 0x7f09008c
			public const int statusCancelled = 2131296396;
			
			// aapt resource value: 0x7f09008d
			public const int statusCompleted = 2131296397;
			
			// aapt resource value: 0x7f09008e
			public const int StatusDescription = 2131296398;
			
			// aapt resource value: 0x7f09008f
			public const int StatusHeader = 2131296399;
			
			// aapt resource value: 0x7f090090
			public const int statusInProgress = 2131296400;
			
			// aapt resource value: 0x7f090091
			public const int statusRemoved = 2131296401;
			
			// aapt resource value: 0x7f090092
			public const int statusSynced = 2131296402;
			
			// aapt resource value: 0x7f090093
			public const int subLabel = 2131296403;
			
			// aapt resource value: 0x7f090094
			public const int sublabel = 2131296404;
			
			// aapt resource value: 0x7f090095
			public const int sync = 2131296405;
			
			// aapt resource value: 0x7f090096
			public const int syncButton = 2131296406;
			
			// aapt resource value: 0x7f090097
			public const int table = 2131296407;
			
			// aapt resource value: 0x7f090098
			public const int tabs = 2131296408;
			
			// aapt resource value: 0x7f090099
			public const int textBox = 2131296409;
			
			// aapt resource value: 0x7f09009a
			public const int textView18 = 2131296410;
			
			// aapt resource value: 0x7f09009b
			public const int textView21 = 2131296411;
			
			// aapt resource value: 0x7f09009c
			public const int textView23 = 2131296412;
			
			// aapt resource value: 0x7f09009d
			public const int textView44 = 2131296413;
			
			// aapt resource value: 0x7f09009e
			public const int textView45 = 2131296414;
			
			// aapt resource value: 0x7f09009f
			public const int textView54 = 2131296415;
			
			// aapt resource value: 0x7f0900a0
			public const int textView55 = 2131296416;
			
			// aapt resource value: 0x7f0900a1
			public const int textView56 = 2131296417;
			
			// aapt resource value: 0x7f0900a2
			public const int Theme = 2131296418;
			
			// aapt resource value: 0x7f0900a3
			public const int time = 2131296419;
			
			// aapt resource value: 0x7f0900a4
			public const int Title = 2131296420;
			
			// aapt resource value: 0x7f0900a5
			public const int toolbar = 2131296421;
			
			// aapt resource value: 0x7f0900a6
			public const int toolbar_layout = 2131296422;
			
			// aapt resource value: 0x7f0900a7
			public const int total = 2131296423;
			
			// aapt resource value: 0x7f0900a8
			public const int totals_collection = 2131296424;
			
			// aapt resource value: 0x7f0900a9
			public const int tvCompanyName = 2131296425;
			
			// aapt resource value: 0x7f0900aa
			public const int tvLiveFormPublished = 2131296426;
			
			// aapt resource value: 0x7f0900ab
			public const int tvLiveFormScheduled = 2131296427;
			
			// aapt resource value: 0x7f0900ac
			public const int tvLiveFormTitle = 2131296428;
			
			// aapt resource value: 0x7f0900ad
			public const int tvLookupOption = 2131296429;
			
			// aapt resource value: 0x7f0900ae
			public const int tvName = 2131296430;
			
			// aapt resource value: 0x7f0900af
			public const int tvVersionNumber = 2131296431;
			
			// aapt resource value: 0x7f0900b0
			public const int txtNoSubmissions = 2131296432;
			
			// aapt resource value: 0x7f0900b1
			public const int username = 2131296433;
			
			// aapt resource value: 0x7f0900b2
			public const int Value = 2131296434;
			
			// aapt resource value: 0x7f0900b3
			public const int version = 2131296435;
			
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
			
			// aapt resource value: 0x7f0c0000
			public const int activity_job = 2131492864;
			
			// aapt resource value: 0x7f0c0001
			public const int activity_loading = 2131492865;
			
			// aapt resource value: 0x7f0c0002
			public const int activity_login = 2131492866;
			
			// aapt resource value: 0x7f0c0003
			public const int document_item = 2131492867;
			
			// aapt resource value: 0x7f0c0004
			public const int FormActivity = 2131492868;
			
			// aapt resource value: 0x7f0c0005
			public const int FormItem_Barcode = 2131492869;
			
			// aapt resource value: 0x7f0c0006
			public const int FormItem_CheckBox = 2131492870;
			
			// aapt resource value: 0x7f0c0007
			public const int FormItem_Grid = 2131492871;
			
			// aapt resource value: 0x7f0c0008
			public const int FormItem_Group = 2131492872;
			
			// aapt resource value: 0x7f0c0009
			public const int FormItem_Link = 2131492873;
			
			// aapt resource value: 0x7f0c000a
			public const int FormItem_Map = 2131492874;
			
			// aapt resource value: 0x7f0c000b
			public const int FormItemImage = 2131492875;
			
			// aapt resource value: 0x7f0c000c
			public const int FormItemInfo = 2131492876;
			
			// aapt resource value: 0x7f0c000d
			public const int FormItemNumber = 2131492877;
			
			// aapt resource value: 0x7f0c000e
			public const int FormItemRadio = 2131492878;
			
			// aapt resource value: 0x7f0c000f
			public const int fragment_form_submission = 2131492879;
			
			// aapt resource value: 0x7f0c0010
			public const int fragment_job = 2131492880;
			
			// aapt resource value: 0x7f0c0011
			public const int fragment_job_docs = 2131492881;
			
			// aapt resource value: 0x7f0c0012
			public const int fragment_workflow = 2131492882;
			
			// aapt resource value: 0x7f0c0013
			public const int FragmentJobFilters = 2131492883;
			
			// aapt resource value: 0x7f0c0014
			public const int image_library = 2131492884;
			
			// aapt resource value: 0x7f0c0015
			public const int image_viewer = 2131492885;
			
			// aapt resource value: 0x7f0c0016
			public const int item_calcuated_number = 2131492886;
			
			// aapt resource value: 0x7f0c0017
			public const int item_contact = 2131492887;
			
			// aapt resource value: 0x7f0c0018
			public const int item_date_input = 2131492888;
			
			// aapt resource value: 0x7f0c0019
			public const int item_file = 2131492889;
			
			// aapt resource value: 0x7f0c001a
			public const int item_group_table = 2131492890;
			
			// aapt resource value: 0x7f0c001b
			public const int item_header_column = 2131492891;
			
			// aapt resource value: 0x7f0c001c
			public const int item_input_text = 2131492892;
			
			// aapt resource value: 0x7f0c001d
			public const int item_job_filter = 2131492893;
			
			// aapt resource value: 0x7f0c001e
			public const int item_range_input = 2131492894;
			
			// aapt resource value: 0x7f0c001f
			public const int item_row_delete = 2131492895;
			
			// aapt resource value: 0x7f0c0020
			public const int item_spinner_input = 2131492896;
			
			// aapt resource value: 0x7f0c0021
			public const int item_time_input = 2131492897;
			
			// aapt resource value: 0x7f0c0022
			public const int item_total_column = 2131492898;
			
			// aapt resource value: 0x7f0c0023
			public const int job_item = 2131492899;
			
			// aapt resource value: 0x7f0c0024
			public const int job_layout = 2131492900;
			
			// aapt resource value: 0x7f0c0025
			public const int list_item_job_details = 2131492901;
			
			// aapt resource value: 0x7f0c0026
			public const int live_form_activity = 2131492902;
			
			// aapt resource value: 0x7f0c0027
			public const int live_form_item_holder = 2131492903;
			
			// aapt resource value: 0x7f0c0028
			public const int live_forms_activity = 2131492904;
			
			// aapt resource value: 0x7f0c0029
			public const int lookup_activity = 2131492905;
			
			// aapt resource value: 0x7f0c002a
			public const int lookup_item_holder = 2131492906;
			
			// aapt resource value: 0x7f0c002b
			public const int Main = 2131492907;
			
			// aapt resource value: 0x7f0c002c
			public const int map_layout = 2131492908;
			
			// aapt resource value: 0x7f0c002d
			public const int menu_item = 2131492909;
			
			// aapt resource value: 0x7f0c002e
			public const int PreferencesLayout = 2131492910;
			
			// aapt resource value: 0x7f0c002f
			public const int recent_item = 2131492911;
			
			// aapt resource value: 0x7f0c0030
			public const int signature_layout = 2131492912;
			
			// aapt resource value: 0x7f0c0031
			public const int submission_item = 2131492913;
			
			// aapt resource value: 0x7f0c0032
			public const int support_simple_spinner_dropdown_item = 2131492914;
			
			// aapt resource value: 0x7f0c0033
			public const int support_simple_spinner_dropdown_item_greybg = 2131492915;
			
			// aapt resource value: 0x7f0c0034
			public const int sync_layout = 2131492916;
			
			// aapt resource value: 0x7f0c0035
			public const int workflow_item = 2131492917;
			
			// aapt resource value: 0x7f0c0036
			public const int workflow_layout = 2131492918;
			
			static Layout()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Layout()
			{
			}
		}
		
		public partial class String
		{
			
			// aapt resource value: 0x7f110000
			public const int close_drawer = 2131820544;
			
			// aapt resource value: 0x7f110001
			public const int Hint_Company = 2131820545;
			
			// aapt resource value: 0x7f110002
			public const int open_drawer = 2131820546;
			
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
			
			// aapt resource value: 0x7f120000
			public const int SubHeading = 2131886080;
			
			// aapt resource value: 0x7f120001
			public const int SubSubHeading = 2131886081;
			
			static Style()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Style()
			{
			}
		}
		
		public partial class Styleable
		{
			
			private Styleable()
			{
			}
		}
		
		public partial class Xml
		{
			
			// aapt resource value: 0x7f130000
			public const int file_paths = 2131951616;
			
			// aapt resource value: 0x7f130001
			public const int image_share_filepaths = 2131951617;
			
			// aapt resource value: 0x7f130002
			public const int standalone_badge = 2131951618;
			
			// aapt resource value: 0x7f130003
			public const int standalone_badge_gravity_bottom_end = 2131951619;
			
			// aapt resource value: 0x7f130004
			public const int standalone_badge_gravity_bottom_start = 2131951620;
			
			// aapt resource value: 0x7f130005
			public const int standalone_badge_gravity_top_start = 2131951621;
			
			// aapt resource value: 0x7f130006
			public const int standalone_badge_offset = 2131951622;
			
			// aapt resource value: 0x7f130007
			public const int xamarin_essentials_fileprovider_file_paths = 2131951623;
			
			static Xml()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Xml()
			{
			}
		}
	}
	
	/// <summary>
	/// Holds Color apart from Resource, so that "using static Resource" leaves Android.Graphics.Color unambiguous.
	/// </summary>
	[System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Android.Build.Tasks", "13.1.0.5")]
	public partial class ResourceConstant
	{
		
		public partial class Color
		{
			
			// aapt resource value: 0x7f050000
			public const int bar_notification_background = 2131034112;
			
			// aapt resource value: 0x7f050001
			public const int colorPrimary = 2131034113;
			
			// aapt resource value: 0x7f050002
			public const int form_in_progress = 2131034114;
			
			static Color()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Color()
			{
			}
		}
	}
}
#pragma warning restore 1591
