/*
 * Draws the battle characters for one frame and advances the battle timers and phase steps tied to
 * that drawing. btl_char_disp first builds app.disp_pri_tbl (enemies in pri_tbl area order, then
 * players) and walks it twice: once to queue 3D models and register tap areas, and once to place
 * or remove each character's effect objects. After flushing the 3D and 2D requests it draws enemy
 * HP bars and the target selection. Then, by app.btl_pha and app.btl_effect, it runs the escape,
 * attack, magic, drain and ending steps, which can change btl_pha, remove enemies or count down
 * btlaniTime. State is shared through app, shared_data and GSYS.cobj_data_obj, where player i's
 * model sits at slot scr_hensu[269 + i] and each enemy's at 8 plus its enemy index.
 */
using System;
using UnityEngine;

partial class gameSystem {
	/// <summary>
	/// Fill colour for each camera flush slot. Its r, g and b components run from 0 to 1 and are
	/// scaled to 0–255 when the fill is drawn.
	/// </summary>
	public Color[] cam_flush_col;
	/// <summary>
	/// Fills still to draw for each of the three flush slots. Each fill decrements it, and the
	/// slot's cam_flush_flg is cleared once it reaches zero.
	/// </summary>
	public int[] cam_flush_num = new int[3];
	/// <summary>
	/// Frame counter per flush slot; a fill is drawn only when it is a multiple of 4. With num 2
	/// and tim 0, fills happen at tim 0 and tim 4, and the flag is then cleared. Nothing here
	/// resets tim.
	/// </summary>
	public int[] cam_flush_tim = new int[3];
	// The order the enemy areas are drawn in: the back row, then the front row.
	public int[] pri_tbl = { 7, 8, 9, 4, 5, 6 };
	// How much a targeted enemy is brightened over its four two-frame steps.
	public int[] tag_ani = { 0, 1, 2, 1 };
	// How each monster model's tap area is moved (x, y) and widened (w, h), and moved for a giant.
	public int[][] btl_mon_tap_aera_ofs_tbl = { new int[] { 0, 0, 0, 0, 0 }, new int[] { 0, 0, 0, 0, 0 } };

	/// <summary>
	/// The character passes use a draw offset of 0,0, and screen_ofx/screen_ofy are restored before
	/// the phase handling. Many countdowns (btlaniTime, btlemyTime, tag_area_draw_wait, flush
	/// timers) move by one for each call.
	/// </summary>
	void btl_char_disp( gameSystem.GameLib app )
	{
		int		i, j;
		int		scr;
		int		draw_x, draw_y;
		int		reversal_flg = 0, img_idx, attr;
		int		dam_num = 0, add_x = 0;
		int		draw_flg = 0, alp_wk = 0, bj;
		int		ptn = 0, height, add_c;
		float	alp_rate;
		String	str_wk;
		int		mjst_spd, mjst_st, mjst_en;
		sbyte	char_almost_flg;

		int temp_j;
		int gon;
		int dam;


		// The queue-movement check runs only while no result is showing, the battle has not ended,
		// the shortcut number is below KEY_DIR_2, player status drawing is on or the phase is not
		// 2, and the screen is not scrolled.
		if( app.result_start_flg == false   &&   app.btl_end_flg == false
		 &&   app.btl_short_cut_num < KEY_DIR_2 )
		{
			if( app.ply_stat_draw_flg != 0   ||   app.btl_pha != 2 )
			{
				if( shared_data.btl_scr_ofs_x == 0 )
				{
					que_tbl_move_chk( app, 0 );
				}
			}
		}

		int prt = 0;

		// Enemies are ordered by pri_tbl: for each area in turn, every enemy standing in it is
		// appended. For example, enemies in areas 5 and 8 come out as 8 then 5. An enemy whose
		// area is not in pri_tbl gets no entry.
		if( app.btl_emy_max > 1   ||   app.btl_esc_flg == true )
		{
			for( j = 0 ; j < 6 ; j++ ){
				for( i = 0 ; i < app.btl_emy_max ; i++ ){
					if( app.btl_chr_area[app.btl_ply_max + i] == pri_tbl[j] ){
						app.disp_pri_tbl[prt] = app.btl_ply_max + i;
						prt ++;
					}
				}
			}
		}
		else{
			// A lone enemy is appended whatever its area.
			app.disp_pri_tbl[prt] = app.btl_ply_max;
			prt ++;
		}
		// Players always follow the enemies, so prt ends as the number of ordered enemies plus
		// btl_ply_max.
		for( i = 0 ; i < app.btl_ply_max;i++ ){
			app.disp_pri_tbl[prt] = i;
			prt ++;
		}

		set_draw_ofs( 0, 0 );

		/* 3D 描画 */
		for( int k = 0;k < prt; k ++ ){
			int num;
			Transform[] tds;
			int	chbnum;

			// Indices below btl_ply_max are players; the rest are enemies.
			i = app.disp_pri_tbl[k];

			if( i < app.btl_ply_max )
			{
				// A player is skipped while the effect draws characters and that player is the
				// current actor (btl_act_que_tbl[0]).
				if( shared_data.efe_chr_draw_flg == 0   ||   app.btl_act_que_tbl[0] != i )
				{
					height = -1;
					ptn = app.btl_chr_ptn[i];
					scr = app.scr_hensu[269 + i];
					alp_wk = app.btl_chr_height[i];

					btl_chr_2d_pos_set( app, i, 0 + scr );

					/* 映像を描画する位置 */
					draw_x = pos_x_get( app, i, app.btl_chr_down_x[i] ) + shared_data.btl_scr_ofs_x;
					draw_y = pos_y_get( app, i, app.btl_chr_down_y[i] );

					/* ダメージの描画(バトルで使用)  -  如何なる状態でも描画する */
					j = dam_draw_now_chk( app, i, 1 );
					reversal_flg = 0;
					if( app.draw_dam_num_chk == true )
					{
						if( (app.btl_act_que_tbl[0] >= app.btl_ply_max)   ||   (app.btl_chr_flg[app.btl_act_que_tbl[0]] & 8) == 0 )
						{
							if( j == 0 )
							{
								dam_num = dam_draw_now_chk( app, i, 0 );
								if( dam_num != 0 )
								{
									if( app.time_stop_flg == 0   ||   app.btl_act_que_tbl[0] != i )
									{
										reversal_flg = 1;
									}
								}
							}
						}
					}

					/* キャラクタを描画 */
					if( app.btl_chr_hp[i] != 0 )
					{
						// The cases are tested in order and the first match wins, so a pending
						// btl_chr_ptn_chg outranks every other case. Only some cases do more than
						// set height: flag 2 calls btl_atk_snd_flg_set, and the
						// acting-player-with-flag-8 case moves the character and turns on
						// ply_stat_draw_flg.
						height = ptn;

						char_almost_flg = 0;

						/* ターゲット選択状態（モーションは一部通常と違う） */
						if( app.btl_chr_ptn_chg[i] != -1 )
						{
							height = app.btl_chr_ptn_chg[i];
						}
						else if( j != 0 )
						{
							height = ptn + 3;				/* ダメージモーション */
						}
						else if( (app.btl_chr_flg[i] & 4) != 0   &&  app.btl_act_que_tbl[0] == i
							 &&   app.btl_effect == KEY_DIR_1   &&   (app.btl_chr_flg[i] & 2) == 0 )
						{
							height = ptn + 9;
						}
						else if( reversal_flg != 0 )
						{
							height = ptn + 7;
						}
						else if( (app.btl_chr_flg[i] & 2) != 0 )
						{
							btl_atk_snd_flg_set( app, i );
						}
						else if( (app.btl_chr_flg[i] & 0x801) != 0 )
						{
							height = ptn + 3;
						}
						else if( (app.btl_chr_flg[i] & 0x10000000) != 0 )
						{
							height = ptn + 9;
						}
						else if( app.btl_act_que_tbl[0] < app.btl_ply_max && (app.btl_chr_flg[app.btl_act_que_tbl[0]] & 8) != 0 )
						{
							// The shift grows as btlaniTime falls below 8. For example, btlaniTime
							// 5 gives 3 * KEY_DIR_11.
							draw_x += ( KEY_DIR_11 * (8 - app.btlaniTime ) );
							app.ply_stat_draw_flg = 1;
						}
						else if( app.btl_end_flg == true )
						{
							height = ptn;						/* 静止画 */
							height = ptn + 11;
						}
						else
						{
							if( (app.btl_chr_flg[i] & 4) != 0
							 &&   ( app.btl_act_que_tbl[0] != i   ||   app.act_chr_flg == false   ||   app.skill_eisyou_flg == true ) )
							{
								/* 魔法モーション */
								height = ptn + 8;
							}
							else if( (app.btl_chr_stat[i] & 0x9e00) != 0   ||
									 app.btl_chr_hp_max[i] / 5 > app.btl_chr_hp[i]   ||
									 (app.btl_chr_stat[i] & (1 << 18)) != 0 )
							{
								// hp_max / 5 uses integer division. With hp_max 103 the limit is
								// 20, so 19 HP counts as low and 20 does not.
								height = ptn + 10;		/* 瀕死ポーズ */
							}
							else{
								height = 0;							/* 静止画 */
								// Only a character that falls through every earlier case gets
								// btl_chr_ani_ctrl below.
								char_almost_flg = 1;
							}
						}

						draw_flg = 0;

						// Weapon models sit at 14 + scr plus 8 per weapon index. The weapon is
						// queued only if that slot holds an object.
						g3d_req( GSYS.cobj_data_obj[0 + scr] );

						if( GSYS.cobj_data_obj[14 + scr + app.btl_chr_now_wep_idx[i] * 8] != null )
						{
							g3d_req( GSYS.cobj_data_obj[14 + scr + app.btl_chr_now_wep_idx[i] * 8] );
						}

						// The cast uses UnityEngine.Object's bool conversion, which is false for a
						// missing or destroyed object.
						if( (bool)app.btl_efe_obj_wep_aura[i, app.btl_chr_now_wep_idx[i]] )
						{
							g3d_req( app.btl_efe_obj_wep_aura[i, app.btl_chr_now_wep_idx[i]] );
						}

						if( char_almost_flg == 1 )
							btl_chr_ani_ctrl( app, scr, 0 );

						// Tap areas are registered only when neither bit of 0x1080000 is set. Key
						// id 14 + i uses a rectangle centred on draw_x that reaches btl_chr_height
						// up from draw_y. For example, width 100 at draw_x 300 spans x 250 to 350.
						// Phase 6 always registers it; phase 7 does so only for selBtl 100 or 101
						// with skill column 3 equal to KEY_DIR_1 or 14.
						if( (app.btl_chr_flg[i] & 0x1080000) == 0 )
						{
							if( app.btl_pha == 6 )
							{
								sys_key_req( 14 + i, draw_x - (app.btl_chr_width[i] >> 1), draw_y - app.btl_chr_height[i], app.btl_chr_width[i], app.btl_chr_height[i], 1, 2 );
							}
							else if( app.btl_pha == 7 )
							{
								if( app.selBtl == 100   ||   app.selBtl == 101 )
								{
									if( skill_data_tbl[app.skillIdxSta][3] == KEY_DIR_1   ||   skill_data_tbl[app.skillIdxSta][3] == 14 )
									{
										sys_key_req( 14 + i, draw_x - (app.btl_chr_width[i] >> 1), draw_y - app.btl_chr_height[i], app.btl_chr_width[i], app.btl_chr_height[i], 1, 2 );
									}
								}
							}
						}
					}
					else
					{
						// A player with 0 HP queues only the body model. In phase 6 it still
						// registers a fixed 170 by 110 tap rectangle.
						height = app.btl_chr_ptn[i] + KEY_DIR_SC_UP;
						__setColor( app, 0 );

						g3d_req( GSYS.cobj_data_obj[0 + app.scr_hensu[269 + i]] );

						app.trans_mode = 0;
						if( app.btl_pha == 6 )
						{
							/* 半透明にして描画(黒いキャラ用) */
							sys_key_req( 14 + i, draw_x - (app.btl_chr_width[i] >> 1) - KEY_DIR_21, draw_y - 60, 150 + 20, 90 + 20, 1, 2 );
						}
					}
				}
			}
			else if( app.btl_short_cut_num < KEY_DIR_2 )
			{
				// Enemies are handled only while the shortcut number is below KEY_DIR_2, and their
				// 2D position slot is 8 plus the enemy index.
				btl_chr_2d_pos_set( app, i, 8 + i - app.btl_ply_max );

				// draw_x is the left edge: half the width, scaled by the percentage from
				// emy_draw_rate_get, is taken from down_x. For example, width 200 at rate 50 gives
				// 100 * 50 / 100 = 50. draw_y is the top edge, found the same way from the full
				// height.
				draw_x = app.btl_chr_down_x[i] - (app.btl_chr_width[i] >> 1) * emy_draw_rate_get( app, i ) / 100
					   + shared_data.btl_scr_ofs_x
					   + btl_mon_tap_aera_ofs_tbl[app.btl_chr_img_no[i]][0];
				draw_y = app.btl_chr_down_y[i] - app.btl_chr_height[i] * emy_draw_rate_get( app, i ) / 100
					   + btl_mon_tap_aera_ofs_tbl[app.btl_chr_img_no[i]][1] + KEY_DIR_10;
				add_x = btl_mon_tap_aera_ofs_tbl[app.btl_chr_img_no[i]][2];
				add_c = btl_mon_tap_aera_ofs_tbl[app.btl_chr_img_no[i]][3];

				if( app.btl_chr_hp[i] > 0 )
				{
					ptn = app.btl_chr_ptn[i];

					// alp_wk holds the y passed to emy_draw_ptn_sub, and the dying-enemy branch
					// below also uses it.
					alp_wk = draw_y;

					// In phase 7 a targeted enemy is skipped here and drawn once, highlighted, by
					// the block after the tap area.
					if( app.btl_pha != 7   ||   target_set_chk( app, i ) != 1 )
					{
						emy_draw_ptn_sub( app, i, ptn, app.btl_chr_img_idx[i], draw_x, alp_wk, 0, 0 );
					}

					if( app.btl_pha == 7 )
					{
						// taikon_ofs is fixed at 100, so only tag_area_draw_wait decides whether
						// phase-7 tap areas are registered.
						int taikon_ofs = 100;

						if( app.tag_area_draw_wait <= 0   &&   taikon_ofs == 100 )
						{
							// For an unscaled enemy the tap rectangle starts at draw_x and moves
							// up by pos_ofsz * 90. It moves by KEY_DIR_26 more when flag2 bit
							// 0x2000000 is set, and its key id is KEY_DIR_5 + area - 4.
							if( app.btl_chr_scale[i,0] <= 1.0f ){
								if((app.btl_chr_flg2[i] & 0x2000000) != 0)
								{
									sys_key_req( KEY_DIR_5 + app.btl_chr_area[i] - 4, draw_x, draw_y - (int)(app.btl_chr_pos_ofsz[i] * 90) + KEY_DIR_26, app.btl_chr_width[i] + add_x, app.btl_chr_height[i] + add_c, 1, 2 );
								}else{
									sys_key_req( KEY_DIR_5 + app.btl_chr_area[i] - 4, draw_x, draw_y - (int)(app.btl_chr_pos_ofsz[i] * 90), app.btl_chr_width[i] + add_x, app.btl_chr_height[i] + add_c, 1, 2 );
								}
							}
							else{
								// For a scaled enemy the rectangle grows by (scale - 1) of its
								// size and moves back by half the growth, so it stays centred. For
								// example, width 100 at scale 1.5 becomes 150 wide and starts 25
								// further left.
								int em_ofs = 0;

								// Size-2 enemies, or those with flag2 bit 0x400000, move by table
								// column 4. A big enemy whose monster data has bit 0x1000 is
								// raised 80 more.
								if((app.btl_chr_flg2[i] & 0x400000) != 0 ||
								   app.btl_chr_size[i] == 2){
									draw_y = draw_y + btl_mon_tap_aera_ofs_tbl[app.btl_chr_img_no[i]][4];
								}

								if(app.big_emy_flg == true &&
									(app.monster_dat_tbl[i - app.btl_ply_max][KEY_DIR_7] & 0x1000) != 0 ){
									em_ofs -= 80;
								}

								sys_key_req( KEY_DIR_5 + app.btl_chr_area[i] - 4,
									draw_x - (int)((app.btl_chr_scale[i,0] - 1f) * (app.btl_chr_width[i] + add_x)) / 2,
									draw_y - (int)((app.btl_chr_scale[i,1] - 1f) * (app.btl_chr_height[i] + add_c)) / 2 - (int)(app.btl_chr_pos_ofsz[i] * 90) + em_ofs,
									app.btl_chr_width[i] + add_x + (int)((app.btl_chr_scale[i,0] - 1f) * (app.btl_chr_width[i] + add_x)),
									app.btl_chr_height[i] + add_c + (int)((app.btl_chr_scale[i,1] - 1f) * (app.btl_chr_height[i] + add_c)),
									1, 2 );
							}
						}
					}

					if( app.btl_pha == 7   &&   target_set_chk( app, i ) == 1 )
					{
						// (sysTim & 7) >> 1 steps through tag_ani every two frames. For example,
						// sysTim 5 gives index 2, value 2 and add count 3. The count is reset
						// after the draw so no other enemy gets the brightening.
						app.emy_draw_add_cnt = (short) (tag_ani[(app.sysTim & 7) >> 1] + 1);
						emy_draw_ptn_sub( app, i, ptn, app.btl_chr_img_idx[i], draw_x, alp_wk, 0, 1 );
						app.emy_draw_add_cnt = 0;
					}
				}
				else if( (app.btl_chr_flg[i] & KEY_DIR_18) != 0 )
				{
					j = app.btldeathTime;
					scr = emy_draw_rate_get( app, i );

					emy_draw_ptn_sub( app, i, ptn, app.btl_chr_img_idx[i], draw_x, alp_wk, 0, 0 );

					app.trans_mode = 0;

					// When the shared btldeathTime runs out, flag 0x20 is cleared. If
					// non_jaaku_mon_chk returns 0, every transform under the enemy model moves to
					// layer KEY_DIR_6. Both death timers are then zeroed.
					if( app.btldeathTime <= 0 )
					{
						app.btl_chr_flg[i] &= ~0x20;
						if( non_jaaku_mon_chk( app, i ) == 0   &&   GSYS.cobj_data_obj[8 + i - app.btl_ply_max] != null )
						{
							tds = GSYS.cobj_data_obj[8 + i - app.btl_ply_max].GetComponentsInChildren<Transform>();
							num = tds.Length;

							for( chbnum = 0;chbnum < num;chbnum ++){
								tds[chbnum].gameObject.layer = KEY_DIR_6;
							}
						}

						app.btldeathTime = app.btldeathTime2 = 0;
					}
				}
			}

			// While flag 0x2000 or flag2 bit 0x4000 is set, btl_ref_draw_time counts down by one
			// each call and stops at 0.
			if( (app.btl_chr_flg[i] & 0x2000) != 0   ||
				(app.btl_chr_flg2[i] & 0x4000) != 0   ){
				if( app.btl_ref_draw_time[i] != 0 )
				{
					app.trans_mode = 0;
					app.btl_ref_draw_time[i]--;
				}
			}
		}

		// The 3D flag and draw counter are reset, and the effect draw request is made, only while
		// no result screen is up.
		if( app.btl_result_flg == false )
		{
			shared_data.draw_3d_flg = 0;

			draw_req_effect( 3, 500 );
			shared_data.draw_counter = 0;
		}



		/* 名前ハイライト表示 */
		for( int k = 0 ; k < prt ; k++ )
		{
			i = app.disp_pri_tbl[k];

			if( i < app.btl_ply_max ){
				if( app.btl_efe_obj_id[app.scr_hensu[269 + i]] != null ){
					if( (app.btl_chr_flg[i] & 0x4) != 0   &&  app.btl_pha != 7  && app.btl_pha != 6 ){
						if( GSYS.cobj_data_obj[0 + app.scr_hensu[269 + i]] != null ){
							app.btl_efe_obj_id[app.scr_hensu[269 + i]].transform.position = GSYS.cobj_data_obj[0 + app.scr_hensu[269 + i]].transform.position;
						}
						g3d_req( app.btl_efe_obj_id[app.scr_hensu[269 + i]]);
					}else{
						g3d_del_req( app.btl_efe_obj_id[app.scr_hensu[269 + i]]);
					}
				}
				if( app.btl_efe_obj_id_ijou[i] != null ){
					if( app.btl_pha != 7  && app.btl_pha != 6 ){
						if( GSYS.cobj_data_obj[0 + app.scr_hensu[269 + i]] != null ){
							Vector3 posd = GSYS.cobj_data_obj[0 + app.scr_hensu[269 + i]].transform.position;
							// The btl_efe_obj_id_ijou object sits 0.6 units above the player's
							// model.
							posd.y += 0.6f; 
							app.btl_efe_obj_id_ijou[i].transform.position = posd;
						}
						g3d_req( app.btl_efe_obj_id_ijou[i]);
					}else{
							g3d_del_req( app.btl_efe_obj_id_ijou[i]);
					}
				}
			}else{
				if( app.btl_efe_obj_id_emy[i - app.btl_ply_max] != null ){
					if( (app.btl_chr_flg[i] & 0x4) != 0   &&  app.btl_pha != 7  && app.btl_pha != 6 ){
						if( GSYS.cobj_data_obj[8 + i - app.btl_ply_max] != null ){
							app.btl_efe_obj_id_emy[i - app.btl_ply_max].transform.position = GSYS.cobj_data_obj[8 + i - app.btl_ply_max].transform.position;
						}
						g3d_req( app.btl_efe_obj_id_emy[i - app.btl_ply_max]);
					}else{
						g3d_del_req( app.btl_efe_obj_id_emy[i - app.btl_ply_max]);
					}
				}
			}
		}

		// btlemyTime counts down only when an enemy is acting or other_flg bit 8 is set.
		if( app.btlemyTime != 0 )
		{
			if( app.btl_act_que_tbl[0] >= app.btl_ply_max   ||   (app.other_flg & 8) != 0 )
			{
				app.btlemyTime--;
				if( app.btlemyTime == 0   &&   app.btl_com_dat == 1 )
				{
					for( i = 0 ; i < app.tag_set_idx_max ; i++ )
					{
						if( app.btl_tag_set_tbl[i] != -1 )
						{
							scr = app.btl_tag_set_tbl[i];
							break;
						}
					}
				}

			}
		}

		// Target markers appear in phase 7, or in phase 6 when skill column 11 is not -2 and
		// column 3 is not 2. Each target's marker is made once, named efe_tag plus its index, and
		// found again by that name with GameObject.Find. Enemy markers are scaled by
		// btl_efe_size_get, and non-targets are deactivated.
		if( app.btl_pha == 7   ||   (app.btl_pha == 6   &&   (skill_data_tbl[app.skillIdxSta][11] != -2   &&   skill_data_tbl[app.skillIdxSta][3] != 2) ) )
		{
			for( i = 0 ; i < app.btl_chr_max ; i++ ){
				if( target_set_chk( app, i ) != 0 ){
					if(app.btl_efe_obj_id_tag[i] == null){
						str_wk = String.Format("efe_tag{0}",i);
						efe_particle_set(10,0,0,0, 0,1,1,0, new Vector3(0,0,0), new Vector3(0,0,0), str_wk);
						app.btl_efe_obj_id_tag[i] = GameObject.Find(str_wk);
					}
					if( i < app.btl_ply_max ){
						if( GSYS.cobj_data_obj[0 + app.scr_hensu[269 + i]] != null ){
							app.btl_efe_obj_id_tag[i].transform.position = GSYS.cobj_data_obj[0 + app.scr_hensu[269 + i]].transform.position;
						}
					}else{
						if( GSYS.cobj_data_obj[8 + i - app.btl_ply_max] != null ){
							app.btl_efe_obj_id_tag[i].transform.position = GSYS.cobj_data_obj[8 + i - app.btl_ply_max].transform.position;
						}
						float enm = btl_efe_size_get(app, i);
						app.btl_efe_obj_id_tag[i].transform.localScale = new Vector3(enm, enm, enm);
					}
					app.btl_efe_obj_id_tag[i].active = true;

				}else{
					if(app.btl_efe_obj_id_tag[i] != null)
						app.btl_efe_obj_id_tag[i].active = false;
				}
			}
		}
		else{
			for( i = 0 ; i < app.btl_chr_max ; i++ ){
				if(app.btl_efe_obj_id_tag[i] != null)
					app.btl_efe_obj_id_tag[i].active = false;
			}
		}

		// 3D and queued 2D drawing are flushed before the HP bars and target selection are drawn.
		draw3d_end();
		i3d_flush(app);
		draw_2d_req_draw(app);

		draw3d_end();

		// HP bars are drawn only in phase 7, after the start movement, for live or dying enemies.
		// They appear when a player acts or the enemy's dam_bar_write_flg is set, at the same top
		// edge as the tap area.
		for( i = app.btl_ply_max ; i < app.btl_chr_max ; i++ )
		{
			if( app.btl_start_mov == false )
			{
				if( app.btl_chr_hp[i] > 0
				 || (app.btl_chr_flg[i] & KEY_DIR_18) != 0 )
				{
					if( app.btl_pha == 7 )
					{
						if( app.btl_act_que_tbl[0] < app.btl_ply_max   ||   app.dam_bar_write_flg[i - app.btl_ply_max] == true )
						{
							emy_hp_bar_draw( app, i, app.btl_chr_down_x[i], app.btl_chr_down_y[i] - app.btl_chr_height[i] * emy_draw_rate_get( app, i ) / 100 + btl_mon_tap_aera_ofs_tbl[app.btl_chr_img_no[i]][1] + KEY_DIR_10 );
						}
					}
				}
			}
		}

		if( app.emy_draw_stat_str_chg_tim != 0 )
		{
			app.emy_draw_stat_str_chg_tim--;
		}


		tag_sel_draw( app );

		// From here on, drawing uses the screen offsets again.
		set_draw_ofs( screen_ofx, screen_ofy );

		if( app.btl_pha == 4 )
		{
			switch( app.btl_effect )
			{

			// When btlaniTime reaches 0, a failed escape (btl_ranaway_flg false) moves to phase 5
			// and a successful one to phase 2.
			case 24:		/* エスケープ */
				if( app.btlaniTime != 0 )
				{
					app.btlaniTime--;
				}

				if( app.btlaniTime <= 0 )
				{
					if( app.btl_ranaway_flg == false )
					{
						app.btl_pha = 5;
					}
					else
					{
						app.btl_pha = 2;
					}
				}
				break;

			case 20:
			case 13:	/* 魔法 */
			case 14:		/* 攻撃 */
				// The effect is drawn only once btl_acm_mov_wait is 0. Until then the else branch
				// counts it down and sets not_flip_cnt to 2 on the last step.
				if( app.btl_acm_mov_wait == 0 )
				{
					draw_flg = 0;
		
					// Each used entry of btl_tag_set_tbl becomes Attack_Target, with the old value
					// kept in attr. With other_flg bit 8, atk_hani_chg_soubi_chk modes 1, 0 and 2
					// widen the effect to enemies passing zen_tag_chk: all of them, those in the
					// actor's column, or those in the actor's btl_chr_pos. The actor is swapped to
					// each enemy while it is drawn and restored afterwards.
					for( i = 0 ; i < app.tag_set_idx_max ; i++ )
					{
						if( app.btl_tag_set_tbl[i] != -1 )
						{
							attr = app.Attack_Target;
							j = app.Attack_Target = app.btl_tag_set_tbl[i] ;
							
							if( (app.other_flg & 8) != 0   &&   atk_hani_chg_soubi_chk( app, app.Attack_Target, 1 ) != 0 )
							{
								gon = app.btl_act_que_tbl[0];
			
								for( bj = app.btl_ply_max ; bj < app.btl_chr_max ; bj++ )
								{
									if( zen_tag_chk( app, bj ) != 0 )
									{
										app.btl_act_que_tbl[0] = (short) bj;
										btl_efe_draw( app, j );
										app.Attack_Target = (short) attr;
									}
								}
			
								app.btl_act_que_tbl[0] = (short) gon;
							}
							else if( (app.other_flg & 8) != 0   &&   atk_hani_chg_soubi_chk( app, app.Attack_Target, 0 ) != 0 )
							{
								gon = app.btl_act_que_tbl[0];
			
								for( bj = app.btl_ply_max ; bj < app.btl_chr_max ; bj++ )
								{
									// The column is (area - 4) % 3, so areas 4 and 7 both give 0
									// and share a column.
									if( ( app.btl_chr_area[gon] - 4) % 3 == ( app.btl_chr_area[bj] - 4) % 3   &&   zen_tag_chk( app, bj ) != 0 )
									{
										app.btl_act_que_tbl[0] = (short) bj;
										btl_efe_draw( app, j );
										app.Attack_Target = (short) attr;
									}
								}


								app.btl_act_que_tbl[0] = (short) gon;
							}
							else if( (app.other_flg & 8) != 0   &&   atk_hani_chg_soubi_chk( app, app.Attack_Target, 2 ) != 0 )
							{
								gon = app.btl_act_que_tbl[0];
			
								for( bj = app.btl_ply_max ; bj < app.btl_chr_max ; bj++ )
								{
									if( app.btl_chr_pos[bj] == app.btl_chr_pos[gon]   &&
									    zen_tag_chk( app, bj ) != 0 )
									{
										app.btl_act_que_tbl[0] = (short) bj;
										btl_efe_draw( app, j );
										app.Attack_Target = (short) attr;
									}
								}
			
								app.btl_act_que_tbl[0] = (short) gon;
							}
							else if( app.bcombo_ply_flg == true )
							{
								// For a combo, a hit lands when the elapsed frames
								// (startbtlaniTime - btlaniTime) equal mjst_spd or no frames
								// remain. mjst_spd grows by KEY_DIR_2 with each combo index. Each
								// hit checks the hit, records it per target, uses that step's
								// saved weapon, draws the effect and advances bcombo_num_idx.
								mjst_spd = 9 + (app.bcombo_num_idx + 1) * KEY_DIR_2;
								mjst_st = app.startbtlaniTime - app.btlaniTime;
								mjst_en = app.btlaniTime;

								if( mjst_st == mjst_spd   ||   mjst_en == 0 )
								{
									atk_hit_chk( app, app.btl_act_que_tbl[0], app.Attack_Target, 1);

									app.nor_atk_hit_flg[app.Attack_Target] = app.attack_hit_flg;
									if( mjst_en != 0 )
									{
										app.atk_hit_draw_flg2 = true;
									}

									app.use_wep_idx = app.break_atk_wep_keep[app.bcombo_num_idx];
									btl_efe_draw( app, j );
									app.other_flg &= ~0x100;

									app.atk_hit_draw_flg2 = false;

									app.bcombo_num_idx++;

									if( mjst_en != 0 )
									{
										// The voice is a random one from a range. Column 2v holds
										// the first index and column 2v+1 the count, so start 40
										// and count 3 pick 40 to 42, plus KEY_DIR_MAX.
										voice_req( KEY_DIR_MAX + 
										           btl_voi_start_tbl[1,
										                   chr_voi_idx_get( app, app.scr_hensu[269 + app.btl_act_que_tbl[0]] ) * 2]
										                + srnd(app) % btl_voi_start_tbl[1,
										                              	chr_voi_idx_get( app, app.scr_hensu[269 + app.btl_act_que_tbl[0]] ) * 2 + 1 ] );
									}



								}
							}
							else
							{
								
								btl_efe_draw( app, j );
							}



							// draw_flg counts processed targets. With other_flg bit 8 set, only
							// the target equal to btl_counter_use_idx counts.
							if( (app.other_flg & 8) == 0   ||   app.btl_counter_use_idx == app.btl_tag_set_tbl[i] )
							{
								draw_flg++;
							}

							// In that mode, if the mode -1 check on the actor passes, only the
							// first target is handled and Attack_Target is restored.
							if( (app.other_flg & 8) != 0   &&   atk_hani_chg_soubi_chk( app, app.btl_act_que_tbl[0], -1 ) != 0 )
							{
								app.Attack_Target = (short) attr;
								break;
							}
						}
					}
		
		
		
		
					// When no target counted with bit 8 set, Attack_Target and btl_counter_use_idx
					// move to a new target: the tag entry if the actor's hp_write is above 0,
					// otherwise the first player with hp_write above 0. Without bit 8, the phase
					// goes to KEY_DIR_18 unless it is KEY_DIR_22.
					if( draw_flg == 0 )
					{
						/* 多段攻撃後の処理 */
						if( (app.other_flg & 8) != 0 )
						{
							if( app.btl_chr_hp_write[app.btl_act_que_tbl[0]] > 0 )
							{
								app.Attack_Target = app.btl_counter_use_idx = app.btl_tag_set_tbl[i];	/* target 状態管理用に、今のターゲットを代入 */
							}else{
								for( i = 0 ; i < app.btl_ply_max ; i++ )
								{
									if( app.btl_chr_hp_write[i] > 0 )
									{
										app.Attack_Target = app.btl_counter_use_idx = (short) i;
										break;
									}
								}
							}
						}
						else
						{
							if( app.btl_pha != KEY_DIR_22 )
							{
								app.btl_pha = KEY_DIR_18;
							}

							app.atk_hit_draw_flg = app.atk_hit_draw_flg2 = false;
						}
					}
					else
					{
						app.atk_hit_draw_flg = app.atk_hit_draw_flg2 = false;
					}
					
					// After a plain attack ends, the actor gets motion 6 if status bits 0x9f00 are
					// set or its HP is below a fifth of its maximum. Otherwise it gets the motion
					// from motion_chg_chk.
					if( app.btl_effect == 14   &&   app.btl_pha == KEY_DIR_18   &&   (app.other_flg & KEY_DIR_2) == 0 )
					{
						if( (app.btl_chr_stat[app.btl_act_que_tbl[0]] & 0x9f00) != 0   ||
						    app.btl_chr_hp[app.btl_act_que_tbl[0]] < app.btl_chr_hp_max[app.btl_act_que_tbl[0]] / 5 )
						{
							btl_animation_req( app.scr_hensu[269 + app.btl_act_que_tbl[0]], 6, 0, 0 );
						}
						else
						{
							btl_animation_req( app.scr_hensu[269 + app.btl_act_que_tbl[0]], motion_chg_chk( app, app.btl_act_que_tbl[0], 0 ), 0, 0 );
						}
					}
				}
				else	/* eisyou */
				{
					app.btl_acm_mov_wait--;
					if( app.btl_acm_mov_wait == 0 )
					{
						app.not_flip_cnt = 2;
					}
				}
				break;

			case 21:		/* 全体エスケープ */
				if( app.btlaniTime != 0 )
				{
					// Alpha falls by 1/24 for each step of (KEY_DIR_10 - btlaniTime) * 2 and is
					// clamped at 0. For example, a difference of 6 gives 1 - 12/24 = 0.5.
					alp_rate = 1.0f - 0.04166667f * ( (KEY_DIR_10 - app.btlaniTime) * 2);

					if( alp_rate < 0 )
						alp_rate = 0;

					if( app.btl_all_esc_flg == false )
					{
						
						// A single escaping enemy fades, gets flag 8, turns 180 degrees about y
						// once (btl_chr_vector goes from 0 to 1), and is sent toward its position
						// at z - 15.
						if( GSYS.cobj_data_obj[8 + app.btl_act_que_tbl[0] - app.btl_ply_max] != null )
						{
							g3d_col_set_chr( app, app.btl_act_que_tbl[0 ] , app.btl_chr_col[app.btl_act_que_tbl[0],0] , app.btl_chr_col[app.btl_act_que_tbl[0],1], app.btl_chr_col[app.btl_act_que_tbl[0],2] , alp_rate, 0);
						
							app.btl_chr_flg[app.btl_act_que_tbl[0]] |= 8;
							if( app.btl_chr_vector[app.btl_act_que_tbl[0]] == 0 ){
								app.btl_chr_vector[app.btl_act_que_tbl[0]]  = 1;
								M_postRotate2( 8 + app.btl_act_que_tbl[0] - app.btl_ply_max ,0  , 180  , 0  );
							}
							
							Vector3 target_pos = GSYS.cobj_data_obj[8 + app.btl_act_que_tbl[0] - app.btl_ply_max].transform.position;
							target_pos.z -= 15;
							btl_chr_trans_req_set( app, app.btl_act_que_tbl[0], target_pos, field_of_view, KEY_DIR_1, 0 );

						}
					}else{

						for( i = app.btl_ply_max ; i < app.btl_chr_max ; i++ )
						{
							if( app.btl_chr_hp[i] > 0 ){
								g3d_col_set_chr( app, i , app.btl_chr_col[i,0] , app.btl_chr_col[i,1] , app.btl_chr_col[i,2] , alp_rate, 0);
								app.btl_chr_flg[i] |= 8;
							}
						}
					}

				}
				else
				{
					if( app.btlaniTime == 0 )
					{
						if( app.btl_all_esc_flg == false )
						{
							// Normally only the actor is removed. Skill column 8 equal to 204
							// widens the loop to every enemy slot, and there the actor and any
							// enemy with flag2 bit 0x20000 are removed.
							dam = app.btl_act_que_tbl[0];
							gon = dam + 1;

							if( skill_data_tbl[app.skillIdxSta][8] == 204 ){
								dam = app.btl_ply_max;
								gon = app.btl_chr_max;
							}

							for( temp_j = dam;temp_j < gon; temp_j ++)
							{
								if( app.btl_chr_hp[temp_j] > 0 ){
									
									if(temp_j == app.btl_act_que_tbl[0] || ( app.btl_chr_flg2[temp_j] & 0x20000 ) != 0)
									{
										app.btl_chr_flg2[temp_j] &= ~(0x20000);

										area_data_del( app, temp_j );
										app.btl_chr_hp[temp_j] = 0;
										app.btl_chr_hp_write[temp_j] = 0;
										app.btl_chr_flg[temp_j] = 0;
										// Removal keeps only flag2 bits 0x1d400400 and decrements
										// forward_cnt or back_cnt according to whether btl_chr_pos
										// is 0. It also drops the enemy from the queue and the
										// monster count.
										app.btl_chr_flg2[temp_j] &= 0x1d400400;
										app.btl_chr_flg3[temp_j] &= ~(0x4000);
										app.btl_chr_stat[temp_j] = 0;

										app.btl_chr_alpha[temp_j] = 0;
										g3d_col_set_chr( app, temp_j , app.btl_chr_col[temp_j,0] , app.btl_chr_col[temp_j,1] , app.btl_chr_col[temp_j,2] , 0, 0);

										if( app.btl_chr_pos[temp_j] == 0 )
										{
											app.forward_cnt--;
										}
										else
										{
											app.back_cnt--;
										}
				
										btl_emy_pos_chg_chk( app );
				
										btl_que_chr_del( app, temp_j );
		
										app.btl_mst_max--;
										app.btl_chr_death++;
									}
								}
							}

							// When only treasure enemies remain, the phase goes to 5. The break
							// leaves the switch at once, so dam_bar_write_flg is not reset on this
							// path.
							if( app.btl_mst_max - app.takara_num == 0 )
							{
								app.btl_pha = 5;
								app.other_flg |= KEY_DIR_2;
								break;
							}

							app.btl_pha = 1;
							app.act_chr_flg = false;
						}
						else
						{
							// An escape by all enemies removes every live one the same way, goes
							// to phase 5, and marks every enemy slot's kibako_open_chr_flg.
							// takara_num is cleared.
							for( i = app.btl_ply_max ; i < app.btl_chr_max ; i++ )
							{
								if( app.btl_chr_hp[i] > 0 )
								{
									area_data_del( app, i );
									app.btl_chr_hp[i] = 0;
									app.btl_chr_hp_write[i] = 0;
									app.btl_chr_flg[i] = 0;
									app.btl_chr_flg2[i] &= 0x1d400400;
									app.btl_chr_stat[i] = 0;

									if( app.btl_chr_pos[i] == 0 )
									{
										app.forward_cnt--;
									}
									else
									{
										app.back_cnt--;
									}
			
									btl_emy_pos_chg_chk( app );
			
									btl_que_chr_del( app, i );

									app.btl_mst_max--;
									app.btl_chr_death++;
									
									app.btl_chr_alpha[i] = 0;
									g3d_col_set_chr( app, i , app.btl_chr_col[i,0] , app.btl_chr_col[i,1] , app.btl_chr_col[i,2] , 0, 0);
								}
							}

							app.btl_pha = 5;
							app.btl_all_esc_flg = false;
							for( i = app.btl_ply_max ; i < app.btl_chr_max ; i++ )
							{
								app.kibako_open_chr_flg[i - app.btl_ply_max] = true;
							}
							app.takara_num = 0;
						}

						for( i = app.btl_ply_max ; i < app.btl_chr_max ; i++ )
						{
							app.dam_bar_write_flg[i - app.btl_ply_max] = false;
						}
					}
				}
		
				break;

			default:
				draw_flg = 0;
				/* 文章が出ていないとき */
				if( (app.btl_moji_flg & 0x0003) == 0 )
				{
					img_idx = 0;
					add_c = 0;
					for( i = 0 ; i < app.tag_set_idx_max ; i++ )
					{
						if( app.btl_tag_set_tbl[i] != -1 )
						{
							bj = app.Attack_Target = app.btl_tag_set_tbl[i];
							draw_flg = skill_effect_draw_end( app, app.Attack_Target );
		
							if( draw_flg != 0 )
							{
								img_idx = draw_flg;
							}
		
							add_c++;
						}
					}

					if( add_c == 0 )
					{
						if( app.battle_efe_idx == -1   ||   shared_data.efe_buff_data_efe_no[app.battle_efe_idx] == -1 )
						{
							app.btl_pha = KEY_DIR_18;
						}
					}
				}

				img_idx = 0;
				draw_flg = 0;
				break;
			}
		}
		else if( app.btl_pha == KEY_DIR_19 )
		{
			/* DRAIN攻撃処理 */
			draw_flg = 0;

			app.damage_wait = 0;

			// Drain amounts are shown for targets that fail ace_shade_chk, each delayed by 5 more
			// than the one before (0, 5, 10 …). With none, the phase goes to KEY_DIR_18.
			for( i = 0 ; i < app.tag_set_idx_max ; i++ )
			{
				if( app.btl_tag_set_tbl[i] != -1   &&   ace_shade_chk( app, app.btl_tag_set_tbl[i] ) == 0 )
				{

					stat_chg_draw( app, app.btl_tag_set_tbl[i], app.btl_chr_drain_damage[app.btl_tag_set_tbl[i]], draw_flg * 5 );
					draw_flg++;
				}
			}

			if( draw_flg == 0 )
			{
				app.btl_pha = KEY_DIR_18;
			}
		}
		else if( shared_data.btl_scr_ofs_x == 0 )
		{
			// i stays below 6 only if some stat_icon_draw_time entry is nonzero.
			for( i = 0 ; i < 6 ; i++ )
			{
				if( app.stat_icon_draw_time[i] != 0 )
					break;
			}
			if( i != 6 )
			{
				set_draw_ofs( 0, 0 );
				set_draw_ofs( screen_ofx, screen_ofy );
			}
		}

		/* ダメージ応答まち */
		if( app.dam_ani_time != 0 )
		{
			for( i = 0 ; i < app.btl_chr_max ; i++ )
			{
				if( app.btl_chr_hp[i] > 0 )
				{

					// j stops early only at a damage request for character i whose column 2 or
					// pending count is nonzero. reflect_chk can redirect that to the actor.
					for( j = 0 ; j < app.dam_req_idx_max ; j++ )
					{
						if( i == app.req_dam_tbl[j][0]   &&
						    (app.req_dam_tbl[j][2] != 0   ||   app.req_dam_tbl_num[j] != 0) )
						{
							break;
						}
					}
					if( j != app.dam_req_idx_max )
					{
						scr = i;

						if( reflect_chk( app, scr ) != 0 )
						{
							scr = app.btl_act_que_tbl[0];
						}

						if( scr < app.btl_ply_max )
						{
							// A pending request that lands on a player sets dam_ani_time to 1, so
							// the decrement below ends the wait this call.
							app.dam_ani_time = 1;
						}
					}
				}
			}
	
			i3d_flush(app);

			app.dam_ani_time--;

			if( app.btl_auto_flg == true )
			{
				app.dam_ani_time = 0;
			}
		}


		/* バトル中のキャラのアニメーション */


		if( app.btl_pha == 4   ||   app.btl_pha == KEY_DIR_16 )
		{
			// Animation time advances in phase 4 or KEY_DIR_16 unless an enemy's KEY_DIR_10 effect
			// is waiting on btlemyTime outside auto battle. atk_btl_wait is used up first.
			if( app.btlemyTime == 0   ||
				app.btl_act_que_tbl[0] < app.btl_ply_max   ||
				app.btl_effect != KEY_DIR_10   ||
				app.btl_auto_flg == true )
			{
				if( app.atk_btl_wait != 0 )
					app.atk_btl_wait--;
				else
				{
					if( app.btlaniTime > 0 )
					{
						app.btlaniTime--;

						// During conversation, auto battle takes two frames per call. After at
						// least 10 elapsed frames the select key skips to 0, and a negative value
						// is clamped to 0.
						if( app.kaiwa_flg == true )
						{
							if( app.btl_auto_flg == true )
							{
								app.btlaniTime--;
							}

							if( ( (app.startbtlaniTime - app.btlaniTime >= 10) && (app.joyTrg & _KEY_DIR_SELECT) != 0 )   ||
								(app.btlaniTime < 0) )
							{
								app.btlaniTime = 0;
							}
						}
					}

					// btlaniTime2 counts down and stops at -1.
					if( app.btlaniTime2 > -1 )
					{
						app.btlaniTime2--;
					}
				}
			}
		}



		if( app.skl_combo_draw_num > 1 )
		{
			// The combo count appears only from two hits up, with a full-width suffix when japan
			// is set and " Hits" otherwise.
			if( japan == true )
			{
				str_wk = get_str_large_num( app, app.skl_combo_draw_num, 1 ) + "ＨＩＴ";
			}
			else
			{
				str_wk = get_str_large_num( app, app.skl_combo_draw_num, 1 ) + " Hits";
			}

			set_font_type2(KEY_DIR_16);
			scr = (str_getWidth(str_wk) + 100) * 100 / 184;
			__setColor(app, 0xffffff );
			drawString_sub(app,str_wk,-screen_ofx + 5, 554 + screen_ofy - KEY_DIR_16, 8);
		}

		/* カメラを一時的に別の色で塗りつぶす(激震落としで使用) */
		for( i = 0 ; i < 3 ; i++ )
		{
			if( cam_flush_flg[i] == true )
			{
				if( (cam_flush_tim[i] % 4) == 0 )
				{
					// The colour is packed from the slot's r, g and b scaled to 0–255. The fill
					// starts at -screen_ofx, -screen_ofy, which cancels the draw offset, and
					// covers the whole screen.
					__setColor( app, (int) (cam_flush_col[i].r * 255) << KEY_DIR_2 | (int) (cam_flush_col[i].g * 255) << 8 | (int) (cam_flush_col[i].b * 255) );
					_fillRect( -screen_ofx, -screen_ofy, screen_width, screen_height );

					cam_flush_num[i]--;
				}
				if( cam_flush_num[i] != 0 )
				{
					cam_flush_tim[i]++;
				}
				else
				{
					cam_flush_flg[i] = false;
				}
			}
		}

		// Phase-7 enemy tap areas are registered only once this wait reaches 0.
		if( app.tag_area_draw_wait > 0 )
		{
			app.tag_area_draw_wait--;
		}
	}
}
