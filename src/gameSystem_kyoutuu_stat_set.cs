/*
 * Applies one battle status change to the combatant indexed by tag, choosing the action from the
 * code in flg. Codes 4 to 7 go straight to para_chg_dat_set with a base value of -25 and mark the
 * player status display for redraw. Every other handled code first calls btl_status_set with rnd.
 * Only when that leaves app.attack_hit_flg true does the branch set a status counter, place the
 * effect through efe_pos_set and request the visual effect, passing tag + 1 and wait. A flg
 * matching no branch changes only app.attack_hit_flg.
 */
using UnityEngine;

public partial class gameSystem{
	void kyoutuu_stat_set( GameLib app, int tag, int flg, int num, int rnd, int wait, int miss_flg ){
		int efe_pos_flg;
		int base_val;

		efe_pos_flg = 0;
		// Effect position mode 2 is chosen only for a brave skill aimed at an index below
		// app.btl_ply_max; otherwise mode 0 goes to efe_pos_set.
		if ( app.brave_skill_flg && ( tag < app.btl_ply_max ) ){
			efe_pos_flg = 2;
		}

		// Cleared before dispatch so that the hit checks below read only what this call's
		// btl_status_set leaves, never a value from an earlier call.
		app.attack_hit_flg = false;

		// Both paths of the inner check leave base_val at -25, so -25 is passed for any tag. When
		// app.btl_com_dat is 8, the seventh argument is 5 instead of 8.
		if ( flg == 4 ){
			base_val = -25;
			if ( !app.btl_esc_flg && ( tag >= app.btl_ply_max ) ){
				base_val = -25;
			}
			if ( app.btl_com_dat == 8 ){
				para_chg_dat_set( app, tag, num, wait, 4, 5, 5, KEY_DIR_1, base_val, miss_flg );
			}
			else{
				para_chg_dat_set( app, tag, num, wait, 4, 5, 8, KEY_DIR_1, base_val, miss_flg );
			}
			// Set after the parameter change so that the player status display is redrawn.
			app.ply_stat_draw_flg = 1;
		}
		else if ( flg == 7 ){	// 幸運
			base_val = -25;
			if ( !app.btl_esc_flg && ( tag >= app.btl_ply_max ) ){
				base_val = -25;
			}
			if ( app.btl_com_dat == 8 ){
				para_chg_dat_set( app, tag, num, wait, 7, 5, 5, KEY_DIR_4, base_val, miss_flg );
			}
			else{
				para_chg_dat_set( app, tag, num, wait, 7, 5, 8, KEY_DIR_4, base_val, miss_flg );
			}
			app.ply_stat_draw_flg = 1;
		}
		else if ( flg == 6 ){
			base_val = -25;
			if ( !app.btl_esc_flg && ( tag >= app.btl_ply_max ) ){
				base_val = -25;
			}
			if ( app.btl_com_dat == 8 ){
				para_chg_dat_set( app, tag, num, wait, 6, 5, 5, KEY_DIR_3, base_val, miss_flg );
			}
			else{
				para_chg_dat_set( app, tag, num, wait, 6, 5, 8, KEY_DIR_3, base_val, miss_flg );
			}
			app.ply_stat_draw_flg = 1;
		}
		else if ( flg == 5 ){
			base_val = -25;
			if ( !app.btl_esc_flg && ( tag >= app.btl_ply_max ) ){
				base_val = -25;
			}
			if ( app.btl_com_dat == 8 ){
				para_chg_dat_set( app, tag, num, wait, 5, 5, 5, KEY_DIR_2, base_val, miss_flg );
			}
			else{
				para_chg_dat_set( app, tag, num, wait, 5, 5, 8, KEY_DIR_2, base_val, miss_flg );
			}
			app.ply_stat_draw_flg = 1;
		}
		else if ( flg == 11 ){	//毒攻撃
			btl_status_set( app, tag, flg, rnd );
			if ( app.attack_hit_flg ){
				// Bit 262144 (1 << 18) is ORed into the character flags only on a hit, before the
				// counter and effect are set.
				app.btl_chr_flg[tag] |= 262144;
				stat_counter_set( app, tag, 4, 5, 8);
				efe_pos_set( app, tag, efe_pos_flg );
				// Reads the position that efe_pos_set just wrote into app.efe_pos, so efe_pos_set
				// must run first.
				effect_request( KEY_DIR_21, app.efe_pos[0], app.efe_pos[1], app.efe_pos[2],
							( tag + 1 ), wait, btl_efe_size_get( app, tag ), new Vector3( 0.0f,0.0f,0.0f ), new Vector3( 0.0f,0.0f,0.0f ) );
			}
			else if ( miss_flg != 0 ){
			}
		}
		else if ( flg == KEY_DIR_1 ){	// 麻痺攻撃
			btl_status_set( app, tag, flg, rnd );
			if ( app.attack_hit_flg ){
				// Bit 65536 (1 << 16) is added on a hit, the same bit the paralysis cure branch
				// tests.
				app.btl_chr_flg[tag] |= 65536;
				stat_counter_set( app, tag, 5, 5, 8);
				efe_pos_set( app, tag, efe_pos_flg );
				effect_request( KEY_DIR_19, app.efe_pos[0], app.efe_pos[1], app.efe_pos[2],
							( tag + 1 ), wait, btl_efe_size_get( app, tag ), new Vector3( 0.0f,0.0f,0.0f ), new Vector3( 0.0f,0.0f,0.0f ) );
			}
			else if ( miss_flg != 0 ){
			}
		}
		else if ( flg == KEY_DIR_SC_DN ){	// 混乱
			btl_status_set( app, tag, flg, rnd );
			if ( app.attack_hit_flg ){
				stat_counter_set( app, tag, KEY_DIR_18, 5, 8);
				efe_pos_set( app, tag, efe_pos_flg );
				effect_request( KEY_DIR_19, app.efe_pos[0], app.efe_pos[1], app.efe_pos[2],
							( tag + 1 ), wait, btl_efe_size_get( app, tag ), new Vector3( 0.0f,0.0f,0.0f ), new Vector3( 0.0f,0.0f,0.0f ) );
			}
			else if ( miss_flg != 0 ){
			}
		}
		else if ( flg == 10 ){	// 攻撃
			btl_status_set( app, tag, flg, rnd );
			if ( app.attack_hit_flg ){
				// A command code of 8 passes counter arguments 4, 4 instead of 5, 8.
				if ( app.btl_com_dat == 8 ){
					stat_counter_set( app, tag, 2, 4, 4);
				}
				else{
					stat_counter_set( app, tag, 2, 5, 8);
				}
				efe_pos_set( app, tag, efe_pos_flg );
				effect_request( KEY_DIR_20, app.efe_pos[0], app.efe_pos[1], app.efe_pos[2],
							( tag + 1 ), wait, btl_efe_size_get( app, tag ), new Vector3( 0.0f,0.0f,0.0f ), new Vector3( 0.0f,0.0f,0.0f ) );
			}
			else if ( miss_flg != 0 ){
			}
		}
		else if ( flg == KEY_DIR_SC_UP ){	// 魅了攻撃
			btl_status_set( app, tag, flg, rnd );
			if ( app.attack_hit_flg ){
				stat_counter_set( app, tag, 6, 5, 8);
				efe_pos_set( app, tag, efe_pos_flg );
				effect_request( KEY_DIR_22, app.efe_pos[0], app.efe_pos[1], app.efe_pos[2],
							( tag + 1 ), wait, btl_efe_size_get( app, tag ), new Vector3( 0.0f,0.0f,0.0f ), new Vector3( 0.0f,0.0f,0.0f ) );

			}
			else if ( miss_flg != 0 ){
			}
		}
		else if ( flg == 9 ){	// 沈黙
			btl_status_set( app, tag, flg, rnd );
			if ( app.attack_hit_flg ){
				stat_counter_set( app, tag, 1, 5, 8);
				efe_pos_set( app, tag, efe_pos_flg );
				effect_request( KEY_DIR_19, app.efe_pos[0], app.efe_pos[1], app.efe_pos[2],
							( tag + 1 ), wait, btl_efe_size_get( app, tag ), new Vector3( 0.0f,0.0f,0.0f ), new Vector3( 0.0f,0.0f,0.0f ) );
			}
			else if ( miss_flg != 0 ){
			}
		}
		else if ( flg == KEY_DIR_2 ){	// 沈黙解除
			btl_status_set( app, tag, flg, rnd );
			if ( app.attack_hit_flg ){
				// If this status bit is already set, the hit only clears the bits in 65792 (65536
				// + 256), and no counter or effect follows. Otherwise the counter is set and the
				// effect requested.
				if ( ( app.btl_chr_stat[tag] & SYS_KEY_BUTTON_ON ) != 0 ){	// 沈黙？
					app.btl_chr_stat[tag] &= ~65792;
				}
				else{
					if ( app.btl_com_dat == 8 ){
						stat_counter_set( app, tag, 0, 4, 4);
					}
					else{
						stat_counter_set( app, tag, 0, 5, 8);
					}

					efe_pos_set( app, tag, efe_pos_flg );
					effect_request( KEY_DIR_25, app.efe_pos[0], app.efe_pos[1], app.efe_pos[2],
								( tag + 1 ), wait, btl_efe_size_get( app, tag ), new Vector3( 0.0f,0.0f,0.0f ), new Vector3( 0.0f,0.0f,0.0f ) );
				}
			}
			else if ( miss_flg != 0 ){
			}
		}
		else if ( flg == 8 ){	// 麻痺解除
			btl_status_set( app, tag, flg, rnd );
			if ( app.attack_hit_flg ){
				// Same split as the branch above, tested on bit 65536, which is one of the two
				// bits cleared by the mask 65792.
				if ( ( app.btl_chr_stat[tag] & 65536 ) != 0 ){
					app.btl_chr_stat[tag] &= ~65792;
				}
				else{
					stat_counter_set( app, tag, 3, 5, 8);
					efe_pos_set( app, tag, efe_pos_flg );
					effect_request( KEY_DIR_23, app.efe_pos[0], app.efe_pos[1], app.efe_pos[2],
								( tag + 1 ), wait, btl_efe_size_get( app, tag ), new Vector3( 0.0f,0.0f,0.0f ), new Vector3( 0.0f,0.0f,0.0f ) );
				}
			}
			else if ( miss_flg != 0 ){
			}
		}
	}
}
