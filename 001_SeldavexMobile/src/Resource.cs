/*
 * Maps Android resource names to the 32-bit integer IDs that the platform's resource APIs take,
 * grouped by resource type into the nested Drawable and Dimension classes. Each ID uses the packed
 * 0xPPTTEEEE layout of Android's aapt tool: a package byte (0x7f for the application), a type byte
 * (0x02 for the drawables, 0x0a for the dimensions) and a 16-bit entry index. Callers read the
 * constants directly, and because they are compile-time literals, the numbers are copied into the
 * calling code. Each nested class also has a static constructor that calls ResourceIdManager from
 * the Android.Runtime namespace imported here. Each also has a private constructor, so no instance
 * is ever created.
 */
using Android.Runtime;
namespace Seldavex.Mobile
{
	public partial class Resource
	{
		
		/// <summary>
		/// Holds drawable resource IDs. In the aapt comments below, the decimal equals the hex: for
		/// 0x7f020000, 0x7f × 16777216 = 2130706432, plus 0x02 × 65536 = 131072, gives 2130837504,
		/// which is entry 0. The package byte 0x7f is below 0x80, so every ID stays positive in a
		/// signed int. Field order is not ID order, so a new entry cannot be numbered from its
		/// neighbour.
		/// </summary>
		public class Drawable
		{
			
			/// <summary>
			/// Runs at most once, before the first access that initializes this type, and the
			/// runtime makes concurrent first accesses wait instead of running it twice. Reading a
			/// const field never triggers it, because the compiler replaces such reads with the
			/// literal number. This body therefore runs only if some other operation initializes
			/// the type.
			/// </summary>
			static Drawable()
			{
				// If UpdateIdValues throws, the exception surfaces as TypeInitializationException
				// at the access that triggered initialization. Later accesses to this type's
				// statics then fail the same way without retrying. The const values below are
				// fixed at compile time, so nothing this call does can change them.
				ResourceIdManager.UpdateIdValues();
			}
			
			/// <summary>
			/// Private and empty, so the compiler emits no public parameterless constructor and no
			/// code outside this class can create a Drawable. Every member is a constant, so an
			/// instance would carry no data.
			/// </summary>
			private Drawable()
			{
			}
			
			// aapt resource value: 0x7f020000
			public const int abc_ab_share_pack_mtrl_alpha = 2130837504;
			
			// aapt resource value: 0x7f020001
			public const int abc_action_bar_item_background_material = 2130837505;
			
			// aapt resource value: 0x7f020002
			public const int abc_btn_borderless_material = 2130837506;
			
			// aapt resource value: 0x7f020003
			public const int abc_btn_check_material = 2130837507;
			
			// aapt resource value: 0x7f020004
			public const int abc_btn_check_to_on_mtrl_000 = 2130837508;
			
			// aapt resource value: 0x7f020005
			public const int abc_btn_check_to_on_mtrl_015 = 2130837509;
			
			// aapt resource value: 0x7f020006
			public const int abc_btn_colored_material = 2130837510;
			
			// aapt resource value: 0x7f020007
			public const int abc_btn_default_mtrl_shape = 2130837511;
			
			// aapt resource value: 0x7f020008
			public const int abc_btn_radio_material = 2130837512;
			
			// aapt resource value: 0x7f020009
			public const int abc_btn_radio_to_on_mtrl_000 = 2130837513;
			
			// aapt resource value: 0x7f02000a
			public const int abc_btn_radio_to_on_mtrl_015 = 2130837514;
			
			// aapt resource value: 0x7f02000b
			public const int abc_btn_switch_to_on_mtrl_00001 = 2130837515;
			
			// aapt resource value: 0x7f02000c
			public const int abc_btn_switch_to_on_mtrl_00012 = 2130837516;
			
			// aapt resource value: 0x7f02000d
			public const int abc_cab_background_internal_bg = 2130837517;
			
			// aapt resource value: 0x7f02000e
			public const int abc_cab_background_top_material = 2130837518;
			
			// aapt resource value: 0x7f02000f
			public const int abc_cab_background_top_mtrl_alpha = 2130837519;
			
			// aapt resource value: 0x7f020010
			public const int abc_control_background_material = 2130837520;
			
			// aapt resource value: 0x7f020011
			public const int abc_dialog_material_background = 2130837521;
			
			// aapt resource value: 0x7f020012
			public const int abc_edit_text_material = 2130837522;
			
			// aapt resource value: 0x7f020013
			public const int abc_ic_ab_back_material = 2130837523;
			
			// aapt resource value: 0x7f020014
			public const int abc_ic_arrow_drop_right_black_24dp = 2130837524;
			
			// aapt resource value: 0x7f020015
			public const int abc_ic_clear_material = 2130837525;
			
			// aapt resource value: 0x7f020016
			public const int abc_ic_commit_search_api_mtrl_alpha = 2130837526;
			
			// aapt resource value: 0x7f020017
			public const int abc_ic_go_search_api_material = 2130837527;
			
			// aapt resource value: 0x7f020018
			public const int abc_ic_menu_copy_mtrl_am_alpha = 2130837528;
			
			// aapt resource value: 0x7f020019
			public const int abc_ic_menu_cut_mtrl_alpha = 2130837529;
			
			// aapt resource value: 0x7f02001a
			public const int abc_ic_menu_overflow_material = 2130837530;
			
			// aapt resource value: 0x7f02001b
			public const int abc_ic_menu_paste_mtrl_am_alpha = 2130837531;
			
			// aapt resource value: 0x7f02001c
			public const int abc_ic_menu_selectall_mtrl_alpha = 2130837532;
			
			// aapt resource value: 0x7f02001d
			public const int abc_ic_menu_share_mtrl_alpha = 2130837533;
			
			// aapt resource value: 0x7f02001e
			public const int abc_ic_search_api_material = 2130837534;
			
			// aapt resource value: 0x7f02001f
			public const int abc_ic_star_black_16dp = 2130837535;
			
			// aapt resource value: 0x7f020020
			public const int abc_ic_star_black_36dp = 2130837536;
			
			// aapt resource value: 0x7f020021
			public const int abc_ic_star_black_48dp = 2130837537;
			
			// aapt resource value: 0x7f020022
			public const int abc_ic_star_half_black_16dp = 2130837538;
			
			// aapt resource value: 0x7f020023
			public const int abc_ic_star_half_black_36dp = 2130837539;
			
			// aapt resource value: 0x7f020024
			public const int abc_ic_star_half_black_48dp = 2130837540;
			
			// aapt resource value: 0x7f020025
			public const int abc_ic_voice_search_api_material = 2130837541;
			
			// aapt resource value: 0x7f020026
			public const int abc_item_background_holo_dark = 2130837542;
			
			// aapt resource value: 0x7f020027
			public const int abc_item_background_holo_light = 2130837543;
			
			// aapt resource value: 0x7f020028
			public const int abc_list_divider_mtrl_alpha = 2130837544;
			
			// aapt resource value: 0x7f020029
			public const int abc_list_focused_holo = 2130837545;
			
			// aapt resource value: 0x7f02002a
			public const int abc_list_longpressed_holo = 2130837546;
			
			// aapt resource value: 0x7f02002b
			public const int abc_list_pressed_holo_dark = 2130837547;
			
			// aapt resource value: 0x7f02002c
			public const int abc_list_pressed_holo_light = 2130837548;
			
			// aapt resource value: 0x7f02002d
			public const int abc_list_selector_background_transition_holo_dark = 2130837549;
			
			// aapt resource value: 0x7f02002e
			public const int abc_list_selector_background_transition_holo_light = 2130837550;
			
			// aapt resource value: 0x7f02002f
			public const int abc_list_selector_disabled_holo_dark = 2130837551;
			
			// aapt resource value: 0x7f020030
			public const int abc_list_selector_disabled_holo_light = 2130837552;
			
			// aapt resource value: 0x7f020031
			public const int abc_list_selector_holo_dark = 2130837553;
			
			// aapt resource value: 0x7f020032
			public const int abc_list_selector_holo_light = 2130837554;
			
			// aapt resource value: 0x7f020033
			public const int abc_menu_hardkey_panel_mtrl_mult = 2130837555;
			
			// aapt resource value: 0x7f020034
			public const int abc_popup_background_mtrl_mult = 2130837556;
			
			// aapt resource value: 0x7f020035
			public const int abc_ratingbar_indicator_material = 2130837557;
			
			// aapt resource value: 0x7f020036
			public const int abc_ratingbar_material = 2130837558;
			
			// aapt resource value: 0x7f020037
			public const int abc_ratingbar_small_material = 2130837559;
			
			// aapt resource value: 0x7f020038
			public const int abc_scrubber_control_off_mtrl_alpha = 2130837560;
			
			// aapt resource value: 0x7f020039
			public const int abc_scrubber_control_to_pressed_mtrl_000 = 2130837561;
			
			// aapt resource value: 0x7f02003a
			public const int abc_scrubber_control_to_pressed_mtrl_005 = 2130837562;
			
			// aapt resource value: 0x7f02003b
			public const int abc_scrubber_primary_mtrl_alpha = 2130837563;
			
			// aapt resource value: 0x7f02003c
			public const int abc_scrubber_track_mtrl_alpha = 2130837564;
			
			// aapt resource value: 0x7f02003d
			public const int abc_seekbar_thumb_material = 2130837565;
			
			// aapt resource value: 0x7f02003e
			public const int abc_seekbar_tick_mark_material = 2130837566;
			
			// aapt resource value: 0x7f02003f
			public const int abc_seekbar_track_material = 2130837567;
			
			// aapt resource value: 0x7f020040
			public const int abc_spinner_mtrl_am_alpha = 2130837568;
			
			// aapt resource value: 0x7f020041
			public const int abc_spinner_textfield_background_material = 2130837569;
			
			// aapt resource value: 0x7f020042
			public const int abc_switch_thumb_material = 2130837570;
			
			// aapt resource value: 0x7f020043
			public const int abc_switch_track_mtrl_alpha = 2130837571;
			
			// aapt resource value: 0x7f020044
			public const int abc_tab_indicator_material = 2130837572;
			
			// aapt resource value: 0x7f020045
			public const int abc_tab_indicator_mtrl_alpha = 2130837573;
			
			// aapt resource value: 0x7f020046
			public const int abc_text_cursor_material = 2130837574;
			
			// aapt resource value: 0x7f020047
			public const int abc_text_select_handle_left_mtrl_dark = 2130837575;
			
			// aapt resource value: 0x7f020048
			public const int abc_text_select_handle_left_mtrl_light = 2130837576;
			
			// aapt resource value: 0x7f020049
			public const int abc_text_select_handle_middle_mtrl_dark = 2130837577;
			
			// aapt resource value: 0x7f02004a
			public const int abc_text_select_handle_middle_mtrl_light = 2130837578;
			
			// aapt resource value: 0x7f02004b
			public const int abc_text_select_handle_right_mtrl_dark = 2130837579;
			
			// aapt resource value: 0x7f02004c
			public const int abc_text_select_handle_right_mtrl_light = 2130837580;
			
			// aapt resource value: 0x7f02004d
			public const int abc_textfield_activated_mtrl_alpha = 2130837581;
			
			// aapt resource value: 0x7f02004e
			public const int abc_textfield_default_mtrl_alpha = 2130837582;
			
			// aapt resource value: 0x7f02004f
			public const int abc_textfield_search_activated_mtrl_alpha = 2130837583;
			
			// aapt resource value: 0x7f020050
			public const int abc_textfield_search_default_mtrl_alpha = 2130837584;
			
			// aapt resource value: 0x7f020051
			public const int abc_textfield_search_material = 2130837585;
			
			// aapt resource value: 0x7f020052
			public const int abc_vector_test = 2130837586;
			
			// aapt resource value: 0x7f020053
			public const int activity_background = 2130837587;
			
			// aapt resource value: 0x7f020054
			public const int appbar_logo = 2130837588;
			
			// aapt resource value: 0x7f020055
			public const int avd_hide_password = 2130837589;
			
			/// <summary>
			/// Has no aapt comment: 2130837650 − 2130837504 = 146 = 0x92, giving 0x7f020092. That
			/// is past workbook_background at 0x7f02008f, even though this field sits beside
			/// avd_hide_password at 0x7f020055.
			/// </summary>
			public const int avd_hide_password_1 = 2130837650;
			
			/// <summary>
			/// 2130837651 is 0x7f020093, one above avd_hide_password_1; the three numbered variants
			/// take the consecutive entries 0x92 to 0x94.
			/// </summary>
			public const int avd_hide_password_2 = 2130837651;
			
			/// <summary>
			/// 2130837652 is 0x7f020094, the last of the hide-password run; avd_show_password_1
			/// continues at 0x95.
			/// </summary>
			public const int avd_hide_password_3 = 2130837652;
			
			// aapt resource value: 0x7f020056
			public const int avd_show_password = 2130837590;
			
			/// <summary>
			/// 2130837653 is 0x7f020095, the entry right after avd_hide_password_3, while
			/// avd_show_password just above stays at 0x7f020056.
			/// </summary>
			public const int avd_show_password_1 = 2130837653;
			
			/// <summary>
			/// 2130837654 − 2130837504 = 150 = 0x96, so this is 0x7f020096.
			/// </summary>
			public const int avd_show_password_2 = 2130837654;
			
			/// <summary>
			/// 2130837655 is 0x7f020097; normal_view_bg takes the next entry, 0x98.
			/// </summary>
			public const int avd_show_password_3 = 2130837655;
			
			/// <summary>
			/// 2130837656 is 0x7f020098. The field breaks the alphabetical order of its neighbours,
			/// which does not matter because constants are found by name, not position.
			/// </summary>
			public const int normal_view_bg = 2130837656;
			
			/// <summary>
			/// 2130837657 is 0x7f020099, entry 153 of type 0x02 and the highest drawable ID in this
			/// class.
			/// </summary>
			public const int selected_view_bg = 2130837657;
			
			// aapt resource value: 0x7f020057
			public const int beige_wall_icon = 2130837591;
			
			// aapt resource value: 0x7f020058
			public const int custom_overflow_menu_button = 2130837592;
			
			// aapt resource value: 0x7f020059
			public const int default_avatar = 2130837593;
			
			// aapt resource value: 0x7f02005a
			public const int design_bottom_navigation_item_background = 2130837594;
			
			// aapt resource value: 0x7f02005b
			public const int design_fab_background = 2130837595;
			
			// aapt resource value: 0x7f02005c
			public const int design_ic_visibility = 2130837596;
			
			// aapt resource value: 0x7f02005d
			public const int design_ic_visibility_off = 2130837597;
			
			// aapt resource value: 0x7f02005e
			public const int design_password_eye = 2130837598;
			
			// aapt resource value: 0x7f02005f
			public const int design_snackbar_background = 2130837599;
			
			// aapt resource value: 0x7f020060
			public const int empty_viz = 2130837600;
			
			// aapt resource value: 0x7f020061
			public const int favorite = 2130837601;
			
			// aapt resource value: 0x7f020062
			public const int favorite_button = 2130837602;
			
			// aapt resource value: 0x7f020063
			public const int ic_comments = 2130837603;
			
			// aapt resource value: 0x7f020064
			public const int ic_custom_overflow_menu_button_disabled = 2130837604;
			
			// aapt resource value: 0x7f020065
			public const int ic_custom_overflow_menu_button_enabled = 2130837605;
			
			// aapt resource value: 0x7f020066
			public const int ic_error_outline = 2130837606;
			
			// aapt resource value: 0x7f020067
			public const int ic_menu = 2130837607;
			
			// aapt resource value: 0x7f020068
			public const int ic_no_comments = 2130837608;
			
			// aapt resource value: 0x7f020069
			public const int ic_redo_disabled = 2130837609;
			
			// aapt resource value: 0x7f02006a
			public const int ic_redo_enabled = 2130837610;
			
			// aapt resource value: 0x7f02006b
			public const int ic_refresh_disabled = 2130837611;
			
			// aapt resource value: 0x7f02006c
			public const int ic_refresh_enabled = 2130837612;
			
			// aapt resource value: 0x7f02006d
			public const int ic_refresh_white = 2130837613;
			
			// aapt resource value: 0x7f02006e
			public const int ic_search = 2130837614;
			
			// aapt resource value: 0x7f02006f
			public const int ic_undo_disabled = 2130837615;
			
			// aapt resource value: 0x7f020070
			public const int ic_undo_enabled = 2130837616;
			
			// aapt resource value: 0x7f020071
			public const int navigation_empty_icon = 2130837617;
			
			// aapt resource value: 0x7f020072
			public const int notification_action_background = 2130837618;
			
			// aapt resource value: 0x7f020073
			public const int notification_bg = 2130837619;
			
			// aapt resource value: 0x7f020074
			public const int notification_bg_low = 2130837620;
			
			// aapt resource value: 0x7f020075
			public const int notification_bg_low_normal = 2130837621;
			
			// aapt resource value: 0x7f020076
			public const int notification_bg_low_pressed = 2130837622;
			
			// aapt resource value: 0x7f020077
			public const int notification_bg_normal = 2130837623;
			
			// aapt resource value: 0x7f020078
			public const int notification_bg_normal_pressed = 2130837624;
			
			// aapt resource value: 0x7f020079
			public const int notification_icon_background = 2130837625;
			
			/// <summary>
			/// 2130837648 is 0x7f020090, the first entry after workbook_background's 0x8f, although
			/// the field is placed among the notification drawables.
			/// </summary>
			public const int notification_template_icon_bg = 2130837648;
			
			/// <summary>
			/// 2130837649 is 0x7f020091, one entry above notification_template_icon_bg, so these
			/// two fill 0x90 and 0x91 ahead of the avd variants.
			/// </summary>
			public const int notification_template_icon_low_bg = 2130837649;
			
			// aapt resource value: 0x7f02007a
			public const int notification_tile_bg = 2130837626;
			
			// aapt resource value: 0x7f02007b
			public const int notify_panel_notification_icon_bg = 2130837627;
			
			// aapt resource value: 0x7f02007c
			public const int redo_button = 2130837628;
			
			// aapt resource value: 0x7f02007d
			public const int refresh_button = 2130837629;
			
			// aapt resource value: 0x7f02007e
			public const int sheet_background = 2130837630;
			
			// aapt resource value: 0x7f02007f
			public const int sheet_navigator_item_horizontal_divider = 2130837631;
			
			// aapt resource value: 0x7f020080
			public const int sheet_navigator_item_vertical_divider = 2130837632;
			
			// aapt resource value: 0x7f020081
			public const int sheet_switcher_button = 2130837633;
			
			// aapt resource value: 0x7f020082
			public const int sheet_switcher_disabled = 2130837634;
			
			// aapt resource value: 0x7f020083
			public const int sheet_switcher_enabled = 2130837635;
			
			// aapt resource value: 0x7f020084
			public const int sign_in_back_arrow_icon = 2130837636;
			
			// aapt resource value: 0x7f020085
			public const int sign_in_background = 2130837637;
			
			// aapt resource value: 0x7f020086
			public const int sign_in_fragment_background = 2130837638;
			
			// aapt resource value: 0x7f020087
			public const int sign_in_http_lock_icon = 2130837639;
			
			// aapt resource value: 0x7f020088
			public const int sign_in_https_lock_icon = 2130837640;
			
			// aapt resource value: 0x7f020089
			public const int splash_background = 2130837641;
			
			// aapt resource value: 0x7f02008a
			public const int seldavex_appbar_logo = 2130837642;
			
			// aapt resource value: 0x7f02008b
			public const int tooltip_frame_dark = 2130837643;
			
			// aapt resource value: 0x7f02008c
			public const int tooltip_frame_light = 2130837644;
			
			// aapt resource value: 0x7f02008d
			public const int undo_button = 2130837645;
			
			// aapt resource value: 0x7f02008e
			public const int unfavorite = 2130837646;
			
			// aapt resource value: 0x7f02008f
			public const int workbook_background = 2130837647;
		}
		
		/// <summary>
		/// Holds dimension resource IDs. Every value lies between 2131361792 (0x7f0a0000) and
		/// 2131362029 (0x7f0a00ed), so each is package 0x7f, type 0x0a, plus an entry index found
		/// by subtracting 2131361792. These fields have no aapt hex comments, so the hex given
		/// below comes from that subtraction. The compiler accepts two constants with the same
		/// value, so nothing here enforces unique IDs.
		/// </summary>
		public class Dimension
		{
			
			/// <summary>
			/// Follows the same initialization rule as Drawable's static constructor: it runs at
			/// most once for this type, and const reads never cause it.
			/// </summary>
			static Dimension()
			{
				// Each nested class makes its own call, so if both Drawable and Dimension are
				// initialized, UpdateIdValues is invoked twice, once per type.
				ResourceIdManager.UpdateIdValues();
			}
			
			/// <summary>
			/// Blocks instantiation as in Drawable; without it the compiler would add a public
			/// parameterless constructor to this class.
			/// </summary>
			private Dimension()
			{
			}
			
			/// <summary>
			/// 2131361842 − 2131361792 = 50 = 0x32, giving 0x7f0a0032. The abc_action_bar entries
			/// are not in numeric order, since default_height two fields down is 0x27.
			/// </summary>
			public const int abc_action_bar_content_inset_material = 2131361842;
			
			public const int abc_action_bar_content_inset_with_nav = 2131361843;
			
			/// <summary>
			/// 2131361831 is 0x7f0a0027, lower than the content-inset entries above it. It is part
			/// of a run from 0x26 to 0x31 shared with the alert button bar, dialog-size and
			/// toolbar-text entries.
			/// </summary>
			public const int abc_action_bar_default_height_material = 2131361831;
			
			public const int abc_action_bar_default_padding_end_material = 2131361844;
			
			public const int abc_action_bar_default_padding_start_material = 2131361845;
			
			public const int abc_action_bar_elevation_material = 2131361847;
			
			public const int abc_action_bar_icon_vertical_padding_material = 2131361848;
			
			public const int abc_action_bar_overflow_padding_end_material = 2131361849;
			
			public const int abc_action_bar_overflow_padding_start_material = 2131361850;
			
			public const int abc_action_bar_progress_bar_size = 2131361832;
			
			public const int abc_action_bar_stacked_max_height = 2131361851;
			
			public const int abc_action_bar_stacked_tab_max_width = 2131361852;
			
			public const int abc_action_bar_subtitle_bottom_margin_material = 2131361853;
			
			public const int abc_action_bar_subtitle_top_margin_material = 2131361854;
			
			public const int abc_action_button_min_height_material = 2131361855;
			
			public const int abc_action_button_min_width_material = 2131361856;
			
			public const int abc_action_button_min_width_overflow_material = 2131361857;
			
			/// <summary>
			/// 2131361830 is 0x7f0a0026, the lowest of the abc_ dimension IDs.
			/// </summary>
			public const int abc_alert_dialog_button_bar_height = 2131361830;
			
			public const int abc_button_inset_horizontal_material = 2131361858;
			
			public const int abc_button_inset_vertical_material = 2131361859;
			
			public const int abc_button_padding_horizontal_material = 2131361860;
			
			public const int abc_button_padding_vertical_material = 2131361861;
			
			public const int abc_cascading_menus_min_smallest_width = 2131361862;
			
			/// <summary>
			/// 2131361835 is 0x7f0a002b, between the toolbar title size at 0x2a and
			/// abc_dialog_fixed_height_major at 0x2c.
			/// </summary>
			public const int abc_config_prefDialogWidth = 2131361835;
			
			public const int abc_control_corner_material = 2131361863;
			
			public const int abc_control_inset_material = 2131361864;
			
			public const int abc_control_padding_material = 2131361865;
			
			public const int abc_dialog_fixed_height_major = 2131361836;
			
			public const int abc_dialog_fixed_height_minor = 2131361837;
			
			public const int abc_dialog_fixed_width_major = 2131361838;
			
			public const int abc_dialog_fixed_width_minor = 2131361839;
			
			public const int abc_dialog_list_padding_bottom_no_buttons = 2131361866;
			
			public const int abc_dialog_list_padding_top_no_title = 2131361867;
			
			public const int abc_dialog_min_width_major = 2131361840;
			
			/// <summary>
			/// 2131361841 is 0x7f0a0031, the end of the 0x26 to 0x31 run;
			/// abc_action_bar_content_inset_material resumes at 0x32.
			/// </summary>
			public const int abc_dialog_min_width_minor = 2131361841;
			
			public const int abc_dialog_padding_material = 2131361868;
			
			public const int abc_dialog_padding_top_material = 2131361869;
			
			public const int abc_dialog_title_divider_material = 2131361870;
			
			public const int abc_disabled_alpha_material_dark = 2131361871;
			
			public const int abc_disabled_alpha_material_light = 2131361872;
			
			public const int abc_dropdownitem_icon_width = 2131361873;
			
			public const int abc_dropdownitem_text_padding_left = 2131361874;
			
			public const int abc_dropdownitem_text_padding_right = 2131361875;
			
			public const int abc_edit_text_inset_bottom_material = 2131361876;
			
			public const int abc_edit_text_inset_horizontal_material = 2131361877;
			
			public const int abc_edit_text_inset_top_material = 2131361878;
			
			public const int abc_floating_window_z = 2131361879;
			
			public const int abc_list_item_padding_horizontal_material = 2131361880;
			
			public const int abc_panel_menu_list_width = 2131361881;
			
			public const int abc_progress_bar_height_material = 2131361882;
			
			public const int abc_search_view_preferred_height = 2131361883;
			
			public const int abc_search_view_preferred_width = 2131361884;
			
			public const int abc_seekbar_track_background_height_material = 2131361885;
			
			public const int abc_seekbar_track_progress_height_material = 2131361886;
			
			public const int abc_select_dialog_padding_start_material = 2131361887;
			
			/// <summary>
			/// 2131361846 is 0x7f0a0036, numerically between
			/// abc_action_bar_default_padding_start_material (0x35) and
			/// abc_action_bar_elevation_material (0x37), although it is listed far below them.
			/// </summary>
			public const int abc_switch_padding = 2131361846;
			
			public const int abc_text_size_body_1_material = 2131361888;
			
			public const int abc_text_size_body_2_material = 2131361889;
			
			public const int abc_text_size_button_material = 2131361890;
			
			public const int abc_text_size_caption_material = 2131361891;
			
			public const int abc_text_size_display_1_material = 2131361892;
			
			public const int abc_text_size_display_2_material = 2131361893;
			
			public const int abc_text_size_display_3_material = 2131361894;
			
			public const int abc_text_size_display_4_material = 2131361895;
			
			public const int abc_text_size_headline_material = 2131361896;
			
			public const int abc_text_size_large_material = 2131361897;
			
			public const int abc_text_size_medium_material = 2131361898;
			
			public const int abc_text_size_menu_header_material = 2131361899;
			
			public const int abc_text_size_menu_material = 2131361900;
			
			public const int abc_text_size_small_material = 2131361901;
			
			public const int abc_text_size_subhead_material = 2131361902;
			
			/// <summary>
			/// 2131361833 − 2131361792 = 41 = 0x29, so this is 0x7f0a0029.
			/// </summary>
			public const int abc_text_size_subtitle_material_toolbar = 2131361833;
			
			public const int abc_text_size_title_material = 2131361903;
			
			/// <summary>
			/// 2131361834 is 0x7f0a002a, one above the toolbar subtitle size two fields up.
			/// </summary>
			public const int abc_text_size_title_material_toolbar = 2131361834;
			
			/// <summary>
			/// 2131361950 is 0x7f0a009e; activity_vertical_margin and button_top_margin follow at
			/// 0x9f and 0xa0.
			/// </summary>
			public const int activity_horizontal_margin = 2131361950;
			
			public const int activity_vertical_margin = 2131361951;
			
			public const int button_top_margin = 2131361952;
			
			/// <summary>
			/// 2131361927 is 0x7f0a0087; the three cardview entries run from 0x87 to 0x89.
			/// </summary>
			public const int cardview_compat_inset_shadow = 2131361927;
			
			public const int cardview_default_elevation = 2131361928;
			
			public const int cardview_default_radius = 2131361929;
			
			/// <summary>
			/// 2131362014 is 0x7f0a00de, one above comment_item_author_margin_start at 0xdd, so the
			/// end margin has the higher ID although it is listed first.
			/// </summary>
			public const int comment_item_author_margin_end = 2131362014;
			
			public const int comment_item_author_margin_start = 2131362013;
			
			public const int comment_item_author_margin_top = 2131362015;
			
			public const int comment_item_margin_bottom = 2131362020;
			
			public const int comment_item_margin_top = 2131362021;
			
			public const int comment_item_text_margin_top = 2131362016;
			
			/// <summary>
			/// 2131362011 is 0x7f0a00db; the user-image width, height and horizontal padding take
			/// 0xda, 0xdb and 0xdc, in a different order from the fields.
			/// </summary>
			public const int comment_item_user_image_height = 2131362011;
			
			public const int comment_item_user_image_horizontal_padding = 2131362012;
			
			public const int comment_item_user_image_width = 2131362010;
			
			public const int comment_item_viz_snapshot_thumbnail_height = 2131362018;
			
			public const int comment_item_viz_snapshot_thumbnail_margin_top = 2131362019;
			
			public const int comment_item_viz_snapshot_thumbnail_width = 2131362017;
			
			public const int compat_button_inset_horizontal_material = 2131361934;
			
			public const int compat_button_inset_vertical_material = 2131361935;
			
			public const int compat_button_padding_horizontal_material = 2131361936;
			
			public const int compat_button_padding_vertical_material = 2131361937;
			
			public const int compat_control_corner_material = 2131361938;
			
			/// <summary>
			/// 2131362002 is 0x7f0a00d2, after the two custom_menu padding entries below it.
			/// </summary>
			public const int custom_menu_item_height = 2131362002;
			
			public const int custom_menu_item_margin_end = 2131362003;
			
			public const int custom_menu_item_margin_start = 2131362004;
			
			public const int custom_menu_item_padding_end = 2131362006;
			
			public const int custom_menu_item_padding_start = 2131362005;
			
			public const int custom_menu_padding_bottom = 2131362001;
			
			/// <summary>
			/// 2131362000 is 0x7f0a00d0, the lowest custom_menu entry; padding_bottom at 0xd1 and
			/// item_height at 0xd2 follow.
			/// </summary>
			public const int custom_menu_padding_top = 2131362000;
			
			/// <summary>
			/// 2131361800 is 0x7f0a0008, where the second design_ run begins, right after the eight
			/// entries 0x00 to 0x07.
			/// </summary>
			public const int design_appbar_elevation = 2131361800;
			
			public const int design_bottom_navigation_active_item_max_width = 2131361801;
			
			public const int design_bottom_navigation_active_text_size = 2131361802;
			
			public const int design_bottom_navigation_elevation = 2131361803;
			
			public const int design_bottom_navigation_height = 2131361804;
			
			public const int design_bottom_navigation_item_max_width = 2131361805;
			
			public const int design_bottom_navigation_item_min_width = 2131361806;
			
			public const int design_bottom_navigation_margin = 2131361807;
			
			public const int design_bottom_navigation_shadow_height = 2131361808;
			
			public const int design_bottom_navigation_text_size = 2131361809;
			
			public const int design_bottom_sheet_modal_elevation = 2131361810;
			
			public const int design_bottom_sheet_peek_height_min = 2131361811;
			
			public const int design_fab_border_width = 2131361812;
			
			public const int design_fab_elevation = 2131361813;
			
			public const int design_fab_image_size = 2131361814;
			
			public const int design_fab_size_mini = 2131361815;
			
			public const int design_fab_size_normal = 2131361816;
			
			public const int design_fab_translation_z_pressed = 2131361817;
			
			public const int design_navigation_elevation = 2131361818;
			
			public const int design_navigation_icon_padding = 2131361819;
			
			public const int design_navigation_icon_size = 2131361820;
			
			/// <summary>
			/// 2131361792 − 2131361792 = 0, so this is 0x7f0a0000, entry 0 and the lowest dimension
			/// ID here.
			/// </summary>
			public const int design_navigation_max_width = 2131361792;
			
			public const int design_navigation_padding_bottom = 2131361821;
			
			public const int design_navigation_separator_vertical_padding = 2131361822;
			
			/// <summary>
			/// 2131361793 is 0x7f0a0001, the second entry of the type.
			/// </summary>
			public const int design_snackbar_action_inline_max_width = 2131361793;
			
			public const int design_snackbar_background_corner_radius = 2131361794;
			
			public const int design_snackbar_elevation = 2131361823;
			
			public const int design_snackbar_extra_spacing_horizontal = 2131361795;
			
			public const int design_snackbar_max_width = 2131361796;
			
			public const int design_snackbar_min_width = 2131361797;
			
			public const int design_snackbar_padding_horizontal = 2131361824;
			
			public const int design_snackbar_padding_vertical = 2131361825;
			
			public const int design_snackbar_padding_vertical_2lines = 2131361798;
			
			public const int design_snackbar_text_size = 2131361826;
			
			public const int design_tab_max_width = 2131361827;
			
			/// <summary>
			/// 2131361799 is 0x7f0a0007. Entries 0 to 7 go to eight design_ navigation, snackbar
			/// and tab fields, and design_appbar_elevation starts the next run at 0x08.
			/// </summary>
			public const int design_tab_scrollable_min_width = 2131361799;
			
			public const int design_tab_text_size = 2131361828;
			
			/// <summary>
			/// 2131361829 is 0x7f0a0025, the last design_ entry and one below
			/// abc_alert_dialog_button_bar_height at 0x26.
			/// </summary>
			public const int design_tab_text_size_2line = 2131361829;
			
			public const int disabled_alpha_material_dark = 2131361904;
			
			public const int disabled_alpha_material_light = 2131361905;
			
			/// <summary>
			/// 2131361986 is 0x7f0a00c2. The four error_view_fragment entries run from 0xbf
			/// (default_padding) through 0xc0 and 0xc1 to this one.
			/// </summary>
			public const int error_view_fragment_button_top_margin = 2131361986;
			
			public const int error_view_fragment_default_margin = 2131361984;
			
			public const int error_view_fragment_default_padding = 2131361983;
			
			public const int error_view_fragment_title_bottom_margin = 2131361985;
			
			/// <summary>
			/// 2131361921 is 0x7f0a0081, directly after the last tooltip entry at 0x80; the
			/// fastscroll entries run from 0x81 to 0x83.
			/// </summary>
			public const int fastscroll_default_thickness = 2131361921;
			
			public const int fastscroll_margin = 2131361922;
			
			public const int fastscroll_minimum_range = 2131361923;
			
			/// <summary>
			/// 2131362026 is 0x7f0a00ea, in the middle of the grid_cell run although it is listed
			/// first.
			/// </summary>
			public const int grid_cell_8dp_padding = 2131362026;
			
			public const int grid_cell_bottom_padding = 2131362023;
			
			public const int grid_cell_end_padding = 2131362025;
			
			/// <summary>
			/// 2131362029 − 2131361792 = 237 = 0xed, giving 0x7f0a00ed, the highest dimension ID
			/// here.
			/// </summary>
			public const int grid_cell_favorite_button_square_dimension = 2131362029;
			
			public const int grid_cell_image_square_dimension = 2131362028;
			
			public const int grid_cell_owner_and_description_top_padding = 2131362027;
			
			public const int grid_cell_start_padding = 2131362024;
			
			/// <summary>
			/// 2131362022 is 0x7f0a00e6, the first of the grid_cell run from 0xe6 to 0xed.
			/// </summary>
			public const int grid_cell_top_padding = 2131362022;
			
			public const int highlight_alpha_material_colored = 2131361906;
			
			public const int highlight_alpha_material_dark = 2131361907;
			
			public const int highlight_alpha_material_light = 2131361908;
			
			public const int hint_alpha_material_dark = 2131361909;
			
			public const int hint_alpha_material_light = 2131361910;
			
			public const int hint_pressed_alpha_material_dark = 2131361911;
			
			public const int hint_pressed_alpha_material_light = 2131361912;
			
			/// <summary>
			/// 2131361924 is 0x7f0a0084; the three item_touch_helper entries take 0x84 to 0x86,
			/// ahead of cardview at 0x87.
			/// </summary>
			public const int item_touch_helper_max_drag_scroll_per_frame = 2131361924;
			
			public const int item_touch_helper_swipe_escape_max_velocity = 2131361925;
			
			public const int item_touch_helper_swipe_escape_velocity = 2131361926;
			
			public const int new_comment_end_margin = 2131362009;
			
			public const int no_comments_icon_bottom_margin = 2131362008;
			
			public const int no_comments_layout_top_margin = 2131362007;
			
			/// <summary>
			/// 2131361939 is 0x7f0a0093, while notification_content_margin_start below is lower at
			/// 0x8b.
			/// </summary>
			public const int notification_action_icon_size = 2131361939;
			
			public const int notification_action_text_size = 2131361940;
			
			public const int notification_big_circle_margin = 2131361941;
			
			public const int notification_content_margin_start = 2131361931;
			
			public const int notification_large_icon_height = 2131361942;
			
			public const int notification_large_icon_width = 2131361943;
			
			public const int notification_main_column_padding_top = 2131361932;
			
			public const int notification_media_narrow_margin = 2131361933;
			
			public const int notification_right_icon_size = 2131361944;
			
			public const int notification_right_side_padding_top = 2131361930;
			
			public const int notification_small_icon_background_padding = 2131361945;
			
			public const int notification_small_icon_size_as_large = 2131361946;
			
			public const int notification_subtext_size = 2131361947;
			
			public const int notification_top_pad = 2131361948;
			
			public const int notification_top_pad_large_text = 2131361949;
			
			/// <summary>
			/// 2131361993 is 0x7f0a00c9, above the preview metadata paddings that start at 0xc5.
			/// </summary>
			public const int preview_horizontal_line_height = 2131361993;
			
			public const int preview_image_margin = 2131361994;
			
			public const int preview_image_outline_width = 2131361995;
			
			public const int preview_metadata_padding_bottom = 2131361990;
			
			public const int preview_metadata_padding_left = 2131361991;
			
			public const int preview_metadata_padding_right = 2131361992;
			
			public const int preview_metadata_padding_top = 2131361989;
			
			public const int sheet_navigator_next_page_loader_margin_bottom = 2131361988;
			
			public const int sheet_navigator_next_page_loader_margin_top = 2131361987;
			
			public const int sheet_selector_item_favorite_height = 2131361997;
			
			public const int sheet_selector_item_favorite_width = 2131361996;
			
			public const int sheet_selector_item_margin_end = 2131361998;
			
			public const int sheet_selector_item_margin_start = 2131361999;
			
			/// <summary>
			/// 2131361970 is 0x7f0a00b2, in the middle of the sign_in_ run.
			/// </summary>
			public const int sign_in_back_arrow_end_margin = 2131361970;
			
			public const int sign_in_choose_server_title_bottom_margin = 2131361961;
			
			public const int sign_in_choose_site_list_item_padding = 2131361979;
			
			public const int sign_in_choose_site_list_item_progress_end_margin = 2131361980;
			
			public const int sign_in_choose_site_title_bottom_margin = 2131361978;
			
			public const int sign_in_choose_user_text_horizontal_padding = 2131361981;
			
			public const int sign_in_choose_user_text_vertical_padding = 2131361982;
			
			public const int sign_in_connect_button_bottom_margin = 2131361963;
			
			public const int sign_in_fragment_bottom_margin = 2131361955;
			
			public const int sign_in_fragment_bottom_padding = 2131361959;
			
			/// <summary>
			/// 2131361953 is 0x7f0a00a1, the lowest sign_in_ entry. The sign_in IDs run up to
			/// sign_in_choose_user_text_vertical_padding at 0x7f0a00be.
			/// </summary>
			public const int sign_in_fragment_horizontal_margin = 2131361953;
			
			public const int sign_in_fragment_horizontal_padding = 2131361957;
			
			public const int sign_in_fragment_min_height = 2131361956;
			
			public const int sign_in_fragment_title_text_size = 2131361960;
			
			public const int sign_in_fragment_top_margin = 2131361954;
			
			public const int sign_in_fragment_top_padding = 2131361958;
			
			public const int sign_in_local_auth_title_bottom_margin = 2131361969;
			
			public const int sign_in_lock_icon_end_margin = 2131361976;
			
			public const int sign_in_lock_icon_text_size = 2131361977;
			
			public const int sign_in_password_bottom_margin = 2131361972;
			
			public const int sign_in_recents_list_header_bottom_margin = 2131361965;
			
			public const int sign_in_recents_list_header_text_size = 2131361964;
			
			public const int sign_in_recents_list_item_bottom_margin = 2131361968;
			
			public const int sign_in_recents_list_item_text_size = 2131361966;
			
			public const int sign_in_recents_list_item_top_margin = 2131361967;
			
			public const int sign_in_remember_me_switch_bottom_margin = 2131361974;
			
			public const int sign_in_remember_me_switch_text_size = 2131361975;
			
			public const int sign_in_servername_bottom_margin = 2131361962;
			
			public const int sign_in_sign_in_button_bottom_margin = 2131361973;
			
			public const int sign_in_username_bottom_margin = 2131361971;
			
			/// <summary>
			/// 2131361913 is 0x7f0a0079, the first tooltip entry.
			/// </summary>
			public const int tooltip_corner_radius = 2131361913;
			
			public const int tooltip_horizontal_padding = 2131361914;
			
			public const int tooltip_margin = 2131361915;
			
			public const int tooltip_precise_anchor_extra_offset = 2131361916;
			
			public const int tooltip_precise_anchor_threshold = 2131361917;
			
			public const int tooltip_vertical_padding = 2131361918;
			
			public const int tooltip_y_offset_non_touch = 2131361919;
			
			/// <summary>
			/// 2131361920 is 0x7f0a0080, the last tooltip entry, closing the run from 0x79 to 0x80.
			/// </summary>
			public const int tooltip_y_offset_touch = 2131361920;
		}
	}
}
