/*
 * Prepares and runs the per-action bookkeeping of a battle, all through fields of the shared
 * GameLib app. btl_data_ini resets the working state before the character at btl_act_que_tbl[0]
 * acts, and advances turn counters and aura along the way. The other helpers judge a chosen
 * command, clamp aura levels, inflict batches of ailments or stat changes, and answer small
 * queries over the party. q_select runs the game-over menu. Its retry choice depends on
 * btl_retry_data_init having stored a snapshot of script flags, variables and game center data,
 * which btl_retry copies back.
 */
using UnityEngine;

public partial class gameSystem : MonoBehaviour {
	/// <summary>
	/// Reset to Vector3.zero together with now_act_ply_pos at the start of every action.
	/// </summary>
	public Vector3 now_tag_pos;
	/// <summary>
	/// Cleared together with now_ply_motion_name at the start of every action.
	/// </summary>
	public string del_motion_name;
	/// <summary>
	/// English texts of the game-over menu; q_select draws from this array instead of retry_str
	/// when japan is false.
	/// </summary>
	public string[] e_retry_str;
	// The choices of the game over screen: revive (100 GSP), fight again, back to the title.
	public string[] retry_str = { "１００ＧＳＰで全回復して復活する", "戦闘をやり直す", "タイトルへ戻る" };

	/// <summary>
	/// Returns 0 or 1. It starts at 1, which stays for any selBtl value not handled below. The
	/// selBtl 100, 101 and 104 branch is reached only with skillIdxSta outside 0 to 79.
	/// </summary>
	private int tag_emy_chr_chg_chk(GameLib app){
		int ret = 1;
		
		// Any skill index from 0 to 79 gives 0 at once, before selBtl is looked at.
		if(app.skillIdxSta >= 0 && app.skillIdxSta < 80){
			ret = 0;
		}else if(app.selBtl == 1){
			// Item command: the effect row comes from the held item at itemIdx, and either bit of
			// 0x10200 in column 2 gives 0.
			if((item_effect_no_tbl[app.have_item_list[app.itemIdx]][2] & 0x10200) != 0){
				ret = 0;
			}
		}else if(app.selBtl == 100 || app.selBtl == 101 || app.selBtl == 104){
			if(skill_data_tbl[app.skillIdxSta][3] == KEY_DIR_SC_DN || skill_data_tbl[app.skillIdxSta][3] == KEY_DIR_1 || skill_data_tbl[app.skillIdxSta][3] == 11 || skill_data_tbl[app.skillIdxSta][3] == 8 || skill_data_tbl[app.skillIdxSta][3] == 6 ||
			(skill_data_tbl[app.skillIdxSta][2] == 2 && skill_data_tbl[app.skillIdxSta][3] == KEY_DIR_SC_UP) || (skill_data_tbl[app.skillIdxSta][2] == 1 && skill_data_tbl[app.skillIdxSta][3] == KEY_DIR_SC_UP)){
				if(living_chr_get(app,0) <= 1 && app.skillIdxSta >= 0 && app.skillIdxSta < 80){
					ret = 0;
					return ret;
				}
			}

			// Any of the listed column 8 values, or column 3 equal to 2, gives 0 outright.
			if(skill_data_tbl[app.skillIdxSta][8] == KEY_DIR_8 || skill_data_tbl[app.skillIdxSta][8] == 60 || skill_data_tbl[app.skillIdxSta][8] == 147 ||
			skill_data_tbl[app.skillIdxSta][8] == 176 || skill_data_tbl[app.skillIdxSta][8] == 92 || skill_data_tbl[app.skillIdxSta][8] == 67 ||
			skill_data_tbl[app.skillIdxSta][3] == 2 || skill_data_tbl[app.skillIdxSta][8] == 224 || skill_data_tbl[app.skillIdxSta][8] == 166 ||
			skill_data_tbl[app.skillIdxSta][8] == 94 || skill_data_tbl[app.skillIdxSta][8] == 92 || skill_data_tbl[app.skillIdxSta][8] == KEY_DIR_23 ||
			skill_data_tbl[app.skillIdxSta][8] == KEY_DIR_22 || skill_data_tbl[app.skillIdxSta][8] == 151){
				ret = 0;
			}else if(skill_data_tbl[app.skillIdxSta][3] == 4 || skill_data_tbl[app.skillIdxSta][3] == 6 || skill_data_tbl[app.skillIdxSta][3] == 5){
				ret = 0;
				for(int ii = 0; ii < app.btl_ply_max; ii++){
					if(app.btl_chr_pos[ii] == 0 && app.btl_chr_hp[ii] > 0){
						ret = 1;
						break;
					}
				}
			}
		}
		return ret;
	}


	/// <summary>
	/// Runs before each action of the character at btl_act_que_tbl[0]. Turn, aura and damage
	/// bookkeeping happens only when that character's flag bit 4 is clear and bcombo_ply_flg is
	/// false. Most selection, damage, effect and message state is then zeroed. keep_act_chr_idx is
	/// still the previous actor while the early checks read it.
	/// </summary>
	private void btl_data_ini(GameLib app){
		
		int ply_loop;
		int max;
		int ii;

		// Auto battle is restored from the kept copy on each action; q_select's revive clears both
		// copies.
		app.btl_auto_flg = app.btl_auto_flg_keep;
		app.trans_action_time=0;					//覚醒チェック用フラグ
		app.trans_chg_flg=false;					//覚醒チェック用フラグ
		app.ret_btl_pha_idx = 0;
		app.skillIdxSta = 0;
		app.moji_time = 0;
		app.btl_moji_flg = 0;						//戦闘文言描画用フラグ

		app.selBtl = 0;
		app.selBtlBk = 0;
		app.btl_com_roll_idx = 0;

		app.other_flg = 0;
		app.btlemyTime = 0;
		
		app.itemIdx = 0;
		app.itemIdxSta = 0;
		app.nor_atk_num = 1;

		app.trans_berserker_mode = false;

		//カウンター発動フラグを初期化
		if((app.btl_chr_flg[app.btl_act_que_tbl[0]] & 4) == 0){
			// While bcombo_ply_flg is set, the turn counters, aura and damage totals below are
			// left as they are.
			if(app.bcombo_ply_flg == false){
				//連撃用やり直しのイニシャライズ
				app.bcombo_atk_idx = 0;

				// The actor's turn count rises by one, and its atk_minutes and atk_second both
				// restart at 0.
				app.btl_chr_turn[app.btl_act_que_tbl[0]]++;
				app.atk_minutes[app.btl_act_que_tbl[0]] = app.atk_second[app.btl_act_que_tbl[0]] = 0;
			//セレスタル用初期化処理
				if(app.btl_act_que_tbl[0] >= app.btl_ply_max){
					// Dead-enemy turn counters advance only when the actor is enemy slot
					// btl_ply_max + 1. Enemies whose monster data carries bit 8192 are skipped.
					if(app.btl_act_que_tbl[0] == (app.btl_ply_max + 1)){
						for(ii = app.btl_ply_max; ii < app.btl_chr_max; ii++){
							// btl_chr_death_turn is indexed by enemy number, so slot ii maps to ii
							// - btl_ply_max.
							if(app.btl_chr_hp[ii] <= 0 && (app.monster_dat_tbl[ii - app.btl_ply_max][KEY_DIR_7] & 8192) == 0){
								app.btl_chr_death_turn[ii - app.btl_ply_max]++;
							}
						}
					}
				}else{
					//行動キャラ変更テーブルを行動キャラ番号に変更
					max = app.scr_hensu[269 + app.btl_act_que_tbl[0]];

					// With sys_save[USER_KEY_BUTTON_MAX] nonzero, the command stored for this
					// character is restored into both selBtl and itemIdx. Values of 2 and up
					// select the second command roll, and selBtlBk drops by 2. Example: stored 3
					// gives selBtl 3, btl_com_roll_idx 1 and cursor 1.
					if(app.sys_save[USER_KEY_BUTTON_MAX] != 0){
						app.itemIdx = app.selBtl = app.scr_hensu[776 + max];
						app.selBtlBk = app.selBtl;
						if(app.selBtlBk >= 2){
							app.btl_com_roll_idx = 1;
							app.selBtlBk -= 2;
						}
						sel_ctrl_sub_init(app,0,app.selBtlBk,3,1,1);
					}else{
						app.itemIdx = 0;
					}
					

					//トランス状態チェック
					max = get_wep_soubi_max(app);
					// A weapon slot whose use flag is clear gains one aura level. A slot whose
					// flag is set keeps its level and only has the flag cleared.
					for(ply_loop = 0; ply_loop < max; ply_loop++){
						if(app.btl_chr_use_wep_flg[app.btl_act_que_tbl[0],ply_loop] == false){
							btl_aura_add(app, app.btl_act_que_tbl[0], ply_loop, 1);
						}else{
							app.btl_chr_use_wep_flg[app.btl_act_que_tbl[0],ply_loop] = false;
						}
					}
				}

				// Counts actions across the battle; it also gates the voice release and garbage
				// collection near the end.
				app.btl_all_trun++;

				//全体ダメージの記録
				if(app.keep_act_chr_idx < app.btl_ply_max && app.btl_high_total_dam2 < app.btl_total_dam2){
					app.btl_high_total_dam2 = app.btl_total_dam2;
				}
				app.btl_total_dam2 = 0;
			}
			//combo数の初期化
			if(app.skl_combo_num_flg == false){
				// skl_combo_num_flg protects the combo count for one call only, because it is
				// cleared further down.
				app.skl_combo_draw_num_sub = app.skl_combo_draw_num = app.skl_combo_num = 0;
			}
		}else if(app.keep_act_chr_idx != app.btl_act_que_tbl[0]){
			//combo数の初期化
			if(app.skl_combo_num_flg == false){
				// An actor with flag bit 4 set resets the combo count only when it differs from
				// the previous actor.
				app.skl_combo_draw_num_sub = app.skl_combo_draw_num = app.skl_combo_num = 0;
			}
		}

		//メッセージログのクリア
		if(app.btl_code_msg_draw_flg){
			btl_msg_log_clear(app);
		}

		// Must come after the comparisons and damage record above, which need the previous actor.
		app.keep_act_chr_idx = (sbyte)app.btl_act_que_tbl[0];
		
		// Only the first four entries are cleared here.
		for(ii = 0; ii < 4; ii++){
			app.renkei_atk_clr_flg[ii] = false;
			app.btl_chr_ptn_cancel_cnt[ii] = 0;
		}

		for(ii = 0; ii < KEY_DIR_SC_UP; ii++){
			app.btl_chr_drain_damage[ii] = 0;
			app.btl_chr_stat_chg_flg[ii] = 0;
			app.btl_req_wait_time[ii] = 0;
		}

		// Outside a combo replay the per-target damage and overkill tables are cleared. During a
		// replay the animation and text timers start at KEY_DIR_16 instead.
		if(app.bcombo_ply_flg == false){
			for(ii = 0; ii < KEY_DIR_SC_UP; ii++){
				app.dam_keep_tbl[ii] = 0;
				app.over_kill_num[ii] = 0;
			}
			app.btl_auto_flg_chg_chk_flg = false;
			app.subsuteyu_flg = false;
			app.skill_act_flg = false;
			app.skl_death_set_flg = false;
			app.bcombo_num_idx = 0;
			app.stan_chk_dam_idx = -1;
		}else{
			app.btlaniTime = app.moji_time = KEY_DIR_16;
		}

		app.emy_attack_flg = false;
		app.btl_damage_point = 0;
		app.battle_efe_idx = -1;
		app.selUse      = 0;
		app.damage_wait = 0;
		app.sub_win_idx = 0;
		shared_data.effect_data_num     = 0;
		app.reflect_cnt = 0;
		app.reflect_cnt_keep = 0;
		app.mov_chk_cnt  = 0;
		app.efe_chk_cnt   = 0;
		app.dice_set_num = 0;
		app.btlaniTime2  = -1;
		app.btl_shouhi_hp = app.btl_shouhi_ep = 0;

		// Six steal slots are emptied: item -1 and an empty message.
		for(ii = 0; ii < 6; ii++){
			app.steal_item_no[ii] = -1;
			app.steal_msg[ii] = "";
		}

		app.kibako_idx = 0;
		app.top_tag_idx = -1;
		app.get_bskill_num = -1;
		app.dam_req_num = 0;
		app.dam_req_idx = -1;
		app.rand_inori_no = 0;
		app.livera_draw_idx = 0;
		app.livera_chr_idx = 0;
		app.steal_msg_draw_idx = 0;
		app.steal_msg_idx = 0;
		app.keep_use_item_no = app.keep_use_item_chr = 0;
		app.tate_fast_tag = 0;
		shared_data.wait_ofs = 0;
		app.ref_dam_pt = 0;
		app.btl_keep_sp = app.btl_keep_bp = 0;
		app.stan_button_draw_time = 0;

		app.fa_tuika_dam_flg   = false;
		app.btl_menu_flg       = false;
		app.atk_auto_flg       = false;
		app.kaiwa_flg          = false;
		app.inferno_flg        = false;
		app.d_dnt_chk          = false;
		app.esc_win_flg        = false;
		app.death_set_flg      = false;
		app.non_act_flg        = false;
		app.mahi_sleep_flg     = false;
		app.rand_dam_req_flg   = false;
		app.dam_limit_flg      = false;
		app.dam_ref_flg        = false;
		app.non_pos_reset_flg  = false;
		app.ran_dam_flg        = false;
		app.tag_set_flg      = false;
		app.nakama_kougeki_flg  = false;
		app.steal_msg_flg = false;
		app.semi_auto_flg = false;
		app.trust_skill_flg = false;
		app.she_hit_flg = false;
		app.jyogai_flg = false;
		app.atk_tuigeki_flg = false;
		shared_data.efe_chr_draw_flg = 0;
		app.now_turn_chr = app.btl_act_que_tbl[0];
		app.item_show_mode = 0;
		// Cleared so that the next call resets the combo count unless something sets this flag
		// again in between.
		app.skl_combo_num_flg = false;
		
		//選択処理の初期化
		if(app.btl_act_que_tbl[0] < app.btl_ply_max){
			// Party actor: with flag2 bit 0x40000000 clear, the command cursor reopens at
			// selBtlBk. With it set, sel_ctrl_init mode 2 is used and the cursor goes back to 0.
			if((app.btl_chr_flg2[app.btl_act_que_tbl[0]] & 0x40000000) == 0){
				sel_ctrl_sub_init(app,0,app.selBtlBk,3,1,1);
			}else{
				sel_ctrl_init(app, 2, 0, 1);
				app.selBtlBk = 0;
			}
		}

		//戦闘用メッセージの初期化
		if(app.btl_msg_log_time < 0 && app.bcombo_ply_flg == false){
			// This clear needs a negative btl_msg_log_time and no combo replay, independent of the
			// earlier clear that btl_code_msg_draw_flg triggers.
			btl_msg_log_clear(app);
		}

		for(ii = 0; ii < 10; ii++){
			shared_data.one_draw_efe_idx[ii] = -1; //共通描画管理      -1だと何も描画しないように。
		}

		app.ply_stat_draw_flg = 1;
		app.dam_ref_cnt = 0;
		app.skill_dam_up_flg = false;
		app.atk_critical_flg = false;
		app.metal_atk_miss_flg = false;
		app.hoshoku_flg = false;
		app.half_dam_hit_flg = false;
		app.ncall_idx = 0;
		app.btl_counter_use_idx = -1;
		app.btl_emy_sum_damage = 0;
		app.btl_skill_idx_bak = -1;

		app.btl_acm_mov_wait = 0;
		app.death_voi_wait = 0;
		app.atk_hit_draw_flg = app.atk_hit_draw_flg2 = false;
		app.atk_hit_draw_flg_chk = app.atk_hit_draw_flg_chk2 = false;
		app.drain_cam_set_flg = false;
		app.yell_tag_keep = -1;
		app.dam_draw_num = 0;
		app.btl_efe_cam_roll_flg = false;
		app.tag_chg_flg = false;
		app.atk_rot_req_flg = false;
		app.tag_area_draw_wait = 0;
		app.drop_item_msg_idx = 0;
		app.keep_snd_wait = app.keep_atk_wait = 0;
		app.btl_com_pha = 0;
		app.btl_over_kill_max = 0;
		app.btl_damage_max = 0;
		app.btl_item_use_cnt = 0;
		app.sp_skill_use_cnt = 0;
		app.kp_tag_lock_idx = -1;
		app.btl_menu_move_set_time = 0;
		app.voice_req_dat = -1;
		app.voice_req_wait = 0;
		app.tuika_dam_num = 0;
		app.ran_critical_flash_wait = 0;
		app.use_wep_idx = 0;
		app.btl_menu_move_set_flg = false;
		app.non_dam_flg = true;
		app.non_ep_use_flg = true;
		app.drop_item_draw_flg = false;
		app.dcounter_end_flg = false;
		app.dcounter_chk_flg = false;
		app.hinshi_hit_flg = false;
		app.jyoutai_ijyou_kaihi = false;

		app.aura_chk_flg = false;

		now_act_ply_obj = null;

		now_act_ply_pos = now_tag_pos = Vector3.zero;

		now_tag_obj    = null;
		now_ply_motion_name = del_motion_name = "";

		//クリアロードの容量を少し減らす
		if(app.btl_all_trun > 1){
			// From the second action on, battle voices are released. The collect,
			// wait-for-finalizers, collect sequence lets the second pass reclaim objects whose
			// finalizers have just run.
			btl_voi_all_release();
			System.GC.Collect();
			System.GC.WaitForPendingFinalizers();
			System.GC.Collect();
		}
		
		app.atk_spd_up_flg = false;
		app.efe_req_wait_chk = false;
		app.brave_skill_flg = false;
	}

	//オーラ増減
	/// <summary>
	/// Adds num (a negative num lowers it) to the aura level of party member idx's weapon wep_idx,
	/// or of every equipped weapon when wep_idx is -1. Enemies have no aura.
	/// </summary>
	private void btl_aura_add(GameLib app, int idx, int wep_idx, int num){
		int ii;
		int max;

		if(idx >= app.btl_ply_max){
			return;
		}
		if(wep_idx != -1){
			btl_aura_set(app, idx, wep_idx, app.aura_dam_up_num[idx, wep_idx] + num);
			return;
		}
		max = get_wep_soubi_max(app);
		for(ii = 0; ii < max; ii++){
			btl_aura_set(app, idx, ii, app.aura_dam_up_num[idx, ii] + num);
		}
	}

	//オーラ設定
	/// <summary>
	/// Sets the aura level of party member idx's weapon wep_idx, held within 0 to 8: the gauge in
	/// btl_cock_draw is full at 8, and aura_dam_up_tbl has one entry per level.
	/// </summary>
	private void btl_aura_set(GameLib app, int idx, int wep_idx, int lv){
		if(lv < 0){
			lv = 0;
		}else if(lv > 8){
			lv = 8;
		}
		app.aura_dam_up_num[idx, wep_idx] = (sbyte)lv;
	}

	//死亡キャラチェック
	private int chr_death_get(GameLib app, int chr){
		int ii;
		int ret = 1;
		for(ii = 0; ii < app.btl_ply_max; ii++){
			if(app.btl_chr_hp[ii] > 0 && app.scr_hensu[269+ii] == chr){
				ret = 0;
				break;
			}
		}
		return ret;
	}

	//ダメージ表示
	private int dam_draw_req_sub(GameLib app, int idx, int dam, int wait, int dam_flg){

		// Draw style KEY_DIR_8 unless the caller passes a nonzero dam_flg.
		int draw_flg = KEY_DIR_8;

		if(dam_flg != 0){
			draw_flg = dam_flg;
		}

		// A positive hit on an enemy with a nonzero overkill entry draws a 0 in style KEY_DIR_7
		// first. It then draws the negated damage in style KEY_DIR_9 with wait + 4. This applies
		// only while scr_hensu[317] and the enemy number are both not 999.
		if(app.over_kill_num[idx] != 0 && dam > 0 && idx >= app.btl_ply_max && app.scr_hensu[317] != 999 && 
		app.btl_emy_no[idx - app.btl_ply_max] != 999 && app.btl_emy_no[idx - app.btl_ply_max] != 999 &&
		app.btl_emy_no[idx - app.btl_ply_max] != 999 && app.btl_emy_no[idx - app.btl_ply_max] != 999){
			dam_draw_req(app,idx,0,KEY_DIR_7,10,wait);
			dam = dam_draw_req(app,idx,dam * -1,KEY_DIR_9,14,wait + 4);
		}else{
			// A negative value switches to style 0 unless style KEY_DIR_11 was requested. The
			// value is negated before it is passed on, and dam_draw_req's result is returned.
			if(dam < 0 && draw_flg != KEY_DIR_11){
				draw_flg = 0;
			}
			dam = dam_draw_req(app,idx,dam * -1,draw_flg,14,wait);
		}
		return dam;
		
	}



	//部分ステータス異常
	private void all_stat_set(GameLib app,int idx,int mode,int rnd,int wait){
		int hit;
		int s,up;

		s = 5;
		up = 5;

		hit = 0;

		// Reset here and forced true at the end when the first ailment hit. The result therefore
		// reflects that ailment rather than whatever the later btl_status_set calls leave.
		app.attack_hit_flg = false;

		if(mode == 0){
			btl_status_set(app,idx,10,rnd);
			if(app.attack_hit_flg){
				hit = 1;

				stat_counter_set(app,idx,2,s,up);
				btl_status_set(app,idx,9,200);		//盲目

				stat_counter_set(app,idx,1,s,up);
				btl_status_set(app,idx,KEY_DIR_SC_UP,200);		//痺れ

				stat_counter_set(app,idx,6,s,up);
				btl_status_set(app,idx,11,200);		//魅了

				stat_counter_set(app,idx,4,s,up);
				app.btl_chr_flg[idx] |= 0x40000;		//通常攻撃用で付加される

			}
		}else if(mode == 1){
			btl_status_set(app,idx,10,rnd);		//沈黙
			if(app.attack_hit_flg){
				hit = 1;

				stat_counter_set(app,idx,2,s,up);
				btl_status_set(app,idx,9,200);		//盲目

				stat_counter_set(app,idx,1,s,up);
				btl_status_set(app,idx,KEY_DIR_SC_UP,200);		//痺れ

				stat_counter_set(app,idx,6,s,up);
				// Bits 0x10100 are cleared before ailment 8 is applied, as rand_ijyou_set also
				// does.
				app.btl_chr_stat[idx] &= ~(0x10100);

				btl_status_set(app,idx,8,200);		//混乱

				stat_counter_set(app,idx,3,s,up);
			}
		}else if(mode == 2){
			btl_status_set(app,idx,10,rnd);		//沈黙
			if(app.attack_hit_flg){
				hit = 1;

				stat_counter_set(app,idx,2,s,up);
				btl_status_set(app,idx,9,200);		//盲目

				stat_counter_set(app,idx,1,s,up);
				btl_status_set(app,idx,KEY_DIR_SC_UP,200);		//痺れ

				stat_counter_set(app,idx,6,s,up);
				btl_status_set(app,idx,KEY_DIR_1,200);

				stat_counter_set(app,idx,5,s,up);
				btl_status_set(app,idx,KEY_DIR_SC_DN,200);

				stat_counter_set(app,idx,KEY_DIR_18,s,up);
				app.btl_chr_stat[idx] &= ~(0x10100);

				btl_status_set(app,idx,8,200);		//混乱

				stat_counter_set(app,idx,3,s,up);

				btl_status_set(app,idx,11,200);		//魅了

				stat_counter_set(app,idx,4,s,up);
				app.btl_chr_flg[idx] |= 0x40000;//通常攻撃用で付加される
			}
		}else if(mode == 3){
			btl_status_set(app,idx,10,rnd);		//沈黙
			if(app.attack_hit_flg){
				hit = 1;

				stat_counter_set(app,idx,2,s,up);
				btl_status_set(app,idx,9,200);		//盲目

				stat_counter_set(app,idx,1,s,up);
				btl_status_set(app,idx,KEY_DIR_SC_UP,200);		//痺れ

				stat_counter_set(app,idx,6,s,up);
				btl_status_set(app,idx,KEY_DIR_1,200);

				stat_counter_set(app,idx,5,s,up);
				btl_status_set(app,idx,11,200);		//魅了

				stat_counter_set(app,idx,4,s,up);
				app.btl_chr_flg[idx] |= 0x40000;//通常攻撃用で付加される

			}
		}else if(mode == 4){
			btl_status_set(app,idx,KEY_DIR_SC_DN,rnd);		//封技
			if(app.attack_hit_flg){
				hit = 1;
				stat_counter_set(app,idx,KEY_DIR_18,s,up);
				btl_status_set(app,idx,9,200);		//盲目
				stat_counter_set(app,idx,1,s,up);
			}
		}
		
		if(hit == 1) app.attack_hit_flg = true;

	}


	//ランダムステータス異常
	/// <summary>
	/// Picks one of the seven ailments all_stat_set mode 2 gives and inflicts it with chance rnd
	/// through btl_status_set, starting its counter on a hit. attack_hit_flg tells the caller
	/// whether it landed.
	/// </summary>
	private void rand_ijyou_set(GameLib app, int idx, short rnd){
		// Status bit and counter pairs, as all_stat_set mode 2 sets them.
		int[] ijyou_tbl = { 10,2, 9,1, KEY_DIR_SC_UP,6, KEY_DIR_1,5, KEY_DIR_SC_DN,KEY_DIR_18, 8,3, 11,4 };
		// Seven pairs, so srnd % 7 picks one. Example: no 5 reads status 8 and counter 3, and
		// first clears bits 0x10100.
		int no = srnd(app) % (ijyou_tbl.Length / 2);

		app.attack_hit_flg = false;
		if(ijyou_tbl[no * 2] == 8){
			app.btl_chr_stat[idx] &= ~(0x10100);
		}
		btl_status_set(app, idx, ijyou_tbl[no * 2], rnd);
		if(app.attack_hit_flg){
			// The counter gets 5 and 8 here, where all_stat_set passes 5 and 5.
			stat_counter_set(app, idx, ijyou_tbl[no * 2 + 1], 5, 8);
			if(ijyou_tbl[no * 2] == 11){
				app.btl_chr_flg[idx] |= 0x40000;		//通常攻撃用で付加される
			}
		}
	}


	private void para_all_down_set(GameLib app,int idx,int dat,int rnd,int wait,int mode){

		// Percentage roll: rnd 30 succeeds on 0 to 29. On failure nothing changes and
		// attack_hit_flg keeps its old value.
		if((srnd(app) % 100) < rnd){
			int atk_no;

			atk_no = -25;

			if(app.btl_esc_flg == false && idx >= app.btl_ply_max){
				atk_no = -25;
			}

			// Negated, so a positive dat lowers the stats.
			dat *= -1;

			// The changes are staggered by wait, wait + 6, wait + KEY_DIR_SC_UP and wait +
			// KEY_DIR_4. Mode 1 leaves out the fourth one, kind 6.
			para_chg_dat_set(app,idx,dat,wait,4,5,8,KEY_DIR_1,atk_no,1);	//攻撃
			para_chg_dat_set(app,idx,dat,wait + 6,5,5,8,KEY_DIR_2,atk_no,1);
			para_chg_dat_set(app,idx,dat,wait + KEY_DIR_SC_UP,7,5,8,KEY_DIR_4,atk_no,1);	//物理防御
			if(mode != 1){
				para_chg_dat_set(app,idx,dat,wait + KEY_DIR_4,6,5,8,KEY_DIR_3,atk_no,1);
			}
			app.attack_hit_flg = true;
		}
	}


	/// <summary>
	/// Raises kinds 0 to 3 by dat with no chance roll, staggered by the same waits as
	/// para_all_down_set.
	/// </summary>
	private void para_all_up_set(GameLib app,int idx,int dat,int wait){

		para_chg_dat_set(app,idx,dat,wait,0,5,8,11,KEY_DIR_11,1);
		para_chg_dat_set(app,idx,dat,wait + 6,1,5,8,KEY_DIR_SC_UP,KEY_DIR_11,1);
		para_chg_dat_set(app,idx,dat,wait + KEY_DIR_SC_UP,2,5,8,KEY_DIR_SC_DN,KEY_DIR_11,1);
		para_chg_dat_set(app,idx,dat,wait + KEY_DIR_4,3,5,8,14,KEY_DIR_11,1);
	}





	/// <summary>
	/// Returns 1 for every input.
	/// </summary>
	private int fly_down_chk(GameLib app, int idx){

		int ret = 1;

		return ret;
	}

	/// <summary>
	/// Command 2 tests btl_chr_flg bits 0x1084000 and command 9 tests bit 0x200000. Any other
	/// btl_com_dat gives 0.
	/// </summary>
	private int ace_shade_chk(GameLib app, int idx){

		int ret = 0;
		if(app.btl_com_dat == 2){
			if((app.btl_chr_flg[idx] & 0x1084000) != 0){
				ret = 1;
			}

		}else if(app.btl_com_dat == 9){
			if((app.btl_chr_flg[idx] & 0x200000) != 0){
				ret = 1;
			}
		}
		
		return ret;
	}

	/// <summary>
	/// Only negative stat modifiers are raised to 0; bonuses stay. Four status flags are then set
	/// through btl_stat_flg_set.
	/// </summary>
	private void bad_stat_del(GameLib app, int idx){
		
		if(app.btl_chr_add_agl[idx] < 0){
			app.btl_chr_add_agl[idx] = 0;
		}

		if(app.btl_chr_add_str[idx] < 0){
			app.btl_chr_add_str[idx] = 0;
		}

		if(app.btl_chr_add_def[idx] < 0){
			app.btl_chr_add_def[idx] = 0;
		}

		if(app.btl_chr_add_mnd[idx] < 0){
			app.btl_chr_add_mnd[idx] = 0;
		}

		btl_stat_flg_set(app, idx, KEY_DIR_2, 1);		//ステータスチェック
		btl_stat_flg_set(app, idx, KEY_DIR_18, 1);	//ステータスチェック
		btl_stat_flg_set(app, idx, USER_KEY_BUTTON_MAX, 1);		//ステータスチェック

		btl_stat_flg_set(app, idx, 128, 1);
	}






	



	//きゅうそんQ選択

	private void q_select(GameLib app)
	{
		int i;
		int s = 0;
		int k;
		// With efe_draw_flg 0 the menu reads input. Bit 128 means a choice was confirmed and is
		// carried out once. The menu is drawn while q_active2 is 0.
		if(app.efe_draw_flg == 0){
			//ドラッグ処理
			if((app.joyCnt & 1225L) == 0 && (app.joyTrg & 0x1C000L) != 0){
				i = app.selAsk;
				app.selAsk = get_sc_key_idx(app.joyTrg & 0x1C000L);
				if(i == app.selAsk){
					s = 1;
				}else{
					if(touch_mode == 0){
						snd_req_sub(app,KEY_DIR_SC_UP,1);
						s = 2;
					}else{
						s = 1;
					}
				}
			}
			if(s != 2){
				if((app.joyTrg & (_KEY_DIR_SELECT)) != 0 || s != 0){
					// Revive, choice 0, can be confirmed only when the stored points plus pending
					// btl_shouhi_agp_num reach 100; 80 plus 30 qualifies. q_active2 becomes choice
					// + 1.
					if(app.selAsk != 0 || (sint_get(app, app.kakin_hensu, 0) + app.btl_shouhi_agp_num >= 100)){
						snd_req_sub(app,KEY_DIR_SC_DN,1);
						app.q_active2 = (short)(1 + app.selAsk);
						app.joyTrg &= ~0x1C400L;
					}
				}else if((app.joyCnt & 1L) != 0){
					snd_req_sub(app,KEY_DIR_SC_UP,1);
					// The cursor wraps within 0 to 2.
					app.selAsk--;
					if(app.selAsk < 0){
							app.selAsk = 2;
					}
				}else if((app.joyCnt & 8L) != 0){
					snd_req_sub(app,KEY_DIR_SC_UP,1);
					app.selAsk++;
					if(app.selAsk > 2){
							app.selAsk = 0;
					}
				}
			}
		}else if((app.efe_draw_flg & 128) != 0){							//ゲーム終了
			//リトライ
			if(app.selAsk == 1){
				// Retry: pending points are folded into kakin_hensu and saved before btl_retry
				// restores the snapshot.
				btl_end_fbx_mov_reset(app);

				if(app.btl_shouhi_agp_num != 0){
					sint_add(app, app.kakin_hensu, 0, app.btl_shouhi_agp_num);
					data_idx_save_short(app, app.kakin_hensu, 6, 0, app.kakin_hensu.Length);
					kakin_point_update(app);
					app.btl_shouhi_agp_num = 0;
				}

					

				btl_retry(app);
			}else if(app.selAsk == 0){
				// Revive spends by lowering btl_shouhi_agp_num, not the stored value. Example: 150
				// stored and 0 pending leaves -100 pending, an effective 50, which is folded in
				// later.
				if(sint_get(app, app.kakin_hensu, 0) + app.btl_shouhi_agp_num >= 100){
					app.gamPha = KEY_DIR_20;
					app.btl_pha = 5;
					btl_end_fbx_mov_reset(app);

					for(i = 0; i < app.btl_ply_max; i++){
						app.btl_chr_flg3[i] |= 128;
					}

					app.zenmetu_flg = false;

					app.battle_flg = true;
					app.battle_end_flg = false;
					app.scr_flg[KEY_DIR_24] = 0;
					if(japan == true){
						btl_msg_log_set(app, "全回復で復活！！", "", KEY_DIR_16);
					}else{
						btl_msg_log_set(app, "Completely restored and revived!", "", KEY_DIR_16);
					}
					app.btl_auto_flg = app.btl_auto_flg_keep = false;

					app.btl_shouhi_agp_num -= 100;
					bgm_stop(app);

					
					bgm_req(app, app.keep_bgm_no);

					analytics_send_idx_label_num(app, 59, 1L, app.scr_hensu[317]);
				}
			}else{

				// The same scr_hensu[299] test picks the destination and the third menu line. The
				// high case goes to KEY_DIR_ASTER with esto_ret_kyoten_flg set, otherwise phase 5
				// is used.
				if(app.scr_hensu[299] >= KEY_DIR_20){
					app.gamPha = KEY_DIR_ASTER;
					app.esto_ret_kyoten_flg = true;
				}else{
					app.gamPha = 5;
				}
				app.fade_cnt = 5;


				if(app.map_op_del_flg){
					image_ptn_set_name_png(app, "set1", KEY_DIR_25, null, -1, KEY_DIR_11, KEY_ALL_WORK_IDX);
					menu_bup_img_reset(app);
					app_image_load();
					app.map_op_del_flg = false;
				}

				if(app.btl_shouhi_agp_num != 0){
					sint_add(app, app.kakin_hensu, 0, app.btl_shouhi_agp_num);
					data_idx_save_short(app, app.kakin_hensu, 6, 0, app.kakin_hensu.Length);
					kakin_point_update(app);
					app.btl_shouhi_agp_num = 0;
				}
			}
		
			// Retry and title both zero the battle rewards and combo count. They also destroy
			// every enemy effect object and request a resource unload.
			if(app.selAsk != 0){
				app.skl_combo_draw_num_sub = app.skl_combo_draw_num = app.skl_combo_num = 0;
		
				app.btl_get_exp_bonus = app.btl_get_gold_bonus = app.btl_get_skill_point_bonus = 0;
				app.btl_get_exp = 0;
		
				app.btl_get_gold = 0;
				app.get_item_cnt = 0;
		
				for(i = 0; i < app.btl_chr_max; i++){
					if( i >= app.btl_ply_max){
						if(app.btl_efe_obj_id_emy[i - app.btl_ply_max] != null){
							Destroy(app.btl_efe_obj_id_emy[i - app.btl_ply_max]);
							app.btl_efe_obj_id_emy[i - app.btl_ply_max] = null;
							GSYS.res_unload_req_flg = 1;
						}
					}
				}

				efe_all_reset(0,0);
			}
			// Back to input handling once the choice has been processed.
			app.efe_draw_flg = 0;
		}

		// Three rows, with windows at y 243, 305 and 367 and text 9 pixels lower. The selected row
		// is yellow with flag 16384 and text bit 4. An unaffordable revive row is grey and loses
		// bit 4.
		if(app.q_active2 == 0){
			setFont(0,KEY_DIR_12);

			for(i = 0; i < 3; i++){
				k = 8;
				s = 1;
				__setColor(app, 0xffffff);
				if(i == app.selAsk){
					k |= 16384;
					__setColor(app, 0xffff00);
					setHutiColor(app, 0);
					s |= 4;
				}
				if(i == 0 && (sint_get(app, app.kakin_hensu, 0) + app.btl_shouhi_agp_num) < 100){
					if(i == app.selAsk){
						s &= ~4;
					}
					__setColor(app, 0x909090);
				}
				// sys_key_req_hosei_flg is 0 only around the window and touch-area calls, then set
				// back to 1.
				app.sys_key_req_hosei_flg = 0;
				window_draw(app,82,250 + i * 62 - 7,800,KEY_DIR_31,k,0,100);
				sys_key_req(14 + i,80,250 + i * 62 - 9,800,KEY_DIR_MOVE,1,2);
				app.sys_key_req_hosei_flg = 1;

				if(japan == true){
					// When scr_hensu[299] is at least KEY_DIR_20, the third row shows entry i + 1.
					if(i == 2 && app.scr_hensu[299] >= KEY_DIR_20){
						drawString_sub(app, retry_str[i + 1],480,252 + i * 62,s);
					}else{
						drawString_sub(app, retry_str[i],480,252 + i * 62,s);
					}
				}else{
					if(i == 2 && app.scr_hensu[299] >= KEY_DIR_20){
						drawString_sub(app, e_retry_str[i + 1],480,252 + i * 62,s);
					}else{
						drawString_sub(app, e_retry_str[i],480,252 + i * 62,s);
					}
				}
			}

			setFont(0,KEY_DIR_10);
		}
	}


	/// <summary>
	/// Snapshots 2000 script flags, 4000 script variables, both game center arrays and the battle
	/// field. btl_retry copies these back.
	/// </summary>
	private void btl_retry_data_init(GameLib app){
		int ii;

		for(ii = 0; ii < 2000; ii++){
			app.mem_flg_btl[ii] = app.scr_flg[ii];
		}
		for(ii = 0; ii < 4000; ii++){
			app.mem_hensu_btl[ii] = app.scr_hensu[ii];
		}
		System.Buffer.BlockCopy(game_center_save,0,game_center_save_back,0,game_center_save.Length);
		System.Buffer.BlockCopy(game_center_save_trans,0,game_center_save_back_trans,0,game_center_save_trans.Length);

		app.mem_scr_btl_field = app.scr_btl_field;

		app.btl_retry_flg = 0;

	}

	//リトライ
	private void btl_retry(GameLib app){
		int ii;

		for(ii = 0; ii < 2000; ii++){
			app.scr_flg[ii] = app.mem_flg_btl[ii];
		}
		for(ii = 0; ii < 4000; ii++){
			app.scr_hensu[ii] = app.mem_hensu_btl[ii];
		}
		System.Buffer.BlockCopy(game_center_save_back,0,game_center_save,0,game_center_save.Length);
		System.Buffer.BlockCopy(game_center_save_back_trans,0,game_center_save_trans,0,game_center_save_trans.Length);
		game_center_data_save();

		app.gamPha = KEY_DIR_MOVE;
		app.scr_btl_field = app.mem_scr_btl_field;
		bgm_stop(app);
		app.btl_retry_flg = 1;

		for(ii = 0; ii < 6; ii++){
			deleteGameObjectRec(8 + ii);
			if(app.shadow_use_flg == false) deleteGameObjectRec(69 + ii);
			deleteTexRec(108 + ii);
		}
		M_postScale(KEY_DIR_ANA_ALL3,0f,0f,0f);
	}
	
	/// <summary>
	/// Scans all 900 entries, unlike target_set_chk, which stops at tag_set_idx_max.
	/// </summary>
	private int tag_sel_chk(GameLib app, int tag){
		int ii;
		int ret = 0;
		for(ii = 0; ii < 900; ii++){
			if(app.btl_tag_set_tbl[ii] == tag){
				ret = 1;
				break;
			}

		}
	
		return ret;
	}

	/// <summary>
	/// Returns 1 when idx is among the targets of the selection being made, else 0. During target
	/// selection (phases 6 and 7) btl_tag_set_tbl holds those targets: fast_tag_set_sub fills it,
	/// and que_tbl_move_chk blinks the same entries. Only the used part, up to tag_set_idx_max, is
	/// searched.
	/// </summary>
	private int target_set_chk(GameLib app, int idx){
		int ii;
		for(ii = 0; ii < app.tag_set_idx_max; ii++){
			if(app.btl_tag_set_tbl[ii] == idx){
				return 1;
			}
		}
		return 0;
	}

	/// <summary>
	/// Target cursors of phases 6 and 7: a yellow arrow bobs above every fighter target_set_chk
	/// marks. tag_cur_pos keeps each arrow's x and y and tag_cur_pos_max their number, so when the
	/// selection moves an arrow glides half the remaining way each frame. Other phases keep none.
	/// </summary>
	private void tag_sel_draw(GameLib app){
		int ii;
		int num = 0;
		int x, y;

		if(app.btl_pha != 6 && app.btl_pha != 7){
			app.tag_cur_pos_max = 0;
			return;
		}
		for(ii = 0; ii < app.btl_chr_max; ii++){
			if(target_set_chk(app, ii) == 0){
				continue;
			}
			x = app.btl_chr_down_x[ii] + shared_data.btl_scr_ofs_x;
			y = app.btl_chr_down_y[ii] - app.btl_chr_height[ii] - KEY_DIR_10;
			// Arrows match stored positions by order. A new arrow beyond tag_cur_pos_max appears
			// at its target at once.
			if(num < app.tag_cur_pos_max){
				// Halves the gap each frame: from 100 toward 140 the arrow goes 120, 130, 135, and
				// so on, with integer division.
				x = app.tag_cur_pos[num * 2] + (x - app.tag_cur_pos[num * 2]) / 2;
				y = app.tag_cur_pos[num * 2 + 1] + (y - app.tag_cur_pos[num * 2 + 1]) / 2;
			}
			app.tag_cur_pos[num * 2] = (short)x;
			app.tag_cur_pos[num * 2 + 1] = (short)y;
			// Bobs 0 to 6 pixels, one step every two frames.
			y -= ((app.sysTim & 7) >> 1) * 2;
			// A downward triangle 20 pixels wide and 14 tall, with its tip at (x, y).
			fillTrianglePoly(x - 10, y - 14, x + 10, y - 14, x, y, 0, 0xFFFF00, 3);
			num++;
		}
		app.tag_cur_pos_max = num;
	}

	/// <summary>
	/// With time -1, returns 1 while any party member has a level-up animation or counter above 0
	/// in any of the three sets. Otherwise it returns 1 when some member's first animation value
	/// equals time.
	/// </summary>
	private int party_lvup_ani_end_chk(GameLib app, int time){

		int ii;
		int ret = 0;
		for(ii = 0; ii < app.btl_ply_max; ii++){
			if(time == -1){
				if(app.lvup_ani[0][ii] > 0 || app.lvup_cnt[0][ii] > 0 || app.lvup_ani[1][ii] > 0 || app.lvup_cnt[1][ii] > 0 || app.lvup_ani[2][ii] > 0 || app.lvup_cnt[2][ii] > 0){
					ret = 1;
					break;
				}
			}else if(app.lvup_ani[0][ii] == time){
					ret = 1;
					break;
			}
		}
		return ret;
	}

	/// <summary>
	/// Mode 0 returns 1 if any member has a nonzero now_get_skill_max. Any other mode counts the
	/// members whose get_skill_tbl_idx has reached it, so two of three finished gives 2.
	/// </summary>
	private int party_skill_get_chk(GameLib app, int mode){
		int i;
		int ret = 0;
		if(mode == 0){
			for(i = 0; i < app.btl_ply_max; i++){
				if(now_get_skill_max(app, i) != 0){
					ret = 1;
					break;
				}
			}
		}else{
			for(i = 0; i < app.btl_ply_max; i++){
				if(app.get_skill_tbl_idx[i] >= now_get_skill_max(app, i)){
					ret++;
				}
			}
		}

		return ret;
	}
}
