/*
 * Sends analytics events, keeps achievements as bits in an 8-byte saved set, reports them to the
 * platform service, shows a sliding banner when one is newly earned, draws the sign-in and
 * achievements buttons, and sets up the layered 2D cameras. An achievement is earned through
 * trophy_set, which sets its bit in game_center_save, writes the file and queues a banner in the
 * ring that notify_ctrl plays each frame. game_center_ctrl is a per-frame state machine started by
 * the achievements button: it snapshots the bit sets, reports every set bit, writes the snapshot
 * back and opens the achievement board. Analytics events are rows of analytics_send_str picked by
 * index and leave only while sys_save[KEY_DIR_SHARP] is nonzero.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections.Generic;

public partial class gameSystem
{
	public GameObject gobj2d;
	/// <summary>
	/// Cameras for layers 1-6; slot 0 stays null after g2d_init, so every loop over the table
	/// starts at 1. req_init and g2d_req_init pick entries by cam_layer.
	/// </summary>
	public GameObject[] gcam_tbl = new GameObject[7];
	/// <summary>
	/// Mesh objects paired with gcam_tbl by layer; g2d_req_init gives each the same layer index
	/// that its camera's culling mask selects.
	/// </summary>
	public GameObject[] gobj2d_tbl = new GameObject[7];
	/// <summary>
	/// Smaller of the two screen-to-layout pixel ratios, set by the full-screen g2d_camera_init and
	/// reused by the sub-viewport g2d_req_init.
	/// </summary>
	public float view_scale;
	/// <summary>
	/// Rows of trophy_tbl passed by the last trophy_id_chk_trans walk; a match returns early, so
	/// this is the full row count only when nothing matched.
	/// </summary>
	public int all_trophy_cnt;
	public int cam_layer;
	public int game_center_access;
	/// <summary>
	/// What game_center_ctrl opens once reporting ends: 1 the leaderboard, 2 the achievement board,
	/// any other value nothing.
	/// </summary>
	public int game_center_access_mode;
	public int game_center_chk_timer;
	/// <summary>
	/// Shared result of the last platform step: 1 success, 0 failure, -1 pending. game_center_ctrl
	/// waits while it is -1.
	/// </summary>
	public int gc_authenticateLocalPlayer_result;
	public int gc_signin_chk_flg;
	public int gms_sign_in_btn_ctrl_draw;
	public int gms_sign_in_btn_ctrl_mode;
	/// <summary>
	/// Input calls left before the sign-in button takes another press; while nonzero the
	/// achievements button is neither registered nor pressable.
	/// </summary>
	public int gms_sign_in_btn_ctrl_wait;
	/// <summary>
	/// Bit index of the achievement game_center_ctrl is reporting, counting from 0 up to
	/// KEY_DIR_16; loop_trophy is the trophy_tbl mode passed alongside it.
	/// </summary>
	public int idx_trophy;
	public int loop_trophy;
	public int n_icon_w;
	public int n_icon_x;
	/// <summary>
	/// Read position in the notify ring; notify_req_idx is the write position and notify_req_cnt
	/// the banners still to show, the current one included.
	/// </summary>
	public int notify_draw_idx;
	public int notify_dy;
	public int notify_h;
	public int notify_mh;
	/// <summary>
	/// Banner phase: 0 idle, 1 load next, 2 slide in, 3 hold, 4 slide out.
	/// </summary>
	public int notify_pha;
	public int notify_req_cnt;
	public int notify_req_idx;
	public int notify_spd;
	public int notify_th;
	public int notify_w;
	public int notify_wait;
	public int notify_x;
	public int notify_y;
	/// <summary>
	/// One bit per achievement, indexed by trophy number: game_center_save marks earned ones and
	/// the _trans arrays mark ones a report pass has sent. The _back pair is the working copy
	/// during a pass and is copied back only when the pass completes. The file stores save then
	/// trans, 8 bytes each.
	/// </summary>
	public sbyte[] game_center_save_trans = new sbyte[8];
	public sbyte[] game_center_save = new sbyte[8];
	public sbyte[] game_center_save_back = new sbyte[8];
	public sbyte[] game_center_save_back_trans = new sbyte[8];
	/// <summary>
	/// Two remembered option values per opt_chg_chk_tbl row, allocated by
	/// analytics_option_change_chk_init. The static table is initialized before this instance
	/// field, so its Length is valid here.
	/// </summary>
	public sbyte[][] analytics_option_mem = new sbyte[opt_chg_chk_tbl.Length][];
	/// <summary>
	/// Rows of {sys_save index, sys_save index or -1, send condition, event index}. The loops stop
	/// at the first row whose first value is -1, so the only row here is the terminator and no
	/// option is checked.
	/// </summary>
	public static int[][] opt_chg_chk_tbl = { new int[] { -1, -1, -1, -1 } };
	// {mode, number} of each achievement the play reaches (tropy_data_achivement_exec's tiers 22, 23: the
	// skills used, scr_hensu[1085]), ending at -1; achievement_id_tbl and the notify tables by row.
	public static int[][] trophy_tbl = { new int[] { 0, 22 }, new int[] { 0, 23 }, new int[] { -1, -1 } };
	/// <summary>
	/// Platform achievement id of each trophy_tbl row, by the same row index.
	/// </summary>
	public static string[] achievement_id_tbl = { "ACH_BOSS_ENEMIES_DROWNED1", "ACH_BOSS_ENEMIES_DROWNED2" };
	// {category, action, label (a format for the _label_num sends)} of each analytics event 0-100.
	public static string[][] analytics_send_str = {
		new string[] { "event", "0", "{0}" }, new string[] { "event", "1", "{0}" }, new string[] { "event", "2", "{0}" }, new string[] { "event", "3", "{0}" },
		new string[] { "event", "4", "{0}" }, new string[] { "event", "5", "{0}" }, new string[] { "event", "6", "{0}" }, new string[] { "event", "7", "{0}" },
		new string[] { "event", "8", "{0}" }, new string[] { "event", "9", "{0}" }, new string[] { "event", "10", "{0}" }, new string[] { "event", "11", "{0}" },
		new string[] { "event", "12", "{0}" }, new string[] { "event", "13", "{0}" }, new string[] { "event", "14", "{0}" }, new string[] { "event", "15", "{0}" },
		new string[] { "event", "16", "{0}" }, new string[] { "event", "17", "{0}" }, new string[] { "event", "18", "{0}" }, new string[] { "event", "19", "{0}" },
		new string[] { "event", "20", "{0}" }, new string[] { "event", "21", "{0}" }, new string[] { "event", "22", "{0}" }, new string[] { "event", "23", "{0}" },
		new string[] { "event", "24", "{0}" }, new string[] { "event", "25", "{0}" }, new string[] { "event", "26", "{0}" }, new string[] { "event", "27", "{0}" },
		new string[] { "event", "28", "{0}" }, new string[] { "event", "29", "{0}" }, new string[] { "event", "30", "{0}" }, new string[] { "event", "31", "{0}" },
		new string[] { "event", "32", "{0}" }, new string[] { "event", "33", "{0}" }, new string[] { "event", "34", "{0}" }, new string[] { "event", "35", "{0}" },
		new string[] { "event", "36", "{0}" }, new string[] { "event", "37", "{0}" }, new string[] { "event", "38", "{0}" }, new string[] { "event", "39", "{0}" },
		new string[] { "event", "40", "{0}" }, new string[] { "event", "41", "{0}" }, new string[] { "event", "42", "{0}" }, new string[] { "event", "43", "{0}" },
		new string[] { "event", "44", "{0}" }, new string[] { "event", "45", "{0}" }, new string[] { "event", "46", "{0}" }, new string[] { "event", "47", "{0}" },
		new string[] { "event", "48", "{0}" }, new string[] { "event", "49", "{0}" }, new string[] { "event", "50", "{0}" }, new string[] { "event", "51", "{0}" },
		new string[] { "event", "52", "{0}" }, new string[] { "event", "53", "{0}" }, new string[] { "event", "54", "{0}" }, new string[] { "event", "55", "{0}" },
		new string[] { "event", "56", "{0}" }, new string[] { "event", "57", "{0}" }, new string[] { "event", "58", "{0}" }, new string[] { "event", "59", "{0}" },
		new string[] { "event", "60", "{0}" }, new string[] { "event", "61", "{0}" }, new string[] { "event", "62", "{0}" }, new string[] { "event", "63", "{0}" },
		new string[] { "event", "64", "{0}" }, new string[] { "event", "65", "{0}" }, new string[] { "event", "66", "{0}" }, new string[] { "event", "67", "{0}" },
		new string[] { "event", "68", "{0}" }, new string[] { "event", "69", "{0}" }, new string[] { "event", "70", "{0}" }, new string[] { "event", "71", "{0}" },
		new string[] { "event", "72", "{0}" }, new string[] { "event", "73", "{0}" }, new string[] { "event", "74", "{0}" }, new string[] { "event", "75", "{0}" },
		new string[] { "event", "76", "{0}" }, new string[] { "event", "77", "{0}" }, new string[] { "event", "78", "{0}" }, new string[] { "event", "79", "{0}" },
		new string[] { "event", "80", "{0}" }, new string[] { "event", "81", "{0}" }, new string[] { "event", "82", "{0}" }, new string[] { "event", "83", "{0}" },
		new string[] { "event", "84", "{0}" }, new string[] { "event", "85", "{0}" }, new string[] { "event", "86", "{0}" }, new string[] { "event", "87", "{0}" },
		new string[] { "event", "88", "{0}" }, new string[] { "event", "89", "{0}" }, new string[] { "event", "90", "{0}" }, new string[] { "event", "91", "{0}" },
		new string[] { "event", "92", "{0}" }, new string[] { "event", "93", "{0}" }, new string[] { "event", "94", "{0}" }, new string[] { "event", "95", "{0}" },
		new string[] { "event", "96", "{0}" }, new string[] { "event", "97", "{0}" }, new string[] { "event", "98", "{0}" }, new string[] { "event", "99", "{0}" },
		new string[] { "event", "100", "{0}" },
	};
	// {title, message} of the banner shown when an achievement of trophy_tbl's row is reached.
	public static string[][] e_notify_achievement_tbl = {
		new string[] { "Skill User", "Used skills 100 times" }, new string[] { "Skill Master", "Used skills 2000 times" },
	};
	/// <summary>
	/// Japanese counterpart of e_notify_achievement_tbl, chosen when gameSystem.japan is set.
	/// </summary>
	public static string[][] notify_achievement_tbl = {
		new string[] { "スキルの使い手", "スキルを１００回使いました" }, new string[] { "スキルの達人", "スキルを２０００回使いました" },
	};
	public string notify_draw_mes;
	public string notify_draw_tit;
	/// <summary>
	/// Title and message given to a banner whose {mode, number} has no trophy_tbl row.
	/// </summary>
	public string ns_msg_null;
	/// <summary>
	/// Ten-slot ring of queued banner texts, written by notify_req and read by notify_ctrl.
	/// </summary>
	public string[] notify_mes = new string[10];
	public string[] notify_tit = new string[10];
	/// <summary>
	/// Only checkpoint 0 sends anything. It maps sys_save[KEY_DIR_14] to one event with value 1: 2
	/// gives 68, 3 gives 69, 0 gives 70 and any other value gives 71.
	/// </summary>
	private void analytics_check_point( gameSystem.GameLib app, int idx )
	{
		switch( idx ){
		case 0:
			if( app.sys_save[KEY_DIR_14] == 2 ){
				this.analytics_send_idx( app, 68, 1L );
			} else {
				if( app.sys_save[KEY_DIR_14] == 3 ){
					this.analytics_send_idx( app, 69, 1L );
				} else {
					if( app.sys_save[KEY_DIR_14] == 0 ){
						this.analytics_send_idx( app, 70, 1L );
					} else {
						this.analytics_send_idx( app, 71, 1L );
					}
				}
			}
			break;
		}
	}
	
	/// <summary>
	/// Returns the 1-based position in quest_narabi_tbl of the item behind the top quest of the
	/// list that set_quest_list builds for mode 0, or 0 if that item is not in the table. An item
	/// found at index 4 gives 5. The quest list is rebuilt as a side effect.
	/// </summary>
	private int get_story_quest_num( GameLib app )
	{
		this.set_quest_list( app, 0 );
		int top_idx = this.get_top_quest_no( app );
		int item_no = app.have_item_list[top_idx];
		int result = 0;
		for( int i = 0; i < gameSystem.quest_narabi_tbl.Length; i++ ){
			if( gameSystem.quest_narabi_tbl[i] == item_no ){
				result = i + 1;
				break;
			}
		}
		return	result;
	}
	
	/// <summary>
	/// Row mode of the local table picks the event for lv 0-3: row 0 gives 79-82 and row 1 gives
	/// 83-86, so mode 1 with lv 2 sends 85. Any other mode or lv sends nothing.
	/// </summary>
	private void analytics_gameLV_change( gameSystem.GameLib app, int lv, int num, int mode )
	{
		int[][] event_tbl = new int[][]{
			new int[] { 79, 80, 81, 82 }, new int[] { 83, 84, 85, 86 }
		};
		int idx = -1;
		if( mode >= 0 && mode < event_tbl.Length ){
			if( lv >= 0 && lv < event_tbl[mode].Length ){
				idx = event_tbl[mode][lv];
			}
		}
		if( idx >= 0 && idx < 101 ){
			this.analytics_send_idx( app, idx, 1L );
		}
	}
	
	/// <summary>
	/// Must run before the start and exec checks, which index into the arrays it allocates.
	/// </summary>
	private void analytics_option_change_chk_init()
	{
		int i = 0;
		while( i < gameSystem.opt_chg_chk_tbl.Length ){
			this.analytics_option_mem[i] = new sbyte[2];
			i++;
		}
	}
	
	/// <summary>
	/// Records the current sys_save values of each row's keys for a later
	/// analytics_option_change_chk_exec. A key of -1 leaves its slot untouched.
	/// </summary>
	private void analytics_option_change_chk_start( gameSystem.GameLib app )
	{
		int i = 0;
		while( gameSystem.opt_chg_chk_tbl[i][0] != -1 ){
			for( int j = 0; j < 2; j++ ){
				int key_idx = gameSystem.opt_chg_chk_tbl[i][j];
				if( key_idx != -1 ){
					this.analytics_option_mem[i][j] = app.sys_save[key_idx];
				}
			}
			i++;
		}
	}
	
	/// <summary>
	/// Sends a row's column-3 event when a remembered key value differs now and column 2 allows it:
	/// 1 sends only if the new value is nonzero, 2 only if it is zero, any other value on every
	/// change. A row sends at most one event even if both keys changed. For a row {a, -1, 1, 40},
	/// key a going from 0 to 2 sends event 40, while 2 to 0 sends nothing. The remembered values
	/// are not updated here, so a second call without a new start sends again.
	/// </summary>
	private void analytics_option_change_chk_exec( gameSystem.GameLib app )
	{
		int i = 0;
		while( gameSystem.opt_chg_chk_tbl[i][0] != -1 ){
			bool send_flg = false;
			int num = gameSystem.opt_chg_chk_tbl[i][2];
			for( int j = 0; j < 2; j++ ){
				int key_idx = gameSystem.opt_chg_chk_tbl[i][j];
				if( key_idx != -1 ){
					if( this.analytics_option_mem[i][j] != app.sys_save[key_idx] ){
						switch( num ){
						case 1:
							if( app.sys_save[key_idx] != 0 ){
								send_flg = true;
							}
							break;
						case 2:
							if( app.sys_save[key_idx] == 0 ){
								send_flg = true;
							}
							break;
						default:
							send_flg = true;
							break;
						}
					}
				}
			}
			if( send_flg ){
				num = gameSystem.opt_chg_chk_tbl[i][3];
				this.analytics_send_idx( app, num, 1L );
			}
			i++;
		}
	}
	
	private void analytics_init()
	{
		this.analytics_option_change_chk_init();
	}
	
	private void analytics_on()
	{
		Binding.analytics_create();
	}
	
	private void analytics_off()
	{
		Binding.analytics_destroy();
	}
	
	/// <summary>
	/// Creates or destroys the analytics session from sys_save[KEY_DIR_SHARP], the same flag
	/// analytics_send checks before each send.
	/// </summary>
	private void analytics_setting( gameSystem.GameLib app )
	{
		if( app.sys_save[KEY_DIR_SHARP] != 0 ){
			this.analytics_on();
		} else {
			this.analytics_off();
		}
	}
	
	/// <summary>
	/// The 0-100 bound matches the 101 rows of analytics_send_str; out-of-range indexes are dropped
	/// silently. The row's own label is sent unformatted.
	/// </summary>
	private void analytics_send_idx( gameSystem.GameLib app, int idx, long value )
	{
		if( idx >= 0 && idx < 101 ){
			this.analytics_send( app, gameSystem.analytics_send_str[idx][0], gameSystem.analytics_send_str[idx][1], gameSystem.analytics_send_str[idx][2], value );
		}
	}
	
	/// <summary>
	/// Same as the overload above, but with the caller's label in place of the table's.
	/// </summary>
	private void analytics_send_idx( gameSystem.GameLib app, int idx, string label, long value )
	{
		if( idx >= 0 && idx < 101 ){
			this.analytics_send( app, gameSystem.analytics_send_str[idx][0], gameSystem.analytics_send_str[idx][1], label, value );
		}
	}
	
	/// <summary>
	/// Formats num into the row's label; with the table's "{0}" labels, event 5 with num 3 gets the
	/// label "3".
	/// </summary>
	private void analytics_send_idx_label_num( gameSystem.GameLib app, int idx, long value, int num )
	{
		if( idx >= 0 && idx < 101 ){
			string label = string.Format( gameSystem.analytics_send_str[idx][2], num );
			this.analytics_send( app, gameSystem.analytics_send_str[idx][0], gameSystem.analytics_send_str[idx][1], label, value );
		}
	}
	
	/// <summary>
	/// Every analytics send ends here, so nothing leaves while sys_save[KEY_DIR_SHARP] is 0.
	/// </summary>
	private void analytics_send( gameSystem.GameLib app, string category, string action, string label, long value )
	{
		if( app.sys_save[KEY_DIR_SHARP] != 0 ){
			Binding.analytics_send( category, action, label, value );
		}
	}
	
	/// <summary>
	/// Resets the report state and loads both bit sets; a failed load leaves all bits zero. The
	/// back copies are synced at once, and the sign-in check is re-armed for gc_resign_in_chk.
	/// </summary>
	private void game_center_ctrl_init( gameSystem.GameLib app )
	{
		this.game_center_access = 0;
		this.game_center_chk_timer = 0;
		this.gc_authenticateLocalPlayer_result = 0;
		this.code_trophy_num = 0;
		if( this.game_center_data_load() <= 0 ){
			for( int i = 0; i < 8; i++ ){
				this.game_center_save[i] = 0;
				this.game_center_save_trans[i] = 0;
			}
		}
		Buffer.BlockCopy( this.game_center_save, 0, this.game_center_save_back, 0, this.game_center_save.Length );
		Buffer.BlockCopy( this.game_center_save_trans, 0, this.game_center_save_back_trans, 0, this.game_center_save_trans.Length );
		this.gc_signin_chk_flg = 0;
	}
	
	/// <summary>
	/// Moves the report-and-show flow one step per call and returns 1 while it has work, 0 when
	/// idle. gc_achivement_ctrl starts it by setting state 1. Order: 2 checks sign-in, 3 waits for
	/// the result, 4 snapshots the bit sets, 11 and 12 report, 8 then 10/9 open the chosen board,
	/// and 6, 7, 5, 0 wind down one state per call.
	/// </summary>
	private int game_center_ctrl( gameSystem.GameLib app )
	{
		bool loop_flg;
		// Case 12 sets loop_flg after a successful report and goes back to case 11, so one call walks
		// every achievement index in a row. The loop ends only when a state returns or no report
		// is left.
		do {
			loop_flg = false;
			if( this.game_center_access != 0 ){
				app.not_flip_cnt = 2;
				switch( this.game_center_access ){
				case 1:
					this.game_center_access = 2;
					return 1;
				case 2:
					this.game_center_chk_timer = 0;
					this.game_center_access = 3;
					bool avail = this.gc_isGameCenterAvailable();
					if( !avail ){
						this.game_center_access = 6;
					} else {
						this.gc_authenticateLocalPlayer_result = 1;
					}
					return 1;
				case 3:
					this.game_center_chk_timer++;
					// Waits at most one extra call while the result is pending. After that, any
					// result other than pending or failure counts as signed in.
					if( this.game_center_chk_timer < 2 && this.gc_authenticateLocalPlayer_result == -1 ){
						return 1;
					} else {
						if( this.gc_authenticateLocalPlayer_result != -1 && this.gc_authenticateLocalPlayer_result != 0 ){
							this.game_center_access = 4;
						} else {
							this.game_center_access = 6;
						}
					}
					return 1;
				case 4:
					// The pass reads and marks only these copies.
					Buffer.BlockCopy( this.game_center_save, 0, this.game_center_save_back, 0, this.game_center_save.Length );
					Buffer.BlockCopy( this.game_center_save_trans, 0, this.game_center_save_back_trans, 0, this.game_center_save_trans.Length );
					this.loop_trophy = 0;
					this.idx_trophy = 0;
					this.game_center_access = 11;
					return 1;
				case 11:
				{
					// Mode 2 returns an id only if the snapshot has this bit set, and marks the
					// bit in the back trans copy. No id counts as success, so the index still
					// advances.
					string ach_id = this.trophy_id_chk_trans( this.game_center_save_back, this.game_center_save_back_trans, this.loop_trophy, this.idx_trophy, 2 );
					if( ach_id != null ){
						this.gc_reportAchievement( 100f, ach_id );
					} else {
						this.gc_authenticateLocalPlayer_result = 1;
					}
					this.game_center_access = 12;
					// Falls into 12 in the same call, so the result just written is read at once.
					goto case 12;
				}
				case 12:
					if( this.gc_authenticateLocalPlayer_result == -1 ){
						return 1;
					} else {
						if( this.gc_authenticateLocalPlayer_result == 1 ){
							loop_flg = true;
							this.game_center_access = 11;
							this.idx_trophy++;
							// After the last index the copies become the live data and are written
							// to file. Result 1 carries the loop into state 8, which moves to 10
							// and returns.
							if( this.idx_trophy >= KEY_DIR_16 ){
								Buffer.BlockCopy( this.game_center_save_back, 0, this.game_center_save, 0, this.game_center_save.Length );
								Buffer.BlockCopy( this.game_center_save_back_trans, 0, this.game_center_save_trans, 0, this.game_center_save_trans.Length );
								this.game_center_data_save();
								this.game_center_access = 8;
								this.gc_authenticateLocalPlayer_result = 1;
							}
						} else {
							// On failure nothing is written back. loop_flg stays false, so this
							// call returns 0 while state 6 is still pending.
							this.game_center_access = 6;
						}
						break;
					}
				case 8:
					if( this.gc_authenticateLocalPlayer_result == -1 ){
						return 1;
					}
					this.game_center_access = 10;
					return 1;
				case 10:
					this.game_center_access = 9;
					goto case 9;
				case 9:
					// Opens the board picked by game_center_access_mode only if the last step
					// succeeded.
					if( this.gc_authenticateLocalPlayer_result == 1 ){
						if( this.game_center_access_mode == 1 ){
							this.gc_showLeaderboard();
						} else {
							if( this.game_center_access_mode == 2 ){
								this.gc_showTrophyboard();
							}
						}
						this.game_center_access = 5;
					} else {
						this.game_center_access = 6;
					}
					return 1;
				case 6:
					this.game_center_access = 7;
					return 1;
				case 7:
					this.game_center_access = 5;
					return 1;
				case 5:
					this.game_center_access = 0;
					return 1;
				}
			}
		} while( loop_flg );
		return 0;
	}
	
	/// <summary>
	/// Every sign-in test in this code goes through here.
	/// </summary>
	private bool gc_isGameCenterAvailable()
	{
		return GSYS.gpg_stat_chk();
	}
	
	/// <summary>
	/// Tries one automatic sign-in per game_center_ctrl_init: the flag is set before the check, so
	/// later calls do nothing until init clears it.
	/// </summary>
	private void gc_resign_in_chk( gameSystem.GameLib app )
	{
		if( this.gc_signin_chk_flg == 0 ){
			this.gc_signin_chk_flg = 1;
			bool avail = this.gc_isGameCenterAvailable();
			if( !avail ){
				this.gc_SignIn();
			}
		}
	}
	
	private void gc_SignIn()
	{
		GSYS.gpg_sign_in();
	}
	
	private void gc_SignOut()
	{
		GSYS.gpg_sign_out();
	}
	
	private void gc_reportScore( long score, string category )
	{
	}
	
	/// <summary>
	/// Writes the shared result right away, 0 without a sign-in and 1 after handing the percent to
	/// GSYS, so state 12 finds a settled value after this call.
	/// </summary>
	private void gc_reportAchievement( float percent, string identifier )
	{
		if( !this.gc_isGameCenterAvailable() ){
			this.gc_authenticateLocalPlayer_result = 0;
			return;
		}
		GSYS.gpg_achievement_set( identifier, percent );
		this.gc_authenticateLocalPlayer_result = 1;
	}
	
	private void gc_resetAchievement()
	{
	}
	
	private void gc_notifyAchievement( string title, string message )
	{
		this.notify_req( title, message );
	}
	
	private void gc_showLeaderboard()
	{
	}
	
	private void gc_showTrophyboard()
	{
		GSYS.gpg_achievement_show();
	}
	
	/// <summary>
	/// Reads bit num with the low bit first: byte num / 8, mask 1 &lt;&lt; (num % 8). num 10 checks
	/// byte 1 with mask 4. An index at or above len reads 0.
	/// </summary>
	private int bit_data_get( sbyte[] bdat, int num, int len )
	{
		int result = 0;
		if( num < len ){
			int byte_idx = num / 8;
			int mask = 1 << ( num & 7 );
			if( ( bdat[byte_idx] & mask ) != 0 ){
				result = 1;
			}
		}
		return result;
	}
	
	/// <summary>
	/// Sets or clears bit num with bit_data_get's layout; indexes at or above len are ignored. The
	/// &amp; 255 keeps the low 8 bits, so setting bit 7 (mask 128) stores -128 as an sbyte, and
	/// clearing bit 2 ANDs with 251, stored as -5.
	/// </summary>
	private void bit_data_set( sbyte[] bdat, int num, int len, int setDat )
	{
		if( num < len ){
			int byte_idx = num / 8;
			int mask = 1 << ( num & 7 );
			if( setDat != 0 ){
				bdat[byte_idx] |= (sbyte)( mask & 255 );
			} else {
				bdat[byte_idx] &= (sbyte)( ~mask & 255 );
			}
		}
	}
	
	/// <summary>
	/// Counts set bits (chk nonzero) or clear bits (chk 0) among the first len. len must fit the
	/// array, at most 64 for the 8-byte sets here.
	/// </summary>
	private int bit_data_cnt_get( sbyte[] bdat, int chk, int len )
	{
		int bit_cnt = 0;
		for( int i = 0; i < len; i++ ){
			int byte_idx = i / 8;
			int mask = 1 << ( i & 7 );
			if( chk != 0 ){
				if( ( bdat[byte_idx] & mask ) != 0 ){
					bit_cnt++;
				}
			} else {
				if( ( bdat[byte_idx] & mask ) == 0 ){
					bit_cnt++;
				}
			}
		}
		return bit_cnt;
	}
	
	/// <summary>
	/// Passes straight to trophy_set.
	/// </summary>
	private void scr_trophy_set( gameSystem.GameLib app, int mode, int num )
	{
		int num2 = 1;
		if( num2 != 0 ){
			this.trophy_set( app, mode, num );
		}
	}
	
	private void trophy_set( gameSystem.GameLib app, int mode, int num )
	{
		if( this.trophy_set_sub( app, mode, num, 0 ) != 0 ){
		}
	}
	
	/// <summary>
	/// Earns (reset 0) or clears (reset nonzero) achievement num of mode and returns 1 when it
	/// acted. Only mode 0 with a {mode, num} pair that has a trophy_tbl row is accepted. Earning
	/// always sets the bit and saves, but plays the sound and queues a banner only when the bit was
	/// clear. With KEY_DIR_16 above 22, num 22 the first time shows the "Skill User" banner and
	/// sets mask 64 of byte 2; a repeat saves again with no banner. Clearing returns 1 and saves
	/// only if the bit was set.
	/// </summary>
	private int trophy_set_sub( gameSystem.GameLib app, int mode, int num, int reset )
	{
		int ok_mode = -1;
		int trophy_no = -1;
		int result = 0;
		if( mode >= 0 && mode < 1 ){
			ok_mode = mode;
			trophy_no = num;
		}
		if( ok_mode != -1 ){
			// Mode 3 matches the row whatever the bit, so this only tests that the pair exists.
			if( this.trophy_id_chk_trans( this.game_center_save, null, mode, trophy_no, 3 ) == null ){
				return result;
			}
			int bit = this.bit_data_get( this.game_center_save, trophy_no, KEY_DIR_16 );
			if( reset != 0 ){
				if( bit != 0 ){
					result = 1;
					bit = 0;
				}
			} else {
				result = 1;
				if( this.trophy_id_chk_trans( this.game_center_save, null, mode, trophy_no, 0 ) != null && bit == 0 ){
					this.snd_req_sub( app, KEY_DIR_SC_DN, 1 );
					string[] title = new string[1];
					string[] message = new string[1];
					this.notify_achievement_msg_get( mode, trophy_no, title, message );
					this.gc_notifyAchievement( title[0], message[0] );
				}
				bit = 1;
			}
			this.bit_data_set( this.game_center_save, trophy_no, KEY_DIR_16, bit );
			if( result != 0 ){
				this.game_center_data_save();
			}
		}
		return result;
	}
	
	/// <summary>
	/// Row of trophy_tbl matching {id, num}, or -1. The walk stops at the -1 terminator row.
	/// </summary>
	private int trophy_tbl_idx_get( int id, int num )
	{
		int result = -1;
		int i = 0;
		while( gameSystem.trophy_tbl[i][0] != -1 ){
			if( gameSystem.trophy_tbl[i][0] == id && gameSystem.trophy_tbl[i][1] == num ){
				result = i;
				break;
			}
			i++;
		}
		return result;
	}
	
	/// <summary>
	/// title[0] and message[0] act as out values, filled from the language table picked by
	/// gameSystem.japan.
	/// </summary>
	private void notify_achievement_msg_get( int id, int num, string[] title, string[] message )
	{
		int tbl_idx = this.trophy_tbl_idx_get( id, num );
		if( tbl_idx < 0 ){
			title[0] = ns_msg_null;
			message[0] = ns_msg_null;
		} else {
			if( gameSystem.japan ){
				title[0] = gameSystem.notify_achievement_tbl[tbl_idx][0];
				message[0] = gameSystem.notify_achievement_tbl[tbl_idx][1];
			} else {
				title[0] = gameSystem.e_notify_achievement_tbl[tbl_idx][0];
				message[0] = gameSystem.e_notify_achievement_tbl[tbl_idx][1];
			}
		}
	}
	
	/// <summary>
	/// Returns the achievement id of trophy_tbl's row for {id, num}, or null. Modes 0 and 3 return
	/// on a row match alone, mode 2 also needs bit num set in buff, and mode 1 never matches. On a
	/// return, bit num of buff_trans is set if buff_trans is given. Mode 2 with num 23 and bit 23
	/// set returns row 1's id and marks bit 23.
	/// </summary>
	private string trophy_id_chk_trans( sbyte[] buff, sbyte[] buff_trans, int id, int num, int mode )
	{
		int row = 0;
		this.all_trophy_cnt = 0;
		int bit = this.bit_data_get( buff, num, KEY_DIR_16 );
		while( gameSystem.trophy_tbl[row][0] != -1 ){
			this.all_trophy_cnt++;
			if( mode != 1 ){
				if( gameSystem.trophy_tbl[row][0] == id && gameSystem.trophy_tbl[row][1] == num ){
					if( mode == 3 || mode == 0 || bit != 0 ){
						if( buff_trans != null ){
							this.bit_data_set( buff_trans, num, KEY_DIR_16, 1 );
						}
						return gameSystem.achievement_id_tbl[row];
					}
				}
			}
			row++;
		}
		return null;
	}
	
	private void notify_ctrl_init()
	{
		for( int i = 0; i < 10; i++ ){
			this.notify_tit[i] = null;
			this.notify_mes[i] = null;
		}
		this.notify_draw_idx = 0;
		this.notify_req_idx = 0;
		this.notify_req_cnt = 0;
		this.notify_pha = 0;
	}
	
	/// <summary>
	/// Queues a banner in the ten-slot ring; notify_ctrl starts it on its next call.
	/// </summary>
	private void notify_req( string tit, string mes )
	{
		this.notify_tit[this.notify_req_idx] = tit;
		this.notify_mes[this.notify_req_idx] = mes;
		this.notify_req_cnt++;
		this.notify_req_idx++;
		if( this.notify_req_idx >= 10 ){
			this.notify_req_idx = 0;
		}
	}
	
	/// <summary>
	/// Runs one frame of the banner. Phase 0 waits for a request and falls into phase 1 the same
	/// call; drawing happens at the end of any call that leaves the phase nonzero.
	/// </summary>
	private void notify_ctrl()
	{
		GameLib gameLib = gameLibWork;
		switch( this.notify_pha ){
		case 0:
			if( this.notify_req_cnt == 0 ){
				break;
			}
			goto case 1;
		case 1:
			// Texture slot 9 holds the banner icon; it is loaded on demand and freed in phase 4
			// once the queue is empty.
			if( shared_data.sys_tex_font[9] == -1 ){
				this.image_set_tbl( 9 );
			}
			this.notify_draw_tit = this.notify_tit[this.notify_draw_idx];
			this.notify_draw_mes = this.notify_mes[this.notify_draw_idx];
			this.notify_draw_idx++;
			if( this.notify_draw_idx >= 10 ){
				this.notify_draw_idx = 0;
			}
			this.setFont( 0, KEY_DIR_14 );
			int tit_w = this.get_str_width( this.notify_draw_tit );
			this.setFont( 0, KEY_DIR_10 );
			int mes_w = this.get_str_width( this.notify_draw_mes );
			this.setFont( 0, KEY_DIR_18 );
			// The box is as wide as the wider of the title (KEY_DIR_14 font) and the message
			// (KEY_DIR_10 font), plus KEY_DIR_18. The font is left at KEY_DIR_18 afterwards.
			if( mes_w < tit_w ){
				mes_w = tit_w;
			}
			this.notify_w = mes_w + KEY_DIR_18;
			this.notify_th = KEY_DIR_MENU;
			this.notify_mh = KEY_DIR_20;
			this.notify_h = this.notify_th + this.notify_mh;
			this.n_icon_w = 80;
			// Centers icon and box together in 960 pixels: a 300-wide box gives n_icon_x = (960 -
			// 380) / 2 = 290 and notify_x 370.
			this.n_icon_x = ( 960 - ( this.n_icon_w + this.notify_w ) ) / 2;
			this.notify_x = this.n_icon_x + this.n_icon_w;
			// Starts just above the top edge and begins moving in the same call through case 2.
			this.notify_y = 0 - this.notify_h;
			this.notify_dy = KEY_DIR_6;
			this.notify_spd = KEY_DIR_6;
			this.notify_wait = KEY_DIR_ANA_ALL;
			this.notify_pha = 2;
			goto case 2;
		case 2:
			this.notify_y += this.notify_spd;
			// Clamps at notify_dy so a step that doesn't divide the distance can't overshoot.
			if( this.notify_y >= this.notify_dy ){
				this.notify_y = this.notify_dy;
				this.notify_pha = 3;
			}
			break;
		case 3:
			this.notify_wait--;
			if( this.notify_wait <= 0 ){
				this.notify_wait = 0;
				this.notify_req_cnt--;
				// With more banners queued, the next one restarts from above through phase 1
				// without sliding out; only the last one slides out.
				if( this.notify_req_cnt > 0 ){
					this.notify_pha = 1;
				} else {
					this.notify_pha = 4;
				}
			}
			break;
		case 4:
			this.notify_y -= this.notify_spd;
			if( this.notify_y <= 0 - this.notify_h ){
				this.notify_y = 0 - this.notify_h;
				this.notify_pha = 0;
				// A request queued during slide-out keeps the texture, and phase 0 picks it up on
				// the next call.
				if( this.notify_req_cnt == 0 ){
					if( shared_data.sys_tex_font[9] != -1 ){
						this.deleteTexture2( shared_data.sys_tex_font[9] );
						shared_data.sys_tex_font[9] = -1;
					}
				}
			}
			break;
		}
		// Title bar, message bar, icon box and one border around the whole banner, then the
		// centered texts and the icon sprite.
		if( this.notify_pha != 0 ){
			this.__setColor( gameLib, 12632256 );
			this._fillRect( this.notify_x, this.notify_y, this.notify_w, this.notify_th );
			this.__setColor( gameLib, 15790320 );
			this._fillRect( this.notify_x, this.notify_y + this.notify_th, this.notify_w, this.notify_mh );
			this.__setColor( gameLib, 11652154 );
			this._fillRect( this.n_icon_x, this.notify_y, this.n_icon_w, this.notify_h );
			this.__setColor( gameLib, 6316128 );
			this._drawRect( this.n_icon_x, this.notify_y, this.n_icon_w + this.notify_w, this.notify_h );
			this.__setColor( gameLib, 0 );
			this.setFont( 0, KEY_DIR_14 );
			this.drawStringCenter( this.notify_draw_tit, this.notify_x + this.notify_w / 2, this.notify_y + ( this.notify_th - KEY_DIR_18 ) / 2 );
			this.setFont( 0, KEY_DIR_10 );
			this.drawStringCenter( this.notify_draw_mes, this.notify_x + this.notify_w / 2, this.notify_y + this.notify_th + ( this.notify_mh - KEY_DIR_10 ) / 2 );
			this.setFont( 0, KEY_DIR_18 );
			this.SprReq( shared_data.sys_tex_font[9], this.n_icon_x + ( this.n_icon_w - USER_KEY_BUTTON_MAX ) / 2, this.notify_y + ( this.notify_h - USER_KEY_BUTTON_MAX ) / 2, -1, -1, -1, -1, 0, 0, 100, 100, 0, -1, 0 );
		}
	}
	
	/// <summary>
	/// Packs save then trans, 8 bytes each, into a KEY_DIR_2-byte buffer, which must hold at least
	/// 16, and tries the write up to five times. Returns the bytes written, or -1 if all five tries
	/// fail.
	/// </summary>
	private int game_center_data_save()
	{
		FileStream fileStream = null;
		byte[] buf = new byte[KEY_DIR_2];
		string file_name = "gc_save";
		int size = KEY_DIR_2;
		Buffer.BlockCopy( this.game_center_save, 0, buf, 0, 8 );
		Buffer.BlockCopy( this.game_center_save_trans, 0, buf, 8, 8 );
		int i;
		for( i = 0; i < 5; i++ ){
			int err = 0;
			try {
				// OpenOrCreate does not truncate, so only the first size bytes of an existing file
				// are replaced.
				fileStream = new FileStream( gameSystem.mem_path + file_name, FileMode.OpenOrCreate, FileAccess.Write );
				fileStream.Write( buf, 0, size );
			} catch( Exception ) {
				err = 1;
			} finally {
				try {
					if( fileStream != null ){
						fileStream.Close();
						fileStream.Dispose();
					}
				} catch( Exception ) {
					err = 1;
				}
			}
			if( err == 0 ){
				break;
			}
		}
		if( i >= 5 ){
			return -1;
		}
		return size;
	}
	
	/// <summary>
	/// Retries like the save. On success bytes 0-7 go to game_center_save and 8-15 to
	/// game_center_save_trans, and the smaller of KEY_DIR_2 and the file length is returned; -1 if
	/// all five tries fail.
	/// </summary>
	private int game_center_data_load()
	{
		FileStream fileStream = null;
		byte[] buf = null;
		string file_name = "gc_save";
		int size = KEY_DIR_2;
		int i;
		for( i = 0; i < 5; i++ ){
			int err = 0;
			try {
				fileStream = new FileStream( gameSystem.mem_path + file_name, FileMode.Open, FileAccess.Read );
				int rest = (int)fileStream.Length;
				if( buf != null ){
					buf = null;
				}
				buf = new byte[rest];
				int j = 0;
				// Read may return fewer bytes than asked, so it loops until the whole length is
				// in.
				while( rest > 0 ){
					int read_len = fileStream.Read( buf, j, rest );
					j += read_len;
					rest -= read_len;
				}
			} catch( Exception ) {
				err = 1;
			} finally {
				if( fileStream != null ){
					fileStream.Close();
					fileStream.Dispose();
				}
			}
			if( err == 0 ){
				break;
			}
		}
		if( i >= 5 ){
			return -1;
		}
		// A file shorter than 16 bytes counts as a failed load.
		if( buf.Length < 16 ){
			return -1;
		}
		if( size > buf.Length ){
			size = buf.Length;
		}
		Buffer.BlockCopy( buf, 0, this.game_center_save, 0, 8 );
		Buffer.BlockCopy( buf, 8, this.game_center_save_trans, 0, 8 );
		return size;
	}
	
	private void gms_sign_in_btn_ctrl_init()
	{
		this.gms_sign_in_btn_ctrl_wait = 0;
		this.gms_sign_in_btn_ctrl_draw = 0;
		this.gms_sign_in_btn_ctrl_mode = 0;
	}
	
	/// <summary>
	/// Mode 0 hides the button; any other mode shows it and stores mode - 1.
	/// </summary>
	private void gms_sign_in_btn_ctrl_draw_req( int mode )
	{
		if( mode == 0 ){
			this.gms_sign_in_btn_ctrl_draw = 0;
			this.gms_sign_in_btn_ctrl_mode = 0;
		} else {
			this.gms_sign_in_btn_ctrl_draw = 1;
			this.gms_sign_in_btn_ctrl_mode = mode - 1;
		}
	}
	
	/// <summary>
	/// Bit 1 of mode registers the touch area and handles a press; bit 2 draws. The button sits
	/// top-right at x = 960 - 246 - KEY_DIR_9, y 5. A press toggles sign-in, records the new state
	/// in sys_save[KEY_DIR_ANA_ALL], saves the system data and blocks presses for 4 input calls.
	/// </summary>
	private void gms_sign_in_btn_ctrl( gameSystem.GameLib app, int mode )
	{
		int key_no = KEY_DIR_30;
		int btn_w = 246;
		int btn_h = 84;
		int btn_x = 960 - btn_w - KEY_DIR_9;
		int btn_y = 5;
		long key_bit = 1L << key_no;
		if( ( mode & 1 ) != 0 ){
			this.sys_key_req( key_no, btn_x, btn_y, btn_w, btn_h, 1, 1 );
		}
		if( ( mode & 2 ) != 0 ){
			// Without a sign-in it shows the image in font texture slot 7; signed in, a window
			// with the sign-out text.
			if( !this.gc_isGameCenterAvailable() ){
				int ofs_x = 8;
				int ofs_y = 10;
				this.SprReq( shared_data.sys_tex_font[7], btn_x + ofs_x, btn_y + ofs_y, -1, -1, -1, -1, 0, 0, 100, 100, 0, -1, 0 );
			} else {
				int ofs_x = 8;
				int ofs_y = 8;
				this.window_draw3( app, btn_x + ofs_x, btn_y + ofs_y, btn_w - ofs_x * 2, btn_h - ofs_y * 2, KEY_DIR_18 );
				this.__setColor( app, 16777215 );
				this.setHutiColor( app, 0 );
				string text;
				if( gameSystem.japan ){
					text = "ログアウト";
				} else {
					text = "Sign out";
				}
				this.drawString_sub( app, text, btn_x + btn_w / 2, btn_y + ( btn_h - this.font_size ) / 2, 5 );
			}
		}
		if( ( mode & 1 ) != 0 ){
			if( this.gms_sign_in_btn_ctrl_wait == 0 ){
				if( ( app.joyTrg & key_bit ) != 0L ){
					this.snd_req_sub( app, KEY_DIR_SC_DN, 1 );
					if( !this.gc_isGameCenterAvailable() ){
						this.gc_SignIn();
						app.sys_save[KEY_DIR_ANA_ALL] = 1;
					} else {
						this.gc_SignOut();
						app.sys_save[KEY_DIR_ANA_ALL] = 0;
					}
					this.gms_sign_in_btn_ctrl_wait = 4;
					this.data_idx_save( app, app.sys_save, 0, 0, SYS_KEY_BUTTON_ON );
				}
			} else {
				this.gms_sign_in_btn_ctrl_wait--;
			}
		}
	}
	
	/// <summary>
	/// Shown and pressable only while signed in. A press sets game_center_access_mode 2 and state
	/// 1, so later game_center_ctrl calls report earned achievements and then open the achievement
	/// board. The 110-wide button is centered at x = (960 - 110) / 2 = 425.
	/// </summary>
	private void gc_achivement_ctrl( gameSystem.GameLib app, int mode )
	{
		int key_no = KEY_DIR_29;
		int btn_w = 110;
		int btn_h = 84;
		int btn_x = ( 960 - btn_w ) / 2;
		int btn_y = KEY_DIR_6;
		long key_bit = 1L << key_no;
		if( ( mode & 1 ) != 0 && this.gc_isGameCenterAvailable() && this.gms_sign_in_btn_ctrl_wait == 0 ){
			this.sys_key_req( key_no, btn_x, btn_y, btn_w, btn_h, 1, 1 );
			if( ( app.joyTrg & key_bit ) != 0L ){
				this.snd_req_sub( app, KEY_DIR_SC_DN, 1 );
				this.game_center_access_mode = 2;
				this.game_center_access = 1;
			}
		}
		if( ( mode & 2 ) != 0 && this.gc_isGameCenterAvailable() ){
			this.SprReq( shared_data.sys_tex_font[8], btn_x + ( btn_w - 90 ) / 2, btn_y + ( btn_h - USER_KEY_BUTTON_MAX ) / 2, -1, -1, -1, -1, 0, 0, 100, 100, 0, -1, 0 );
		}
	}
	
	private void gpg_key_init( gameSystem.GameLib app )
	{
		this.gms_sign_in_btn_ctrl_init();
	}
	
	/// <summary>
	/// Input pass for both buttons; gpg_key_draw is the matching drawing pass with bit 2.
	/// </summary>
	private void gpg_key_ctrl( gameSystem.GameLib app )
	{
		this.gms_sign_in_btn_ctrl( app, 1 );
		this.gc_achivement_ctrl( app, 1 );
	}
	
	private void gpg_key_draw( gameSystem.GameLib app )
	{
		this.gms_sign_in_btn_ctrl( app, 2 );
		this.gc_achivement_ctrl( app, 2 );
	}
	
	/// <summary>
	/// Null slots are skipped, so this can run before g2d_init.
	/// </summary>
	public void g2d_camera_enable()
	{
		for( int i = 1; i < 7; i++ ){
			if( this.gcam_tbl[i] != null ){
				this.gcam_tbl[i].camera.enabled = true;
			}
		}
	}
	
	public void g2d_camera_disable()
	{
		for( int i = 1; i < 7; i++ ){
			if( this.gcam_tbl[i] != null ){
				this.gcam_tbl[i].camera.enabled = false;
			}
		}
	}
	
	/// <summary>
	/// Builds the six layer cameras and mesh objects, clears camera's culling mask, allocates 3000
	/// four-vertex quad request slots and 10 saved clip rectangles, then sets the clip to the
	/// screen.
	/// </summary>
	private void g2d_init( int w, int h )
	{
		camera.cullingMask = 0;
		this.gcam_tbl[0] = null;
		for( int i = 1; i < 7; i++ ){
			this.gcam_tbl[i] = new GameObject();
			this.gcam_tbl[i].name = "camera " + i;
			this.gcam_tbl[i].AddComponent<Camera>();
			if( i == 1 ){
				this.gcam_tbl[i].camera.clearFlags = CameraClearFlags.SolidColor;
				this.gcam_tbl[i].camera.backgroundColor = new Color( 0f, 0f, 0f );
			} else {
				this.gcam_tbl[i].camera.clearFlags = CameraClearFlags.Depth;
			}
			this.gcam_tbl[i].camera.clearFlags = CameraClearFlags.Depth;
			this.gobj2d_tbl[i] = new GameObject();
			this.gobj2d_tbl[i].name = "mesh " + i;
			this.gobj2d_tbl[i].AddComponent<MeshFilter>();
			this.gobj2d_tbl[i].AddComponent<MeshRenderer>();
			MeshRenderer component = this.gobj2d_tbl[i].GetComponent<MeshRenderer>();
			component.receiveShadows = false;
			component.castShadows = false;
			MeshFilter component2 = this.gobj2d_tbl[i].GetComponent<MeshFilter>();
			component2.mesh = new Mesh();
			this.layer_zoom[i] = 1f;
		}
		this.mtl_dict = new Dictionary<long, int>();
		this.mtl_idx = 0;
		for( int i = 0; i < 3000; i++ ){
			this.req_vert[i] = new Vector3[4];
			this.req_uv[i] = new Vector2[4];
			this.req_col[i] = new Color[4];
		}
		this.pofs = 0f;
		this.draw_pofs = 0f;
		this.tex_font_init();
		for( int i = 0; i < 10; i++ ){
			this.save_clip[i] = new int[4];
		}
		this.disp_width = w;
		this.disp_height = h;
		this.setClip( -this.screen_ofx, -this.screen_ofy, this.screen_width, this.screen_height );
		this.save_clip_idx = 0;
		this.clip_enable_flg = true;
	}
	
	/// <summary>
	/// Letterboxes the layout: the smaller pixel ratio scales both axes and the rest is split
	/// evenly as margins. A 1920x1080 screen with a 960x640 layout gives ratios 2 and 1.6875, so
	/// view_scale 1.6875, a 1620x1080 view and margins of 150 and 0. The camera sits at z 3000 with
	/// far plane 3001, so meshes between z 0 and 3000 stay visible.
	/// </summary>
	private void g2d_camera_init( float zoom )
	{
		float scale_x = this.camera.pixelWidth / this.disp_width;
		float scale_y = this.camera.pixelHeight / this.disp_height;
		bool flag = true;
		this.gcam.camera.depth = (float)this.cam_layer;
		this.gcam.camera.cullingMask = 1 << this.cam_layer;
		if( scale_x < scale_y ){
			this.view_scale = scale_x;
		} else {
			this.view_scale = scale_y;
		}
		float width = this.disp_width * this.view_scale;
		float height = this.disp_height * this.view_scale;
		float ofs_x = ( this.camera.pixelWidth - width ) / 2f;
		float ofs_y = ( this.camera.pixelHeight - height ) / 2f;
		if( flag ){
			this.gcam.camera.rect = new Rect( ofs_x / this.camera.pixelWidth, ofs_y / this.camera.pixelHeight, width / this.camera.pixelWidth, height / this.camera.pixelHeight );
			this.gcam.camera.orthographicSize = this.disp_height / 2 / zoom;
		}
		this.view_x = ofs_x;
		this.view_y = ofs_y;
		this.gcam.camera.orthographic = true;
		this.gcam.camera.nearClipPlane = 0.3f;
		this.gcam.camera.farClipPlane = 3001f;
		this.gcam.camera.transform.position = new Vector3( this.disp_width / 2 + 0.5f, this.disp_height / 2 + 0.5f, 3000f );
		// (1,0,0,0) is a half turn about X, facing -z with world y growing down the screen;
		// (0,1,0,0) is a half turn about Y, which turns the picture upside down compared with the
		// first.
		if( this.screen_rotate == 0 ){
			this.gcam.camera.transform.rotation = new Quaternion( 1f, 0f, 0f, 0f );
		} else {
			this.gcam.camera.transform.rotation = new Quaternion( 0f, 1f, 0f, 0f );
		}
	}
	
	/// <summary>
	/// Places the current layer's camera on a pixel rectangle of the screen, showing h2 layout
	/// units tall and centered on cx, cy.
	/// </summary>
	private void g2d_camera_init( float zoom, float x, float y, float w, float h, float w2, float h2, float cx, float cy )
	{
		bool flag = true;
		this.gcam.camera.depth = ( float )this.cam_layer;
		this.gcam.camera.cullingMask = 1 << this.cam_layer;
		this.gcam.camera.useOcclusionCulling = true;
		if( flag ){
			this.gcam.camera.rect = new Rect( x / this.camera.pixelWidth, y / this.camera.pixelHeight, w / this.camera.pixelWidth, h / this.camera.pixelHeight );
			this.gcam.camera.orthographicSize = h2 / 2f / zoom;
		}
		this.gcam.camera.orthographic = true;
		this.gcam.camera.nearClipPlane = 0.3f;
		this.gcam.camera.farClipPlane = 3001f;
		this.gcam.camera.transform.position = new Vector3( cx + 0.5f, cy + 0.5f, 3000f );
		this.gcam.camera.transform.rotation = new Quaternion( 1f, 0f, 0f, 0f );
	}
	
	/// <summary>
	/// Starts a frame's requests: hides all six layers and resets the counters, so each layer used
	/// must be shown again through g2d_req_init, beginning at layer 1.
	/// </summary>
	public void req_init()
	{
		for( int i = 1; i < 7; i++ ){
			this.gcam_tbl[i].SetActiveRecursively( false );
			this.gobj2d_tbl[i].SetActiveRecursively( false );
		}
		this.req_cnt = 0;
		this.g3d_req_cnt = 0;
		this.cam_layer = 1;
		if( this.gameLibWork.game_end_flg == 4 ){
			this.gameLibWork.game_end_flg = 0;
		}
	}
	
	/// <summary>
	/// Takes the camera and mesh of cam_layer, fits the camera to the full screen and shows both.
	/// </summary>
	public void g2d_req_init( float zoom )
	{
		this.gcam = this.gcam_tbl[this.cam_layer];
		this.gobj2d = this.gobj2d_tbl[this.cam_layer];
		this.g2d_camera_init( zoom );
		this.gobj2d.layer = this.cam_layer;
		this.gcam.SetActiveRecursively( true );
		this.gobj2d.SetActiveRecursively( true );
	}
	
	/// <summary>
	/// y counts from the top of a 640-high layout and is flipped to the bottom-up rect, then scaled
	/// and offset by the view_scale and view_x/view_y of the last full-screen setup, which must
	/// already have run. y 100 with h 200 becomes 340 before scaling.
	/// </summary>
	public void g2d_req_init( float zoom, float x, float y, float w, float h, float cx, float cy )
	{
		this.gcam = this.gcam_tbl[this.cam_layer];
		this.gobj2d = this.gobj2d_tbl[this.cam_layer];
		y = 640f - ( y + h );
		this.g2d_camera_init( zoom, this.view_x + x * this.view_scale, this.view_y + y * this.view_scale, w * this.view_scale, h * this.view_scale, w, h, cx, cy );
		this.gobj2d.layer = this.cam_layer;
		this.gcam.SetActiveRecursively( true );
		this.gobj2d.SetActiveRecursively( true );
	}
	
	/// <summary>
	/// Returns 0 for any name.
	/// </summary>
	public int KasanMaterialChk( string mat_name )
	{
		int result = 0;
		return result;
	}
}
