/*
 * Draws a party member's status panel in several layouts and builds the item, skill and element
 * lists that menus read. ply_stat_one_draw takes HP, SP, level and status bits from a save
 * snapshot, from scr_hensu or from the battle arrays, depending on mode, and then draws the layout
 * that mode selects. The list builders reset app.have_item_list_max and append indices to
 * app.have_item_list, so callers read the list only after one of them has run. item_reset rebuilds
 * that list and pulls the cursor and scroll start back inside its new length. The remaining
 * helpers count owned items, map boss images to palette numbers and test movement state.
 */
using UnityEngine;

public partial class gameSystem
{
	/// <summary>
	/// Used as the row step between the STR/VIT and INT/SPD rows in mode 6, and doubled as the
	/// first icon row offset in the menu layout.
	/// </summary>
	public const int KEY_DIR_22 = 36;
	// The item_dat_tbl kind bit of each equipment type: weapon, armour, accessory, 466's gear.
	public int[] item_type_tbl = { 1, 2, 4, 256 };
	// The status bits shown as icons, and each one's icon; no status is inflicted yet.
	public int[] stat_darw_icon_tbl = { };
	public int[] stat_darw_list = { };
	/// <summary>
	/// Indexed 0 to 3 together with stat_up_flg_list and stat_icon_list in the KEY_DIR_SC_UP
	/// layout, so each of the three needs at least four entries before that mode draws.
	/// </summary>
	public int[] stat_down_flg_list;
	public int[] stat_icon_list;
	public int[] stat_up_flg_list;
	/// <summary>
	/// Draws one panel at (x, y). Mode 10 treats party_idx as a character number and reads save row
	/// app.menu_csr at column app.save_item_chr_idx. Other modes treat party_idx as a party slot.
	/// act_flg nonzero changes one argument of menu_bup_draw_sub from 0 to 2.
	/// </summary>
	private void ply_stat_one_draw(GameLib app,int x,int y,int party_idx,int mode,int act_flg)
	{
		int i,j,sta,max,sp_max,luck,cnt_num;
		int	_tbl,work_idx,chr_idx,sav_idx;
		int hp,sp,stat_icon;
		string	str = null,name = "";
		short	img_no;

		_tbl = 0;
		sav_idx = 0;
		if(mode == 10){
			work_idx = party_idx;
		}else{
			// The slot holds a character number. A negative value skips the whole body, so an
			// empty slot draws nothing.
			work_idx = app.scr_hensu[269+party_idx];
		}
		chr_idx  = work_idx;
		cnt_num = 0;
		if(work_idx >= 0){
		if(mode == 10){
			// Every per-character value in the snapshot row sits at a base offset plus sav_idx.
			sav_idx = app.save_item_chr_idx;

			//ＨＰ
			hp =  sint_get2(app,app.sav_tmp_dat[app.menu_csr],KEY_DIR_10+sav_idx,89+sav_idx);
			//ＳＰ
			sp = 	app.sav_tmp_dat[app.menu_csr][KEY_DIR_18+sav_idx];

			//ＨＰ最大
			max =  sint_get2(app,app.sav_tmp_dat[app.menu_csr],KEY_DIR_SHARP+sav_idx,97+sav_idx);
			//ＳＰ最大
			sp_max = 	app.sav_tmp_dat[app.menu_csr][KEY_DIR_MAX+sav_idx];

			//ステータス
			stat_icon = app.sav_tmp_dat[app.menu_csr][KEY_DIR_26+sav_idx];

			//レベル
			j = app.sav_tmp_dat[app.menu_csr][KEY_DIR_2+sav_idx]+1;

			img_no = (short)(651+work_idx*6);

			sta = app.sav_tmp_dat[app.menu_csr][105+sav_idx];
			// Only mode 10 keeps this value; it reaches menu_bup_draw_sub as the last argument,
			// where other modes pass -1.
			cnt_num = app.sav_tmp_dat[app.menu_csr][5];

			luck = app.sav_tmp_dat[app.menu_csr][113+sav_idx];

		}else if((mode != 1)&&(mode != KEY_DIR_SC_UP)&&(!app.battle_flg)){
			//ＨＰ
			hp =  sint_get2(app,app.scr_hensu,394+work_idx,1115+work_idx);
			//ＳＰ
			sp = 	app.scr_hensu[410+work_idx];

			//ＨＰ最大
			max = chr_para_get(app,work_idx,8);
			//ＳＰ最大
			sp_max = 	app.scr_hensu[418+work_idx]+app.scr_hensu[554+work_idx]+app.scr_hensu[730+work_idx];

			//ステータス
			stat_icon = app.scr_hensu[864+work_idx];

			//レベル
			j = app.scr_hensu[738+work_idx]+1;

			img_no = (short)(651+work_idx*6);

			sta = app.scr_hensu[1037+work_idx];

			luck = app.scr_hensu[792+work_idx];
		}else{
			//ＨＰ
			hp = app.btl_chr_hp_write[party_idx];
			//ＳＰ
			sp = app.btl_chr_sp_write[party_idx];
			//ＨＰ最大
			max = app.btl_chr_hp_max[party_idx];
			//ＳＰ最大
			sp_max = app.btl_chr_sp_max[party_idx];

			//ステータス
			stat_icon = app.btl_chr_stat[party_idx];

			//レベル
			j = app.scr_hensu[738+work_idx]+1;

			sta = app.btl_chr_bp_write[party_idx];

			luck = app.scr_hensu[792+work_idx];
		}

		//名前取得
		if(japan){
			// Only the Japanese build reads the name saved in the snapshot; otherwise mode 10 also
			// calls get_chr_name.
			if(mode == 10){
				name = app.sav_tmp_dat_name[app.menu_csr][sav_idx];
			}else{
				name = get_chr_name(app,work_idx);
			}
		}else{
			name = get_chr_name(app,work_idx);
		}

		// Mode 6 is the wide layout: portrait, name, level, four summed stats, both gauges with
		// value/max pairs, and status icons four to a row.
		if(mode == 6){
			menu_bup_draw_sub(app,x+14,y+4,chr_idx,5,0,0,0,-1);
			__setColor(app, 0xffffff);
			setShadowColor(app, 0x0);
			setHutiColor(app, 0x0);
			setFont(0,KEY_DIR_10);
			drawString_sub(app,get_chr_name(app,work_idx),x+149,y+KEY_DIR_SC_UP,5);
			setFont(0,KEY_DIR_16);
			if(japan){
				drawString_sub(app,"Ｌｖ．",x+285,y+KEY_DIR_ANA_ALL4,8,KEY_DIR_6);

				setFont(0,KEY_DIR_10);
				draw_kazu_str_sub(app,app.scr_hensu[738+work_idx]+1 ,1,x+373,y+58, 1, 8, KEY_DIR_2);
			}else{
				drawString_sub(app,"Lv.",x+285,y+KEY_DIR_ANA_ALL4,8,KEY_DIR_6);

				setFont(0,KEY_DIR_10);
				// The English label is shorter, so the level number is drawn 8 pixels further
				// left.
				draw_kazu_str_sub(app,app.scr_hensu[738+work_idx]+1 ,1,x+373-8,y+58, 1, 8, KEY_DIR_2);
			}

			if(japan){
				drawString_sub(app,"ＳＴＲ",x+641,y+KEY_DIR_7,8,KEY_DIR_4);
				// sta is reused as scratch for each stat sum, overwriting the value read above.
				sta = app.scr_hensu[474+work_idx]+app.scr_hensu[562+work_idx]+app.scr_hensu[936+work_idx];
				draw_kazu_str_sub(app,sta,1,x+754,y+KEY_DIR_7, 1, 8, KEY_DIR_2);
				drawString_sub(app,"ＶＩＴ",x+641,y+KEY_DIR_7+KEY_DIR_22,8,KEY_DIR_4);
				sta = app.scr_hensu[490+work_idx]+app.scr_hensu[570+work_idx]+app.scr_hensu[944+work_idx];
				draw_kazu_str_sub(app,sta,1,x+754,y+KEY_DIR_7+KEY_DIR_22, 1, 8, KEY_DIR_2);

				drawString_sub(app,"ＩＮＴ",x+641+144,y+KEY_DIR_7,8,KEY_DIR_4);
				sta = app.scr_hensu[498+work_idx]+app.scr_hensu[586+work_idx]+app.scr_hensu[960+work_idx];
				draw_kazu_str_sub(app,sta,1,x+754+144,y+KEY_DIR_7, 1, 8, KEY_DIR_2);
				drawString_sub(app,"ＳＰＤ",x+641+144,y+KEY_DIR_7+KEY_DIR_22,8,KEY_DIR_4);
				sta = app.scr_hensu[506+work_idx]+app.scr_hensu[578+work_idx]+app.scr_hensu[952+work_idx];
				draw_kazu_str_sub(app,sta,1,x+754+144,y+KEY_DIR_7+KEY_DIR_22, 1, 8, KEY_DIR_2);
			}else{
				drawString_sub(app,"STR",x+641,y+KEY_DIR_7,8,KEY_DIR_4);
				sta = app.scr_hensu[474+work_idx]+app.scr_hensu[562+work_idx]+app.scr_hensu[936+work_idx];
				draw_kazu_str_sub(app,sta,1,x+754,y+KEY_DIR_7, 1, 8, KEY_DIR_2);
				drawString_sub(app,"VIT",x+641,y+KEY_DIR_7+KEY_DIR_22,8,KEY_DIR_4);
				sta = app.scr_hensu[490+work_idx]+app.scr_hensu[570+work_idx]+app.scr_hensu[944+work_idx];
				draw_kazu_str_sub(app,sta,1,x+754,y+KEY_DIR_7+KEY_DIR_22, 1, 8, KEY_DIR_2);

				drawString_sub(app,"INT",x+641+144,y+KEY_DIR_7,8,KEY_DIR_4);
				sta = app.scr_hensu[498+work_idx]+app.scr_hensu[586+work_idx]+app.scr_hensu[960+work_idx];
				draw_kazu_str_sub(app,sta,1,x+754+144,y+KEY_DIR_7, 1, 8, KEY_DIR_2);
				drawString_sub(app,"SPD",x+641+144,y+KEY_DIR_7+KEY_DIR_22,8,KEY_DIR_4);
				sta = app.scr_hensu[506+work_idx]+app.scr_hensu[578+work_idx]+app.scr_hensu[952+work_idx];
				draw_kazu_str_sub(app,sta,1,x+754+144,y+KEY_DIR_7+KEY_DIR_22, 1, 8, KEY_DIR_2);
			}

			/* ＨＰ、ＳＰゲージ */
			stat_gage_draw(app,hp,max,x+445,y+KEY_DIR_19,0);
			stat_gage_draw(app,sp,sp_max,x+445,y+KEY_DIR_19+KEY_DIR_24,1);

			setFont(0,KEY_DIR_16);
			__setColor(app, 0xffffff);
			if(japan){
				drawString_sub(app,"ＨＰ",x+396,y+KEY_DIR_1,8,KEY_DIR_6);
				drawString_sub(app,"ＳＰ",x+396,y+KEY_DIR_1+KEY_DIR_24,8,KEY_DIR_6);
			}else{
				drawString_sub(app,"HP",x+396,y+KEY_DIR_1,8,KEY_DIR_6);
				drawString_sub(app,"SP",x+396,y+KEY_DIR_1+KEY_DIR_24,8,KEY_DIR_6);
			}
			setFont(0,KEY_DIR_10);

			// HP is grey at 0 or below and red below a fifth of max. With max 250, max/5 is 50, so
			// hp 49 is red and hp 50 is white. For max under 5 the quotient is 0, so HP is never
			// red.
			_tbl = 0xffffff;
			if(hp <= 0){
				_tbl = 0x949494;
			}else if(max/5 > hp){
				_tbl = 0xff0000;
			}
			if(japan){
				__setColor(app, _tbl);
				draw_kazu_str_sub(app,max ,1, x+596,y+KEY_DIR_1, 1, 8, KEY_DIR_2);
				drawString_sub(app,"/",x+596-80+3,y+KEY_DIR_1,8,KEY_DIR_2);
				// max is drawn at x+596 and hp 96 pixels to its left, with the slash 19 pixels
				// right of hp.
				draw_kazu_str_sub(app,hp ,1, x+596-80-16,y+KEY_DIR_1, 1, 8, KEY_DIR_2);
			}else{
				__setColor(app, _tbl);
				draw_kazu_str_sub(app, max, 1, -4+x+596, y + KEY_DIR_1, 1, 8, KEY_DIR_2);
				drawString_sub(app,"/",-4+x+596-80+3,y+KEY_DIR_1,8,KEY_DIR_2);
				draw_kazu_str_sub(app, hp, 1, -4+x+596-80-16, y + KEY_DIR_1, 1, 8, KEY_DIR_2);
			}

			// SP is never red; only the grey of a downed character carries over from the HP check.
			if(_tbl != 0x949494){
				_tbl = 0xffffff;
			}
			if(japan){
				__setColor(app, _tbl);
				draw_kazu_str_sub(app,sp_max ,1, x+596,y+KEY_DIR_1+KEY_DIR_24, 1, 8, KEY_DIR_2);
				drawString_sub(app,"/",x+596-80+3,y+KEY_DIR_1+KEY_DIR_24,8,KEY_DIR_2);
				draw_kazu_str_sub(app,sp ,1, x+596-80-16,y+KEY_DIR_1+KEY_DIR_24, 1, 8, KEY_DIR_2);
			}else{
				__setColor(app, _tbl);
				draw_kazu_str_sub(app, sp_max, 1, x+596-4, y+KEY_DIR_1+KEY_DIR_24, 1, 8, KEY_DIR_2);
				drawString_sub(app,"/",x+596-4-80+3,y+KEY_DIR_1+KEY_DIR_24,8,KEY_DIR_2);
				draw_kazu_str_sub(app, sp, 1, x+596-4-80-16, y+KEY_DIR_1+KEY_DIR_24, 1, 8, KEY_DIR_2);
			}
			/* ステータス表示 */
			cnt_num = 0;
			// max now only bounds the loop; HP max is no longer needed.
			max = stat_darw_list.Length;
			for(i = 0;i < max;i++){
				if((stat_icon&stat_darw_list[i]) != 0){
					// The fifth set bit (cnt_num 4) wraps to column 0 of the second row,
					// KEY_DIR_13 lower.
					draw_ptn_sub(app,stat_darw_icon_tbl[i],x+285+((cnt_num%4)*KEY_DIR_13),y+KEY_DIR_SC_UP+((cnt_num/4)*KEY_DIR_13),80,80,0);
					cnt_num++;
				}
			}
			setFont(0,KEY_DIR_10);
		}else if((mode == 2)){
			/* ゲーム内の装備変更はキャラの顔、ＨＰ、ＳＰ、ステータスを表示しない */
		}else if((mode != 1)&&(mode != KEY_DIR_SC_UP)&&(mode != 7)&&(mode != 8)){
			j = 0;
			if(act_flg != 0){j = 2;}
			if(mode != 10){
				cnt_num = -1;
			}
			menu_bup_draw_sub(app,x,y+3,chr_idx,0,0,j,0,cnt_num);

			fillRectGradationRGB(x,y+ 5,240,35,0x000000,0x000000,0x000050,0,0);
			fillRectGradationRGB(x,y+ 5+35*2,240,35,0x000000,0x000000,0x000000,0x000050,0);

			/* ＨＰ、ＳＰゲージ */
			setShadowColor(app, 0);
			stat_gage_draw(app,hp,max,x+130,y+66-10,0);
			stat_gage_draw(app,sp,sp_max,x+130,y+66+KEY_DIR_16-10,1);

			setFont(0,KEY_DIR_10);

			_tbl = 0xffffff;
			if(hp <= 0){
				_tbl = 0x949494;
			}else if(max/5 > hp){
				_tbl = 0xff0000;
			}
			__setColor(app, _tbl);
			// This layout shows only the current HP and SP, not their maximums.
			draw_kazu_str_sub(app,hp ,1, x+210,y+KEY_DIR_MENU-10, 1, 8, KEY_DIR_2);
			if(_tbl != 0x949494){
				_tbl = 0xffffff;
			}
			__setColor(app, _tbl);
			draw_kazu_str_sub(app,sp ,1, x+210,y+KEY_DIR_MENU+KEY_DIR_16-10, 1, 8, KEY_DIR_2);

			__setColor(app, 0xffffff);
			str = name;
			drawString_sub(app,str,x+120,y+10,9);
			/* ステータス表示 */
			cnt_num = 0;
			max = stat_darw_list.Length;
			for(i = 0;i < max;i++){
				if((stat_icon&stat_darw_list[i]) != 0){
					// Icon rows start 2*KEY_DIR_22 below y and wrap downward four per row.
					draw_ptn_sub(app,stat_darw_icon_tbl[i],x+KEY_DIR_6-3+((cnt_num%4)*KEY_DIR_13),y+KEY_DIR_22+KEY_DIR_22+((cnt_num/4)*KEY_DIR_13),80,80,0);
					cnt_num++;
				}
			}

		}else if(mode != 7){
		// Bit 19 of btl_chr_flg set hides this slot's battle panel entirely.
		if((app.btl_chr_flg[party_idx]&(1 << 19)) == 0){

		j = 0;
		if(act_flg != 0){j = 2;}
		// Bit 21 of btl_chr_flg2 forces displayed HP to 0, which also greys the numbers through
		// the hp <= 0 test.
		if((app.btl_chr_flg2[party_idx]&(1 << 21)) != 0){
			hp = 0;
		}

		/* バトル中は背景ウィンドウ表示 */
		if(mode == 1){
			// i picks the portrait variant in priority order. The first match wins: dead gives 2
			// and also forces j to 1; the action queue head during phase 4, phase 32 or a combo
			// gives 1; victory gives 3; HP under a fifth or any of status bits 0x9f00 gives 2. A
			// dead actor therefore shows as dead.
			i = 0;
			if(app.btl_chr_hp[party_idx] <= 0){
				/* 死んでいる */
				i = 2;
				j = 1;

			}else if(((app.btl_pha == 4)||(app.btl_pha == 32)||(app.bcombo_ply_flg))&&(app.btl_act_que_tbl[0] == party_idx)){
				/* 行動中 */
				i = 1;
			}else if(app.btl_end_flg){
				/* 勝利演出中 */
				i = 3;
			}else if((app.btl_chr_hp_max[party_idx]/5 > app.btl_chr_hp[party_idx])||((stat_icon&0x9f00) != 0)){
				i = 2;
			}
			menu_bup_draw_sub(app,x,y,chr_idx,3,i,j,0,-2);
			window_draw(app,x,y,110,140,8,11,100);
			if(app.btl_pha == 6){
				// In phase 6 the panel's 110 by 140 rectangle is passed to sys_key_req with
				// KEY_DIR_4+party_idx.
				sys_key_req(KEY_DIR_4+party_idx,x,y,110,140,1,2);
			}
			stat_gage_draw(app,hp,max,x+7,y+80,0);
			stat_gage_draw(app,sp,sp_max,x+7,y+80+KEY_DIR_12,1);
		}
		if(mode == KEY_DIR_SC_UP){
			setFont(0,KEY_DIR_6);
			__setColor(app, 0xffde00);
			setShadowColor(app, 0x0);
			if(japan){
				// Each letter is drawn separately, 14 pixels apart.
				drawString_sub(app,"Ｈ",x+4,y+66,8);
				drawString_sub(app,"Ｐ",x+4+14,y+66,8);
				drawString_sub(app,"Ｓ",x+4,y+66+KEY_DIR_12,8);
				drawString_sub(app,"Ｐ",x+4+14,y+66+KEY_DIR_12,8);
			}else{
				drawString_sub(app,"H",x+4,y+66,8);
				drawString_sub(app,"P",x+4+14,y+66,8);
				drawString_sub(app,"S",x+4,y+66+KEY_DIR_12,8);
				drawString_sub(app,"P",x+4+14,y+66+KEY_DIR_12,8);
			}

			_tbl = 0xffffff;
			if(hp <= 0){
				_tbl = 0x949494;
			}else if(max/5 > hp){
				_tbl = 0xff0000;
			}
			__setColor(app, _tbl);
			draw_kazu_str_sub(app,hp ,1, x+85,y+66, 1, 8, 13);
			if(_tbl != 0x949494){
				_tbl = 0xffffff;
			}
			__setColor(app, _tbl);
			draw_kazu_str_sub(app,sp ,1, x+85,y+66+KEY_DIR_12, 1, 8, 13);
			setFont(0,KEY_DIR_10);
		}

		if((mode == 1)||(mode == KEY_DIR_SC_UP)){
			/* ステータス表示 */
			int max_sta,slow_sta,def_sta,luc_sta;
			int up,cnt,cnt_sub,_off;
			bool step_mode = false;

			/* 状態異常、バフ、デバフを数える */
			cnt = 0;
			// Icon counts come in groups: groups 0 and 1 add up in max_sta, and group 2 plus the
			// special marks add up in luc_sta. def_sta stays 0, so step_mode is true whenever
			// max_sta is 2 or less.
			max_sta = st_icon_draw_num_get(app,stat_icon,0);
			max_sta += st_icon_draw_num_get(app,stat_icon,1);
			def_sta = 0;
			luc_sta = st_icon_draw_num_get(app,stat_icon,2);

			/* 表示時間を入れる */
			slow_sta = 60;

			/* 表示が一つ追加の判定を入れる */
			if(((app.btl_chr_flg[party_idx])&0x40604000) != 0
				||((app.btl_chr_flg2[party_idx])&0x10000) != 0){
				luc_sta = luc_sta+1;
			}else if(((app.btl_chr_flg[party_idx])&0x2000) != 0
				||((app.btl_chr_flg2[party_idx])&0x4000) != 0){
				luc_sta = luc_sta+1;
			}
			if(((app.btl_chr_flg[party_idx])&(1 << 26)) != 0){
				// The bit 26 mark takes two slots, an icon plus a counter number beside it.
				luc_sta = luc_sta+2;
			}
			if((max_sta+def_sta <= 2)&&(def_sta <= 4)){
				step_mode = true;
			}

			if((app.sysTim%slow_sta < KEY_DIR_16)||step_mode
				||((max_sta+def_sta == 0)&&(luc_sta != 0))){
				// In KEY_DIR_SC_UP mode this loop only advances cnt without drawing, so the marks
				// below start after the slots the status icons occupy.
				for(i = 0;i < stat_darw_list.Length;i++){
					if((stat_icon&stat_darw_list[i]) != 0){
						if(mode == 1){
							draw_ptn_sub(app,stat_darw_icon_tbl[i],x+1+((cnt%4)*KEY_DIR_13),y+KEY_DIR_23-((cnt/4)*KEY_DIR_13),80,80,0);
						}
						cnt++;
					}
				}
			}

			if(mode == KEY_DIR_SC_UP){
				/* ステータス変化読み直し */
				int []key_work = {
						abs(app, (app.btl_chr_add_agl[party_idx] / 25)),
						abs(app, (app.btl_chr_add_str[party_idx] / 25)),
						abs(app, (app.btl_chr_add_def[party_idx] / 25)),
						abs(app, (app.btl_chr_add_mnd[party_idx] / 25)),
				};

				cnt_sub = 0;
				if((app.sysTim%slow_sta < KEY_DIR_16)||step_mode
					||(((def_sta+luc_sta) == 0)&&(max_sta != 0))){
					if(((app.btl_chr_flg[party_idx])&0x40604000) != 0
						||((app.btl_chr_flg2[party_idx])&0x10010) != 0){
						draw_ptn_sub(app,247,x+1+((cnt%4)*KEY_DIR_13),y+KEY_DIR_23-((cnt/4)*KEY_DIR_13),80,80,0);
						cnt++;
					}else if(((app.btl_chr_flg[party_idx])&0x2000) != 0
						||((app.btl_chr_flg2[party_idx])&0x4000) != 0){
						draw_ptn_sub(app,274,x+1+((cnt%4)*KEY_DIR_13),y+KEY_DIR_23-((cnt/4)*KEY_DIR_13),80,80,0);
						cnt++;
					}
					if(((app.btl_chr_flg[party_idx])&(1 << 26)) != 0){
						// The counter number is drawn one column right of the icon. At cnt 3 it
						// would fall past the fourth column, so the mark moves to cnt 4: column 0
						// of the next row, KEY_DIR_13 higher.
						if(cnt == 3){
							cnt = 4;
						}
						draw_ptn_sub(app,275,x+1+((cnt%4)*KEY_DIR_13),y+KEY_DIR_23-((cnt/4)*KEY_DIR_13),80,80,0);
						// Shows the remaining count: the maximum minus the current counter, both
						// at index KEY_DIR_2.
						draw_kazu_img_sub(app,
							app.btl_stat_chk_max_cnt[party_idx][KEY_DIR_2]-app.btl_chr_stat_counter[party_idx][KEY_DIR_2],1,
							x+1+(cnt%4*KEY_DIR_13)+KEY_DIR_13,y+KEY_DIR_23-(cnt/4*KEY_DIR_13),65,65,0, 1, KEY_DIR_2);
					}
				}
				_off = 0;
				// When step_mode shows everything together and marks exist, the arrows shift up
				// one row to clear them.
				if(step_mode&&(luc_sta != 0)){
					_off = KEY_DIR_13;
				}
				if((app.sysTim%slow_sta >= KEY_DIR_16 && app.sysTim%slow_sta < 60)||step_mode||((max_sta != 0)&&(max_sta+def_sta <= 4)&&(luc_sta == 0))){
					for(i = 0;i < 4;i++){
						// A stat counts if its up or down bit is set. The down bit wins when both
						// are set, switching pattern 250 to 251. Arrows pair two per row,
						// KEY_DIR_ANA_ALL3 apart, each KEY_DIR_12 right of its stat icon.
						if((stat_icon&(stat_up_flg_list[i]|stat_down_flg_list[i])) != 0){
							up = 1;
							j = 250;
							if((stat_icon&(stat_down_flg_list[i])) != 0){
								j = 251;
								up = -1;
							}
							draw_ptn_sub(app,stat_icon_list[i],x+1+((cnt_sub%2)*KEY_DIR_ANA_ALL3),y+KEY_DIR_23-((cnt_sub/2)*KEY_DIR_13)-_off,80,80,0);

							draw_ptn_sub(app,j,x+1+KEY_DIR_12+((cnt_sub%2)*KEY_DIR_ANA_ALL3),y+KEY_DIR_23-((cnt_sub/2)*KEY_DIR_13)-_off,80,80,0);

							cnt_sub++;
						}
					}
				}
			}
		}

		}
		}


		}
	} // private void ply_stat_one_draw(GameLib app,int x,int y,int party_idx,int mode,int act_flg)* @dc

	/*
		所持していないスキップ
		mode 0…使用中
			 1…通常	
	*/
	private void all_skill_list_set(GameLib app,int chr,int mode)
	{
		int i;
		// Mode 0 leaves the list empty.
		app.have_item_list_max = 0;

		if(mode != 0){
			/* １から探す */
			for(i = 0;i < 90;i++){

				/* 特技ビットをチェック */
				if(sint_bit_get(app,app.scr_hensu,602+chr*15,15,1+i) == 0){
					continue;
				}

				app.have_item_list[app.have_item_list_max++] = (short)i;
			}
		}
	} // private void all_skill_list_set(GameLib app,int chr,int mode)* @dc

	private void soubi_list_set(GameLib app,int soubi_chr,int mode)
	{
		int i,j,k;
		int flg = 0;

		// j is the kind bit that items of this slot's type must carry in item_dat_tbl[...][0].
		j = item_type_tbl[soubi_type_tbl[soubi_idx_sub_tbl[mode]]];

		app.have_item_list_max = 0;
		// When the slot is equipped, 9999 occupies position 0. flg records this and goes to
		// wep_sort_list together with the count.
		if(app.scr_hensu[soubi_idx_tbl[soubi_idx_sub_tbl[mode]]+soubi_chr] != -1){
			app.have_item_list[app.have_item_list_max++] = 9999;
			flg = 1;
		}

		if(soubi_type_tbl[soubi_idx_sub_tbl[mode]] == 0){
			/* 所持数＞０のアイテムを表示 */
			for(i = 0;i < get_now_wep_have_max(app);i++){
				if(app.scr_hensu[1700+i] != -1){
					// The low byte plus 115 gives the item_dat_tbl row, and bits 8 to 15 go to
					// get_wep_param. A slot value of 0x0305 gives row 120 and parameter id 3. The
					// list stores slot i, not the item number.
					k = (short)((app.scr_hensu[1700+i]&0x0ff)+115);
					if(((item_dat_tbl[k][0])&j) != 0){
						
						/* 装備品としてチェック */
						if((soubi_chr == -1)||((item_dat_tbl[k][3]&(1 << soubi_chr)) != 0)){

						/* 合成の素材でないものリストアップ */
						if(get_wep_param(app,(short)(((app.scr_hensu[1700+i])>>8)&0x0ff),15) == 0){

						app.have_item_list[app.have_item_list_max++] = (short)i;
						}
						}
					}
				}
			}
			wep_sort_list(app,app.have_item_list,flg,app.have_item_list_max);
		}else{
			// Non-weapon types scan all 295 item numbers with a stored count above 0 and store the
			// item number, so list entries are slot numbers or item numbers depending on the type.
			for(i = 0;i < 295;i++){
				/* 数のチェック */
				if(app.scr_flg[660+i] > 0){

					if(((item_dat_tbl[i][0])&j) != 0){

						/* 装備品としてチェック */
						if((soubi_chr == -1)||((item_dat_tbl[i][3]&(1 << soubi_chr)) != 0)){
						app.have_item_list[app.have_item_list_max++] = (short)i;
						}
					}
				}
			}
		}

	} // private void soubi_list_set(GameLib app,int soubi_chr,int mode)* @dc

	private void soubi_list_set_sub(GameLib app,int soubi_chr,int mode)
	{
		int i,j,k,dif;

		// Unlike soubi_list_set, mode indexes soubi_type_tbl directly, 9999 always leads the list,
		// and soubi_chr has no -1 form.
		j = item_type_tbl[soubi_type_tbl[mode]];

		app.have_item_list_max = 0;
		app.have_item_list[app.have_item_list_max++] = 9999;

		if((mode == 0)||(mode == 4)||(mode == 5)||(mode == 6)){
			/* 所持数＞０のアイテムを表示 */
			for(i = 0;i < get_now_wep_have_max(app);i++){
				if(app.scr_hensu[1700+i] != -1){
					k = (short)((app.scr_hensu[1700+i]&0x0ff)+115);
					if(((item_dat_tbl[k][0])&j) != 0){
						
						/* 装備品としてチェック */
						if((((item_dat_tbl[k][3])&(1 << soubi_chr)) != 0)){

							/* 合成の素材でないものリストアップ */
							if(get_wep_param(app,(short)(((app.scr_hensu[1700+i])>>8)&0x0ff),15) == 0){
								app.have_item_list[app.have_item_list_max++] = (short)i;
							}
						}
					}
				}
			}
		}else{
			for(i = 0;i < 295;i++){
				/* 数のチェック */
				if(app.scr_flg[660+i] > 0){

					if(((item_dat_tbl[i][0])&j) != 0){

						/* 装備品としてチェック */
						if(((item_dat_tbl[i][3])&(1 << soubi_chr)) != 0){

							dif = 0;
							// Only mode 1 reaches this test, since mode 0 takes the slot path. If
							// the slot is equipped, only items whose column 1 matches the equipped
							// item's column 1 are listed.
							if(mode <= 1){
								if((app.scr_hensu[soubi_idx_tbl[mode]+soubi_chr] >= 0)
									&&(item_dat_tbl[i][1] != item_dat_tbl[app.scr_hensu[soubi_idx_tbl[mode]+soubi_chr]][1])){
									dif = 1;
								}
							}
							if(dif == 0){app.have_item_list[app.have_item_list_max++] = (short)i;}
						}
					}
				}
			}
		}

	} //  private void soubi_list_set_sub(GameLib app,int soubi_chr,int mode)* @dc

	/* 
		魔法の属性既得
		 0:炎
		 1:氷
		 2:雷
		-1:なし
	*/
	private int get_mag_zoku(GameLib app,int skl_no)
	{

		int ret = -1;

		return ret;

	}

	/*
		使用中の魔法の属性リストを作る
		chr … キャラ
		mode 0…全属性
			 1…全員の魔法使用中のみ
	*/ 
	private void use_zoku_set(GameLib app,int chr,int mode)
	{

		int i,j;
		// The three entries for character chr sit at 872+chr*3 through 874+chr*3.
		int[] key_work = {872,873,874};

		app.use_zoku_max = 0;


		if(mode == 0){
			/* 使用中の魔法をチェック */
			for(i = 0;i < 3;i++){
				if(app.scr_hensu[key_work[i]+chr*3] != -1){
					/* まだ登録してなかったら新規登録 */
					for(j = 0;j < app.use_zoku_max;j++){
						if(app.use_zoku_tbl[j] == app.scr_hensu[key_work[i]+chr*3]){break;}
					}
					if(j == app.use_zoku_max){app.use_zoku_tbl[app.use_zoku_max++] = app.scr_hensu[key_work[i]+chr*3];}
				}
			}

			chr = get_party_idx(app,chr);

		}else{
			/* 詠唱中の魔法 */
			app.use_zoku_tbl[app.use_zoku_max++] = 0;
			app.use_zoku_tbl[app.use_zoku_max++] = 1;
			app.use_zoku_tbl[app.use_zoku_max++] = 2;
		}


	} // private void use_zoku_set(GameLib app,int chr,int mode)* @dc

	private void item_reset(GameLib app,int dsp,int retu,int mode)
	{
		int j;
		int []key_work = {0,1,2,3,5};
		app.have_item_list_max = 0;
		// selGrp 0 to 4 maps through key_work, so group 4 builds list type 5.
		item_list_make(app,key_work[app.selGrp]);

		if(mode == 0){

			// j is the length rounded up to whole rows: 7 items with retu 2 give (7+1)/2*2 = 8.
			if(retu == 1){j = app.have_item_list_max;}else{j = (app.have_item_list_max+(retu-1))/retu*retu;}

			/* アイテムリストが現在見てるより下に移動させてないか判定 */
			if(j < dsp*retu){
				/* 移動させていた場合リスト最上段の時にカーソルがリスト外なら１
					つ上に移動 */
				if((app.itemIdx > 0)&&(app.itemIdx == app.have_item_list_max)){
					app.itemIdx--;
				}
			}else{

			/* アイテムリストが現在見てるよりも上に移動させてないか判定 */
			if((app.itemIdxSta+dsp*retu) >= j){
				/* もしかしたらスクロールしてちゃう可能性あり */
				if((app.itemIdxSta+dsp*retu) != j){
					/* スクロール発生してたら遡って表示させる */
					if(app.have_item_list_max%retu == 0){app.itemIdxSta -= retu;app.itemIdx -= retu;}
				}

				/* カーソルも上に移動しないとだめ */
				if((app.itemIdx > 0)&&(app.itemIdx >= app.have_item_list_max)){
					app.itemIdx--;
				}

			}
			}
		}else{
			/* 今見ている所が画面外になっていないかチェック */
			if(app.have_item_list_max <= dsp*retu){
				app.itemIdxSta = 0;
			}else if((app.itemIdxSta+dsp*retu) > app.have_item_list_max){

				/* 送りすぎないように */
				app.itemIdxSta = (short)((app.have_item_list_max/(dsp*retu))*(dsp*retu));
				if(app.itemIdxSta == app.have_item_list_max){app.itemIdxSta = (short)(app.itemIdxSta-(dsp*retu));app.itemIdx--;}

			}

			// Clamps the cursor to the last item, and leaves it alone when the list is empty.
			while((app.have_item_list_max > 0)&&(app.itemIdx >= app.have_item_list_max)){app.itemIdx--;}
		}
	} /* private void item_reset(GameLib app,int dsp,int retu,int mode) */

	/*
		持ってるアイテムの数をちゃんとチェックする
		mode = 0 何も持っていなかったら０
			   1 アイテムリセット用

	*/
	private int get_have_item_num(GameLib app,int item_no,int flg)
	{
		int i,f;
		int cnt,work;
		int idx;

		if(item_no < 0){return 0;}

		/* 有効な数 */
		if(item_no < 295){cnt = app.scr_flg[660+item_no];}
		else{cnt = app.scr_flg[600+(item_no-295)];}

		/* 仲間が持ってる分をちゃんと計算するように */
		if(((item_dat_tbl[item_no][0])&(1|2|4|256)) != 0){
			// When flg is 0, equipment also counts one per party member wearing it. The column is
			// chosen by kind bit in the order armour 522, accessory 530, bit 256 at 466, and
			// otherwise weapon 514.
			if(flg == 0){
				work = 514;
				if(((item_dat_tbl[item_no][0])&2) != 0){
					work = 522;
				}else if(((item_dat_tbl[item_no][0])&4) != 0){
					work = 530;
				}else if(((item_dat_tbl[item_no][0])&256) != 0){
					work = 466;
				}

				/* チェックする */
				for(i = 0;i < 6;i++){
					// The scan stops at the first empty party slot, so members after a gap are not
					// counted.
					idx = app.scr_hensu[269+i];if(idx < 0){break;}
	
					if(app.scr_hensu[work+idx] == item_no){cnt++;}

					if(work == 514){
						// Weapons also check slots 1 to 3 through get_chr_wep_item_no. For an
						// accessory, column 466 is checked as well.
						for(f = 1;f < 4;f++){
							if(get_chr_wep_item_no(app,idx,f) == item_no){cnt++;}
						}
					}else if((work == 530)&&(app.scr_hensu[466+idx] == item_no)){
						cnt++;
					}
				}
			}
		}

		return cnt;

	}  /* private int get_have_item_num(GameLib app,int item_no,int flg) */

	/*
		ボスのパレット情報を取ってくる
		img_no   … キャラの画像番号
		pal_ofs … パレットへのオフセット値
	*/
	private int bos_pal_num_get(GameLib app,int img_no,int pal_ofs)
	{
		int[][] key_work1 = new int[][]
		{
		/*0      1      2      3      4      5      6     7        8*/
		new int[]{64, 73}, new int[]{65}, new int[]{-1}, new int[]{-1}, new int[]{-1}, new int[]{-1}, new int[]{-1}, new int[]{-1}, new int[]{-1}, new int[]{-1}
		};

		int[][] key_work2 = new int[][]
		{
			/*0      1      2      3      4      5      6     7        8*/
			new int[]{48}, new int[]{67, 72}, new int[]{-1}, new int[]{68}, new int[]{-1}, new int[]{-1}, new int[]{69}, new int[]{-1}, new int[]{-1}, new int[]{-1}, new int[]{-1}, new int[]{-1}, new int[]{70}, new int[]{-1}, new int[]{71}, new int[]{-1},
		};


		// Images below 20 index key_work2, and images 20 to 29 index key_work1 after subtracting
		// 20. A row too short for pal_ofs gives -1. For example, img 1 with offset 1 gives 72, img
		// 20 with offset 1 gives 73, and images 16 to 19 give -1.
		if(img_no < 20){
			if((img_no >= 16)||(key_work2[img_no].Length <= pal_ofs)){return -1;}
			return key_work2[img_no][pal_ofs];
		}

		img_no = img_no-20;
		if((10 <= img_no)||(key_work1[img_no].Length <= pal_ofs)){return -1;}
		return key_work1[img_no][pal_ofs];

	} // private int bos_pal_num_get(GameLib app,int img_no,int pal_ofs)* @dc

	/*
		プレイヤーの移動中かチェック
		num … 0始まり 
	*/
	private bool move_play_chk(GameLib app,int num)
	{
		// True only while scr_msg_wait is 3 or mov_next_flg is set, and when either no character
		// acts or num is app.plyIdx and move_chr_chk finds plyIdx.
		if(((app.scr_msg_wait == 3)||(app.mov_next_flg))
			&&((app.move_act_flg == 0)||((move_chr_chk(app,app.plyIdx) >= 0)&&(num == app.plyIdx)))){//0は行動キャラのキャラ番号へのインデックス	
			return true;
		}
		return false;
	} /* private bool move_play_chk(GameLib app,int num) */

	/*
		キャラクターの移動中チェック
		num … 0始まり 
	*/
	private bool move_char_chk(GameLib app,int num)
	{
		// Same first condition as move_play_chk, but true for any num whenever move_act_flg is
		// nonzero or move_chr_chk finds num.
		if(((app.scr_msg_wait == 3)||(app.mov_next_flg))
			&&((app.move_act_flg != 0)||(move_chr_chk(app,num) >= 0))){
			return true;
		}
		return false;
	}  /* private bool move_char_chk(GameLib app,int num) */

}
