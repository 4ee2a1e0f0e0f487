/*
 * Sets up the battle scene and draws the battle message text. btl_init must run first: it resets
 * every per-combatant array, counter and flag on app, and it keeps a few values when btl_retry_flg
 * is set. btl_chr_make is then called once per combatant. Each call appends at slot btl_chr_max,
 * boosts and clamps the stats, loads an enemy model, and places the combatant from
 * btl_chr_cen_pos_tbl. btl_chr_pos_set runs after all combatants exist, treating slots from
 * btl_ply_max on as enemies. btl_moji_disp draws the message log and counts down moji_time on each
 * call.
 */
using UnityEngine;

public partial class gameSystem {
	/// <summary>
	/// Extra camera offset for effects: btl_init sets it to 0, or to 20 when scr_hensu[317] is one
	/// of the five listed values.
	/// </summary>
	public int efe_cam_view_ofs;
	// The layer of each of the first six monster motions (emy_anime_name_tbl).
	public int[] emy_anime_layer_tbl = { 0, 0, 0, 0, 0, 0 };
	/// <summary>
	/// Rows are chosen by scr_hensu[97], and columns 0 to 6 are added to hp, sp, str, def, mnd,
	/// mdef and agl in btl_chr_make; the paired value of each (str2, vit, hpmax/hp, spmax/sp) gets
	/// the same amount.
	/// </summary>
	public int[][] est_mon_param_up_tbl;
	/// <summary>
	/// Same row and column layout as est_mon_param_up_tbl, but each entry is multiplied by
	/// scr_hensu[89] and by the stat itself. All three are ints, so the boost is a whole multiple:
	/// an entry of 1 with scr_hensu[89] = 2 adds twice the stat, tripling it.
	/// </summary>
	public int[][] est_mon_seichou_tbl;
	// The screen centre (x, y) of each battle area: 0-3 the party, 4-6 the enemies' front row,
	// 7-9 their back row, 10 a lone enemy.
	public short[][] btl_chr_cen_pos_tbl = {
		new short[] { 300, 460 }, new short[] { 420, 460 }, new short[] { 540, 460 }, new short[] { 660, 460 },
		new short[] { 300, 300 }, new short[] { 480, 300 }, new short[] { 660, 300 },
		new short[] { 300, 220 }, new short[] { 480, 220 }, new short[] { 660, 220 },
		new short[] { 480, 260 } };

	/// <summary>
	/// Does nothing while the result screen has started. Otherwise it draws and advances the log on
	/// every call, and while moji_time is nonzero it also shows the target name of the chosen item
	/// or skill.
	/// </summary>
	private void btl_moji_disp( GameLib app )
	{
		if( app.result_start_flg == false ){
			set_font_type2( KEY_DIR_6 );
			btl_msg_log_draw( app );		//log流す
			btl_msg_log_ctrl( app );		//log送り
			// moji_time counts calls, so the name stays on screen for that many calls.
			if( app.moji_time != 0 ){
				setFont( 0, KEY_DIR_10 );
				// The name only shows while this bit of btl_moji_flg is set. The flag is zeroed
				// when the timer runs out, and that hides the name.
				if( ( app.btl_moji_flg & gameSystem.SYS_KEY_BUTTON_OFF )  != 0 ){
					// Command 3 takes the target type from the selected item's effect entry,
					// column 1. Any other command uses column 3 of the current skill's row.
					if( app.btl_com_dat == 3 ){
						skill_target_name_draw( app, item_effect_no_tbl[app.have_item_list[app.itemIdx]][1] );
					}
					else{
						skill_target_name_draw( app, skill_data_tbl[app.skillIdxSta][3] );
					}
				}
				app.moji_time--;
				// Uses <= so that a timer which was already negative is pulled back to 0 and the
				// flag is cleared as well.
				if( app.moji_time <= 0 ){
					app.moji_time = 0;
					app.btl_moji_flg = 0;
				}
				// In auto battle, with no conversation running and no slow-text flag set, the
				// remaining time is capped at 4 calls. The cap is applied after the decrement, so
				// the next call starts counting down from 4.
				if( app.btl_auto_flg && app.kaiwa_flg == false && app.auto_moji_non_kasoku_flg == false && app.moji_time > 4 ){
					app.moji_time = 4;
				}
			}
		}
	}



	/// <summary>
	/// Must run before any btl_chr_make call, because btl_chr_make appends at btl_chr_max and
	/// btl_chr_pos_set adds onto forward_cnt and back_cnt, and all three are zeroed here. Each
	/// value kept on retry is guarded by btl_retry_flg.
	/// </summary>
	private void btl_init( GameLib app )
	{
		int		i, j;
		
		// KEY_DIR_SC_UP slots cover every party, enemy and summon index that btl_chr_make can
		// fill.
		for( i=0; i<gameSystem.KEY_DIR_SC_UP; i++ ){	//戦闘用変数
			app.btl_chr_ptn[i] = -1;					/*	バトルキャラ種類				*/
			app.btl_chr_hp_max[i] = 0;					/*	HPMAX							*/
			app.btl_chr_hp[i] = 0;						/*	HP								*/
			app.btl_chr_hp_write[i] = 0;
			app.btl_chr_sp[i] = 0;						/*	SP								*/
			app.btl_chr_sp_write[i] = 0;
			app.btl_chr_sp_max[i] = 0;					/*	SMAX							*/
			app.btl_chr_str[i] = 0;						/*	STR								*/
			app.btl_chr_str2[i] = 0;
			app.btl_chr_atk2[i] = 0;
			app.btl_chr_def[i] = 0;						/*	DEF								*/
			app.btl_chr_def2[i] = 0;
			app.btl_chr_agl[i] = 0;						/*	AGL								*/
			app.btl_chr_agl2[i] = 0;
			app.btl_chr_mnd[i] = 0;						/*	MND								*/
			app.btl_chr_mnd2[i] = 0;
			app.btl_chr_mdef[i] = 0;					/*	MDEF							*/
			app.btl_chr_mdef2[i] = 0;
			app.btl_chr_str_keep[i] = 0;				/*	STR								*/
			app.btl_chr_def_keep[i] = 0;
			app.btl_chr_mnd_keep[i] = 0;
			app.btl_chr_mdef_keep[i] = 0;
			app.btl_chr_agl_keep[i] = 0;
			app.btl_chr_stat[i] = 0;					/*	ステータス					*/
			app.btl_chr_size[i] = 0;					/*	サイズ							*/
			app.btl_chr_area[i] = 0;					/*	エリア							*/
			app.btl_chr_pos[i] = 0;						/*	立ち位置						*/
			// -1 marks "no entry" in these index arrays. 0 could not be used, because 0 is a valid
			// slot.
			app.brave_target_idx[i] = -1;
			app.btl_chr_ptn_chg[i] = -1;
			app.btl_act_que_time_cnt[i] = 0;			/*	アクションキュー待ち時間		*/
			app.btl_act_que_tbl[i] = 0;					/*	アクションキュー				*/
			app.btl_chr_turn[i] = 0;					/*	実行スキル						*/
			app.btl_ref_draw_time[i] = 0;
			app.btl_chr_vector[i] = 0;
			app.over_kill_num[i] = 0;
			app.renkei_atk_chr_idx[i] = 0;
			app.btl_chr_lv[i] = 0;
			app.skl_count[i] = 0;

			app.now_rev_idx[i] = -1;
			
			app.btl_chr_ptn_chg_req[i] = -1;

			// btl_chr_flg2 and btl_chr_flg3 are written after this call, so the clear does not
			// decide their starting value.
			btl_chr_clear( app, i ) ;		//キャラ全種類クリア

			app.btl_chr_flg2[i] = 0;
			app.btl_chr_flg3[i] = 0;
			app.nor_atk_hit_flg[i] = false;
			app.nor_atk_cri_flg[i] = false;
			app.renkei_atk_hit_flg[i] = false;
			app.renkei_atk_clr_flg[i] = false;
			app.action_two_flg[i] = false;
			app.buki_kouka_chk_flg[i] = false;
			app.btl_chr_drain_damage[i] = 0;
			app.btl_chr_stat_chg_flg[i] = 0;
			app.btl_chr_rijene_per[i] = 0;
			app.btl_chr_mrijene_per[i] = 0;
			// A neutral colour factor of 1.0 per channel. btl_chr_make passes these three values
			// to g3d_col_set_chr when it loads a model.
			app.btl_chr_col[i, 0] = 1.0f;
			app.btl_chr_col[i, 1] = 1.0f;
			app.btl_chr_col[i, 2] = 1.0f;
			app.btl_chr_nor_atk_plus[i] = 0;
			app.btl_up_damage[i] = 0;
		}
		
		// Only the references are dropped here. Nothing is destroyed.
		for( i=0; i<8; i++ ){		//エフェクトの開放
			app.btl_efe_obj_id[i] = null;
			app.btl_efe_obj_id_ijou[i] = null;
		}

		for( i=0; i<4; i++ ){
			app.lvup_cnt[0][i] = 0;	//以上付与レベルアップ☆演出カウンタ
			app.lvup_cnt[1][i] = 0;	//以上付与レベルアップ☆演出カウンタ
			app.lvup_cnt[2][i] = 0;	//以上付与レベルアップ☆演出カウンタ
			app.lvup_ani[0][i] = 0;	//以上付与レベルアップ☆演出アニメーション
			app.lvup_ani[1][i] = 0;	//以上付与レベルアップ☆演出アニメーション
			app.lvup_ani[2][i] = 0;	//以上付与レベルアップ☆演出アニメーション
		
			// scr_hensu[269..272] give the member index for each party slot. btl_chr_make and
			// btl_chr_pos_set read the same entries to find per-member values in scr_hensu.
			app.keep_chr_narabi[i] = (sbyte)app.scr_hensu[269 + i];
		
			app.btl_chr_ofs_y[i] = 0;
			app.btl_chr_ofs_x[i] = 0;
			
			app.btl_chr_ptn_cancel_cnt[i] = 0;
			app.death_dam_req_flg[i] = false;

			app.brain_action_time[i] = 0;
			app.auto_brain_hosei_chk[i] = 0;
			app.kabaware_chr_idx[i] = 0;

			app.btl_berserker_time[i] = 0;
			app.btl_chr_now_wep_idx[i] = 0;
		}
		for( i=0; i<6; i++ ){
			// Each of the six enemy slots starts its five skill entries at -120.
			app.btl_emy_skill[i][0] = -120;
			app.btl_emy_skill[i][1] = -120;
			app.btl_emy_skill[i][2] = -120;
			app.btl_emy_skill[i][3] = -120;
			app.btl_emy_skill[i][4] = -120;
			app.emy_fever_exp_up[i] = 0;
			app.emy_fever_gold_up[i] = 0;
			app.emy_fever_item_get[i] = 0;
			app.emy_fever_r_item_get[i] = 0;
			app.emy_fever_gr_item_get[i] = 0;
			app.btl_mst_skl_tbl_no[i] = 0;
			app.emy_req_use_item[i] = -1;
			app.btl_chr_death_turn[i] = 0;
			app.skill_fore_use_flg[i] = 0;
			app.hokaku_chr_idx[i] = -1;	//補殺キャラindex
			app.tag_lock_idx[i] = -1;
			app.btl_emy_atk_tag[i] = 0;
			app.takara_spd[i] = 0;
			app.takara_item_idx[i] =  -1;
			app.takara_kara_flg[i] = false;
			app.dam_bar_write_flg[i] = false;
			app.steal_end_chk[i][0] = false;
			app.steal_end_chk[i][1] = false;
			app.steal_end_chk[i][2] = false;
			app.kibako_open_chr_flg[i] = false;
			app.btl_mon_name[i] = string.Empty;
			app.stat_icon_draw_time[i] = 0;
			app.tokkou_exec_idx[i] = -1;
			app.btl_efe_obj_id_emy[i] = null;
			// On a fresh battle the kept treasure data is reset to empty. On retry it carries
			// over, except for entries holding item 325, which go to 0 rather than -1.
			if( app.btl_retry_flg == 0 ){
				app.takara_item_idx_kp[i] =  -1;
				app.takara_kara_flg_kp[i] = false;
			}
			else{
				if( app.takara_item_idx_kp[i] == 325 ){		//水晶ボスはやはり初期化
					app.takara_item_idx_kp[i] = 0;
				}
			}     
		}
		for( i=0; i<6; i++ ){
			app.area_emy_idx_tbl[i] = -1;
		}
		for( i=0; i<gameSystem.KEY_DIR_6; i++ ){
			app.btbg_act_koma[i] = 0;			//背景コマ使用状態
		}
		// On retry the combined-character object and the ten tag effect objects are kept from the
		// previous attempt.
		if( app.btl_retry_flg == 0 ){
			app.lboss_gokou_id = null;				//合体キャラ
			for( i=0; i<10; i++ ){					//骨タグ用
				app.btl_efe_obj_id_tag[i] = null;
			}
		}
		for( i=0; i<gameSystem.KEY_DIR_6; i++ ){
			for( j=0; j<6; j++ ){
				// The first index is the enemy (0-5) and the second runs to KEY_DIR_6, the reverse
				// of the loop order.
				app.btl_mon_ev_cnt[j][i] = 0;
				app.btl_mon_ev_chk[j][i] = false;
			}
		}
		get_skill_tbl_clear( app );

		// Clears six rows of KEY_DIR_8 columns.
		for( j=0; j<gameSystem.KEY_DIR_8; j++ ){
			for( i=0; i<6; i++ ){
				app.monster_dat_tbl[i][j] = 0;
			}
		}
		// Clears all 900 damage text requests. Columns 0, 3 and 6 are set to -1 and the rest to 0.
		// Column 1 is not written here; the count lives in req_dam_tbl_num.
		for( i=0; i<900; i++ ){			//ダメージ用文章文字バッファクリア
			app.req_dam_tbl[i][0] = -1;
			app.req_dam_tbl_num[i] = 0;
			app.req_dam_tbl[i][2] = 0;
			app.req_dam_tbl[i][3] = -1;
			app.req_dam_tbl[i][6] = -1;
			app.req_dam_tbl[i][4] = 0;
			app.req_dam_tbl[i][5] = 0;
			app.req_dam_tbl[i][7] = 0;
			app.btl_tag_set_tbl[i] = -1;
			for( j=0; j<6; j++ ){
				app.btl_dam_moji[i][j][0] = -1;
				app.btl_dam_moji[i][j][1] = -1;
				app.btl_dam_moji[i][j][2] = 0;
			}
		}
		// A new ObjAniReq is made for each slot, so an object kept from the last battle no longer
		// shares state with the new buffer.
		for( i=0; i<gameSystem.KEY_DIR_20; i++ ){		//コマンドからのオブジェクト制御要求バッファのクリア
			app.btl_obj_ani_req[i] = null;
			app.btl_obj_ani_req[i] = new ObjAniReq();
			app.btl_obj_ani_req[i].obj_idx = -1;
			app.btl_obj_ani_req[i].mode = 0;
			app.btl_obj_ani_req[i].wait = 0;
			app.btl_obj_ani_req[i].fade_time = 0.0f;
			app.btl_obj_ani_req[i].ani_name = string.Empty;
			app.obj_ani_end_req_dat[i,0] = -1;
			app.obj_ani_end_req_dat[i,1] = 0;
			app.obj_ani_end_req_name[i] = string.Empty;
			app.chr_ani_end_req[i,0] = -1;
			app.chr_ani_end_req[i,1] = 0;
			app.chr_ani_end_req[i,2] = 0;
		}
		// -1 in every column means no alpha request is pending. The colour and scale buffers below
		// follow the same rule.
		for( i=0; i<gameSystem.KEY_DIR_16; i++ ){		//コマンドからのアルファ制御要求バッファのクリア
			for( j=0; j<5; j++ ){
				app.btl_chr_alpha_req[i,j] = -1;
			}
		}
		for( i=0; i<gameSystem.KEY_DIR_16; i++ ){		//コマンドからのカラー制御要求バッファのクリア
			for( j=0; j<7; j++ ){
				app.btl_chr_color_req[i,j] = -1;
			}
		}
		for( i=0; i<gameSystem.KEY_DIR_16; i++ ){		//コマンドからのスケール制御要求バッファのクリア
			for( j=0; j<6; j++ ){
				app.btl_chr_scale_req[i,j] = -1;
			}
		}
		// The first three columns are set to -1 to mark the slot empty, and the fourth column is
		// set to 0.
		for( i=0; i<10; i++ ){		//2Dエフェクトの要求バッファのクリア
			app.draw_2d_req_efe_tbl[i][0] = -1;
			app.draw_2d_req_efe_tbl[i][1] = -1;
			app.draw_2d_req_efe_tbl[i][2] = -1;
			app.draw_2d_req_efe_tbl[i][3] = 0;
		}
		mov_rol_req_reset( app );

		btl_msg_log_clear( app );		//文字クリア

		efe_all_reset(0, 0);
		app.req_sound[0] = -1;
		app.req_sound[1] = 0;
		app.btl_ply_max = 0;		/*	味方最大数						*/
		app.btl_emy_max = 0;		/*	敵最大数						*/
		app.btl_chr_max = 0;		/*	味方＋敵戦のMAX値				*/
		app.btl_mst_max = 0;
		app.btl_chr_death = 0;
		app.btl_ply_death = 0;
		app.btlemyTime = 0;			/*	敵読み出し待ち					*/
		app.btlaniTime = 0;			/*	死亡アニメーション計算タイム	*/
		app.btldeathTime = 0;		/*	死亡アニメ死亡待ち				*/
		app.btl_moji_flg = 0;		/*	文字ちらつき用フラグ			*/
		// Starts at 1, not 0.
		app.btl_act_stn_time = 1;	/*	アクション解除用待ち				*/
		app.btl_damage_point = 0;
		app.forward_cnt = 0;		/*	前衛カウンタ					*/
		app.back_cnt = 0;			/*	後衛カウンタ					*/
		app.other_flg = 0;			/*	その他描画用のフラグ			*/
		app.Attack_Target = 0;
		app.get_item_cnt = 0;
		app.efe_draw_flg = 0;		/*	エフェクト描画フラグ			*/
		app.battle_efe_idx = -1;
		app.moji_time = 0;			/*	文字ちらつきタイム				*/
		app.dam_ani_time = 0;		/*	ダメージ用アニメーションタイマー*/
		app.loop_exp_point = 0;
		app.rare_percentage_up = 0;
		shared_data.alpha_mode = 0;
		app.dam_draw_position = 0;	/*	ダメージ文字描画バッファ操作用	*/
		app.reflect_cnt = 0;		/*	強制敵タゲ反転カウント用		*/
		app.reflect_cnt_keep = 0;		/*	強制敵タゲ反転カウント記録		*/
		app.btl_get_exp = 0;		/*	戦闘終了時取得経験値			*/
		app.btl_get_gold = 0;		/*	戦闘終了時取得ゴールド			*/
		app.btl_get_skill_point = 0;		/*	戦闘終了時取得スキルポイント		*/
		// Reward totals and their bonuses start at zero for every battle.
		app.btl_get_exp_bonus = app.btl_get_gold_bonus = app.btl_get_skill_point_bonus = 0;
		app.keep_get_sp = 0;

		app.skl_combo_num = 0;
		app.skl_combo_draw_num = app.skl_combo_draw_num_sub=0;

		// The damage rate starts at 1. A value of 0 here would zero out any damage that is scaled
		// by it.
		app.atk_dam_late = 1;
		app.result_wait = 0;
		app.get_item_wait = 0;
		app.kakuri_chr_idx = 0;
		app.btl_warp_flg = 0;		//逃げるぜのフラグ
		app.btl_all_trun = 0;		//今までのターン経過
		app.use_zoku_max = 0;		//使用属性の数分の合計
		shared_data.btl_scr_ofs_x = 0;
		shared_data.btl_scr_ofs_spd = 0;
		shared_data.btl_scr_ofs_x_sub = 0;			/*	補助計算用	*/
		app.btl_scr_mode = 0;
		app.keep_bgm_wait = 0;		/*	保持BGM演奏待ち					*/
		app.get_bskill_num = -1;
		app.dam_req_idx_max = app.tag_set_idx_max = app.snd_set_idx_max=0;
		// The alpha starts at 100, fully drawn.
		app.draw_req_alpha = 100;
		app.skl_combo_draw_num_max = 0;
		app.result_phase = 0;
		app.takara_op_ani_wait = 0;
		app.takara_op_end = false;
		app.btl_menu_flg = false;
		app.btl_esc_flg = false;
		app.btl_all_esc_flg = false;
		app.btl_end_flg = false;
		app.back_draw = false;
		app.ncall_flg = false;
		shared_data.back_shake = 0;
		app.attack_hit_flg = false;
		app.draw_dam_num_chk = false;
		// The battle flag is raised here, while every end-of-battle flag around it is cleared.
		app.battle_flg = true;
		app.btl_auto_flg =  app.btl_auto_flg_keep = false;
		app.battle_end_flg = false;
		shared_data.now_effect_draw_flg = 0;
		app.chr_move_flg = false;
		app.flash_req_flg = false;
		app.btl_ranaway_flg = false;
		app.btl_auto_flg_chg_chk_flg = false;
		app.kaiwa_flg = false;
		app.auto_moji_non_kasoku_flg = false;
		// The first-strike and surprise-attack flags survive a retry, so a retried battle keeps
		// how it began.
		if( app.btl_retry_flg == 0 ){
			app.sensei_flg = app.fuiuchi_flg = false;
		}
		app.kakuri_chk_flg = false;
		app.act_chr_flg = false;
		app.btl_result_flg = false;
		app.res_bonus_end_flg = false;
		app.btl_skl_msg_flg = false;
		app.bcombo_ply_flg = false;
		app.hoshoku_flg = false;
		app.repeat_flg = false;

		app.repeat_end_flg     = false;
		app.zenmetu_flg        = false;
		app.skill_eisyou_flg   = false;
		app.time_stop_flg      = 0;
		app.time_stop_idx_max  = 0;
		
		// All eight time-stop entries are emptied with -1 in both columns.
		for( j=0; j<8; j++ ){
			app.time_stop_data[j][0] = app.time_stop_data[j][1] = -1;
		}
		
		app.tag_cur_pos_max = 0;
		app.dam_ref_cnt = 0;
		app.turn_command_ret_flg = 0;
		app.auto_lock_flg = false;
		app.turn_end_flg = 0;	/*	1:正常にターンが消費される		*/
													/*	2:エラー処理により消費無し		*/
		app.skill_dam_up_flg = false;
		app.atk_critical_flg = false;
		app.metal_atk_miss_flg = false;
		app.btl_turn_cnt = 0;
		app.command_ini_wait_time = 0;	//コマンド初期化中はrelease()連続方法を回避
		app.btl_act_chr_idx = -1;		//ターンの最初にアクションキュー設定
		app.turn_command_idx = 0;		/*	ターンコマンド読み込み位置		*/
		app.turn_stat_chk_cnt = 0;		/*	ターン開始ステータス							*/
		app.ncall_idx = 0;				/*	ヘルプキャラ用使用インデックス		*/
		app.btl_counter_use_idx = -1;	/*	カウンター用インデックス					*/
		app.btl_emy_sum_damage = 0;
		app.btl_skill_idx_bak = -1;		/*	スキル音用					*/
		app.btl_exp_up_flg = false;
		app.btl_gold_up_flg = false;
		// The reward rates btl_pha_result_ini_set multiplies by (late + late2 - 1) start at 1.
		app.get_gold_late2 = app.get_gold_late = app.get_exp_late = app.get_exp_late2 = 1;
		app.btl_sp_up_flg = false;
		app.btl_emy_efe_idx = -1;
		app.emy_draw_add_cnt = 0;
		app.yell_chr_del_flg = true;
		app.ambient_light_chg_tim = 0;
		app.skl_effect_on = false;
		app.boss_cam_flg = false;
		// The boss pointer's rotation value starts at 1.0, not 0.
		app.boss_ring_roll_num = 1.0f;		//boss戦ポインターの回転
		app.bcombo_num_idx = 0;			//コンボLV用 INDEX
		app.btl_shouhi_agp_num = 0;		//スキル時AGPの 消費数
		app.b_menu_act_time = app.b_menu_act_time_now=0;
		GSYS.emy_tex_png_flg = false;
		app.effect_set_flg = false;
		app.stan_button_draw_time = 0;		//対象ボタン
		app.stan_button_ani_time = 0;		//対象ボタンアニメ
		app.btl_total_dam = 0;		//総ダメージ計算
		app.btl_toppa_klv = 0;
		app.btl_get_kp = 0;			//条件達成で増える経験点
		app.motion_chg_wait = 0;
		app.draw_stat_str_chg_tim = 0;
		app.emy_draw_stat_str_chg_tim = 0;
		app.boss_job_type = 0;
		app.btl_high_total_dam2 = app.btl_total_dam2 = 0;		//総ダメージ計算
		app.stan_skill_no[0] = app.stan_skill_no[1] = 0;		//対象ボタン用スキルNO
		app.stan_skill_idx = 0;		//対象ボタン用IDX スキル音用
		app.voice_req_dat = -1;		//ボイス再生要求
		app.voice_req_wait = 0;		//ボイス再生まち
		app.bcombo_keizoku_rnd = 0;
		app.btl_pha_wait = 0;		//浮遊用
		app.chr_hanten_reset_flg = false;	//変身用
		app.stan_moji_draw_flg = false;		//対象ボタン用
		app.stan_button_draw_flg = false;
		app.non_tex_load_flg = false;		//テクスチャ未ロードフラグ
		app.battle_kyousei_end_flg = false;
		app.resist_flg = false;
		app.ijyou_fuyo_flg = false;		//以上付与フラグ
		app.non_escape_flg = false;
		app.virus_msg_set = false;
		app.esto_ret_kyoten_flg = false;

		efe_cam_view_ofs = 0;
		// These values of scr_hensu[317] select the boss fights that get the raised effect camera.
		if( app.scr_hensu[317] == 76 || app.scr_hensu[317] == 78 || app.scr_hensu[317] == 79 ||  app.scr_hensu[317] == 80 || app.scr_hensu[317] == 81){
			//水晶ボス
			efe_cam_view_ofs = 20;
		}
	}//btl_init ends

	/// <summary>
	/// Appends one combatant at slot k = btl_chr_max and increments btl_chr_max at the end. chr_flg
	/// 0 is a party member and anything else is an enemy. The stats are boosted for enemies,
	/// clamped, and stored together with their "keep" copies. Then a model is loaded if img allows
	/// it, and the combatant is placed on screen using area and the model's size class.
	/// </summary>
	void btl_chr_make( GameLib app, int chr_flg, int hpmax, int hp, int spmax, int sp, int str, int str2, int def, int vit, int mnd, int mdef, int agl, int img, int ptn, int stat, int size, int area, int lv, int flg )
	{
		int		j, k, a;
		
		k = app.btl_chr_max;
		if( chr_flg == 0 ){
			app.btl_ply_max++;
		}
		else{
			app.btl_emy_max++;
			// The boost only applies when scr_hensu[299] is at least KEY_DIR_20 and either
			// btl_esc_flg is set or scr_hensu[97] is 3.
			if( ( app.scr_hensu[299]>= KEY_DIR_20 ) && (app.btl_esc_flg || app.scr_hensu[97]==3)){
				hpmax += est_mon_param_up_tbl[app.scr_hensu[97]][0];
				hp    += est_mon_param_up_tbl[app.scr_hensu[97]][0];
				sp    += est_mon_param_up_tbl[app.scr_hensu[97]][1];
				spmax += est_mon_param_up_tbl[app.scr_hensu[97]][1];
				str	  += est_mon_param_up_tbl[app.scr_hensu[97]][2];
				str2  += est_mon_param_up_tbl[app.scr_hensu[97]][2];
				// A def of -1 skips both def boosts. The clamps below only raise def when it is
				// exactly 0, so -1 is stored as it is.
				if( def != -1 ){
					def	  += est_mon_param_up_tbl[app.scr_hensu[97]][3];
					vit	  += est_mon_param_up_tbl[app.scr_hensu[97]][3];
				}
				mnd	  += est_mon_param_up_tbl[app.scr_hensu[97]][4];
				mdef  += est_mon_param_up_tbl[app.scr_hensu[97]][5];
				agl	  += est_mon_param_up_tbl[app.scr_hensu[97]][6];
				// The flat bonus is added first and then multiplied. For example, hpmax 100 with a
				// flat 50 gives 150; a growth entry of 1 with scr_hensu[89] of 2 then adds 300,
				// for 450.
				hpmax += (int)(hpmax * (est_mon_seichou_tbl[app.scr_hensu[97]][0] * app.scr_hensu[89]) );
				hp    += (int)(hp * (est_mon_seichou_tbl[app.scr_hensu[97]][0] * app.scr_hensu[89]) );
				sp    += (int)(sp * (est_mon_seichou_tbl[app.scr_hensu[97]][1] * app.scr_hensu[89]) );
				spmax += (int)(spmax * (est_mon_seichou_tbl[app.scr_hensu[97]][1] * app.scr_hensu[89]) );
				str   += (int)(str * (est_mon_seichou_tbl[app.scr_hensu[97]][2] * app.scr_hensu[89]) );
				str2  += (int)(str2 * (est_mon_seichou_tbl[app.scr_hensu[97]][2] * app.scr_hensu[89]) );
				if( def != -1 ){
					def   += (int)(def * (est_mon_seichou_tbl[app.scr_hensu[97]][3] * app.scr_hensu[89]) );
					vit   += (int)(vit * (est_mon_seichou_tbl[app.scr_hensu[97]][3] * app.scr_hensu[89]) );
				}
				mnd   += (int)(mnd * (est_mon_seichou_tbl[app.scr_hensu[97]][4] * app.scr_hensu[89]) );
				mdef  += (int)(mdef * (est_mon_seichou_tbl[app.scr_hensu[97]][5] * app.scr_hensu[89]) );
				agl   += (int)(agl * (est_mon_seichou_tbl[app.scr_hensu[97]][6] * app.scr_hensu[89]) );
			}
		}
		
		// Most stats are kept between 1 and 32000 because they are stored as short, which tops out
		// at 32767. hp and hpmax stay int and are capped at 99999999 instead.
		if( agl <= 0 ){
			agl = 1;
		}
		if( str <= 0 ){
			str = 1;
		}
		// Only exactly 0 is raised here, unlike the <= 0 tests on the other stats.
		if( def == 0 ){
			def = 1;
		}
		if( vit <= 0 ){
			vit = 1;
		}
		if( mnd <= 0 ){
			mnd = 1;
		}
		if( mdef <= 0 ){
			mdef = 1;
		}
		if( agl >= 32000 ){
			agl = 32000;
		}
		if( str >= 32000 ){
			str = 32000;
		}
		if( def >= 32000 ){
			def = 32000;
		}
		if( vit >= 32000 ){
			vit = 32000;
		}
		if( mnd >= 32000 ){
			mnd = 32000;
		}
		if( mdef >= 32000 ){
			mdef = 32000;
		}
		if( hpmax >= 99999999 ){
			hpmax = 99999999;
		}
		if( hp >= 99999999 ){
			hp = 99999999;
		}
		if( spmax >= 32000 ){
			spmax = 32000;
		}
		if( sp >= 32000 ){
			sp = 32000;
		}
		app.btl_chr_ptn[k] = ptn;					/*	キャラ種類設定			*/
		app.btl_chr_hp_max[k] = hpmax;				/*	HPMax			       */
		app.btl_chr_hp[k] = hp;						/*	HP              		*/
		// The displayed HP and SP start equal to the real values, so no change shows on the first
		// frame.
		app.btl_chr_hp_write[k] = hp;
		app.btl_chr_sp_max[k] = spmax;				/*	SPMAX	         	*/
		app.btl_chr_sp[k] = sp;						/*	SP		               */
		app.btl_chr_sp_write[k] = sp;
		app.btl_chr_str[k] = (short)str;			/*	STR  　               */
		app.btl_chr_str2[k] = (short)str2;
		app.btl_chr_def[k] = (short)def;				/*	DEF 	         	*/
		app.btl_chr_vit[k] = (short)vit;
		app.btl_chr_mnd[k] = (short)mnd;			/*	MND      	         */
		app.btl_chr_mdef[k] = (short)mdef;			/*	MDEF	               */
		app.btl_chr_agl[k] = (short)agl;			/*	AGL	               */
		// The keep copies hold the clamped starting stats. btl_init sets them to 0 for empty
		// slots.
		app.btl_chr_str_keep[k] = app.btl_chr_str[k];		/*	STR 	                 */
		app.btl_chr_def_keep[k] = app.btl_chr_def[k];		/*	DEF	                 */
		app.btl_chr_mnd_keep[k] = app.btl_chr_mnd[k];		/*	MND 	                 */
		app.btl_chr_mdef_keep[k] = app.btl_chr_mdef[k];	/*	MDEF        */
		app.btl_chr_agl_keep[k] = app.btl_chr_agl[k];		/*	AGL	                 */
		app.btl_chr_size[k] = (short)size;					/*	サイズ							*/
		app.btl_chr_area[k] = (short)area;			/*	エリア	         */
		app.btl_chr_lv[k] = (sbyte)lv;

		btl_chr_clear( app , k) ;					/*	キャラ全種類クリア	*/

		// stat is written after btl_chr_clear, and so are the counters and flags that depend on
		// it.
		app.btl_chr_stat[k] = (short)stat;		/*	ステータス*/
		// For party members only, each status bit gets a counter from stat_counter_set. The
		// counter entry is then replaced with the per-member value at its scr_hensu base plus the
		// member index taken from scr_hensu[269+k].
		if(chr_flg == 0){					//プレイヤーなら
			if( ( app.btl_chr_stat[k] & gameSystem.SYS_KEY_BUTTON_OFF )  != 0 ){
				stat_counter_set( app, k, 1, 5, 8 );	/*	ターンカウント	*/
				app.btl_chr_stat_counter[k][1] = (sbyte)app.scr_hensu[840+app.scr_hensu[269+k]];
			}
			if( ( app.btl_chr_stat[k] & SYS_KEY_BUTTON_MOVE_END )  != 0 ){
				stat_counter_set( app, k, 2 , 5, 8);	/*	ターンカウント	*/
				app.btl_chr_stat_counter[k][2] = (sbyte)app.scr_hensu[824+app.scr_hensu[269+k]];
			}
			if( ( app.btl_chr_stat[k] & 8192 )  != 0 ){
				stat_counter_set( app, k, KEY_DIR_18 , 5, 8);	/*	ターンカウント	*/
				app.btl_chr_stat_counter[k][KEY_DIR_18] = (sbyte)app.scr_hensu[1021+app.scr_hensu[269+k]];
			}
			if( ( app.btl_chr_stat[k] & 16384 )  != 0 ){
				// Status bit 16384 also sets bit 4 of btl_chr_flg2 before its counter is set.
				app.btl_chr_flg2[k] |= 4;

				stat_counter_set( app, k, KEY_DIR_17 , 5, 5);	/*	ターンカウント	*/
				app.btl_chr_stat_counter[k][KEY_DIR_17] = (sbyte)app.scr_hensu[1029+app.scr_hensu[269+k]];
			}
		}

		// img packs the motion number in its low byte and the colour/model number in the next
		// byte: 0x0305 gives motion 5 and colour 3. A negative img sets the motion number to -1.
		app.btl_chr_img_no[k] = (short)((img>=0)?(img & 0xff):-1);			/*	モーションNO					*/
		app.btl_chr_col_no[k] = (short)((img >> 8) & 0xff);			/*	モデルNO						*/
		//-----テクスチャーセット-------
		if( img < 0 ){//戦闘中にできたsummon
			// A negative img is stored as the motion pointer as it is, and no model, shadow or
			// animation is loaded.
			app.btl_chr_img_idx[k] = (short)img;		/*	モーションへのポインタ			*/
		}
		else if( app.btl_short_cut_num < gameSystem.KEY_DIR_2 ){
			app.btl_chr_img_idx[k] = btl_chr_img_set( app, img, 0, k );	/*	モーションへのポインタ			*/

			// The pattern passed in is replaced by one derived from the image index that
			// btl_chr_img_set returned.
			app.btl_chr_ptn[k] = 412 + (app.btl_chr_img_idx[k] - gameSystem.KEY_DIR_9 );

			// When bit 134217728 of btl_chr_flg2 is set, KEY_DIR_13 is loaded in place of the
			// colour number from img. The model goes into slot k - btl_ply_max, with area - 4 as
			// the last argument.
			if( ( app.btl_chr_flg2[k] & 134217728 ) != 0 ){
				btl_mon_fbx_road(app, (short)app.btl_chr_img_no[k],(short)KEY_DIR_13,(short)(k - app.btl_ply_max),(short)(area - 4));
			} 
			else{
				btl_mon_fbx_road(app, (short)app.btl_chr_img_no[k],(short)app.btl_chr_col_no[k],(short)(k - app.btl_ply_max),(short)(area - 4));
			}
			//shadow
			if( app.shadow_use_flg == false ){
				// Without the other shadow mode, a shadow model is loaded into object 69 plus the
				// slot and attached under object 8 plus the slot, which holds the same slot's
				// model.
				GSYS.fbx_data_read( 69 + k - app.btl_ply_max, "cha/S");
				GSYS.obj_parent_set( 8 + k - app.btl_ply_max, 69 + k - app.btl_ply_max, "shadow");
			}
			//最終色調補正
			g3d_col_set_chr(app, k, app.btl_chr_col[k,0],app.btl_chr_col[k,1],app.btl_chr_col[k,2], 1.0f, 0);
			//!最終色調補正
			
			if( GSYS.cobj_data_obj[8+k-app.btl_ply_max] != null ){
				// Automatic playback is turned off, so only the Play call below starts a motion.
				GSYS.cobj_data_obj[8+k-app.btl_ply_max].animation.playAutomatically = false;
			}
			if( GSYS.cobj_data_obj[8+k-app.btl_ply_max] != null ){
				// Gives each of the six motions its layer from emy_anime_layer_tbl.
				for(j = 0; j < 6; j++){
					GSYS.cobj_data_obj[8+k-app.btl_ply_max].animation[emy_anime_name_tbl[j]].layer = (int)emy_anime_layer_tbl[j];
				}
			}
			//アニメーション

			if( GSYS.cobj_data_obj[8+k-app.btl_ply_max] != null ){
				// Starts motion 0 and makes sure motion 4 is not playing.
				GSYS.cobj_data_obj[8+k-app.btl_ply_max].animation.Play( emy_anime_name_tbl[0] );
				GSYS.cobj_data_obj[8+k-app.btl_ply_max].animation.Stop( emy_anime_name_tbl[4] );
			}
			
			if( GSYS.cobj_data_obj[8+k-app.btl_ply_max] != null ){
				//よりランダムにするためにちょっとずらす
				AnimationState  ani_state = GSYS.cobj_data_obj[8+k-app.btl_ply_max].animation[emy_anime_name_tbl[0]];
				// Offsets the start by srnd % 20 hundredths of a second. For example, 37 % 20 = 17
				// gives 0.17, so enemies of the same kind do not move in step.
				ani_state.time = ((int)srnd(app)%20)/100.0f;
			}
			//終了
		}
		// a is the row used in btl_chr_cen_pos_tbl. Any area of 10 or more is stored as 4 with bit
		// 268435456 set in btl_chr_flg2, but a keeps the original value, so a lone enemy at area
		// 10 is placed at row 10.
		a = area;	//エリアを綺麗に設定しなおす
		if( area >= 10 ){
			app.btl_chr_area[k] = (short)4;
			app.btl_chr_flg2[k] |= 268435456;
		}
		// Party members always use a 70 by 203 box. Enemies start at 70 by 150, and their model
		// size class may change that below.
		if( chr_flg == 0 ){
			app.btl_chr_width[k] = 70;					/*	キャラ幅						*/
			app.btl_chr_height[k] = 203 ;					/*	キャラ丈						*/
			app.btl_chr_pos_ofsz[k] = 0;
		}
		else{
			app.btl_chr_width[k] = 70;					/*	キャラ幅						*/
			app.btl_chr_height[k] = 150 ;					/*	キャラ丈						*/
			app.btl_chr_pos_ofsz[k] = 0;
			// The size class is looked up by motion number. Classes 1, 2, 4, 6, 7 and 8 move a
			// from the plain area row by a fixed offset for each class, and classes 1 and 2 also
			// widen the box.
			if( btl_mon_model_size[app.btl_chr_img_no[k]] == 1 ){
				app.btl_chr_width[k] = 150;					/*	キャラ幅						*/
				a = a - 4 + 14;
			}
			else if( btl_mon_model_size[app.btl_chr_img_no[k]] == 4 || 
						   btl_mon_model_size[app.btl_chr_img_no[k]] == 6 || btl_mon_model_size[app.btl_chr_img_no[k]] == 2 ){
				a = a - 4 + KEY_DIR_27;
				if( btl_mon_model_size[app.btl_chr_img_no[k]] == 2 ){
					app.btl_chr_width[k] = 225;					/*	キャラ幅						*/
					app.btl_chr_height[k] = 300 ;					/*	キャラ丈						*/
				}
			}
			else if( btl_mon_model_size[app.btl_chr_img_no[k]] == 7 ){
				//SIZE:7
				if( area != 10 ){
					// Size 7 keeps the plain row only for area 10.
					a = a - 4 + 14;
				}
			}
			else if( btl_mon_model_size[app.btl_chr_img_no[k]] == 8 ){
				a = a - 4 + 59;
			}
		}

		// The foot y is the centre plus half the height. For example, area 0 at (300,460) with
		// height 203 gives 460 + 101 = 561. No top y is set for party members.
		if( chr_flg == 0 ){
			app.btl_chr_down_x[k] = btl_chr_cen_pos_tbl[a][0];		/*	キャラ画像下座標　X			*/
			app.btl_chr_down_y[k] = (short)(btl_chr_cen_pos_tbl[a][1] + (app.btl_chr_height[k]>>1));			/*	キャラ画像下座標　Y			*/
			app.btl_chr_cen_x[k] = btl_chr_cen_pos_tbl[a][0];		/*	キャラ画像中心座標　X			*/
			app.btl_chr_cen_y[k] = btl_chr_cen_pos_tbl[a][1];		/*	キャラ画像中心座標　Y			*/
		}
		else{
			// The enemy half-height is scaled by emy_draw_rate_get as a percent. For example, area
			// 5 at (480,300) with height 150 and rate 100 gives a foot y of 375 and a top y of
			// 225.
			app.btl_chr_down_x[k] = btl_chr_cen_pos_tbl[a][0];		/*	キャラ画像下座標　X			*/
			app.btl_chr_down_y[k] = (short) (btl_chr_cen_pos_tbl[a][1] + ((app.btl_chr_height[k]>>1)*emy_draw_rate_get(app,k)/100));			/*	キャラ画像下座標　Y			*/
			app.btl_chr_top_y[k] = (short)(btl_chr_cen_pos_tbl[a][1] - ((app.btl_chr_height[k]>>1)*emy_draw_rate_get(app,k)/100));			/*	キャラ画像上座標　Y			*/
			app.btl_chr_cen_x[k] = btl_chr_cen_pos_tbl[a][0];		/*	キャラ画像中心座標　X			*/
			app.btl_chr_cen_y[k] = btl_chr_cen_pos_tbl[a][1];		/*	キャラ画像中心座標　Y			*/
		}

		// The increment comes after all writes to k, so the next call fills the next slot.
		app.btl_chr_max++;		//パーティ&Summon
	}//btl_chr_make ENDS.

	/// <summary>
	/// Call this after every btl_chr_make. forward_cnt and back_cnt are only added to here, so they
	/// rely on btl_init having zeroed them. Enemy slots are taken to start at btl_ply_max.
	/// </summary>
	void btl_chr_pos_set( GameLib app )
	{
		int		i;

		// Each enemy slot counts as front when its area is 6 or less or 10 or more, and back
		// otherwise. A slot with a negative pattern always counts as back.
		for( i=0; i<app.btl_emy_max; i++ ){		//前後衛チェック
			if( app.btl_chr_ptn[i+app.btl_ply_max] >= 0 ){
				if( app.btl_chr_area[i+app.btl_ply_max] <= 6 || 
												app.btl_chr_area[i+app.btl_ply_max] >= 10 ){
					app.forward_cnt++;
				}
				else{
					app.back_cnt++;
				}
			}
			else{
				app.back_cnt++;
			}
		}
		
		for( i=0; i<app.btl_ply_max; i++ ){			/*	前後衛の決定				*/
			// The party row comes from the per-member value at scr_hensu[538 + member index]: 0
			// gives row 0, and any other value gives row 2.
			if( app.scr_hensu[538+app.scr_hensu[269+i]] == 0 ){
				app.btl_chr_pos[i] = 0;
			}
			else{
				app.btl_chr_pos[i] = 2;
			}
		}
		for( i=0; i<app.btl_emy_max; i++ ){
			if( app.btl_chr_ptn[i+app.btl_ply_max] >= 0 ){
				if( app.btl_chr_area[i+app.btl_ply_max] <= 6 ||
												app.btl_chr_area[i+app.btl_ply_max] >= 10 ){
					app.btl_chr_pos[i+app.btl_ply_max] = 0;
				}
				else{
					// If no enemy counted as front, back-row enemies are moved to row 0. Slots
					// with a negative pattern are skipped and keep the 0 that btl_init gave them.
					if( app.forward_cnt == 0 ){
						app.btl_chr_pos[i+app.btl_ply_max] = 0;
					}
					else{
						app.btl_chr_pos[i+app.btl_ply_max] = 2;
					}
				}
			}
		}
	}//btl_chr_pos_set ENDS.
}//gameSystem ENDS.
