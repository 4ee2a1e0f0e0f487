using System;
using System.IO.Compression;
using System.Runtime.CompilerServices;
using UnityEngine;
using Random = UnityEngine.Random;
//
//
//
//
using GSYS = GameSystem;

public partial class gameSystem {
	public GameObject gcam_kp;
	public const int DEF_EXP_IN_BATTLE = 9;
	public const int DEF_PRM_IN_BATTLE = 8;
	public const int DEF_WINDOW_IN_BATTLE = 2;
	public const int GAME_APL_BTL_END = 37;
	public const int GOD_SCREEN_CX = 480;
	public const int GOD_SCREEN_HEIGHT = 640;
	public const int GOD_SCREEN_WIDTH = 960;
	// The ambient light of each battle field (r, g, b, a), and how much a skill effect dims it.
	public float[][] btl_amb_light_col_tbl = { new float[] { 1f, 1f, 1f, 1f } };
	public float[] skl_light_strength_tbl = { 0.05f };
	// The burst effects' thresholds on a roll of 0 to 199: a weapon takes the last one below it.
	public int[] fever_kouka_rnd_tbl = { -1, 20, 40, 60, 80, 100, 120, 140, 160, 175, 190 };
	// Each weapon from 115: its chances in 1000 of the six skills of its type (-1 first: only the
	// first, the type's own). The rod and the staff (175) carry fire or, less often, heal.
	public int[][] wep_set_skill_rnd_tbk = { new int[] { -1, 0, 0, 0, 0, 0 }, new int[] { 600, 400, 0, 0, 0, 0 }, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, new int[] { -1, 0, 0, 0, 0, 0 }, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, new int[] { -1, 0, 0, 0, 0, 0 }, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, new int[] { 600, 400, 0, 0, 0, 0 } };

	private void pha_btl(GameLib app)
	{
		snd_on_off_chk(app);
		app.cptDrw |= 2;
		if(app.gamPha != GAME_APL_BTL_END)
		{
			if((app.other_flg & SYS_KEY_BUTTON_OFF) == 0 || app.atk_btl_wait != 0 )
			{
				draw3d_start(0,0,GOD_SCREEN_WIDTH,screen_height);
				draw3d_camera2(_cam, _rot, app._up,field_of_view);
				gcam_kp=gcam;
			}
		}
		// btl_main is skipped while bit 3 of btl_moji_flg is set, unless a retry is pending.
		if( ((app.btl_moji_flg & 0x08)==0) || ( app.btl_retry_flg != 0 ) )
		{
			srnd(app);
			btl_main(app);
		}
		// A load during btl_main ends this frame before any drawing. The flag is cleared so the
		// next frame runs in full.
		if(app.game_load_flg != 0){
			app.game_load_flg = 0;
			return;
		}
		if(app.gamPha != GAME_APL_BTL_END)
		{
			ran_critical_flash_chk(app);
			// This is the exact inverse of the 3D setup condition above, so a frame either renders
			// the scene or gets this half-alpha white overlay. Clearing the flag limits the
			// overlay to one frame, and req_col2 is restored so the fill colour does not carry
			// over.
			if((app.other_flg & SYS_KEY_BUTTON_OFF) != 0 && app.atk_btl_wait == 0 )
			{
				Color tmp_cur = req_col2;
				req_flush(1);
				g2d_req_init(1f);
				setColor(16777215);
				fillRect_half(-screen_ofx,-screen_ofy,screen_width,GOD_SCREEN_HEIGHT+screen_ofy*2,70);
				req_col2 = tmp_cur;
				app.other_flg &= ~SYS_KEY_BUTTON_OFF;
			}else{
				gcam_rotate_ctrl(app);
				app.kp_cam = draw3d_camera_pos_get();
				app.kp_qua = draw3d_camera_rot_get();
				app.chr_move_flg = false;
				g3d_req(GSYS.cobj_data_obj[KEY_DIR_ANA_ALL3]);
				M_animate2(KEY_DIR_ANA_ALL3);
				cobj_ani_tim[KEY_DIR_ANA_ALL3]++;
			}
			app.chr_move_flg = false;
			btl_chr_color_req_chk(app);
			btl_chr_alpha_req_chk(app);
			btl_chr_trans_req_chk(app);
			btl_chr_rotate_req_chk(app);
			btl_chr_scale_req_chk(app);
			obj_ani_end_set_chk(app);
			btl_obj_animation_chk(app);
			btl_char_disp(app);
			efe_control();
			dam_draw(app);
			// Moves the shown combo count toward its target by at most 2 a frame and never past
			// it.
			if(app.skl_combo_draw_num_sub > app.skl_combo_draw_num)
			{
				app.skl_combo_draw_num++;
				if(app.skl_combo_draw_num_sub>app.skl_combo_draw_num)
				{
					app.skl_combo_draw_num++;
				}
			}
			// The action queue moves only while neither the results nor the end of battle has
			// started and the short-cut count is below 2.
			if( !app.result_start_flg && !app.btl_end_flg && app.btl_short_cut_num < 2 )
			{
				que_tbl_move_chk(app, 1);
			}
			app.dram_draw_flg = false;
			if(app.btl_jump != 1)
			{
				btl_cock_draw(app);
			}
		}
		// The banner text is drawn before the cockpit in phase 14 and after it in other phases.
		// Only one of the two calls runs in a frame.
		if(app.btl_pha == 14 && app.btl_retry_flg == 0)
		{
			btl_moji_disp(app);
		}
		cock_disp(app);
		cock_waku_draw(app,1);
		if(app.btl_pha == KEY_DIR_24)
		{
			btl_chart_draw(app);
		}
		btl_burst_button_draw(app, GOD_SCREEN_CX-get_ptn_width(app,319)/2, 320-get_ptn_width(app,319)/2);
		obj_ani_end_chk(app);
		if(app.btl_pha != 14 && app.btl_retry_flg == 0)
		{
			btl_moji_disp(app);
		}
		if(app.gamPha != GAME_APL_BTL_END)
		{
			btl_chr_ptn_chg_chk(app);
			snd_req_chk(app);
			keep_act_tbl_chk(app,1);
		}else if(app.gamPha == GAME_APL_BTL_END)
		{
			__setColor(app);
			_fillRect(0,0,GOD_SCREEN_WIDTH,GOD_SCREEN_HEIGHT);
			btl_eve_work_init(app);
		}
		if(app.skl_effect_on == true){
			// Dims the ambient light while a skill effect is on: val = 1 - (10 - t)s, where t
			// counts down each frame and stops at 0. With s = 0.05 and t = 4, val = 0.7; once t
			// reaches 0 the light holds at 1 - 10s.
			float val = 1 - (10 - app.ambient_light_chg_tim) * skl_light_strength_tbl[app.keep_btl_field];
			g3d_col_set(KEY_DIR_ANA_ALL3,new Color(btl_amb_light_col_tbl[app.keep_btl_field][0] * val,btl_amb_light_col_tbl[app.keep_btl_field][1] * val,btl_amb_light_col_tbl[app.keep_btl_field][2] * val,btl_amb_light_col_tbl[app.keep_btl_field][3]));
			if(app.ambient_light_chg_tim != 0){
				app.ambient_light_chg_tim--;
			}
		}else{
			if(app.ambient_light_chg_tim != 0){
				float val = skl_light_strength_tbl[app.keep_btl_field] * 10;
				// Fades the ambient light back up after a skill effect: val = 1 - 10s + (10 - t)s.
				// With s = 0.05 and t = 4 that is 0.8; at t = 1 it is 1 - s, and at t = 0 the next
				// branch restores the full table colour. Alpha is never scaled.
				val = 1 - val + (10 - app.ambient_light_chg_tim) * skl_light_strength_tbl[app.keep_btl_field];
				g3d_col_set(KEY_DIR_ANA_ALL3,new Color(btl_amb_light_col_tbl[app.keep_btl_field][0] * val,btl_amb_light_col_tbl[app.keep_btl_field][1] * val,btl_amb_light_col_tbl[app.keep_btl_field][2] * val,btl_amb_light_col_tbl[app.keep_btl_field][3]));
				app.ambient_light_chg_tim--;
			}else{
				g3d_col_set(KEY_DIR_ANA_ALL3,new Color(btl_amb_light_col_tbl[app.keep_btl_field][0],btl_amb_light_col_tbl[app.keep_btl_field][1],btl_amb_light_col_tbl[app.keep_btl_field][2],btl_amb_light_col_tbl[app.keep_btl_field][3]));
			}
		}
		game_end_chk(app);
		app.btl_pause_flg = 0;
		// The battle-start voice is requested only once; the flag stops later frames from asking
		// again.
		if( ! app.btl_in_voi_req_flg ){
			voice_req(app.btl_in_voi_idx);
			app.btl_in_voi_req_flg = true;
		}
	}

	/**
	 * 戦闘のフェーズ処理（pha_btl から毎フレーム）
	 * Phases are advanced here or by the routine that runs in that phase: btl_char_disp runs 4
	 * (btl_efe_draw, skill_effect_draw_end) and 33, btl_chart_draw runs KEY_DIR_24, and the queue
	 * counts down in que_tbl_move_chk while act_chr_flg is clear.
	 */
	// The weapon panel (b_key_tbl[2]) tapped this frame, or k (the number of weapons) when none was.
	private int btl_wep_key_get(GameLib app, int k)
	{
		for(int i = 0; i < k; i++)
		{
			if((app.joyTrg & (1L << b_key_tbl[2][i])) != 0)
			{
				return i;
			}
		}
		return k;
	}

	private void btl_main(GameLib app)
	{
		int i, j, k;
		int act = app.btl_act_que_tbl[0];

		// During auto battle btl_cock_draw makes the whole screen key KEY_DIR_4; a tap ends auto.
		if(app.btl_auto_flg && (app.joyTrg & (1L << KEY_DIR_4)) != 0)
		{
			app.btl_auto_flg = app.btl_auto_flg_keep = false;
			app.btl_auto_flg_chg_chk_flg = true;
			app.joyTrg &= ~(1L << KEY_DIR_4);
		}
		switch(app.btl_pha)
		{
		case 0:
			// Opening camera of pha_btl_ini3: gcam_rotate_ctrl counts btl_start_mov_time down, a
			// boss voice adds btl_start_mov_wait. Then the status panel slides in (cock_wrt).
			if(app.btl_start_mov_wait > 0)
			{
				app.btl_start_mov_wait--;
			}
			if(app.btl_start_mov_time == 0 && app.btl_start_mov_wait == 0)
			{
				app.btl_start_mov = false;
			}
			if(!app.btl_start_mov)
			{
				if(app.command_ini_wait_time > 0)
				{
					app.command_ini_wait_time--;
				}
				else
				{
					app.btl_pha = 1;
				}
			}
			break;
		case 1:
			// Waits for a count to reach 0 (act_que_time_cnt_zero_chk sets act_chr_flg), then starts
			// the turn of btl_act_que_tbl[0].
			if(!app.act_chr_flg)
			{
				break;
			}
			// A charged skill fires within its turn, so statuses run at a fresh turn, or while they
			// keep the member from acting.
			if((app.btl_chr_flg[act] & 4) == 0 || (app.btl_chr_stat[act] & 265216) != 0)
			{
				btl_stat_turn_chk(app, act);
			}
			btl_data_ini(app);
			if((app.btl_chr_stat[act] & 265216) != 0)
			{
				// Same statuses as now_action_chr_chk: the turn passes.
				app.btl_pha = 5;
			}
			else if((app.btl_chr_flg[act] & 4) != 0)
			{
				btl_skl_act_start(app, act, app.btl_chr_skill[act], app.btl_chr_skill_tag[act]);
			}
			else if(act >= app.btl_ply_max)
			{
				btl_emy_brain_set(app, act);
			}
			else if(app.btl_auto_flg || (app.btl_chr_flg2[act] & 0x900) != 0 || (app.btl_chr_stat[act] & 0x8000) != 0)
			{
				// btl_cock_draw shows no menu for these, so the member acts by itself.
				btl_auto_act_set(app, act);
			}
			else
			{
				app.btl_pha = 2;
				for(i = 0; i < chart_chk_tbl.Length; i++)
				{
					if(btl_chart_draw_chk(app, i) != 0)
					{
						break;
					}
				}
			}
			break;
		case 2:
			// Command ring of btl_cock_draw. A menu opened from here (btl_jump) runs in menu_ctrl
			// until menu_sys_ret closes it.
			if(app.mnuFlg != 0)
			{
				menu_ctrl(app);
				break;
			}
			// The pad cursor btl_data_ini sets up: up and down over the front pair and the auto
			// button (2); left and right turn the ring.
			app.selBtlBk = sel_ctrl(app);
			if((app.joyTrg & (1L << b_key_tbl[1][0])) != 0 || ((app.joyTrg & _KEY_DIR_SELECT) != 0 && app.selBtlBk == 2))
			{
				snd_req_sub(app, 13);
				app.btl_auto_flg = app.btl_auto_flg_keep = true;
				btl_auto_act_set(app, act);
			}
			else if((app.joyTrg & ((1L << KEY_DIR_5) | 192L)) != 0)
			{
				// Turns the ring to the other pair of commands; btl_cock_draw plays the roll.
				snd_req_sub(app, 12);
				app.btl_com_roll_idx ^= 1;
				app.btl_com_roll_time = 3;
				app.selBtlBk = 0;
			}
			else if((app.joyTrg & (1L << KEY_DIR_13)) != 0)
			{
				snd_req_sub(app, 13);
				app.btl_jump = 1;
				app.mnuFlg = KEY_DIR_2;
				menu_sys_init(app);
			}
			else if((app.joyTrg & _KEY_DIR_SELECT) != 0)
			{
				btl_com_sel_set(app, app.selBtlBk + app.btl_com_roll_idx * 2);
			}
			else
			{
				// Only the front pair of the ring has keys.
				for(i = app.btl_com_roll_idx * 2; i < app.btl_com_roll_idx * 2 + 2; i++)
				{
					if((app.joyTrg & (1L << b_key_tbl[0][i])) != 0)
					{
						btl_com_sel_set(app, i);
						break;
					}
				}
			}
			break;
		case 3:
			// Retreat after the prompt: btl_escape_set runs until it sets 16 (got away) or 5.
			btl_escape_set(app);
			break;
		case 4:
			// The action itself: btl_char_disp draws it per btl_effect and moves on to KEY_DIR_18,
			// KEY_DIR_19, KEY_DIR_22 or 5.
			break;
		case 5:
			// End of a turn. Dying enemies fade first (btl_char_disp hides them at 0).
			if(app.btldeathTime > 0)
			{
				app.btldeathTime--;
				break;
			}
			// The revive of q_select marks the party with flg3 128.
			for(i = 0; i < app.btl_ply_max; i++)
			{
				if((app.btl_chr_flg3[i] & 128) != 0)
				{
					app.btl_chr_flg3[i] &= ~128;
					if(app.btl_chr_hp[i] <= 0)
					{
						revival_set(app, i, 100);
					}
					app.btl_chr_hp[i] = app.btl_chr_hp_write[i] = app.btl_chr_hp_max[i];
					app.btl_chr_sp[i] = app.btl_chr_sp_write[i] = app.btl_chr_sp_max[i];
					sint_set2(app, app.scr_hensu, 394 + app.scr_hensu[269 + i], 1115 + app.scr_hensu[269 + i], app.btl_chr_hp[i]);
					app.scr_hensu[410 + app.scr_hensu[269 + i]] = (short)app.btl_chr_sp[i];
				}
			}
			// Burst button of a stun (btl_burst_button_draw keys KEY_DIR_1 and counts it down).
			if(app.stan_button_draw_time != 0)
			{
				if((app.joyTrg & (1L << KEY_DIR_1)) != 0)
				{
					snd_req_sub(app, 13);
					app.stan_button_draw_time = 0;
					app.stan_button_ani_time = 0;
					fever_kouka_set(app);
					app.break_atk_set_num = 0;
					app.selGrp = app.btl_chr_now_wep_idx[act];
					app.sftKeyChg = 3;
					app.btl_pha = KEY_DIR_SHARP;
				}
				break;
			}
			if(app.battle_kyousei_end_flg)
			{
				app.btl_pha = 16;
			}
			else if(living_chr_get(app, 0) == 0)
			{
				app.zenmetu_flg = true;
				app.battle_end_flg = true;
				app.genCnt = 0;
				app.btl_pha = 17;
			}
			else if(app.btl_mst_max - app.takara_num <= 0)
			{
				app.btl_end_flg = true;
				app.genCnt = 0;
				app.btl_pha = 14;
			}
			else
			{
				i = app.now_turn_chr;
				if(app.btl_chr_hp[i] > 0)
				{
					if((app.btl_chr_flg[i] & 4) != 0)
					{
						// A skill that started charging waits (column 4 - 10) tenths of a bar, less
						// weapon parameter KEY_DIR_17, as the pointer of que_tbl_move_chk shows.
						k = 0;
						if(app.btl_chr_skill[i] < 201)
						{
							k = skill_data_tbl[app.btl_chr_skill[i]][4] - 10;
						}
						if(i < app.btl_ply_max && k > 0)
						{
							j = get_wep_param_chk(app, get_chr_wep_param_no(app, app.scr_hensu[269 + i], app.btl_chr_now_wep_idx[i]), KEY_DIR_17);
							k -= k * j / 100;
						}
						if(k < 0)
						{
							k = 0;
						}
						app.btl_act_que_time_cnt[i] = k * (app.btl_act_stn_time * KEY_DIR_6) / 10;
					}
					else
					{
						// A full bar, as at the start of the battle.
						app.btl_act_que_time_cnt[i] = app.btl_act_stn_time * KEY_DIR_6;
					}
				}
				app.bcombo_ply_flg = false;
				que_tbl_reset(app);
				app.ply_stat_draw_flg = 1;
				app.act_chr_flg = false;
				app.btl_pha = 1;
			}
			break;
		case 6:
		case 7:
			// Target choice: 6 among the party, 7 among the enemies (btl_cock_draw windows).
			btl_tag_sel_ctrl(app);
			break;
		case 8:
		case 9:
			// Skill (8) and item (9) lists in battle: drawn by btl_skill_item_menu through cptDrw 4;
			// a choice moves on to 6 or 7 and keeps this phase in ret_btl_pha.
			app.cptDrw |= 4;
			if((app.joyTrg & _KEY_DIR_SOFT1) != 0)
			{
				snd_req_sub(app, 14);
				app.sftKeyChg = 0;
				app.selBtlBk = app.btl_com_roll_idx = 0;
				sel_ctrl_sub_init(app, 0, app.selBtlBk, 3, 1, 1);
				app.btl_pha = 2;
			}
			else if(app.btl_pha == 8)
			{
				menu_skill_ctrl(app);
			}
			else
			{
				menu_item_ctrl(app);
			}
			break;
		case 14:
			// Won: the victory portraits show (btl_end_flg) until the numbers are done, then the
			// result screen.
			app.genCnt++;
			if(app.genCnt >= 30 && !app.draw_dam_num_chk)
			{
				btl_alpha_pos_reset(app);
				result_chr_pos_set(app);
				app.result_start_flg = true;
				btl_pha_result_ini_set(app);
			}
			break;
		case 16:
			// Got away (btl_escape_set) or an effect ended the battle: no results.
			app.gamPha = 47;
			break;
		case 17:
			// The party is down: game over (gamPha 38, q_select) after the last numbers.
			app.genCnt++;
			if(app.genCnt >= 30 && !app.draw_dam_num_chk)
			{
				bgm_stop(app);
				btl_end_fbx_mov(app);
				app.gamPha = 38;
			}
			break;
		case 19:
			// Result screen (btl_draw_result): experience first, then each tap shows the items, the
			// learned skills, and ends the battle.
			app.cptDrw |= 2048;
			if(app.genCnt == 0)
			{
				for(i = 0; i < app.btl_ply_max; i++)
				{
					exp_dat_set(app, i, app.btl_get_exp + app.btl_get_exp_bonus);
				}
				app.genCnt = 1;
			}
			else if((app.joyTrg & 17408) != 0 && ((app.result_phase & 4) != 0 || party_lvup_ani_end_chk(app, -1) == 0))
			{
				snd_req_sub(app, 13);
				if((app.result_phase & 2) == 0 && app.get_item_cnt > 0)
				{
					app.result_phase |= 2;
					app.btlaniTime = 1;
				}
				else if((app.result_phase & 4) == 0 && party_skill_get_chk(app, 0) != 0)
				{
					app.result_phase |= 4;
				}
				else
				{
					app.gamPha = 47;
				}
			}
			break;
		case KEY_DIR_18:
			// The action is drawn; once dam_draw shows no number btl_act_end applies them (5, or 4
			// for a counter). A player's skill or combo may stun: the burst button is offered.
			// btl_char_disp counts the damage wait down to 0 when it ends it early.
			if(app.draw_dam_num_chk || app.dam_ani_time > 0)
			{
				break;
			}
			i = 0;
			if(act < app.btl_ply_max && !app.btl_auto_flg && (app.btl_com_dat == 2 || app.bcombo_ply_flg))
			{
				i = skl_stan_chk_sub(app);
			}
			if(app.btl_com_dat == 2 || app.btl_com_dat == 3)
			{
				skl_item_act_set(app, 1, 0, 0, 0);
				skl_item_act_set(app, 2, 0, 0, 0);
			}
			btl_act_end(app, 0);
			if(i != 0 && app.btl_pha == 5 && app.btl_chr_hp[act] > 0 && app.btl_chr_hp[app.btl_chr_skill_tag[act]] > 0)
			{
				// 72 frames sweep the full circle at 5 degrees each; 5 pop-in frames grow it from
				// 10 to 100 percent.
				app.bcombo_ply_flg = false;
				app.stan_button_draw_time = 72;
				app.stan_button_ani_time = 5;
			}
			break;
		case KEY_DIR_19:
			// Drain numbers: btl_char_disp moves on to KEY_DIR_18.
			break;
		case KEY_DIR_20:
			// Weapon choice of the attack command (btl_cock_draw): a tap picks a weapon, a second tap
			// uses it; up or down switches between its attack and its skill (selUse).
			if((app.joyTrg & _KEY_DIR_SOFT1) != 0)
			{
				snd_req_sub(app, 14);
				app.sftKeyChg = 0;
				app.btl_pha = 2;
				break;
			}
			k = get_wep_soubi_max(app);
			i = btl_wep_key_get(app, k);
			if(i < k && i != app.selGrp)
			{
				snd_req_sub(app, 12);
				app.selGrp = i;
				app.selUse = 0;
			}
			else if(i < k || (app.joyTrg & _KEY_DIR_SELECT) != 0)
			{
				btl_wep_com_set(app);
			}
			else if((app.joyTrg & 9L) != 0)
			{
				snd_req_sub(app, 12);
				app.selUse ^= 1;
			}
			break;
		case KEY_DIR_22:
			// Drop inspection (btl_efe_draw): its log line stays 60 frames or until a tap.
			app.btlaniTime++;
			if(app.btlaniTime >= 60 || (app.joyTrg & 17408) != 0)
			{
				app.btl_pha = KEY_DIR_18;
			}
			break;
		case KEY_DIR_24:
			// Chart of btl_chart_draw_chk: btl_chart_draw (pha_btl) restores kepp_btl_pha on a tap.
			break;
		case KEY_DIR_SHARP:
			// Burst: one weapon per hit until bcombo_num_max (skl_stan_chk) are chosen, each with
			// its fever effect from fever_kouka_set.
			if((app.joyTrg & _KEY_DIR_SOFT1) != 0)
			{
				snd_req_sub(app, 14);
				app.sftKeyChg = 0;
				app.btl_pha = 5;
				break;
			}
			k = get_wep_soubi_max(app);
			i = btl_wep_key_get(app, k);
			if(i < k && i != app.selGrp)
			{
				snd_req_sub(app, 12);
				app.selGrp = i;
			}
			else if(i < k || (app.joyTrg & _KEY_DIR_SELECT) != 0)
			{
				snd_req_sub(app, 13);
				app.break_atk_wep_keep[app.break_atk_set_num] = (sbyte)app.selGrp;
				app.break_wep_kouka_keep[app.break_atk_set_num] = app.rnd_fever_kouka_tbl[app.selGrp];
				app.break_atk_set_num++;
				if(app.break_atk_set_num >= app.bcombo_num_max)
				{
					btl_bcombo_start(app);
				}
			}
			break;
		case KEY_DIR_MOVE:
			// Retreat prompt of btl_cock_draw: keys KEY_DIR_4 + answer, answer 1 retreats.
			i = -1;
			if((app.joyTrg & (1L << KEY_DIR_4)) != 0)
			{
				i = 0;
			}
			else if((app.joyTrg & (1L << (KEY_DIR_4 + 1))) != 0)
			{
				i = 1;
			}
			else if((app.joyTrg & _KEY_DIR_SELECT) != 0)
			{
				i = app.genFlg & 1;
			}
			else if((app.joyTrg & _KEY_DIR_SOFT1) != 0)
			{
				i = 0;
			}
			else if((app.joyCnt & 192L) != 0)
			{
				snd_req_sub(app, 12);
				app.genFlg = (sbyte)((app.genFlg + 1) & 1);
			}
			if(i == 1)
			{
				snd_req_sub(app, 13);
				app.genFlg = 0;
				app.sftKeyChg = 0;
				app.btl_pha = 3;
			}
			else if(i == 0)
			{
				snd_req_sub(app, 14);
				app.genFlg = 0;
				app.sftKeyChg = 0;
				app.btl_pha = 2;
			}
			break;
		}
	}

	/**
	 * ターン開始時のステータス経過
	 * Each status ends at random through stat_counter_reset, with the counter slot that
	 * btl_statu_reset clears with it.
	 */
	private void btl_stat_turn_chk(GameLib app, int idx)
	{
		int[][] statTbl = new int[][] {
			new int[] { SYS_KEY_BUTTON_OFF, 1 }, new int[] { SYS_KEY_BUTTON_MOVE_END, 2 }, new int[] { 2048, 4 }, new int[] { 4096, 6 },
			new int[] { 8192, KEY_DIR_18 }, new int[] { 32768, 5 }, new int[] { KEY_DIR_3, 10 }, new int[] { KEY_DIR_20, 8 },
			new int[] { 68, 9 }, new int[] { 136, 11 }
		};
		for(int loop = 0; loop < statTbl.Length; loop++)
		{
			if((app.btl_chr_stat[idx] & statTbl[loop][0]) != 0)
			{
				stat_counter_reset(app, idx, statTbl[loop][1], statTbl[loop][0], 0);
			}
		}
	}

	/**
	 * 味方の自動行動（オート・行動不能でない状態異常）
	 */
	private void btl_auto_act_set(GameLib app, int idx)
	{
		// KEY_DIR_8 while thinking: btl_target_set sends no reflection back, as in phases 6 and 7.
		app.btl_pha = KEY_DIR_8;
		auto_brain_set(app, idx);
		if(app.btl_pha == KEY_DIR_8)
		{
			app.btl_pha = 5;
		}
	}

	/**
	 * コマンドリング選択
	 * com is the ring slot: 0 attack, 1 item (selBtl 1, tag_emy_chr_chg_chk), 2 skill, 3 retreat
	 * (dimmed without btl_esc_flg).
	 */
	private void btl_com_sel_set(GameLib app, int com)
	{
		int act = app.btl_act_que_tbl[0];
		snd_req_sub(app, 13);
		// Soft key 3 is the back of the menus (menu_ctrl).
		app.sftKeyChg = 3;
		app.selBtl = com;
		app.selBtlBk = com - app.btl_com_roll_idx * 2;
		// Read back by btl_data_ini when the command cursor is kept.
		if(app.sys_save[USER_KEY_BUTTON_MAX] != 0)
		{
			app.scr_hensu[776 + app.scr_hensu[269 + act]] = (short)com;
		}
		if(com == 0)
		{
			app.btl_com_dat = 1;
			app.selGrp = app.btl_chr_now_wep_idx[act];
			app.selUse = 0;
			if(japan)
			{
				app.menu_title = "攻撃";
			}
			else
			{
				app.menu_title = "Attack";
			}
			app.btl_pha = KEY_DIR_20;
		}
		else if(com == 1)
		{
			app.btl_com_dat = 3;
			// The list of menu_item_init without its menu stack entry; btl_skill_item_menu draws it.
			menu_item_init(app);
			kill_menu();
			app.item_show_mode = 1;
			app.btl_pha = 9;
		}
		else if(com == 2)
		{
			app.btl_com_dat = 2;
			app.item_show_mode = 0;
			app.show_chr = (sbyte)act;
			app.selPos = 0;
			app.selGrp = 0;
			app.selSubMnu = 0;
			app.itemIdx = 0;
			app.itemIdxSta = 0;
			use_skill_list_set(app, 0, app.scr_hensu[269 + act], 0);
			if(japan)
			{
				app.menu_title = "スキル";
			}
			else
			{
				app.menu_title = "Skills";
			}
			menu_flick_init(app);
			app.skill_chg_base = -1;
			app.selOpt = 0;
			app.selOptSta = 0;
			page_window_touch_init(app);
			app.selSys = 2;
			if(app.have_item_list_max > 0)
			{
				app.selSys = 1;
			}
			app.btl_pha = 8;
		}
		else
		{
			app.genFlg = 0;
			app.btl_pha = KEY_DIR_MOVE;
		}
	}

	/**
	 * 武器選択の決定（攻撃 or 武器スキル）
	 */
	private void btl_wep_com_set(GameLib app)
	{
		int act = app.btl_act_que_tbl[0];
		int chr = app.scr_hensu[269 + act];
		app.ret_btl_pha[app.ret_btl_pha_idx++] = app.btl_pha;
		if(app.selUse == 0)
		{
			snd_req_sub(app, 13);
			app.btl_com_dat = 1;
			app.btl_pha = 7;
			fast_tag_set(app, 1);
			return;
		}
		// The weapon's skill, as menu_skill_ctrl takes one: list index = weapon slot.
		use_skill_list_set(app, 0, chr, 0);
		app.itemIdx = app.selGrp;
		app.skillIdxSta = app.have_item_list[app.selGrp];
		if(app.skillIdxSta != 9999 && skill_use_chk(app, chr, app.skillIdxSta, app.btl_chr_sp_write[act], 1) == 0 && (app.btl_chr_flg2[act] & 0x2000000) == 0)
		{
			snd_req_sub(app, 13);
			app.selBtl = 100;
			app.btl_com_dat = 2;
			app.btl_chr_flg[act] |= 4;
			app.btl_chr_skill[act] = (short)app.skillIdxSta;
			if(skill_data_tbl[app.skillIdxSta][2] == 10 || skill_data_tbl[app.skillIdxSta][2] == 11)
			{
				app.btl_pha = 6;
				fast_tag_set(app, 0);
			}
			else
			{
				app.btl_pha = 7;
				fast_tag_set(app, 1);
			}
		}
		else
		{
			app.ret_btl_pha_idx--;
			app.skillIdxSta = 0;
		}
	}

	/**
	 * ターゲット選択（6:味方 7:敵）
	 * A tap on a target not yet marked moves the mark there, a tap on a marked one (or select)
	 * decides, back returns to the phase kept in ret_btl_pha.
	 */
	private void btl_tag_sel_ctrl(GameLib app)
	{
		int i;
		int tag = -1;
		int act = app.btl_act_que_tbl[0];

		if((app.joyTrg & _KEY_DIR_SOFT1) != 0)
		{
			snd_req_sub(app, 14);
			btl_target_reset(app);
			if(app.btl_com_dat == 2)
			{
				app.btl_chr_flg[act] &= ~4;
			}
			app.btl_pha = 2;
			app.sftKeyChg = 0;
			if(app.ret_btl_pha_idx > 0)
			{
				app.ret_btl_pha_idx--;
				app.btl_pha = app.ret_btl_pha[app.ret_btl_pha_idx];
				app.sftKeyChg = 3;
			}
			// btl_cock_draw reads btl_wep_msg[selUse] in the weapon choice.
			if(app.btl_pha == KEY_DIR_20)
			{
				app.selUse = 0;
			}
			return;
		}
		if(app.btl_pha == 7)
		{
			// Keys 14 + window (btl_cock_draw) and KEY_DIR_5 + area - 4 (the models, btl_char_disp).
			if((app.btl_chr_flg2[app.btl_ply_max] & 0x10000000) != 0)
			{
				if((app.joyTrg & (1L << 14)) != 0)
				{
					tag = app.btl_ply_max;
				}
			}
			else
			{
				for(i = 0; i < 4; i++)
				{
					if((app.joyTrg & (1L << (14 + i))) != 0)
					{
						tag = area_emy_idx_get(app, b_chk_area[i]);
					}
				}
			}
			for(i = 0; i < 6; i++)
			{
				if((app.joyTrg & (1L << (KEY_DIR_5 + i))) != 0)
				{
					tag = area_emy_idx_get(app, 4 + i);
				}
			}
		}
		else
		{
			// Keys 14 + member (the models) and KEY_DIR_4 + member (the status panels).
			for(i = 0; i < app.btl_ply_max; i++)
			{
				if((app.joyTrg & ((1L << (14 + i)) | (1L << (KEY_DIR_4 + i)))) != 0)
				{
					tag = i;
				}
			}
		}
		if(tag >= 0 && target_set_chk(app, tag) == 0)
		{
			snd_req_sub(app, 12);
			app.selUse = tag;
			if(app.btl_pha == 7)
			{
				app.selUse = tag - app.btl_ply_max;
			}
			if(app.btl_com_dat == 1)
			{
				fever_atk_tag_set(app, act, tag);
			}
			else
			{
				btl_target_reset(app);
				if(app.btl_com_dat == 3)
				{
					skl_target_set(app, tag, item_effect_no_tbl[app.have_item_list[app.itemIdx]][1]);
				}
				else
				{
					skl_target_set(app, tag, skill_data_tbl[app.skillIdxSta][3]);
				}
			}
			return;
		}
		if(tag < 0 && (app.joyTrg & _KEY_DIR_SELECT) == 0)
		{
			return;
		}
		snd_req_sub(app, 13);
		tag = app.selUse;
		if(app.btl_pha == 7)
		{
			tag += app.btl_ply_max;
		}
		app.ret_btl_pha_idx = 0;
		app.sftKeyChg = 0;
		if(app.btl_com_dat == 1)
		{
			btl_attack_dat_set(app);
			btl_wep_model_chg(app, 0);
			app.Attack_Target = target_reset(app, tag, 0);
			app.Attack_Target = (short)nor_atk_tag_set(app, act, app.Attack_Target);
		}
		else if(app.btl_com_dat == 2)
		{
			// The skill list index is the weapon slot (use_skill_list_set mode 0).
			app.selGrp = app.itemIdx;
			btl_wep_model_chg(app, 0);
			btl_skill_use_dat_set(app, app.itemIdx, tag);
		}
		else
		{
			// Type 30 items act through their skill (menu_item_ctrl preloads it).
			if(item_dat_tbl[app.have_item_list[app.itemIdx]][2] == 30)
			{
				btl_item_use_dat_set(app, app.itemIdx, 0, tag);
			}
			else
			{
				btl_item_use_dat_set(app, app.itemIdx, 1, tag);
			}
		}
	}

	/**
	 * スキル発動（溜め終わり・敵のスキル）
	 * btl_effect KEY_DIR_1 sends phase 4 to skill_effect_draw_end for every target.
	 */
	private void btl_skl_act_start(GameLib app, int idx, int skl, int tag)
	{
		string name;
		app.btl_com_dat = 2;
		app.skillIdxSta = skl;
		app.k_skl_idx = (short)skl;
		app.btl_chr_skill[idx] = (short)skl;
		// A fallen target is replaced on its side, except for the revival columns KEY_DIR_8 and 92.
		if(skill_data_tbl[skl][8] != KEY_DIR_8 && skill_data_tbl[skl][8] != 92)
		{
			tag = target_reset(app, tag, 0);
		}
		app.btl_chr_skill_tag[idx] = (sbyte)tag;
		app.btl_keep_sp = app.btl_chr_sp_write[idx];
		// A member pays the cost with its equipment (ace_shouhi_sp_get), as skill_use_chk checks it.
		if(idx < app.btl_ply_max)
		{
			app.btl_chr_sp[idx] -= ace_shouhi_sp_get(app, idx, skill_data_tbl[skl][0], skl);
		}
		else
		{
			app.btl_chr_sp[idx] -= skill_data_tbl[skl][0];
		}
		if(app.btl_chr_sp[idx] < 0)
		{
			app.btl_chr_sp[idx] = 0;
		}
		app.btl_chr_sp_write[idx] = app.btl_chr_sp[idx];
		if(idx < app.btl_ply_max)
		{
			app.scr_hensu[410 + app.scr_hensu[269 + idx]] = (short)app.btl_chr_sp[idx];
			// The charge effect of btl_skill_use_dat_set ends here.
			if(app.btl_efe_obj_id[app.scr_hensu[269 + idx]] != null)
			{
				UnityEngine.Object.Destroy(app.btl_efe_obj_id[app.scr_hensu[269 + idx]]);
				app.btl_efe_obj_id[app.scr_hensu[269 + idx]] = null;
			}
			name = get_chr_name(app, app.scr_hensu[269 + idx]);
		}
		else
		{
			name = emy_name_get(app, idx);
		}
		app.btl_effect = KEY_DIR_1;
		app.btl_pha = 4;
		btl_target_reset(app);
		skl_target_set(app, tag, skill_data_tbl[skl][3]);
		tag_req_wait_set(app, tag);
		app.Attack_Target = app.btl_tag_set_tbl[0];
		skl_item_act_set(app, 0, 0, tag, 0);
		if(japan)
		{
			btl_msg_log_set(app, string.Format("{0}の", name), skill_name_tbl[skl], KEY_DIR_6);
		}
		else
		{
			btl_msg_log_set(app, string.Format("{0}: ", name), e_skill_name_tbl[skl], KEY_DIR_6);
		}
	}

	/**
	 * 敵の行動決定
	 * Its own skills (monster_skill_tbl_set, negative = empty) take 30 in 100 turns, otherwise it
	 * attacks a random member as the enemy counter of btl_tuigeki_chk does.
	 */
	private void btl_emy_brain_set(GameLib app, int idx)
	{
		int i, num;
		int skl = -1;
		int tag;
		int e = idx - app.btl_ply_max;

		num = 0;
		for(i = 0; i < 5; i++)
		{
			if(app.btl_emy_skill[e][i] >= 0)
			{
				num++;
			}
		}
		if(num > 0 && srnd(app) % 100 < 30)
		{
			num = srnd(app) % num;
			for(i = 0; i < 5; i++)
			{
				if(app.btl_emy_skill[e][i] >= 0)
				{
					if(num == 0)
					{
						skl = app.btl_emy_skill[e][i];
						break;
					}
					num--;
				}
			}
		}
		if(skl != -1)
		{
			// Support skills (column 2 of 10 or 11) go to its own side.
			if(skill_data_tbl[skl][2] == 10 || skill_data_tbl[skl][2] == 11)
			{
				tag = btl_rnd_tag_get(app, app.btl_ply_max, app.btl_chr_max);
			}
			else
			{
				tag = btl_rnd_tag_get(app, 0, app.btl_ply_max);
			}
			btl_skl_act_start(app, idx, skl, tag);
			return;
		}
		tag = btl_rnd_tag_get(app, 0, app.btl_ply_max);
		app.btl_com_dat = 1;
		app.btl_effect = KEY_DIR_6;
		app.btl_pha = 4;
		btl_target_reset(app);
		app.Attack_Target = btl_target_set(app, tag);
		atk_hit_chk(app, idx, app.Attack_Target, 0);
		app.nor_atk_hit_flg[app.Attack_Target] = app.attack_hit_flg;
		app.btlemyTime = 4;
		if(app.btl_auto_flg)
		{
			app.btlemyTime = 2;
		}
		app.battle_efe_idx = (short)btl_nor_atk_efe_set(app, idx, app.Attack_Target + 1, 0);
		app.act_chr_idx = (short)idx;
		nor_atk_act_set(app, idx, 0);
	}

	/**
	 * st..ed-1 の生存キャラからランダムに一人（いなければ st）
	 */
	private int btl_rnd_tag_get(GameLib app, int st, int ed)
	{
		int i;
		int num = 0;
		for(i = st; i < ed; i++)
		{
			if(app.btl_chr_hp[i] > 0 && (app.btl_chr_flg[i] & 0x1000000) == 0)
			{
				num++;
			}
		}
		if(num == 0)
		{
			return st;
		}
		num = srnd(app) % num;
		for(i = st; i < ed; i++)
		{
			if(app.btl_chr_hp[i] > 0 && (app.btl_chr_flg[i] & 0x1000000) == 0)
			{
				if(num == 0)
				{
					break;
				}
				num--;
			}
		}
		return i;
	}

	/**
	 * バースト（連撃）開始
	 * The chosen weapons strike the stunned target (btl_chr_skill_tag) in one phase 4:
	 * btl_char_disp lands hit n at 9 + (n + 1) * KEY_DIR_2 frames, so the last one ends the run.
	 */
	private void btl_bcombo_start(GameLib app)
	{
		int act = app.btl_act_que_tbl[0];
		app.sftKeyChg = 0;
		app.bcombo_ply_flg = true;
		app.bcombo_atk_idx++;
		app.bcombo_wep_idx = 0;
		btl_data_ini(app);
		btl_attack_dat_set(app);
		app.startbtlaniTime = app.btlaniTime = (sbyte)(9 + app.bcombo_num_max * KEY_DIR_2);
		btl_wep_model_chg(app, 1);
		app.Attack_Target = target_reset(app, app.btl_chr_skill_tag[act], 0);
		app.Attack_Target = (short)nor_atk_tag_set(app, act, app.Attack_Target);
	}

	private void pha_btl_end_ini(GameLib app)
	{
		app.gamPha = GAME_APL_BTL_END;
		__setColor(app);
		_fillRect(0,0,GOD_SCREEN_WIDTH,GOD_SCREEN_HEIGHT);
		GSYS.game_btl_flg = false;
	}

	private void pha_btl_end(GameLib app)
	{
		app.sync_time = 30; // 2010/01/20
		snd_stop(app,1);
		// The field after the battle: menus and equipment checks read field values again.
		app.battle_flg = false;
		app.result_start_flg = false;
		app.snow_btl_map_flg = false;

		if(app.scr_hensu[276] == 0){
			app.sftKeyChg = 2;
			app.sftKeyChg2 = 0;
			// モード：竜モード or 新雪仕様 → 2番目の画面エフェクトにしとく		
			if(world_flg_ride_map_get(app,0) != 0 && app.scr_hensu[299] < 17){
				app.sftKeyChg2 = 5;
			}
			if(app.scr_hensu[299] < 20
			|| !app.esto_ret_kyoten_flg){
				map_bgm_req_set(app,1);
			}
			app.joy_wait = 6; // 帰還後のボタン操作の一時拒否
		}else{
			app.scr_hensu[276] = 1;
			bgm_stop(app);
		}
		for(int loop=app.btl_ply_max;loop<app.btl_chr_max;loop++)
		{
			// Enemy effect objects are indexed from 0 for battle slot btl_ply_max.
			if(app.btl_efe_obj_id_emy[loop-app.btl_ply_max] != null)
			{
				UnityEngine.Object.Destroy(app.btl_efe_obj_id_emy[loop-app.btl_ply_max]);
				app.btl_efe_obj_id_emy[loop-app.btl_ply_max] = null;
			}
		}
		for( int loop=0; loop<app.btl_ply_max; loop++ ){
			// HPが超えてたら超えられないように、
			if( chr_para_get( app, app.scr_hensu[269+loop], 6 ) > chr_para_get( app, app.scr_hensu[269+loop], 8 ) )
			{
				sint_set2(app, app.scr_hensu,394+app.scr_hensu[269+loop],1115+app.scr_hensu[269+loop],
					chr_para_get( app, app.scr_hensu[269+loop], 8 ));
			}
			// MPが超えてたら超えられないように、
			if( app.scr_hensu[ 410+app.scr_hensu[269+loop] ] > app.scr_hensu[ 418+app.scr_hensu[269+loop] ] + app.scr_hensu[ 554+app.scr_hensu[269+loop] ] + app.scr_hensu[ 730+app.scr_hensu[269+loop] ] )
			{
				app.scr_hensu[ 410+app.scr_hensu[269+loop] ] = 
					(short)( app.scr_hensu[ 418+app.scr_hensu[269+loop] ] + app.scr_hensu[ 554+app.scr_hensu[269+loop] ] + app.scr_hensu[ 730+app.scr_hensu[269+loop] ] );
			}
			// #### HPが0ではまずいなので・・2010/09/06
			if( sint_get2( app, app.scr_hensu, 394+app.scr_hensu[269+loop], 1115+app.scr_hensu[269+loop] ) <= 0 ){
				sint_set2( app, app.scr_hensu, 394+app.scr_hensu[269+loop], 1115+app.scr_hensu[269+loop],1);
			}
			// get_chr_num() が使われているので、必ずここは１回やりましょう
			app.scr_hensu[269+loop] = app.keep_chr_narabi[loop];
		}
		// キャラ画像のリリース
		GSYS.res_unload_req_flg = 1;
		btl_chr_img_init(app);
		btl_voi_all_release();
		app.gamPha = 71;
		app.genCnt = 5;
		gobj2d_tbl[1].transform.localScale = new Vector3 (1f,1f,1f);
	}

	private void btl_burst_button_draw(GameLib app,int x,int y)
	{
		if(app.stan_button_draw_time != 0){
			float base_time;
			int send_r,send_g,send_b,start_r,start_g,start_b;
			int col = 0xFF0000;
			int col2 = 0xffff00;
			send_r = (col2 >> 16) & 0xff;
			send_g = (col2 >> 8) & 0xff;
			send_b = (col2) & 0xff;
			start_r = (col >> 16) & 0xff;
			start_g = (col >> 8) & 0xff;
			start_b = (col) & 0xff;
			// The sector sweeps 5 degrees per remaining draw frame. The pop-in runs first: each
			// frame ani_time drops by 1 and the sprite scale 100 - 18*ani_time grows, for example
			// 46% at 3. Only after that does draw_time count down.
			base_time = app.stan_button_draw_time * 5;
			fillCirclePoly2(68 - app.stan_button_ani_time*6,68 - app.stan_button_ani_time*6,x+71,y+71,
							0,
							(send_r << 16) + (send_g << 8) + send_b,
							(start_r << 16) + (start_g << 8) + start_b,
							360.0f-base_time,360,0);
			int length =get_ptn_width(app,319);
			int b_height = get_ptn_height(app,319);
			// The offset keeps the scaled sprite centred in its unscaled box, and bit 2 of sysTim
			// flips between patterns 319 and 320 every 4 frames.
			draw_ptn_sub(app,319 + ((app.sysTim & 0x04) >> 2),x + (length - length * (100 - app.stan_button_ani_time*18)/100)/2,y + ( b_height - b_height * (100 - app.stan_button_ani_time*18)/100)/2,100 - app.stan_button_ani_time*18,100 - app.stan_button_ani_time*18,0);
			sys_key_req(KEY_DIR_1,-screen_ofx,-screen_ofy,screen_width,screen_height,1,2);
			if(app.stan_button_ani_time == 0){
				app.stan_button_draw_time--;
			}
			else{
				app.stan_button_ani_time--;
			}
		}
	}

	private void stan_skill_set(GameLib app,int chr_idx)
	{
		app.stan_skill_idx = 0;
		have_skill_list_data_get(app,0,8/*DEF_IN_BATTLE*/);
		bh_item_list_sort(app,chr_idx);
		// With no entries the skill is left unchanged. Otherwise the choice is the first sorted
		// entry, or a random one of the first two or three.
		if(app.bh_item_list_max > 0){
			app.btl_chr_skill[app.btl_act_que_tbl[0]] = app.have_item_list[app.bh_item_list[0]];
			if(app.bh_item_list_max == 2 ){
				app.btl_chr_skill[app.btl_act_que_tbl[0]] = app.have_item_list[app.bh_item_list[srnd(app) % 2]];
			}else if(app.bh_item_list_max >= 3 ){
				app.btl_chr_skill[app.btl_act_que_tbl[0]] = app.have_item_list[app.bh_item_list[srnd(app) % 3]];
			}
		}
	}

	/**
	 * 技アイテムメニュー
	 */
	private void btl_skill_item_menu(GameLib app)
	{
		set_font_type2(13);
		window_draw(app,269 + screen_ofx,503 + screen_ofy,245,90,1,1,100);
		__setColor(app,16777215);
		drawString_sub(app,
								get_chr_name(app,app.scr_hensu[269+app.btl_act_que_tbl[0]]),
								391+screen_ofx,516+screen_ofy,9 );
		menu_title_draw(app,0,0);
		if(app.item_show_mode == 1 ){
			menu_item_draw(app);
		}
		else{
			menu_stat_skill_draw(app);
		}
	}

	/**
	 * 戦闘リザルト画面
	 */
	private void btl_draw_result(GameLib app)
	{
		int i;
		int kp;
		int us;

		if( app.gamPha != GAME_APL_BTL_END ){
			shared_data.sys_window_flg |= 1<<DEF_EXP_IN_BATTLE;
		}
		else{
			shared_data.sys_window_flg &= ~(1<<DEF_EXP_IN_BATTLE);
		}
		sys_key_req(14, -screen_ofx, -screen_ofy, screen_width, screen_height, 1, 2);
		window_draw(app, 0, 0, GOD_SCREEN_WIDTH, 73, 1, 3, 100);
		for(int loop=0;loop<4;loop++)
		{
			window_draw(app, 10, 77 + (loop * 137) + 9, 940, 129, DEF_PRM_IN_BATTLE, 0, 100);
		}

		set_font_type2(13);
		__setColor(app, 16777215);
		if (japan) {
			drawString_sub(app, "獲得ＥＸＰ", 30, 17, DEF_PRM_IN_BATTLE);
			drawString_sub(app, "獲得金", 415, 17, DEF_PRM_IN_BATTLE);
			drawString_sub(app, "最大ＨＩＴ数", 772, 17, DEF_PRM_IN_BATTLE);
		}
		else {
			drawString_sub(app, "EXP gained", 30, 17, DEF_PRM_IN_BATTLE);
			drawString_sub(app, "Money gained", 415, 17, DEF_PRM_IN_BATTLE);
			drawString_sub(app, "Max. hits", 772, 17, DEF_PRM_IN_BATTLE);
		}
		draw_kazu_str_sub(app, app.btl_get_exp, 1, 318, 17, 1, DEF_PRM_IN_BATTLE, 5);
		draw_kazu_str_sub(app, app.btl_get_gold, 1, 654, 17, 1, DEF_PRM_IN_BATTLE, 5);
		if (japan) {
			drawString_sub(app, "＋", 150, 39, DEF_PRM_IN_BATTLE);
			drawString_sub(app, "＋", 487, 39, DEF_PRM_IN_BATTLE);
		}
		else {
			drawString_sub(app, "+", 150, 39, DEF_PRM_IN_BATTLE);
			drawString_sub(app, "+", 487, 39, DEF_PRM_IN_BATTLE);
		}
		__setColor(app, 65490);
		draw_kazu_str_sub(app, app.btl_get_exp_bonus, 1, 318, 39, 1, DEF_PRM_IN_BATTLE, 5);
		draw_kazu_str_sub(app, app.btl_get_gold_bonus, 1, 654, 39, 1, DEF_PRM_IN_BATTLE, 5);
		draw_kazu_str_sub(app, app.skl_combo_draw_num_max, 1, 894, 39, 1, DEF_PRM_IN_BATTLE, 5);
		setClipPush();
		setClip(10, 0 - screen_ofy, 940, 640 + screen_ofy*2);
		bool is_break;
		is_break = false;
		for(int loop=0;loop<app.btl_ply_max;loop++){
			// Characters with flag 524288 get no result row.
			if((app.btl_chr_flg[loop] & 524288) != 0){
				continue;
			}
			int chr;
			int ui;
			int up2;
			int tim;
			int uc;
			int ud;
			int ux=10;
			chr = app.scr_hensu[269+loop];
			up2=tim=0;
			ui = 82+loop*137;
			if(app.btl_chr_hp[loop] <= 0){
				menu_bup_draw_sub(app,ux,ui+(2<<1),chr,2,DEF_WINDOW_IN_BATTLE,1,0,-2);
			}else{
				menu_bup_draw_sub(app,ux+8,ui+8,chr,2,DEF_WINDOW_IN_BATTLE+1,0,0,-2);
			}
			ud = st_icon_draw_num_get(app,app.btl_chr_stat[loop] & /*DEF_STAT_CHK*/26112,1);
			int stat_num = stat_darw_list.Length;
			kp = uc=0;
			for( int loop2=0; loop2<stat_num; loop2++ ){
				if(( app.btl_chr_stat[loop] & /*DEF_STAT_CHK*/26112 & stat_darw_list[loop2] ) != 0 ){
					draw_ptn_sub(app,stat_darw_icon_tbl[loop2],ux+ 452 + (uc*20),ui+(9-5),100,100,0);
					uc++;
				}
			}
			__setColor(app, 16777215);
			if (japan) {
				drawString_sub(app, "レベル", ux + 306, ui + 9, DEF_PRM_IN_BATTLE);
				drawString_sub(app, "つぎのレベルアップまで", ux + 598, ui + 9 + 19, DEF_PRM_IN_BATTLE);
			}
			else {
				drawString_sub(app, "Level", ux + 306, ui + 9, DEF_PRM_IN_BATTLE);
				drawString_sub(app, "To next level up", ux + 598, ui + 9 + 19, DEF_PRM_IN_BATTLE);
			}
			// The stored level is 0-based and is shown as +1.
			draw_kazu_str_sub(app, app.scr_hensu[738 + chr] + 1, 1, ux + 417, ui + 9, 1, DEF_PRM_IN_BATTLE, 5);
			draw_kazu_str_sub(app, sint_get(app, app.scr_hensu, 746 + (chr << 1)), 1, ux + 841, ui + 59 + 19, 1, DEF_PRM_IN_BATTLE, 5);
			setHutiColor( app, 0 );
			setShadowColor( app, 0 );
			us = 0xFFde00;
			if( app.btl_chr_hp[loop] <= 0 ){
				us = 0x949494;
			}
			__setColor(app,us);
			if (japan) {
				drawString_sub(app, "Ｈ", ux + 320, ui + 59, DEF_PRM_IN_BATTLE);
				drawString_sub(app, "Ｐ", ux + 320 + 2, ui + 59, DEF_PRM_IN_BATTLE);
				drawString_sub(app, "Ｓ", ux + 320, ui + 59 + 22, DEF_PRM_IN_BATTLE);
				drawString_sub(app, "Ｐ", ux + 320 + 2, ui + 59 + 22, DEF_PRM_IN_BATTLE);
			}
			else {
				//日本語では他言語と違い、スペースがアルファベットより若干広い為、抜いてチェックしました
				drawString_sub(app, "H", ux + 320, ui + 59, DEF_PRM_IN_BATTLE);
				drawString_sub(app, "P", ux + 320 + 2, ui + 59, DEF_PRM_IN_BATTLE);
				drawString_sub(app, "S", ux + 320, ui + 59 + 22, DEF_PRM_IN_BATTLE);
				drawString_sub(app, "P", ux + 320 + 2, ui + 59 + 22, DEF_PRM_IN_BATTLE);
			}
			if( app.btl_chr_hp[loop] <= 0 ){
				us = 0x949494;
			}else if(app.btl_chr_hp_max[loop]/5 > app.btl_chr_hp[loop] ){
				us = 0xff0000;
			}else{
				us = 0xffffff;
			}
			__setColor(app,us);
			drawString_sub(app,get_chr_name(app, chr),ux + 152,ui + 17,5);
			draw_kazu_str_sub(app, app.btl_chr_hp[loop], 1, ux + 548 - 114, ui + 59, 1, DEF_PRM_IN_BATTLE, 5);
			if (japan) {
				drawString_sub(app, "／", ux + 548 - 95, ui + 59 - 2, DEF_PRM_IN_BATTLE);
			}
			else {
				drawString_sub(app, "/", ux + 548 - 95, ui + 59 - 2, DEF_PRM_IN_BATTLE);
			}
			draw_kazu_str_sub(app, app.btl_chr_hp_max[loop], 1, ux + 548, ui + 59, 1, DEF_PRM_IN_BATTLE, 5);
			if( us != 0x949494 ){
				us = 0xffffff;
			}
			__setColor(app,us);
			draw_kazu_str_sub(app, app.btl_chr_sp[loop], 1, ux + 548 - 114, ui + 59 + 22, 1, DEF_PRM_IN_BATTLE, 5);
			if (japan) {
				drawString_sub(app, "／", ux + 548 - 95, ui + 59 - 2 + 22, DEF_PRM_IN_BATTLE);
			}
			else {
				drawString_sub(app, "/", ux + 548 - 95, ui + 59 - 2 + 22, DEF_PRM_IN_BATTLE);
			}
			draw_kazu_str_sub(app, app.btl_chr_sp_max[loop], 1, ux + 548, ui + 59 + 22, 1, DEF_PRM_IN_BATTLE, 5);
			set_font_type2(13);
			if(( app.btl_chr_flg[loop] & USER_KEY_BUTTON_MAX ) != 0 ){
				window_draw(app,ux,ui + 85,175,69,1,4,100);
				__setColor(app,16777215);
				if (japan) {
					_drawString("レベルＵＰ！", ux + 6, ui + 85 + 14);
				}
				else {
					_drawString("Level up!", ux + 6, ui + 85 + 14);
				}
				tim = -50;
			}
			if((app.btl_chr_flg[loop] & SYS_KEY_BUTTON_MOVE_END) != 0 )
			{
				string uw;
				uw = string.Empty;
				if(app.lvup_ani[0][loop] >= 8 ){
					if (japan) {
						// Skill ids are 1-based, so the name and icon tables are read at id - 1.
						uw = string.Format("{0}を習得！", skill_name_tbl[app.btl_get_skill[loop][app.get_skill_tbl_idx[loop]] - 1]);
					}
					else {
						uw = string.Format("{0} learned!", e_skill_name_tbl[app.btl_get_skill[loop][app.get_skill_tbl_idx[loop]] - 1]);
					}
					window_draw(app, ux + 462, ui + 85, 478, 69, 1, 4, 100);
					draw_ptn_sub(app, get_skill_icon(app.btl_get_skill[loop][app.get_skill_tbl_idx[loop]] - 1), ux + 432 + 26, ui + 85 + 8, 100, 100, 0);
					__setColor(app, 16776960);
					drawString_sub(app, uw, ux + 432 + 26 + 27, ui + 85 + 14, 0);
				}
				else if ((app.get_skill_tbl_idx[loop] - 1) != -1)
				{
					if (japan) {
						uw = string.Format("{0}を習得！", skill_name_tbl[app.btl_get_skill[loop][app.get_skill_tbl_idx[loop] - 1] - 1]);
					}
					else {
						uw = string.Format("{0} learned!", e_skill_name_tbl[app.btl_get_skill[loop][app.get_skill_tbl_idx[loop] - 1] - 1]);
					}
					window_draw(app, ux + 462, ui + 85, 478, 69, 1, 4, 100);
					draw_ptn(app, get_skill_icon(app.btl_get_skill[loop][app.get_skill_tbl_idx[loop] - 1] - 1), ux + 432 + 26, ui + 85 + 8);
					__setColor(app, 16776960);
					drawString_sub(app, uw, ux + 432 + 26 + 27, ui + 85 + 14, 0);
				}
			}
			up2=0;
			if((app.result_phase & 0x01) == 0 && app.lvup_cnt[0][loop] > 0 )
			{
				if((app.btl_chr_flg[loop] & USER_KEY_BUTTON_MAX) == 0){
					window_draw(app,ux - (1<<5)+((app.lvup_ani[0][loop])<<3),ui + 85,175,69,1,4,100);
					__setColor(app,16777215);
					if (japan) {
						_drawString("レベルＵＰ！", ux + 6 - 85 + ((app.lvup_ani[0][loop]) << 3), ui + 85 + 14);
					}
					else {
						_drawString("Level up!", ux + 6 - 85 + ((app.lvup_ani[0][loop]) << 3), ui + 85 + 14);
					}
					tim = -50;
				}
				app.lvup_ani[0][loop]++;
				// One level is applied each time the counter passes 8, which takes 9 frames. HP
				// and SP are then refilled to the new maxima, and lvup_cnt counts the remaining
				// levels.
				if(app.lvup_ani[0][loop] > 8)
				{
					app.lvup_cnt[0][loop]--;
					app.lvup_ani[0][loop]=0;
					app.btl_chr_flg[loop] |= USER_KEY_BUTTON_MAX;
					app.scr_hensu[738+chr]++;			// LV１ｕｐ
					lvup_dat_set(app, chr, 1);		// スキルを覚えていない
					app.btl_chr_hp[loop] = app.btl_chr_hp_max[loop] = app.btl_chr_hp_write[loop] = sint_get2(app, app.scr_hensu, 394+chr, 1115+chr);
					app.btl_chr_sp[loop] = app.btl_chr_sp_max[loop] = app.btl_chr_sp_write[loop] = app.scr_hensu[ 410+chr ];
				}
				is_break = true;
			}
		}
		str_canvas_flush();

		if((app.result_phase & 0x04) != 0)
		{
			set_font_type2(13);
			for(int loop=0;loop<app.btl_ply_max;loop++){
				int chr;
				int ui;
				if(app.btl_chr_hp[loop] <= 0 ){			// 2010/08/23 死亡してたら無視
					continue;
				}
				if( app.get_skill_tbl_idx[loop] >= now_get_skill_max(app,loop) ){
					continue;
				}
				chr = app.scr_hensu[269+loop];
				int ux=10;
				ui = 82+loop*137;
				setClipPush();
				setClip(ux, ui, 940, 135);
				if(app.btl_get_skill[loop][app.get_skill_tbl_idx[loop]] != -1
				&& app.lvup_ani[0][ loop ] < 8 ){
					string uw;
					if (japan) {
						uw = string.Format("{0}を習得！", skill_name_tbl[app.btl_get_skill[loop][app.get_skill_tbl_idx[loop]] - 1]);
					}
					else {
						uw = string.Format("{0} learned!", e_skill_name_tbl[app.btl_get_skill[loop][app.get_skill_tbl_idx[loop]] - 1]);
					}
					window_draw(app, ux + 462, ui + 85 - 32 + app.lvup_ani[0][loop] * 6, 478, 69, 1, 4, 100);
					draw_ptn(app, get_skill_icon(app.btl_get_skill[loop][app.get_skill_tbl_idx[loop]] - 1), ux + 432 + 26, ui + 85 + 8 - 32 + app.lvup_ani[0][loop] * 6);
					__setColor(app, 16776960);
					drawString_sub(app, uw, ux + 432 + 26 + 27, ui + 85 + 14 - 32 + app.lvup_ani[0][loop] * 6, 0);
				}
				app.lvup_ani[0][loop]++;
				// The panel slides 6 px a frame from -32 to +16 and then clamps at 8. MOVE_END and
				// the reset of lvup_ani[1] happen only on the frame it first reaches 8.
				if(app.lvup_ani[0][loop]>=8)
				{
					if(app.lvup_ani[0][loop]==8)
					{
						app.lvup_ani[1][loop]=0;
						app.btl_chr_flg[loop] |= SYS_KEY_BUTTON_MOVE_END;
					}
					app.lvup_ani[0][loop]=8;
				}
				setClipPop();
			}
		}

		if( (app.result_phase&2) != 0 && app.get_item_cnt > 0 ){
			int kaa=0;
			int in_up;
			in_up = 26;
			// The item window is drawn only when no battle effect is set. More than 5 or 7 items
			// move it up to make room.
			if(app.battle_efe_idx == -1 || shared_data.efe_buff_data_efe_no[app.battle_efe_idx] == -1)
			{
				if(app.get_item_cnt > 7){
					in_up = -120;
				}
				else if(app.get_item_cnt > 5){
					in_up = -40;
				}
				if(app.btlaniTime != 0)
				{
					kaa = get_item_draw_height(app)-1;
					// The window grows over btlaniTime 1..4, and items are listed only at 4. For
					// kaa = 3, i = 33, so the height is 37 at step 1 and 136 at step 4.
					i=(69+kaa*22)/4;
					window_draw(app, 80, 202+24+in_up, 800, 70+kaa*22-i*(4-app.btlaniTime), 1, 3, 100);
					set_font_type2(19+3);
					__setColor(app, 16776960);
					if (japan) {
						drawStringCenter("獲得アイテム", 480, 240 + in_up);
					}
					else {
						drawStringCenter("Item(s) gained", 480, 240 + in_up);
					}
				}
				if(app.btlaniTime == 4)
				{
					int kaa2=0;
					string item_name_code = string.Empty;
					set_font_type2(13);
					__setColor(app, 16777215);
					for(i=0;i<app.get_item_cnt;i++)
					{
						kp=1;
						// Ids 115..194 are weapons and take the weapon name path. A negative set
						// index marks a weapon that could not be carried.
						if(app.getItem[i] < 115 || app.getItem[i] >= 115+80) // 武器の場合は書き換える
						{
							//アイテムの名前をセット。装備が装備できない場合は表示を変えるため個別でセットしておく。
							if (japan) {
								item_name_code = item_nam_tbl[app.getItem[i]];
							}
							else{
								item_name_code = e_item_nam_tbl[app.getItem[i]];
							}
						}
						else{
							if(app.getWepSetIdx[i] >= 0){
								item_name_code = get_have_wep_name_code( app, app.getWepSetIdx[i] , 0);
							}
							else{
								if (japan) {
									item_name_code = item_nam_tbl[app.getItem[i]] + " は持ちきれない";
								}
								else{
									item_name_code = e_item_nam_tbl[app.getItem[i]] + ": can't be carried.";
								}
							}
						}
						if(app.getItem[i] < 115 || app.getItem[i] >= 115+80) // 武器の場合は書き換える
						{
							// 装備、装備できなかった場合はアイテム名での表示となる
							drawStringCenter(item_name_code, 480, 290 + (kaa2 << 5) + in_up);
						}
						else{
							_code_drawString2(app, item_name_code, 480, 290 + (kaa2 << 5) + in_up ,0, 1, 0);
						}
						kaa2++;

					}
				}
				app.btlaniTime++;
				if(app.btlaniTime > 4)
				{
					app.btlaniTime = 4;
				}
			}
		}
		setClipPop();
		shared_data.draw_counter = 0;
	}

	private int wep_set_skill_get(GameLib app,int wep_idx)
	{
		int back;
		int tmp = 0;
		int rnd = srnd(app)%1000;

		// initial skill get（通常攻撃ならここで終り）
		back = item_dat_tbl[wep_idx][1]*6;
		if( wep_set_skill_rnd_tbk[wep_idx-115][0] != -1 ){
			// なんかスキルを持っている
			for( int loop=0; loop<6; loop++ )
			{
				tmp += wep_set_skill_rnd_tbk[wep_idx-115][loop];
				if( tmp > rnd ){
					back += loop;
					break;
				}
			}
		}
		return back;
	}

	private int get_wep_soubi_max(GameLib app)
	{
		int back = 2;
		// The weapon slot count is 2, 3 or 4, and it is decided only by these two scr_hensu
		// values.
		if(app.scr_hensu[8] >= 185){	// 175から、10引いた→高さ175は無限トラップの塔
			back = 4;
		}
		else if(app.scr_hensu[7] >= 125){
			back = 3;
		}
		return back;
	}

	/**
	 * キャラの所持武器の数
	 */
	private int btl_chr_wep_soubi_max(GameLib app,int chr)
	{
		int tmp=0;
		int wep_max = get_wep_soubi_max(app);
		{
			for(int loop=0;loop<wep_max;loop++)
			{
				if(get_chr_wep_item_no(app, chr,loop) != -1)
				{
					tmp++;
				}
			}
		}
		return tmp;
	}

	public void btl_wep_model_chg(GameLib app,int mode)
	{
		// 武器モデル交換
		if(mode == 0)
		{
			app.use_wep_idx = (sbyte)app.selGrp;
		}
		else if(app.bcombo_wep_idx < 6){
			app.use_wep_idx = app.break_atk_wep_keep[ app.bcombo_wep_idx ];
			app.bcombo_wep_idx++;
		}
		if(app.btl_chr_now_wep_idx[app.btl_act_que_tbl[0]] != app.use_wep_idx){
			// The weapon models for each character sit at 14 + character + weapon*8. Only the old
			// one is hidden and the new one shown, and only when the weapon changes.
			if(GSYS.cobj_data_obj[14+app.scr_hensu[269+app.btl_act_que_tbl[0]]+app.btl_chr_now_wep_idx[app.btl_act_que_tbl[0]]*8] != null)
			{
				GSYS.cobj_data_obj[14+app.scr_hensu[269+app.btl_act_que_tbl[0]]+app.btl_chr_now_wep_idx[app.btl_act_que_tbl[0]]*8].active = false;
				if(app.btl_efe_obj_wep_aura[app.btl_act_que_tbl[0],app.btl_chr_now_wep_idx[app.btl_act_que_tbl[0]]] != null){
					app.btl_efe_obj_wep_aura[app.btl_act_que_tbl[0],app.btl_chr_now_wep_idx[app.btl_act_que_tbl[0]]].active = false;
				}
			}
			if(GSYS.cobj_data_obj[14+app.scr_hensu[269+app.btl_act_que_tbl[0]]+app.use_wep_idx*8] != null)
			{
				GSYS.cobj_data_obj[14+app.scr_hensu[269+app.btl_act_que_tbl[0]]+app.use_wep_idx*8].active = true;
				if(app.btl_efe_obj_wep_aura[app.btl_act_que_tbl[0],app.use_wep_idx] != null){
					app.btl_efe_obj_wep_aura[app.btl_act_que_tbl[0],app.use_wep_idx].active = true;
				}
			}
		}
		app.btl_chr_now_wep_idx[app.btl_act_que_tbl[0]] = app.use_wep_idx;
		app.btl_chr_use_wep_flg[app.btl_act_que_tbl[0],app.use_wep_idx] = true;
	}

	private void fever_kouka_set(GameLib app)
	{
		int wep_max = get_wep_soubi_max(app);
		{
			int tmp;
			for(int loop=0;loop<wep_max;loop++)
			{
				tmp = srnd(app)%200;
				// There is no break, so the entry that sticks is the last index whose threshold is
				// below the roll (0..199). If no threshold is below it, the slot keeps its
				// previous value.
				for( int loop2=0; loop2<11; loop2++ )
				{
					if( fever_kouka_rnd_tbl[loop2] < tmp ){
						app.rnd_fever_kouka_tbl[loop] = (sbyte)loop2;
					}
				}
			}
		}
		btl_aura_add(app,  app.btl_act_que_tbl[0], -1, 9 );		// 先がわかっているなら、渡しちゃう
	}
}
