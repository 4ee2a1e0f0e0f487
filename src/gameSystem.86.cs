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
	public const int DEF_EXP_IN_BATTLE = 0 /*UNKNOWN*/;
	public const int DEF_PRM_IN_BATTLE = 0 /*UNKNOWN*/;
	public const int DEF_WINDOW_IN_BATTLE = 0 /*UNKNOWN*/;
	public const int GAME_APL_BTL_END = 0 /*UNKNOWN*/;
	public const int GOD_SCREEN_CX = 480;
	public const int GOD_SCREEN_HEIGHT = 640;
	public const int GOD_SCREEN_WIDTH = 960;
	public float[][] btl_amb_light_col_tbl;
	public int[] fever_kouka_rnd_tbl;
	public int[] skl_light_strength_tbl;
	public int[][] wep_set_skill_rnd_tbk;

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
		if(app.btl_pha == 24)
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
