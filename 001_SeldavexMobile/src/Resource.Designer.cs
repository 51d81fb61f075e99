#pragma warning disable 1591

namespace Seldavex.Mobile {
    
    
    /// <summary>Helper class that provides easy access to compiler-generated static resources.</summary>
    public partial class Resource {
        
        /// <summary>Helper class that provides easy access to compiler-generated static resources.</summary>
        public partial class Id {
            
            // aapt resource value: 0x7f0d004b
            public const int ALT = 2131558475;
            
            // aapt resource value: 0x7f0d004c
            public const int CTRL = 2131558476;
            
            // aapt resource value: 0x7f0d004d
            public const int FUNCTION = 2131558477;
            
            // aapt resource value: 0x7f0d004e
            public const int META = 2131558478;
            
            // aapt resource value: 0x7f0d004f
            public const int SHIFT = 2131558479;
            
            // aapt resource value: 0x7f0d0050
            public const int SYM = 2131558480;
            
            // aapt resource value: 0x7f0d00c1
            public const int action0 = 2131558593;
            
            // aapt resource value: 0x7f0d007c
            public const int action_bar = 2131558524;
            
            // aapt resource value: 0x7f0d0003
            public const int action_bar_activity_content = 2131558403;
            
            // aapt resource value: 0x7f0d007b
            public const int action_bar_container = 2131558523;
            
            // aapt resource value: 0x7f0d0077
            public const int action_bar_root = 2131558519;
            
            // aapt resource value: 0x7f0d0004
            public const int action_bar_spinner = 2131558404;
            
            // aapt resource value: 0x7f0d005b
            public const int action_bar_subtitle = 2131558491;
            
            // aapt resource value: 0x7f0d005a
            public const int action_bar_title = 2131558490;
            
            // aapt resource value: 0x7f0d010d
            public const int action_comments = 2131558669;
            
            // aapt resource value: 0x7f0d00be
            public const int action_container = 2131558590;
            
            // aapt resource value: 0x7f0d007d
            public const int action_context_bar = 2131558525;
            
            // aapt resource value: 0x7f0d0126
            public const int action_custom_overflow_menu = 2131558694;
            
            // aapt resource value: 0x7f0d010f
            public const int action_custom_views = 2131558671;
            
            // aapt resource value: 0x7f0d0110
            public const int action_data_alert = 2131558672;
            
            // aapt resource value: 0x7f0d00c5
            public const int action_divider = 2131558597;
            
            // aapt resource value: 0x7f0d0116
            public const int action_download = 2131558678;
            
            // aapt resource value: 0x7f0d010c
            public const int action_edit = 2131558668;
            
            // aapt resource value: 0x7f0d001c
            public const int action_favorite = 2131558428;
            
            // aapt resource value: 0x7f0d00bf
            public const int action_image = 2131558591;
            
            // aapt resource value: 0x7f0d0005
            public const int action_menu_divider = 2131558405;
            
            // aapt resource value: 0x7f0d0006
            public const int action_menu_presenter = 2131558406;
            
            // aapt resource value: 0x7f0d0079
            public const int action_mode_bar = 2131558521;
            
            // aapt resource value: 0x7f0d0078
            public const int action_mode_bar_stub = 2131558520;
            
            // aapt resource value: 0x7f0d005c
            public const int action_mode_close_button = 2131558492;
            
            // aapt resource value: 0x7f0d0113
            public const int action_pause_data_updates = 2131558675;
            
            // aapt resource value: 0x7f0d0117
            public const int action_performance = 2131558679;
            
            // aapt resource value: 0x7f0d0125
            public const int action_redo = 2131558693;
            
            // aapt resource value: 0x7f0d0111
            public const int action_refresh = 2131558673;
            
            // aapt resource value: 0x7f0d0112
            public const int action_refresh_data = 2131558674;
            
            // aapt resource value: 0x7f0d0114
            public const int action_resume_data_updates = 2131558676;
            
            // aapt resource value: 0x7f0d011f
            public const int action_revert = 2131558687;
            
            // aapt resource value: 0x7f0d0120
            public const int action_save = 2131558688;
            
            // aapt resource value: 0x7f0d0127
            public const int action_search = 2131558695;
            
            // aapt resource value: 0x7f0d010e
            public const int action_share = 2131558670;
            
            // aapt resource value: 0x7f0d0123
            public const int action_sheets = 2131558691;
            
            // aapt resource value: 0x7f0d0115
            public const int action_subscribe = 2131558677;
            
            // aapt resource value: 0x7f0d00c0
            public const int action_text = 2131558592;
            
            // aapt resource value: 0x7f0d0124
            public const int action_undo = 2131558692;
            
            // aapt resource value: 0x7f0d00ce
            public const int actions = 2131558606;
            
            // aapt resource value: 0x7f0d005d
            public const int activity_chooser_view_content = 2131558493;
            
            // aapt resource value: 0x7f0d0046
            public const int @add = 2131558470;
            
            // aapt resource value: 0x7f0d0070
            public const int alertTitle = 2131558512;
            
            // aapt resource value: 0x7f0d0034
            public const int all = 2131558452;
            
            // aapt resource value: 0x7f0d0051
            public const int always = 2131558481;
            
            // aapt resource value: 0x7f0d011c
            public const int app_menu_open_help = 2131558684;
            
            // aapt resource value: 0x7f0d011d
            public const int app_menu_send_feedback = 2131558685;
            
            // aapt resource value: 0x7f0d011e
            public const int app_menu_server_site_actions_group = 2131558686;
            
            // aapt resource value: 0x7f0d011b
            public const int app_menu_settings = 2131558683;
            
            // aapt resource value: 0x7f0d011a
            public const int app_menu_sign_out = 2131558682;
            
            // aapt resource value: 0x7f0d0056
            public const int @async = 2131558486;
            
            // aapt resource value: 0x7f0d0022
            public const int auto = 2131558434;
            
            // aapt resource value: 0x7f0d0049
            public const int beginning = 2131558473;
            
            // aapt resource value: 0x7f0d0057
            public const int blocking = 2131558487;
            
            // aapt resource value: 0x7f0d0023
            public const int bottom = 2131558435;
            
            // aapt resource value: 0x7f0d0063
            public const int buttonPanel = 2131558499;
            
            // aapt resource value: 0x7f0d00c2
            public const int cancel_action = 2131558594;
            
            // aapt resource value: 0x7f0d0024
            public const int center = 2131558436;
            
            // aapt resource value: 0x7f0d0025
            public const int center_horizontal = 2131558437;
            
            // aapt resource value: 0x7f0d0026
            public const int center_vertical = 2131558438;
            
            // aapt resource value: 0x7f0d0073
            public const int checkbox = 2131558515;
            
            // aapt resource value: 0x7f0d00ca
            public const int chronometer = 2131558602;
            
            // aapt resource value: 0x7f0d0030
            public const int clip_horizontal = 2131558448;
            
            // aapt resource value: 0x7f0d0031
            public const int clip_vertical = 2131558449;
            
            // aapt resource value: 0x7f0d0052
            public const int collapseActionView = 2131558482;
            
            // aapt resource value: 0x7f0d008c
            public const int comment_item_author = 2131558540;
            
            // aapt resource value: 0x7f0d0090
            public const int comment_item_comment = 2131558544;
            
            // aapt resource value: 0x7f0d008f
            public const int comment_item_pending_progressbar = 2131558543;
            
            // aapt resource value: 0x7f0d008e
            public const int comment_item_tap_to_retry_button = 2131558542;
            
            // aapt resource value: 0x7f0d008d
            public const int comment_item_time = 2131558541;
            
            // aapt resource value: 0x7f0d008b
            public const int comment_item_user_image = 2131558539;
            
            // aapt resource value: 0x7f0d0092
            public const int comment_item_viz_snapshot_thumbnail = 2131558546;
            
            // aapt resource value: 0x7f0d0091
            public const int comment_item_viz_snapshot_thumbnail_container = 2131558545;
            
            // aapt resource value: 0x7f0d0093
            public const int comment_item_viz_snapshot_thumbnail_overlay = 2131558547;
            
            // aapt resource value: 0x7f0d0121
            public const int comments_delete_comment = 2131558689;
            
            // aapt resource value: 0x7f0d0095
            public const int comments_fragment_bottom_pane = 2131558549;
            
            // aapt resource value: 0x7f0d009a
            public const int comments_fragment_error_view = 2131558554;
            
            // aapt resource value: 0x7f0d0096
            public const int comments_fragment_message_list = 2131558550;
            
            // aapt resource value: 0x7f0d009c
            public const int comments_fragment_new_comment = 2131558556;
            
            // aapt resource value: 0x7f0d0097
            public const int comments_fragment_no_comments = 2131558551;
            
            // aapt resource value: 0x7f0d0099
            public const int comments_fragment_no_comments_message = 2131558553;
            
            // aapt resource value: 0x7f0d0098
            public const int comments_fragment_no_comments_title = 2131558552;
            
            // aapt resource value: 0x7f0d009d
            public const int comments_fragment_post = 2131558557;
            
            // aapt resource value: 0x7f0d0094
            public const int comments_fragment_swipe_refresh_layout = 2131558548;
            
            // aapt resource value: 0x7f0d009b
            public const int comments_fragment_user_list = 2131558555;
            
            // aapt resource value: 0x7f0d0122
            public const int comments_retry_comment = 2131558690;
            
            // aapt resource value: 0x7f0d009e
            public const int comments_snapshot_fragment_container = 2131558558;
            
            // aapt resource value: 0x7f0d009f
            public const int comments_snapshot_fragment_webview = 2131558559;
            
            // aapt resource value: 0x7f0d00a7
            public const int container = 2131558567;
            
            // aapt resource value: 0x7f0d0066
            public const int contentPanel = 2131558502;
            
            // aapt resource value: 0x7f0d00a8
            public const int coordinator = 2131558568;
            
            // aapt resource value: 0x7f0d00a1
            public const int coordinator_layout_appbar = 2131558561;
            
            // aapt resource value: 0x7f0d00a0
            public const int coordinator_layout_root = 2131558560;
            
            // aapt resource value: 0x7f0d006d
            public const int custom = 2131558509;
            
            // aapt resource value: 0x7f0d006c
            public const int customPanel = 2131558508;
            
            // aapt resource value: 0x7f0d00a3
            public const int custom_menu_item_name = 2131558563;
            
            // aapt resource value: 0x7f0d00a4
            public const int custom_menu_item_progress = 2131558564;
            
            // aapt resource value: 0x7f0d00a2
            public const int custom_menu_recycler_view = 2131558562;
            
            // aapt resource value: 0x7f0d007a
            public const int decor_content_parent = 2131558522;
            
            // aapt resource value: 0x7f0d0060
            public const int default_activity_button = 2131558496;
            
            // aapt resource value: 0x7f0d00aa
            public const int design_bottom_sheet = 2131558570;
            
            // aapt resource value: 0x7f0d00b1
            public const int design_menu_item_action_area = 2131558577;
            
            // aapt resource value: 0x7f0d00b0
            public const int design_menu_item_action_area_stub = 2131558576;
            
            // aapt resource value: 0x7f0d00af
            public const int design_menu_item_text = 2131558575;
            
            // aapt resource value: 0x7f0d00ae
            public const int design_navigation_view = 2131558574;
            
            // aapt resource value: 0x7f0d0040
            public const int disableHome = 2131558464;
            
            // aapt resource value: 0x7f0d007e
            public const int edit_query = 2131558526;
            
            // aapt resource value: 0x7f0d0027
            public const int end = 2131558439;
            
            // aapt resource value: 0x7f0d00d0
            public const int end_padder = 2131558608;
            
            // aapt resource value: 0x7f0d001d
            public const int enterAlways = 2131558429;
            
            // aapt resource value: 0x7f0d001e
            public const int enterAlwaysCollapsed = 2131558430;
            
            // aapt resource value: 0x7f0d00b6
            public const int error_swiperefresh = 2131558582;
            
            // aapt resource value: 0x7f0d00b5
            public const int error_view_fragment_error_action_button = 2131558581;
            
            // aapt resource value: 0x7f0d00b4
            public const int error_view_fragment_error_message = 2131558580;
            
            // aapt resource value: 0x7f0d00b3
            public const int error_view_fragment_error_title = 2131558579;
            
            // aapt resource value: 0x7f0d001f
            public const int exitUntilCollapsed = 2131558431;
            
            // aapt resource value: 0x7f0d005e
            public const int expand_activities_button = 2131558494;
            
            // aapt resource value: 0x7f0d0072
            public const int expanded_menu = 2131558514;
            
            // aapt resource value: 0x7f0d0032
            public const int fill = 2131558450;
            
            // aapt resource value: 0x7f0d0033
            public const int fill_horizontal = 2131558451;
            
            // aapt resource value: 0x7f0d0028
            public const int fill_vertical = 2131558440;
            
            // aapt resource value: 0x7f0d0037
            public const int @fixed = 2131558455;
            
            // aapt resource value: 0x7f0d0058
            public const int forever = 2131558488;
            
            // aapt resource value: 0x7f0d000d
            public const int ghost_view = 2131558413;
            
            // aapt resource value: 0x7f0d0007
            public const int home = 2131558407;
            
            // aapt resource value: 0x7f0d0041
            public const int homeAsUp = 2131558465;
            
            // aapt resource value: 0x7f0d0062
            public const int icon = 2131558498;
            
            // aapt resource value: 0x7f0d00cf
            public const int icon_group = 2131558607;
            
            // aapt resource value: 0x7f0d0053
            public const int ifRoom = 2131558483;
            
            // aapt resource value: 0x7f0d005f
            public const int image = 2131558495;
            
            // aapt resource value: 0x7f0d00cb
            public const int info = 2131558603;
            
            // aapt resource value: 0x7f0d00b7
            public const int interactive_activity_fragment_layout = 2131558583;
            
            // aapt resource value: 0x7f0d0059
            public const int italic = 2131558489;
            
            // aapt resource value: 0x7f0d000c
            public const int item_touch_helper_previous_elevation = 2131558412;
            
            // aapt resource value: 0x7f0d00a6
            public const int largeLabel = 2131558566;
            
            // aapt resource value: 0x7f0d0029
            public const int left = 2131558441;
            
            // aapt resource value: 0x7f0d0017
            public const int line1 = 2131558423;
            
            // aapt resource value: 0x7f0d0018
            public const int line3 = 2131558424;
            
            // aapt resource value: 0x7f0d003e
            public const int listMode = 2131558462;
            
            // aapt resource value: 0x7f0d0061
            public const int list_item = 2131558497;
            
            // aapt resource value: 0x7f0d00b8
            public const int loader = 2131558584;
            
            // aapt resource value: 0x7f0d0119
            public const int masked = 2131558681;
            
            // aapt resource value: 0x7f0d00c4
            public const int media_actions = 2131558596;
            
            // aapt resource value: 0x7f0d0109
            public const int message = 2131558665;
            
            // aapt resource value: 0x7f0d004a
            public const int middle = 2131558474;
            
            // aapt resource value: 0x7f0d0035
            public const int mini = 2131558453;
            
            // aapt resource value: 0x7f0d0039
            public const int multiply = 2131558457;
            
            // aapt resource value: 0x7f0d00b9
            public const int navigation_drawer_drawer_layout = 2131558585;
            
            // aapt resource value: 0x7f0d00bc
            public const int navigation_drawer_header_server = 2131558588;
            
            // aapt resource value: 0x7f0d00bd
            public const int navigation_drawer_header_site = 2131558589;
            
            // aapt resource value: 0x7f0d00bb
            public const int navigation_drawer_header_title = 2131558587;
            
            // aapt resource value: 0x7f0d00ba
            public const int navigation_drawer_navigation_view = 2131558586;
            
            // aapt resource value: 0x7f0d00ad
            public const int navigation_header_container = 2131558573;
            
            // aapt resource value: 0x7f0d0054
            public const int never = 2131558484;
            
            // aapt resource value: 0x7f0d002d
            public const int none = 2131558445;
            
            // aapt resource value: 0x7f0d0036
            public const int normal = 2131558454;
            
            // aapt resource value: 0x7f0d00cd
            public const int notification_background = 2131558605;
            
            // aapt resource value: 0x7f0d00c7
            public const int notification_main_column = 2131558599;
            
            // aapt resource value: 0x7f0d00c6
            public const int notification_main_column_container = 2131558598;
            
            // aapt resource value: 0x7f0d002e
            public const int parallax = 2131558446;
            
            // aapt resource value: 0x7f0d0065
            public const int parentPanel = 2131558501;
            
            // aapt resource value: 0x7f0d000e
            public const int parent_matrix = 2131558414;
            
            // aapt resource value: 0x7f0d002f
            public const int pin = 2131558447;
            
            // aapt resource value: 0x7f0d00d1
            public const int preview_activity_fragment_layout = 2131558609;
            
            // aapt resource value: 0x7f0d00d5
            public const int preview_image_fragment_error_view_layout = 2131558613;
            
            // aapt resource value: 0x7f0d00d8
            public const int preview_image_fragment_image_view = 2131558616;
            
            // aapt resource value: 0x7f0d00d7
            public const int preview_image_fragment_image_view_layout = 2131558615;
            
            // aapt resource value: 0x7f0d00d4
            public const int preview_image_fragment_last_updated = 2131558612;
            
            // aapt resource value: 0x7f0d00d6
            public const int preview_image_fragment_loading_view_layout = 2131558614;
            
            // aapt resource value: 0x7f0d00d3
            public const int preview_image_fragment_title = 2131558611;
            
            // aapt resource value: 0x7f0d00d9
            public const int preview_sheet_fragment = 2131558617;
            
            // aapt resource value: 0x7f0d00d2
            public const int preview_view_pager = 2131558610;
            
            // aapt resource value: 0x7f0d00da
            public const int preview_workbook_fragment = 2131558618;
            
            // aapt resource value: 0x7f0d0008
            public const int progress_circular = 2131558408;
            
            // aapt resource value: 0x7f0d0009
            public const int progress_horizontal = 2131558409;
            
            // aapt resource value: 0x7f0d0075
            public const int radio = 2131558517;
            
            // aapt resource value: 0x7f0d002a
            public const int right = 2131558442;
            
            // aapt resource value: 0x7f0d00cc
            public const int right_icon = 2131558604;
            
            // aapt resource value: 0x7f0d00c8
            public const int right_side = 2131558600;
            
            // aapt resource value: 0x7f0d000f
            public const int save_image_matrix = 2131558415;
            
            // aapt resource value: 0x7f0d0010
            public const int save_non_transition_alpha = 2131558416;
            
            // aapt resource value: 0x7f0d0011
            public const int save_scale_type = 2131558417;
            
            // aapt resource value: 0x7f0d003a
            public const int screen = 2131558458;
            
            // aapt resource value: 0x7f0d0020
            public const int scroll = 2131558432;
            
            // aapt resource value: 0x7f0d006b
            public const int scrollIndicatorDown = 2131558507;
            
            // aapt resource value: 0x7f0d0067
            public const int scrollIndicatorUp = 2131558503;
            
            // aapt resource value: 0x7f0d0068
            public const int scrollView = 2131558504;
            
            // aapt resource value: 0x7f0d0038
            public const int scrollable = 2131558456;
            
            // aapt resource value: 0x7f0d0080
            public const int search_badge = 2131558528;
            
            // aapt resource value: 0x7f0d007f
            public const int search_bar = 2131558527;
            
            // aapt resource value: 0x7f0d00db
            public const int search_bar_text = 2131558619;
            
            // aapt resource value: 0x7f0d0081
            public const int search_button = 2131558529;
            
            // aapt resource value: 0x7f0d0086
            public const int search_close_btn = 2131558534;
            
            // aapt resource value: 0x7f0d0082
            public const int search_edit_frame = 2131558530;
            
            // aapt resource value: 0x7f0d0088
            public const int search_go_btn = 2131558536;
            
            // aapt resource value: 0x7f0d0083
            public const int search_mag_icon = 2131558531;
            
            // aapt resource value: 0x7f0d00dc
            public const int search_overlay_button = 2131558620;
            
            // aapt resource value: 0x7f0d0084
            public const int search_plate = 2131558532;
            
            // aapt resource value: 0x7f0d0085
            public const int search_src_text = 2131558533;
            
            // aapt resource value: 0x7f0d0089
            public const int search_voice_btn = 2131558537;
            
            // aapt resource value: 0x7f0d008a
            public const int select_dialog_listview = 2131558538;
            
            // aapt resource value: 0x7f0d00dd
            public const int settings_activity_preferences_fragment = 2131558621;
            
            // aapt resource value: 0x7f0d00de
            public const int sheet_navigator_activity_main_content = 2131558622;
            
            // aapt resource value: 0x7f0d00e1
            public const int sheet_navigator_item_favoriteStatusView = 2131558625;
            
            // aapt resource value: 0x7f0d00e4
            public const int sheet_navigator_item_modified_date = 2131558628;
            
            // aapt resource value: 0x7f0d00e5
            public const int sheet_navigator_item_project = 2131558629;
            
            // aapt resource value: 0x7f0d00df
            public const int sheet_navigator_item_root_view = 2131558623;
            
            // aapt resource value: 0x7f0d00e6
            public const int sheet_navigator_item_sheet_description = 2131558630;
            
            // aapt resource value: 0x7f0d00e2
            public const int sheet_navigator_item_sheet_name = 2131558626;
            
            // aapt resource value: 0x7f0d00e3
            public const int sheet_navigator_item_sheet_owner = 2131558627;
            
            // aapt resource value: 0x7f0d00e0
            public const int sheet_navigator_item_thumbnail = 2131558624;
            
            // aapt resource value: 0x7f0d00e8
            public const int sheet_navigator_loader_progressBar = 2131558632;
            
            // aapt resource value: 0x7f0d00e7
            public const int sheet_navigator_loader_root_view = 2131558631;
            
            // aapt resource value: 0x7f0d00e9
            public const int sheet_navigator_tabs = 2131558633;
            
            // aapt resource value: 0x7f0d00ea
            public const int sheet_selector_item_favoriteStatusView = 2131558634;
            
            // aapt resource value: 0x7f0d00eb
            public const int sheet_selector_item_sheet_name = 2131558635;
            
            // aapt resource value: 0x7f0d0074
            public const int shortcut = 2131558516;
            
            // aapt resource value: 0x7f0d0042
            public const int showCustom = 2131558466;
            
            // aapt resource value: 0x7f0d0043
            public const int showHome = 2131558467;
            
            // aapt resource value: 0x7f0d0044
            public const int showTitle = 2131558468;
            
            // aapt resource value: 0x7f0d00ed
            public const int show_hide_password_button = 2131558637;
            
            // aapt resource value: 0x7f0d00ec
            public const int show_hide_password_edit_text = 2131558636;
            
            // aapt resource value: 0x7f0d00ee
            public const int sign_in_activity_fragment_layout = 2131558638;
            
            // aapt resource value: 0x7f0d00ef
            public const int sign_in_activity_progress_root = 2131558639;
            
            // aapt resource value: 0x7f0d00f0
            public const int sign_in_activity_progressbar = 2131558640;
            
            // aapt resource value: 0x7f0d00f7
            public const int sign_in_choose_server_fragment_clear_text_view = 2131558647;
            
            // aapt resource value: 0x7f0d00f6
            public const int sign_in_choose_server_fragment_connect = 2131558646;
            
            // aapt resource value: 0x7f0d00f3
            public const int sign_in_choose_server_fragment_inner_relative_layout = 2131558643;
            
            // aapt resource value: 0x7f0d00f4
            public const int sign_in_choose_server_fragment_linearlayout = 2131558644;
            
            // aapt resource value: 0x7f0d00f2
            public const int sign_in_choose_server_fragment_outer_relative_layout = 2131558642;
            
            // aapt resource value: 0x7f0d00f9
            public const int sign_in_choose_server_fragment_progressbar = 2131558649;
            
            // aapt resource value: 0x7f0d00f8
            public const int sign_in_choose_server_fragment_recents_list = 2131558648;
            
            // aapt resource value: 0x7f0d00f1
            public const int sign_in_choose_server_fragment_root_scrollview = 2131558641;
            
            // aapt resource value: 0x7f0d00f5
            public const int sign_in_choose_server_fragment_server_name = 2131558645;
            
            // aapt resource value: 0x7f0d00fa
            public const int sign_in_choose_server_list_item = 2131558650;
            
            // aapt resource value: 0x7f0d00fb
            public const int sign_in_choose_site_fragment_back_icon = 2131558651;
            
            // aapt resource value: 0x7f0d00fc
            public const int sign_in_choose_site_fragment_title = 2131558652;
            
            // aapt resource value: 0x7f0d00fd
            public const int sign_in_choose_site_item_name = 2131558653;
            
            // aapt resource value: 0x7f0d00fe
            public const int sign_in_choose_site_item_progress = 2131558654;
            
            // aapt resource value: 0x7f0d0101
            public const int sign_in_local_auth_fragment_back_icon = 2131558657;
            
            // aapt resource value: 0x7f0d0107
            public const int sign_in_local_auth_fragment_lock_icon_text = 2131558663;
            
            // aapt resource value: 0x7f0d0104
            public const int sign_in_local_auth_fragment_password = 2131558660;
            
            // aapt resource value: 0x7f0d00ff
            public const int sign_in_local_auth_fragment_progressbar = 2131558655;
            
            // aapt resource value: 0x7f0d0106
            public const int sign_in_local_auth_fragment_remember_me_switch = 2131558662;
            
            // aapt resource value: 0x7f0d0100
            public const int sign_in_local_auth_fragment_scrollview = 2131558656;
            
            // aapt resource value: 0x7f0d0105
            public const int sign_in_local_auth_fragment_sign_in = 2131558661;
            
            // aapt resource value: 0x7f0d0102
            public const int sign_in_local_auth_fragment_title = 2131558658;
            
            // aapt resource value: 0x7f0d0103
            public const int sign_in_local_auth_fragment_username = 2131558659;
            
            // aapt resource value: 0x7f0d0128
            public const int sign_in_menu_help = 2131558696;
            
            // aapt resource value: 0x7f0d0129
            public const int sign_in_menu_send_feedback = 2131558697;
            
            // aapt resource value: 0x7f0d012a
            public const int sign_in_menu_settings = 2131558698;
            
            // aapt resource value: 0x7f0d012b
            public const int settings_analytics = 2131558699;
            
            // aapt resource value: 0x7f0d012c
            public const int settings_finger_tips = 2131558700;
            
            // aapt resource value: 0x7f0d012d
            public const int settings_customer_support = 2131558701;
            
            // aapt resource value: 0x7f0d012e
            public const int settings_web_auth = 2131558702;
            
            // aapt resource value: 0x7f0d00a5
            public const int smallLabel = 2131558565;
            
            // aapt resource value: 0x7f0d00ac
            public const int snackbar_action = 2131558572;
            
            // aapt resource value: 0x7f0d00ab
            public const int snackbar_text = 2131558571;
            
            // aapt resource value: 0x7f0d0021
            public const int snap = 2131558433;
            
            // aapt resource value: 0x7f0d0064
            public const int spacer = 2131558500;
            
            // aapt resource value: 0x7f0d000a
            public const int split_action_bar = 2131558410;
            
            // aapt resource value: 0x7f0d003b
            public const int src_atop = 2131558459;
            
            // aapt resource value: 0x7f0d003c
            public const int src_in = 2131558460;
            
            // aapt resource value: 0x7f0d003d
            public const int src_over = 2131558461;
            
            // aapt resource value: 0x7f0d002b
            public const int start = 2131558443;
            
            // aapt resource value: 0x7f0d00c3
            public const int status_bar_latest_event_content = 2131558595;
            
            // aapt resource value: 0x7f0d0076
            public const int submenuarrow = 2131558518;
            
            // aapt resource value: 0x7f0d0087
            public const int submit_area = 2131558535;
            
            // aapt resource value: 0x7f0d003f
            public const int tabMode = 2131558463;
            
            // aapt resource value: 0x7f0d0019
            public const int text = 2131558425;
            
            // aapt resource value: 0x7f0d001a
            public const int text2 = 2131558426;
            
            // aapt resource value: 0x7f0d006a
            public const int textSpacerNoButtons = 2131558506;
            
            // aapt resource value: 0x7f0d0069
            public const int textSpacerNoTitle = 2131558505;
            
            // aapt resource value: 0x7f0d00b2
            public const int text_input_password_toggle = 2131558578;
            
            // aapt resource value: 0x7f0d0000
            public const int textinput_counter = 2131558400;
            
            // aapt resource value: 0x7f0d0001
            public const int textinput_error = 2131558401;
            
            // aapt resource value: 0x7f0d00c9
            public const int time = 2131558601;
            
            // aapt resource value: 0x7f0d001b
            public const int title = 2131558427;
            
            // aapt resource value: 0x7f0d0071
            public const int titleDividerNoCustom = 2131558513;
            
            // aapt resource value: 0x7f0d006f
            public const int title_template = 2131558511;
            
            // aapt resource value: 0x7f0d0108
            public const int toolbar = 2131558664;
            
            // aapt resource value: 0x7f0d002c
            public const int top = 2131558444;
            
            // aapt resource value: 0x7f0d006e
            public const int topPanel = 2131558510;
            
            // aapt resource value: 0x7f0d00a9
            public const int touch_outside = 2131558569;
            
            // aapt resource value: 0x7f0d0012
            public const int transition_current_scene = 2131558418;
            
            // aapt resource value: 0x7f0d0013
            public const int transition_layout_save = 2131558419;
            
            // aapt resource value: 0x7f0d0014
            public const int transition_position = 2131558420;
            
            // aapt resource value: 0x7f0d0015
            public const int transition_scene_layoutid_cache = 2131558421;
            
            // aapt resource value: 0x7f0d0016
            public const int transition_transform = 2131558422;
            
            // aapt resource value: 0x7f0d0047
            public const int uniform = 2131558471;
            
            // aapt resource value: 0x7f0d000b
            public const int up = 2131558411;
            
            // aapt resource value: 0x7f0d0045
            public const int useLogo = 2131558469;
            
            // aapt resource value: 0x7f0d010b
            public const int user_item_display_name = 2131558667;
            
            // aapt resource value: 0x7f0d010a
            public const int user_item_user_image = 2131558666;
            
            // aapt resource value: 0x7f0d0002
            public const int view_offset_helper = 2131558402;
            
            // aapt resource value: 0x7f0d0118
            public const int visible = 2131558680;
            
            // aapt resource value: 0x7f0d0055
            public const int withText = 2131558485;
            
            // aapt resource value: 0x7f0d0048
            public const int wrap_content = 2131558472;
            
            static Id() {
                global::Android.Runtime.ResourceIdManager.UpdateIdValues();
            }
            
            private Id() {
            }
        }
        
        /// <summary>Helper class that provides easy access to compiler-generated static resources.</summary>
        public partial class Integer {
            
            // aapt resource value: 0x7f0b0005
            public const int abc_config_activityDefaultDur = 2131427333;
            
            // aapt resource value: 0x7f0b0006
            public const int abc_config_activityShortDur = 2131427334;
            
            // aapt resource value: 0x7f0b0001
            public const int app_bar_elevation_anim_duration = 2131427329;
            
            // aapt resource value: 0x7f0b0002
            public const int bottom_sheet_slide_duration = 2131427330;
            
            // aapt resource value: 0x7f0b0007
            public const int cancel_button_image_alpha = 2131427335;
            
            // aapt resource value: 0x7f0b0008
            public const int config_tooltipAnimTime = 2131427336;
            
            // aapt resource value: 0x7f0b0000
            public const int design_snackbar_text_max_lines = 2131427328;
            
            // aapt resource value: 0x7f0b000a
            public const int grid_cell_columns = 2131427338;
            
            // aapt resource value: 0x7f0b000b
            public const int SheetNavigatorGridItemsPerRow = 2131427339;
            
            // aapt resource value: 0x7f0b0003
            public const int hide_password_duration = 2131427331;
            
            // aapt resource value: 0x7f0b0004
            public const int show_password_duration = 2131427332;
            
            // aapt resource value: 0x7f0b0009
            public const int status_bar_notification_info_maxnum = 2131427337;
            
            static Integer() {
                global::Android.Runtime.ResourceIdManager.UpdateIdValues();
            }
            
            private Integer() {
            }
        }
        
        /// <summary>Helper class that provides easy access to compiler-generated static resources.</summary>
        public partial class Layout {
            
            // aapt resource value: 0x7f040000
            public const int abc_action_bar_title_item = 2130968576;
            
            // aapt resource value: 0x7f040001
            public const int abc_action_bar_up_container = 2130968577;
            
            // aapt resource value: 0x7f040002
            public const int abc_action_bar_view_list_nav_layout = 2130968578;
            
            // aapt resource value: 0x7f040003
            public const int abc_action_menu_item_layout = 2130968579;
            
            // aapt resource value: 0x7f040004
            public const int abc_action_menu_layout = 2130968580;
            
            // aapt resource value: 0x7f040005
            public const int abc_action_mode_bar = 2130968581;
            
            // aapt resource value: 0x7f040006
            public const int abc_action_mode_close_item_material = 2130968582;
            
            // aapt resource value: 0x7f040007
            public const int abc_activity_chooser_view = 2130968583;
            
            // aapt resource value: 0x7f040008
            public const int abc_activity_chooser_view_list_item = 2130968584;
            
            // aapt resource value: 0x7f040009
            public const int abc_alert_dialog_button_bar_material = 2130968585;
            
            // aapt resource value: 0x7f04000a
            public const int abc_alert_dialog_material = 2130968586;
            
            // aapt resource value: 0x7f04000b
            public const int abc_alert_dialog_title_material = 2130968587;
            
            // aapt resource value: 0x7f04000c
            public const int abc_dialog_title_material = 2130968588;
            
            // aapt resource value: 0x7f04000d
            public const int abc_expanded_menu_layout = 2130968589;
            
            // aapt resource value: 0x7f04000e
            public const int abc_list_menu_item_checkbox = 2130968590;
            
            // aapt resource value: 0x7f04000f
            public const int abc_list_menu_item_icon = 2130968591;
            
            // aapt resource value: 0x7f040010
            public const int abc_list_menu_item_layout = 2130968592;
            
            // aapt resource value: 0x7f040011
            public const int abc_list_menu_item_radio = 2130968593;
            
            // aapt resource value: 0x7f040012
            public const int abc_popup_menu_header_item_layout = 2130968594;
            
            // aapt resource value: 0x7f040013
            public const int abc_popup_menu_item_layout = 2130968595;
            
            // aapt resource value: 0x7f040014
            public const int abc_screen_content_include = 2130968596;
            
            // aapt resource value: 0x7f040015
            public const int abc_screen_simple = 2130968597;
            
            // aapt resource value: 0x7f040016
            public const int abc_screen_simple_overlay_action_mode = 2130968598;
            
            // aapt resource value: 0x7f040017
            public const int abc_screen_toolbar = 2130968599;
            
            // aapt resource value: 0x7f040018
            public const int abc_search_dropdown_item_icons_2line = 2130968600;
            
            // aapt resource value: 0x7f040019
            public const int abc_search_view = 2130968601;
            
            // aapt resource value: 0x7f04001a
            public const int abc_select_dialog_material = 2130968602;
            
            // aapt resource value: 0x7f04001b
            public const int comment_item = 2130968603;
            
            // aapt resource value: 0x7f04001c
            public const int comments_fragment = 2130968604;
            
            // aapt resource value: 0x7f04001d
            public const int comments_snapshot_fragment = 2130968605;
            
            // aapt resource value: 0x7f04001e
            public const int coordinator_layout = 2130968606;
            
            // aapt resource value: 0x7f04001f
            public const int custom_menu = 2130968607;
            
            // aapt resource value: 0x7f040020
            public const int custom_menu_item = 2130968608;
            
            // aapt resource value: 0x7f040021
            public const int design_bottom_navigation_item = 2130968609;
            
            // aapt resource value: 0x7f040022
            public const int design_bottom_sheet_dialog = 2130968610;
            
            // aapt resource value: 0x7f040023
            public const int design_layout_snackbar = 2130968611;
            
            // aapt resource value: 0x7f040024
            public const int design_layout_snackbar_include = 2130968612;
            
            // aapt resource value: 0x7f040025
            public const int design_layout_tab_icon = 2130968613;
            
            // aapt resource value: 0x7f040026
            public const int design_layout_tab_text = 2130968614;
            
            // aapt resource value: 0x7f040027
            public const int design_menu_item_action_area = 2130968615;
            
            // aapt resource value: 0x7f040028
            public const int design_navigation_item = 2130968616;
            
            // aapt resource value: 0x7f040029
            public const int design_navigation_item_header = 2130968617;
            
            // aapt resource value: 0x7f04002a
            public const int design_navigation_item_separator = 2130968618;
            
            // aapt resource value: 0x7f04002b
            public const int design_navigation_item_subheader = 2130968619;
            
            // aapt resource value: 0x7f04002c
            public const int design_navigation_menu = 2130968620;
            
            // aapt resource value: 0x7f04002d
            public const int design_navigation_menu_item = 2130968621;
            
            // aapt resource value: 0x7f04002e
            public const int design_text_input_password_icon = 2130968622;
            
            // aapt resource value: 0x7f04002f
            public const int error_view = 2130968623;
            
            // aapt resource value: 0x7f040030
            public const int error_view_fragment = 2130968624;
            
            // aapt resource value: 0x7f040031
            public const int interactive_activity = 2130968625;
            
            // aapt resource value: 0x7f040032
            public const int launcher_activity = 2130968626;
            
            // aapt resource value: 0x7f040033
            public const int loader = 2130968627;
            
            // aapt resource value: 0x7f040034
            public const int navigation_drawer = 2130968628;
            
            // aapt resource value: 0x7f040035
            public const int navigation_drawer_header = 2130968629;
            
            // aapt resource value: 0x7f040036
            public const int notification_action = 2130968630;
            
            // aapt resource value: 0x7f040037
            public const int notification_action_tombstone = 2130968631;
            
            // aapt resource value: 0x7f040038
            public const int notification_media_action = 2130968632;
            
            // aapt resource value: 0x7f040039
            public const int notification_media_cancel_action = 2130968633;
            
            // aapt resource value: 0x7f04003a
            public const int notification_template_big_media = 2130968634;
            
            // aapt resource value: 0x7f04003b
            public const int notification_template_big_media_custom = 2130968635;
            
            // aapt resource value: 0x7f04003c
            public const int notification_template_big_media_narrow = 2130968636;
            
            // aapt resource value: 0x7f04003d
            public const int notification_template_big_media_narrow_custom = 2130968637;
            
            // aapt resource value: 0x7f04003e
            public const int notification_template_custom_big = 2130968638;
            
            // aapt resource value: 0x7f04003f
            public const int notification_template_icon_group = 2130968639;
            
            // aapt resource value: 0x7f040040
            public const int notification_template_lines_media = 2130968640;
            
            // aapt resource value: 0x7f040041
            public const int notification_template_media = 2130968641;
            
            // aapt resource value: 0x7f040042
            public const int notification_template_media_custom = 2130968642;
            
            // aapt resource value: 0x7f040043
            public const int notification_template_part_chronometer = 2130968643;
            
            // aapt resource value: 0x7f040044
            public const int notification_template_part_time = 2130968644;
            
            // aapt resource value: 0x7f040045
            public const int preferences = 2130968645;
            
            // aapt resource value: 0x7f040046
            public const int preferences_internal = 2130968646;
            
            // aapt resource value: 0x7f040047
            public const int preview_activity = 2130968647;
            
            // aapt resource value: 0x7f040048
            public const int preview_fragment = 2130968648;
            
            // aapt resource value: 0x7f040049
            public const int preview_image_fragment = 2130968649;
            
            // aapt resource value: 0x7f04004a
            public const int preview_sheet_fragment = 2130968650;
            
            // aapt resource value: 0x7f04004b
            public const int preview_workbook_fragment = 2130968651;
            
            // aapt resource value: 0x7f04004c
            public const int search_bar = 2130968652;
            
            // aapt resource value: 0x7f04004d
            public const int search_overlay_fragment = 2130968653;
            
            // aapt resource value: 0x7f04004e
            public const int select_dialog_item_material = 2130968654;
            
            // aapt resource value: 0x7f04004f
            public const int select_dialog_multichoice_material = 2130968655;
            
            // aapt resource value: 0x7f040050
            public const int select_dialog_singlechoice_material = 2130968656;
            
            // aapt resource value: 0x7f040051
            public const int settings_activity = 2130968657;
            
            // aapt resource value: 0x7f040052
            public const int sheet_navigator_activity = 2130968658;
            
            // aapt resource value: 0x7f040053
            public const int sheet_navigator_item = 2130968659;
            
            // aapt resource value: 0x7f040054
            public const int sheet_navigator_next_page_loader = 2130968660;
            
            // aapt resource value: 0x7f040055
            public const int sheet_navigator_tabs = 2130968661;
            
            // aapt resource value: 0x7f040056
            public const int sheet_selector_item = 2130968662;
            
            // aapt resource value: 0x7f040057
            public const int show_hide_password = 2130968663;
            
            // aapt resource value: 0x7f040058
            public const int sign_in_activity = 2130968664;
            
            // aapt resource value: 0x7f040059
            public const int sign_in_choose_server_fragment = 2130968665;
            
            // aapt resource value: 0x7f04005a
            public const int sign_in_choose_server_list_item = 2130968666;
            
            // aapt resource value: 0x7f04005b
            public const int sign_in_choose_site_fragment = 2130968667;
            
            // aapt resource value: 0x7f04005c
            public const int sign_in_choose_site_list_item = 2130968668;
            
            // aapt resource value: 0x7f04005d
            public const int sign_in_local_auth_fragment = 2130968669;
            
            // aapt resource value: 0x7f04005e
            public const int support_simple_spinner_dropdown_item = 2130968670;
            
            // aapt resource value: 0x7f04005f
            public const int toolbar = 2130968671;
            
            // aapt resource value: 0x7f040060
            public const int tooltip = 2130968672;
            
            // aapt resource value: 0x7f040061
            public const int user_item = 2130968673;
            
            static Layout() {
                global::Android.Runtime.ResourceIdManager.UpdateIdValues();
            }
            
            private Layout() {
            }
        }
        
        /// <summary>Helper class that provides easy access to compiler-generated static resources.</summary>
        public partial class Menu {
            
            // aapt resource value: 0x7f0f0000
            public const int app_menu = 2131689472;
            
            // aapt resource value: 0x7f0f0001
            public const int authoring_menu = 2131689473;
            
            // aapt resource value: 0x7f0f0002
            public const int comment_retry_menu = 2131689474;
            
            // aapt resource value: 0x7f0f0003
            public const int interactive_menu = 2131689475;
            
            // aapt resource value: 0x7f0f0004
            public const int interactive_native_toolbar_menu = 2131689476;
            
            // aapt resource value: 0x7f0f0005
            public const int preview_image_menu = 2131689477;
            
            // aapt resource value: 0x7f0f0006
            public const int sheet_navigator_menu = 2131689478;
            
            // aapt resource value: 0x7f0f0007
            public const int sign_in_menu = 2131689479;
            
            static Menu() {
                global::Android.Runtime.ResourceIdManager.UpdateIdValues();
            }
            
            private Menu() {
            }
        }
        
        /// <summary>Helper class that provides easy access to compiler-generated static resources.</summary>
        public partial class Mipmap {
            
            // aapt resource value: 0x7f030000
            public const int betaIcon = 2130903040;
            
            // aapt resource value: 0x7f030001
            public const int Icon = 2130903041;
            
            // aapt resource value: 0x7f030002
            public const int nextIcon = 2130903042;
            
            static Mipmap() {
                global::Android.Runtime.ResourceIdManager.UpdateIdValues();
            }
            
            private Mipmap() {
            }
        }
        
        /// <summary>Helper class that provides easy access to compiler-generated static resources.</summary>
        public partial class String {
            
            // aapt resource value: 0x7f08002b
            public const int ApplicationName = 2131230763;
            
            // aapt resource value: 0x7f08002a
            public const int Hello = 2131230762;
            
            // aapt resource value: 0x7f080009
            public const int abc_action_bar_home_description = 2131230729;
            
            // aapt resource value: 0x7f08000a
            public const int abc_action_bar_home_description_format = 2131230730;
            
            // aapt resource value: 0x7f08000b
            public const int abc_action_bar_home_subtitle_description_format = 2131230731;
            
            // aapt resource value: 0x7f08000c
            public const int abc_action_bar_up_description = 2131230732;
            
            // aapt resource value: 0x7f08000d
            public const int abc_action_menu_overflow_description = 2131230733;
            
            // aapt resource value: 0x7f08000e
            public const int abc_action_mode_done = 2131230734;
            
            // aapt resource value: 0x7f08000f
            public const int abc_activity_chooser_view_see_all = 2131230735;
            
            // aapt resource value: 0x7f080010
            public const int abc_activitychooserview_choose_application = 2131230736;
            
            // aapt resource value: 0x7f080011
            public const int abc_capital_off = 2131230737;
            
            // aapt resource value: 0x7f080012
            public const int abc_capital_on = 2131230738;
            
            // aapt resource value: 0x7f08001e
            public const int abc_font_family_body_1_material = 2131230750;
            
            // aapt resource value: 0x7f08001f
            public const int abc_font_family_body_2_material = 2131230751;
            
            // aapt resource value: 0x7f080020
            public const int abc_font_family_button_material = 2131230752;
            
            // aapt resource value: 0x7f080021
            public const int abc_font_family_caption_material = 2131230753;
            
            // aapt resource value: 0x7f080022
            public const int abc_font_family_display_1_material = 2131230754;
            
            // aapt resource value: 0x7f080023
            public const int abc_font_family_display_2_material = 2131230755;
            
            // aapt resource value: 0x7f080024
            public const int abc_font_family_display_3_material = 2131230756;
            
            // aapt resource value: 0x7f080025
            public const int abc_font_family_display_4_material = 2131230757;
            
            // aapt resource value: 0x7f080026
            public const int abc_font_family_headline_material = 2131230758;
            
            // aapt resource value: 0x7f080027
            public const int abc_font_family_menu_material = 2131230759;
            
            // aapt resource value: 0x7f080028
            public const int abc_font_family_subhead_material = 2131230760;
            
            // aapt resource value: 0x7f080029
            public const int abc_font_family_title_material = 2131230761;
            
            // aapt resource value: 0x7f080013
            public const int abc_search_hint = 2131230739;
            
            // aapt resource value: 0x7f080014
            public const int abc_searchview_description_clear = 2131230740;
            
            // aapt resource value: 0x7f080015
            public const int abc_searchview_description_query = 2131230741;
            
            // aapt resource value: 0x7f080016
            public const int abc_searchview_description_search = 2131230742;
            
            // aapt resource value: 0x7f080017
            public const int abc_searchview_description_submit = 2131230743;
            
            // aapt resource value: 0x7f080018
            public const int abc_searchview_description_voice = 2131230744;
            
            // aapt resource value: 0x7f080019
            public const int abc_shareactionprovider_share_with = 2131230745;
            
            // aapt resource value: 0x7f08001a
            public const int abc_shareactionprovider_share_with_application = 2131230746;
            
            // aapt resource value: 0x7f08001b
            public const int abc_toolbar_collapse_description = 2131230747;
            
            // aapt resource value: 0x7f080061
            public const int all = 2131230817;
            
            // aapt resource value: 0x7f080069
            public const int app_name = 2131230825;
            
            // aapt resource value: 0x7f08006a
            public const int app_name_beta = 2131230826;
            
            // aapt resource value: 0x7f08006c
            public const int app_name_debug = 2131230828;
            
            // aapt resource value: 0x7f08006b
            public const int app_name_next = 2131230827;
            
            // aapt resource value: 0x7f080001
            public const int appbar_scrolling_view_behavior = 2131230721;
            
            // aapt resource value: 0x7f080002
            public const int bottom_sheet_behavior = 2131230722;
            
            // aapt resource value: 0x7f080003
            public const int character_counter_pattern = 2131230723;
            
            // aapt resource value: 0x7f08004e
            public const int clear = 2131230798;
            
            // aapt resource value: 0x7f080042
            public const int connect = 2131230786;
            
            // aapt resource value: 0x7f080043
            public const int connect_to_server = 2131230787;
            
            // aapt resource value: 0x7f08005e
            public const int customer_support_alert_message = 2131230814;
            
            // aapt resource value: 0x7f08006f
            public const int debug_view = 2131230831;
            
            // aapt resource value: 0x7f080068
            public const int delete = 2131230824;
            
            // aapt resource value: 0x7f08005d
            public const int email_chooser = 2131230813;
            
            // aapt resource value: 0x7f080075
            public const int enable_android_http_client = 2131230837;
            
            // aapt resource value: 0x7f080071
            public const int enable_authoring = 2131230833;
            
            // aapt resource value: 0x7f08007c
            public const int enable_cached_webview = 2131230844;
            
            // aapt resource value: 0x7f08007d
            public const int actions = 2131230845;
            
            // aapt resource value: 0x7f08007b
            public const int enable_commenting_delete = 2131230843;
            
            // aapt resource value: 0x7f08007a
            public const int enable_commenting_mentions = 2131230842;
            
            // aapt resource value: 0x7f080079
            public const int enable_commenting_mock_data = 2131230841;
            
            // aapt resource value: 0x7f080073
            public const int enable_foreground_oauth = 2131230835;
            
            // aapt resource value: 0x7f080074
            public const int enable_offline_interactivity = 2131230836;
            
            // aapt resource value: 0x7f080078
            public const int enable_updated_web_api = 2131230840;
            
            // aapt resource value: 0x7f08005f
            public const int favorites = 2131230815;
            
            // aapt resource value: 0x7f08004d
            public const int gallery_button = 2131230797;
            
            // aapt resource value: 0x7f080051
            public const int help = 2131230801;
            
            // aapt resource value: 0x7f08004f
            public const int hide = 2131230799;
            
            // aapt resource value: 0x7f080070
            public const int hide_toolbar_on_swipe = 2131230832;
            
            // aapt resource value: 0x7f080059
            public const int improve_seldavex_mobile = 2131230809;
            
            // aapt resource value: 0x7f08005a
            public const int improve_seldavex_mobile_subtext = 2131230810;
            
            // aapt resource value: 0x7f08006d
            public const int internal_settings = 2131230829;
            
            // aapt resource value: 0x7f080000
            public const int library_name = 2131230720;
            
            // aapt resource value: 0x7f080040
            public const int liveview = 2131230784;
            
            // aapt resource value: 0x7f08004a
            public const int lock_icon_text_https = 2131230794;
            
            // aapt resource value: 0x7f08002c
            public const int menu_comments = 2131230764;
            
            // aapt resource value: 0x7f080033
            public const int menu_custom_overflow = 2131230771;
            
            // aapt resource value: 0x7f080037
            public const int menu_custom_views = 2131230775;
            
            // aapt resource value: 0x7f080038
            public const int menu_data_alert = 2131230776;
            
            // aapt resource value: 0x7f08003d
            public const int menu_download = 2131230781;
            
            // aapt resource value: 0x7f08002d
            public const int menu_edit = 2131230765;
            
            // aapt resource value: 0x7f08003a
            public const int menu_pause_data_updates = 2131230778;
            
            // aapt resource value: 0x7f08003e
            public const int menu_performance = 2131230782;
            
            // aapt resource value: 0x7f080035
            public const int menu_redo = 2131230773;
            
            // aapt resource value: 0x7f08002e
            public const int menu_refresh = 2131230766;
            
            // aapt resource value: 0x7f080039
            public const int menu_refresh_data = 2131230777;
            
            // aapt resource value: 0x7f08002f
            public const int menu_reload_view = 2131230767;
            
            // aapt resource value: 0x7f08003b
            public const int menu_resume_data_updates = 2131230779;
            
            // aapt resource value: 0x7f080030
            public const int menu_revert = 2131230768;
            
            // aapt resource value: 0x7f080031
            public const int menu_save = 2131230769;
            
            // aapt resource value: 0x7f080036
            public const int menu_share = 2131230774;
            
            // aapt resource value: 0x7f080032
            public const int menu_sheets = 2131230770;
            
            // aapt resource value: 0x7f08003c
            public const int menu_subscribe = 2131230780;
            
            // aapt resource value: 0x7f080034
            public const int menu_undo = 2131230772;
            
            // aapt resource value: 0x7f080062
            public const int new_comment_hint = 2131230818;
            
            // aapt resource value: 0x7f080065
            public const int no_comments_details = 2131230821;
            
            // aapt resource value: 0x7f080064
            public const int no_comments_title = 2131230820;
            
            // aapt resource value: 0x7f080054
            public const int openhelp = 2131230804;
            
            // aapt resource value: 0x7f080047
            public const int password = 2131230791;
            
            // aapt resource value: 0x7f080004
            public const int password_toggle_content_description = 2131230724;
            
            // aapt resource value: 0x7f080005
            public const int path_password_eye = 2131230725;
            
            // aapt resource value: 0x7f080006
            public const int path_password_eye_mask_strike_through = 2131230726;
            
            // aapt resource value: 0x7f080007
            public const int path_password_eye_mask_visible = 2131230727;
            
            // aapt resource value: 0x7f080008
            public const int path_password_strike_through = 2131230728;
            
            // aapt resource value: 0x7f080063
            public const int post = 2131230819;
            
            // aapt resource value: 0x7f080058
            public const int product_version = 2131230808;
            
            // aapt resource value: 0x7f080049
            public const int quick_connect = 2131230793;
            
            // aapt resource value: 0x7f080060
            public const int recents = 2131230816;
            
            // aapt resource value: 0x7f08004c
            public const int remember_me = 2131230796;
            
            // aapt resource value: 0x7f080076
            public const int restart_required_note = 2131230838;
            
            // aapt resource value: 0x7f080067
            public const int retry = 2131230823;
            
            // aapt resource value: 0x7f08001c
            public const int search_menu_title = 2131230748;
            
            // aapt resource value: 0x7f080045
            public const int select_a_site = 2131230789;
            
            // aapt resource value: 0x7f080055
            public const int send_feedback = 2131230805;
            
            // aapt resource value: 0x7f08005b
            public const int send_support_logs = 2131230811;
            
            // aapt resource value: 0x7f08005c
            public const int send_support_logs_subtext = 2131230812;
            
            // aapt resource value: 0x7f080041
            public const int server_name = 2131230785;
            
            // aapt resource value: 0x7f080053
            public const int settings = 2131230803;
            
            // aapt resource value: 0x7f080050
            public const int show = 2131230800;
            
            // aapt resource value: 0x7f080048
            public const int sign_in = 2131230792;
            
            // aapt resource value: 0x7f080044
            public const int sign_in_to = 2131230788;
            
            // aapt resource value: 0x7f080052
            public const int signout = 2131230802;
            
            // aapt resource value: 0x7f080077
            public const int signout_restart_required_note = 2131230839;
            
            // aapt resource value: 0x7f08003f
            public const int snapshot = 2131230783;
            
            // aapt resource value: 0x7f08001d
            public const int status_bar_notification_info_overflow = 2131230749;
            
            // aapt resource value: 0x7f080056
            public const int switch_site = 2131230806;
            
            // aapt resource value: 0x7f08004b
            public const int seldavex_online = 2131230795;
            
            // aapt resource value: 0x7f080057
            public const int seldavex_settings = 2131230807;
            
            // aapt resource value: 0x7f080072
            public const int tablet_only = 2131230834;
            
            // aapt resource value: 0x7f080066
            public const int tap_to_retry_button = 2131230822;
            
            // aapt resource value: 0x7f08006e
            public const int url_parameters = 2131230830;
            
            // aapt resource value: 0x7f080046
            public const int username = 2131230790;
            
            static String() {
                global::Android.Runtime.ResourceIdManager.UpdateIdValues();
            }
            
            private String() {
            }
        }
    }
}
#pragma warning restore 1591
