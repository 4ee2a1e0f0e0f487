public partial class gameSystem{
	// The option at each row of the options screen, four rows a page (32: no row). The volumes are
	// options 0-2 at rows 16-18; row 1 (difficulty), 3 (sound test), 7 (shadows), 8 (control type),
	// 9 (pad position), 10 (controller), 15 (vibration), 19 and 24 (resets) are the rows menu_option_ctrl acts on.
	public sbyte[] opt_dat_idx_nor = { 4, 3, 18, 5, 6, 7, 8, 9, 10, 11, 20, 21, 12, 13, 14, 15, 0, 1, 2, 16, 19, 32, 32, 32, 17 };
	// Each party member at a new game: {level (from 0), skill set 872-874 (3), weapon, armour, accessory
	// (-1 none), skills 7-13 (-1 none)}; a weapon is 0x1000 | its item number. The hero starts with the
	// broadsword and its slash.
	public short[][] ini_ply_data = {
		new short[] {0, -1, -1, -1, 0x1000 | 115, -1, -1, 0, -1, -1, -1, -1, -1, -1}, new short[] {0, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1},
		new short[] {0, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1}, new short[] {0, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1},
		new short[] {0, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1}, new short[] {0, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1},
		new short[] {0, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1}, new short[] {0, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1} };
	// Each party member's three element values (scr_hensu 896, 904, 912).
	public short[][] ini_zoku_data = {
		new short[] {0, 0, 0}, new short[] {0, 0, 0}, new short[] {0, 0, 0}, new short[] {0, 0, 0},
		new short[] {0, 0, 0}, new short[] {0, 0, 0}, new short[] {0, 0, 0}, new short[] {0, 0, 0} };
	// The heroes' names at a new game, made of name_str_tbl characters.
	public string[] chr_name_tbl = { "アレン", "ミア", "カイ", "ルナ" };
	/// <summary>
	/// English counterparts of chr_name_tbl, which game_data_init reads when japan is false; it
	/// must hold at least four names.
	/// </summary>
	public string[] e_chr_name_tbl;
	/// <summary>
	/// English counterparts of quest_name_tbl, indexed by the same quest number when save_item_draw
	/// shows a slot's quest and japan is false.
	/// </summary>
	public string[] e_quest_name_tbl;
	// Quest names by quest number (quest_narabi_tbl); 0 the first story quest, which the start map's first
	// arrival gives, 110 the hunter's sub-quest.
	public string[] quest_name_tbl = {
		"旅立ち", null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null,
		null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null,
		"ゴブリン退治" };


	/// <summary>
	/// Readies the game after a save is loaded. It rebuilds the four heroes' names and resets the
	/// field and place numbers to -1. It then snapshots every flag and variable into mem_flg and
	/// mem_hensu, which clear_save_make can restore later. Unless qflg is set, it records the
	/// chosen slot in the system save.
	/// </summary>
	private void load_set(GameLib app,bool qflg){
		
		for(int i=0;i<4;i++){
			name_str_set(app,i);
		}
		
		
		app.fldNum = -1;
		app.plaNum = -1;
		app.continue_flg = 1;
		app.gamPha = 11;
		app.mini_map_pos = 0xff;
		app.mini_map_wait = 0;
		
		
		// The snapshot copies all 2000 flags and 4000 variables, so it matches exactly what a save
		// slot holds.
		for(int i=0;i<2000;i++){
			app.mem_flg[i] = app.scr_flg[i];
		}
		
		for(int i=0;i<4000;i++){
			app.mem_hensu[i] = app.scr_hensu[i];
		}
		
		app.sftKeyChg = 0;
		
		app.title_jump = app.btl_jump = 0;
		// scr_hensu[269] is the first party slot, so the player sprite follows whichever member
		// leads the party.
		app.image_ptn[1] = get_ply_ptn(app,app.scr_hensu[269]);
		// Play time restarts from this load, and any suspend time is dropped.
		app.startGameTime = currentTimeMillis();
		app.suspendTime = 0L;
		app.map_name_idx = -1;
		app.map_name_cancel = 0;
		app.battle_flg = false;
		
		if(!qflg){
			// Only menu choices 0-2 are save slots; the last slot used is written to sys_save[4]
			// and saved at once.
			if(app.menu_sel < 3){
				app.sys_save[4] = (sbyte)app.menu_sel;
				data_idx_save(app,app.sys_save,0,0,SYS_KEY_BUTTON_ON);
			}
			
			if(app.bk_gamPha == KEY_DIR_20){
				app.bk_gamPha = KEY_DIR_7;
			}
		}
		
		// Mirrors the difficulty flag into the system save, the same flag the save screen uses to
		// pick a difficulty string.
		app.sys_save[KEY_DIR_11] = app.scr_flg[140];
		
		app.keep_data_chk_start = 1;
		app.debComIdx = 0;
		
		msg_rireki_init(app);
		
	}

	/// <summary>
	/// Returns 1 only when both soft-key slots have a pending change that differs from the shown
	/// label. A slot set to -1 never counts. For example, sftKeyChg=3 with sftKeyNum=0 and
	/// sftKeyChg2=-1 gives a count of 1, so the method returns 0.
	/// </summary>
	private int soft_all_chg_chk(GameLib app){
		int chg_cnt = 0;
		
		if(app.sftKeyChg != -1 && app.sftKeyNum != app.sftKeyChg){
			chg_cnt++;
		}
		
		if(app.sftKeyChg2 != -1 && app.sftKeyNum2 != app.sftKeyChg2){
			chg_cnt++;
		}
		
		if(chg_cnt > 1){
			return 1;
		}
		
		return 0;
		
	}






	/// <summary>
	/// Works in two calls. Any text other than "rewrite" is only stored in diaStr with a 5-frame
	/// input wait and a start time, and nothing is drawn. A later call with "rewrite" draws that
	/// stored text plus diaSubStr and the two dia_sub_str lines. The soft labels are cleared on
	/// every call.
	/// </summary>
	private void dialog(GameLib app,string bstr)
	{
		string main_str = string.Empty;
		
		int[] str_y_tbl = {300,300,300,300};
		int aflg,dx,st,mx;
		int ny = 0;
		int col = 0xffffff;
		
		int str_ofx = 0;
		
		// The first call of a dialog turns on mode 1 and sets the no-flip flag; a mode chosen
		// earlier is kept.
		if(app.dialogFlg == 0){
			app.now_not_flip_flg = true;
			app.dialogFlg = 1;
		}
		
		_setSoftLabel(app,1,"");
		_setSoftLabel(app,0,"");
		
		if(bstr == "rewrite"){
			
			main_str = app.diaStr;
			app.dialog_disp_flg = 1;
		}
		else {
			app.diaStr = bstr;
			app.joy_wait = 5;
			app.diaTim = app.sysTim;
			return;
		}
		
		// st records whether a second line exists: it grows past KEY_DIR_2 only when diaSubStr is
		// not empty, and that later decides whether diaSubStr is drawn.
		st = KEY_DIR_2;
		
		if(app.diaSubStr.Length > 0){
			st += KEY_DIR_2;
			// Extra lines push the block up, by 16 for a second line or 32 when dia_sub_str[0] is
			// also used, so the text stays roughly centred.
			str_ofx = -16;
			
			if(app.dia_sub_str[0].Length > 0){
				str_ofx = -32;
			}
		}
		
		// At game phase 0 the dialog sits on a full black screen, centred on the wider of the main
		// and second lines.
		if(app.gamPha == 0){
			__setColor(app,0);
			_fillRect(0,0,960,640);
			
			if(app.draw_gage_flg != 0){
				draw_gage(app,app.draw_gage_len);
			}
			
			mx = get_str_width(main_str);

			if(st != KEY_DIR_10){
				
				aflg = get_str_width(app.diaSubStr);
				
				if(mx < aflg){
					mx = aflg;
				}
			}
			
			// For example, a widest line of 300 pixels gives dx = (960 - 300) / 2 = 330.
			dx = (960 - mx) / 2;
			__setColor(app,0xffffff);
		}
		else {
			if(app.gamPha == KEY_DIR_SC_DN){
				gctrl_v2_ctrl_draw(app);
			}
			
			if(app.mnuFlg != 0){
				app.cptDrw = app.cptDrw | app.mnuFlg;
			}
			
			if(app.scr_hensu[301] != 0){
				select_shop_item(app,app.scr_hensu[301]);
			}
			
			if(app.kajiya_flg != 0){
				app.cptDrw = app.cptDrw | 0x20000000;
			}
			
			cock_disp(app);
			str_canvas_flush();
			
			// The four dialog modes differ only in the backdrop: mode 1 has none, mode 3 dims the
			// top 464 rows, and the others dim the whole screen with a half-transparent black.
			if(app.dialogFlg == 1){
				window_draw(app,0,205,960,230,1,5,100);
				// The marker bobs through five positions, moving one step every four frames. With
				// diaTim 13, 13 / 4 % 5 = 3, so it is drawn at y 358.
				draw_ptn(app,57,860,355 + app.diaTim / 4 % 5);
				dx = 480;
				ny = 9;
				setShadowColor(app,0);
				col = 0xff0000;
				app.dia_sub_str_col_num = -1;
				
				// Registers the whole screen as a touch area, so a tap anywhere answers the
				// dialog.
				sys_key_req(KEY_DIR_1,-screen_ofx,-screen_ofy,screen_width,screen_height,1,2);
			}
			else if(app.dialogFlg == 2){
				fillRectRGB(0,0,960,640,0x7f000000,0,1);
				window_draw(app,0,205,960,230,1,5,100);
				draw_ptn(app,57,860,355 + app.diaTim / 4 % 5);
				dx = 480;
				ny = 9;
				setShadowColor(app,0);
				col = 0xff0000;
				app.dia_sub_str_col_num = -1;
				
				sys_key_req(KEY_DIR_1,-screen_ofx,-screen_ofy,screen_width,screen_height,1,2);
			}
			else if(app.dialogFlg == 3){
				fillRectRGB(0,0,960,464,0x7f000000,0,1);
				window_draw(app,0,205,960,230,1,5,100);
				draw_ptn(app,57,860,355 + app.diaTim / 4 % 5);
				dx = 480;
				ny = 9;
				setShadowColor(app,0);
				col = 0xff0000;
				app.dia_sub_str_col_num = -1;
				
				sys_key_req(KEY_DIR_1,-screen_ofx,-screen_ofy,screen_width,screen_height,1,2);
			}
			else {
				fillRectRGB(0,0,960,640,0x7f000000,0,1);
				window_draw(app,0,205,960,230,1,5,100);
				draw_ptn(app,57,860,355 + app.diaTim / 4 % 5);
				dx = 480;
				ny = 9;
				setShadowColor(app,0);
				col = 0xff0000;
				app.dia_sub_str_col_num = -1;
				
				sys_key_req(KEY_DIR_1,-screen_ofx,-screen_ofy,screen_width,screen_height,1,2);
			}
			
			app.diaTim++;
		}
		
		setFont(0,KEY_DIR_18);
		
		__setColor(app,col);
		
		// str_y_tbl is indexed by dialogFlg - 1, so dialogFlg must be 1 to 4 by now.
		drawString_sub(app,main_str,dx,str_y_tbl[app.dialogFlg - 1] + str_ofx,ny);
		
		if(st != KEY_DIR_2){
			drawString_sub(app,app.diaSubStr,dx,str_y_tbl[app.dialogFlg - 1] + KEY_DIR_22 + str_ofx,ny);
		}
		
		// A colour number of 0 draws the extra lines in yellow, and any value other than -1 draws
		// them in white. -1, which every non-title branch sets, keeps the main text colour.
		if(app.dia_sub_str_col_num == 0){
			__setColor(app,0xffd622);
		}
		else if(app.dia_sub_str_col_num != -1){
			__setColor(app,0xffffff);
		}
		
		for(int i=0;i<2;i++){
			
			if(app.dia_sub_str[i].Length > 0){
				drawString_sub(app,app.dia_sub_str[i],dx,str_y_tbl[app.dialogFlg - 1] + (i + 2) * KEY_DIR_22 + str_ofx,ny);
			}
		}
		
		// Restores the normal font size, which was changed to KEY_DIR_18 for the dialog.
		setFont(0,KEY_DIR_10);
	}

	/// <summary>
	/// Builds a new game. It zeroes all flags and variables, then fills the variables of all eight
	/// party members from ini_ply_data and ini_zoku_data, equipping items and granting skills. It
	/// names the four heroes, sets the start map, the party and the options-derived flags, and
	/// saves the system data immediately.
	/// </summary>
	private void game_data_init(GameLib app)
	{
		int[] aok = {896,904,912,920,928};
		
		app.plyIdx = 0;
		
		for(int i=0;i<2000;i++){
			app.scr_flg[i] = 0;
		}
		
		for(int i=0;i<4000;i++){
			app.scr_hensu[i] = 0;
		}
		
		// Sets the starting value 300 at 308; the save screen reads 308 and 309 together as one
		// number.
		sint_set(app,app.scr_hensu,308,300);
		wep_work_init(app);
		chr_skill_list_init(app);
		
		for(int i=0;i<8;i++){
			
			app.scr_hensu[738 + i] = ini_ply_data[i][0];
			app.scr_hensu[514 + i] = -1;
			app.scr_hensu[522 + i] = -1;
			app.scr_hensu[530 + i] = -1;
			app.scr_hensu[466 + i] = -1;
			
			app.scr_hensu[872 + i * 3] = ini_ply_data[i][1];
			app.scr_hensu[873 + i * 3] = ini_ply_data[i][2];
			app.scr_hensu[874 + i * 3] = ini_ply_data[i][3];

			app.scr_hensu[538 + i] = 0;
			app.scr_hensu[984 + i] = 0;
			app.scr_hensu[992 + i] = 0;
			app.scr_hensu[2700 + i] = -1;
			app.scr_hensu[2708 + i] = -1;
			app.scr_hensu[2716 + i] = -1;
			
			// Runs before the equipment and skill steps, so those are applied on top of the
			// member's level data.
			lvup_dat_set(app,i,2);
			
			// Slots 4-6 go to equipment slots 0-2 only when they are not -1; the hero's 0x1000 |
			// 115 is positive and so is equipped.
			if(ini_ply_data[i][4] >= 0){
				item_soubi(app,0,-1,i,ini_ply_data[i][4],0);
			}

			if(ini_ply_data[i][5] >= 0){
				item_soubi(app,1,-1,i,ini_ply_data[i][5],0);
			}
			
			if(ini_ply_data[i][6] >= 0){
				item_soubi(app,2,-1,i,ini_ply_data[i][6],0);
			}
			
			// Each row has 14 entries, so KEY_DIR_SC_DN must not exceed 13. Each skill number n
			// sets bit n + 1 in the member's bit array at 602 + i * KEY_DIR_1; skill 4, for
			// example, sets bit 5.
			for(int m=7;m <= KEY_DIR_SC_DN;m++){
				
				if(ini_ply_data[i][m] >= 0){
					sint_bit_set(app,app.scr_hensu,602 + i * KEY_DIR_1,KEY_DIR_1,ini_ply_data[i][m] + 1,1);
					chr_skill_list_set(app,i,ini_ply_data[i][m]);
				}
			}
			
			// The pair 394/1115 is set from parameter 8, and 410 is filled to the sum of its three
			// parts. clear_save_make does the same, and the save screen shows these sums beside
			// the values.
			sint_set2(app,app.scr_hensu, 394 + i, 1115 + i,chr_para_get(app,i,8));
			app.scr_hensu[410 + i] = (short)(
				app.scr_hensu[418 + i] + app.scr_hensu[554 + i] + app.scr_hensu[730 + i]
			);
			
			// Only aok's first three bases are used, matching the three values per member in
			// ini_zoku_data.
			for(int m=0;m < 3;m++){
				app.scr_hensu[aok[m] + i] = ini_zoku_data[i][m];
				app.scr_hensu[426 + i + m * 8] = 0;
			}
			
			// Only members 0-3 have names, since the name tables hold four entries.
			if(i < 4){
				
				if(japan){
					app.ply_name_tbl[i] = chr_name_tbl[i];
				}
				else {
					app.ply_name_tbl[i] = e_chr_name_tbl[i];
				}
				
				name_data_set(app,app.ply_name_tbl[i],i);
			}
			
			app.scr_hensu[1013 + i] = 2;
			app.scr_hensu[776 + i] = 0;
			app.scr_hensu[784 + i] = 2;
		}
		
		app.scr_hensu[275] = 9999;
		app.scr_hensu[293] = 9999;
		app.scr_hensu[299] = KEY_DIR_3;
		
		app.scr_flg[140] = 0;
		// The cleared difficulty flag is mirrored and saved straight away, as load_set does after
		// a load.
		app.sys_save[KEY_DIR_11] = app.scr_flg[140];
		data_idx_save(app,app.sys_save,0,0,SYS_KEY_BUTTON_ON);
		
		// 260 is the map-name index that the save screen reads, and 1114 keeps a copy of it.
		app.scr_hensu[260] = KEY_DIR_3;
		app.scr_hensu[1114] = app.scr_hensu[260];
		
		// Marks entry KEY_DIR_SC_DN in the three-word bit table at 312, the same table
		// game_end_chk updates after a warp.
		sint_bit_set(app,app.scr_hensu,312,3,KEY_DIR_SC_DN,1);
		
		// Party slots 269-274 hold member numbers, with -1 meaning empty; a new game starts with
		// member 0 alone.
		for(int i=0;i<6;i++){
			app.scr_hensu[269 + i] = -1;
		}
		
		app.scr_hensu[269] = 0;
		
		
		app.encounter_init_flg = 1;
		app.scr_hensu[88] = 99;
		app.scr_hensu[258] = -1;
		app.scr_hensu[98] = -1;
		app.scr_hensu[1000] = 0;
		
		have_item_list_init(app);
		effect_work_init();
		
		app.scr_flg[60] = 1;
		app.scr_flg[101] = 0;
		
		app.keep_data_chk_start = 1;
		app.ship_chk_cancel = 0;
		app.gchr_talk_id = -1;
		
		if(shared_data.crack_flg == 0){
			app.scr_flg[KEY_DIR_15] = 0;
		}
		else{
			app.scr_flg[KEY_DIR_15] = 1;
		}
		
		app.scr_hensu[59] = 0;
		app.scr_flg[185] = 0;
		
		// Flag 185 becomes 2 when the shared crack_flg is set, 1 when sys_save[KEY_DIR_18] is set,
		// and 0 otherwise.
		if(shared_data.crack_flg != 0){
			app.scr_flg[185] = 2;
		}
		else if(app.sys_save[KEY_DIR_18] != 0){
			app.scr_flg[185] = 1;
		}
		
		app.scr_flg[137] = 1;
		app.scr_flg[177] = 1;
	}

	/// <summary>
	/// Builds the summary of each of the three save slots in sav_tmp_dat and sav_tmp_dat_name for
	/// save_item_draw. It loads each slot record, unpacks its flags and variables, and copies out
	/// the fields the menu shows. Slots that fail to load are marked empty.
	/// </summary>
	private void save_item_make(GameLib app)
	{
		int idx;
		int j,k,m;
		short cp_chara,name_chr;
		
		short[] save_hensu = new short[4000];
		sbyte[] save_flg = new sbyte[2000];
		
		int[] data_idx = {0,5};
		
		for(int i=0;i<3;i++){
			
			if(i < 3){
				if(japan){
					app.menu_one_page_data[i] = string.Format("データ．{0}",get_str_large_num(app,i + 1,1));
				}
				else {
					app.menu_one_page_data[i] = string.Format("Data slot {0}",get_str_large_num(app,i + 1,1));
				}
				idx = data_idx[0] + i;
			}
			else {
				if(japan){
					app.menu_one_page_data[i] = string.Format("データ．{0}",get_str_large_num(app,i + 1,1));
				}
				else {
					app.menu_one_page_data[i] = string.Format("Data slot {0}",get_str_large_num(app,i + 1,1));
				}
				idx = data_idx[1] + (i - 3);
			}
			
			// A slot record is 10000 bytes: 2000 flag bytes, then 4000 variables as shorts from
			// byte 2000. The summary is filled only when the load returns more than 0.
			if(data_idx_load(app,app.any_buff,2 + idx,10000) > 0){
				data_move_byte2byte(save_flg,app.any_buff,0,0,2000);
				data_move_byte2short(save_hensu,app.any_buff,0,2000,4000);
				
				// Bit 0 marks a used slot, and bits 1-2 hold the low two bits of variable 90. For
				// example, 90 = 2 gives 1 | 4 = 5, which save_item_draw shows as two diamonds.
				app.sav_tmp_dat[i][0] = (short)(1 | save_hensu[90] << 1 & 6);
				app.sav_tmp_dat[i][1] = (sbyte)save_hensu[260];
				app.sav_tmp_dat[i][2] = save_hensu[284];
				// Splits variable 285 into a high byte of 285 / 60 and a low byte of 285 % 60. For
				// example, 125 packs as 2 << 8 | 5 = 517.
				app.sav_tmp_dat[i][3] = (short)(save_hensu[285] / 60 << 8 | save_hensu[285] % 60);
				app.sav_tmp_dat[i][4] = save_hensu[765];
				
				app.sav_tmp_dat[i][5] = save_flg[77];
				
				app.sav_tmp_dat[i][6] = save_hensu[308];
				app.sav_tmp_dat[i][7] = save_hensu[309];
				
				app.sav_tmp_dat[i][USER_KEY_BUTTON_MAX] = save_flg[140];
				
				app.sav_tmp_dat[i][65] = save_hensu[97];
				app.sav_tmp_dat[i][66] = save_hensu[89];
				
				for(j=0;j<6;j++){
					
					// Only party members 0-5 are summarized; empty slots (-1) keep just their slot
					// value.
					cp_chara = app.sav_tmp_dat[i][8 + j] = save_hensu[269 + j];
					
					if(cp_chara >= 0 && cp_chara < 6){
						
						app.sav_tmp_dat[i][KEY_DIR_2 + j] = save_hensu[738 + cp_chara];
						
						sint_set2(app,app.sav_tmp_dat[i],KEY_DIR_10 + j,89 + j,sint_get2(app,save_hensu,394 + cp_chara,1115 + cp_chara));
						
						app.sav_tmp_dat[i][KEY_DIR_18 + j] = save_hensu[410 + cp_chara];
						app.sav_tmp_dat[i][KEY_DIR_26 + j] = save_hensu[864 + cp_chara];
						
						sint_set2(app,app.sav_tmp_dat[i],KEY_DIR_SHARP + j,97 + j,
								  sint_get2(app,save_hensu,402 + cp_chara,1123 + cp_chara) + 
								  sint_get2(app,save_hensu,546 + cp_chara,1131 + cp_chara) + 
								  sint_get2(app,save_hensu,722 + cp_chara,1139 + cp_chara));
								  
						app.sav_tmp_dat[i][KEY_DIR_MAX + j] = 
							(short)(save_hensu[418 + cp_chara] +
									save_hensu[554 + cp_chara] +
									save_hensu[730 + cp_chara]);
						
						app.sav_tmp_dat[i][105 + j] = save_hensu[1037 + cp_chara];
						app.sav_tmp_dat[i][113 + j] = save_hensu[792 + cp_chara];
						
						app.sav_tmp_dat_name[i][j] = string.Empty;
						
						for(k = 0;k < 10;k++){
							
							// Each member's name takes 20 flag bytes from 1112, as ten two-byte
							// characters with the low byte first. Member 1 starts at 1132, and a
							// character of 0xffff (-1) is skipped.
							m = 1112 + cp_chara * 10 * 2;
							name_chr = (short)(save_flg[m + k * 2] & 0xff | (save_flg[m + k * 2 + 1] & 0xff) << 8);
							
							if(name_chr != -1){
								app.sav_tmp_dat_name[i][j] += name_str_tbl[name_chr];
							}
						}
					}
				}
			}
			else {
				// An empty slot shows map string KEY_DIR_25 and difficulty entry 1.
				app.sav_tmp_dat[i][0] = 0;
				app.sav_tmp_dat[i][1] = KEY_DIR_25;
				app.sav_tmp_dat[i][USER_KEY_BUTTON_MAX] = 1;
			}
		}
	}

	/// <summary>
	/// Draws save slot idx at (x, y), where sel is the slot under the cursor. While the menu is not
	/// sliding, it draws the save or load button and, for the selected slot with data, up to four
	/// party panels. It then draws the slot's title, location, quest, play time, clear marks and
	/// difficulty, or dashes for an empty slot.
	/// </summary>
	private void save_item_draw(GameLib app,int idx,int x,int y,int sel)
	{
		int b,d,e,f,g;
		int j,k,m;
		
		int str_ofx = 0;
		
		if(app.menu_pos_add_x == 0 && app.menu_pos_spd_x == 0){
			
			k = KEY_DIR_ANA_ALL;
			__setColor(app,0x949494);
			setShadowColor(app,0);
			j = 8;
			
			// The button is white and fully opaque when saving, or when loading a slot that has
			// data. Otherwise it stays grey and cannot load an empty slot.
			if(app.selSys == 0 || app.sav_tmp_dat[sel][0] != 0){
				j = 8;
				__setColor(app,0xffffff);
				k = 100;
				
				if(app.sys_save[KEY_DIR_17] != 0){
					
					if(app.sys_menu_pha == KEY_DIR_11 || app.sys_menu_pha == KEY_DIR_7){
						j = j | 0x4000;
					}
					
					__setColor(app,0xffff00);
				}
			}
			
			// The button is registered as a touch area only in these phase pairs and while genCnt
			// is 0; otherwise it is just drawn.
			if(((app.gamPha == KEY_DIR_7 || app.gamPha == KEY_DIR_SC_DN || app.gamPha == KEY_DIR_20) && 
			   app.sys_menu_pha == KEY_DIR_7 || (
			   (app.gamPha == KEY_DIR_11 || app.gamPha == KEY_DIR_SC_DN) && 
			   app.sys_menu_pha == KEY_DIR_11 || app.gamPha == KEY_DIR_2)) && app.genCnt == 0) {
				
				window_draw(app,277,y + 259,406,95,j,0,k);
				sys_key_req(KEY_DIR_4,277,y + 259,406,95,1,2);
			}
			else {
				window_draw(app,277,y + 259,406,95,j,0,k);
			}
			
			if(japan){
				if(app.selSys == 1){
					drawString_sub(app,"ロードをする",x,y + 259 + KEY_DIR_20,9);
				}
				else {
					drawString_sub(app,"セーブをする",x,y + 259 + KEY_DIR_20,9);
				}
			}
			else{
				if(app.selSys == 1){
					drawString_sub(app,"Load",x,y + 259 + KEY_DIR_20,9);
				}
				else {
					drawString_sub(app,"Save",x,y + 259 + KEY_DIR_20,9);
				}
			}
		}
		
		__setColor(app,0xffffff);
		setShadowColor(app,0);
		g = 8;
		
		if(app.menu_pos_add_x == 0 && app.menu_pos_spd_x == 0){
			
			if(idx == sel){
				
				if(app.sav_tmp_dat[sel][0] != 0){
					b = 0;
					
					// b counts the filled party slots among the first four, so the row of 240-wide
					// panels can be centred by that count.
					for(m=0;m < 4;m++){
						if(app.sav_tmp_dat[idx][8 + m] >= 0){
							b++;
						}
					}
					
					for(m=0;m < 4;m++){
						
						d = 360 - KEY_ALL_WORK_IDX * (b - 1) + m * 240;
						e = 533 + str_ofx;
						
						f = app.sav_tmp_dat[idx][8 + m];
						
						if(f >= 0){
							window_draw(app,d,e,240,107,KEY_DIR_2,2,100);
							fillRectGradationRGB(d,e,240,107,0,0,0,70,0);
							app.save_item_chr_idx = (short)m;
							ply_stat_one_draw(app,d,e,f,10,0);
							window_draw(app,d,e,240,107,1,11,100);
						}
					}
				}
			}
		}

		__setColor(app,0xf9ac01);
		setShadowColor(app,0);
		drawString_sub(app,app.menu_one_page_data[idx],x,y + KEY_DIR_23,9);
		
		if(japan){
			drawString_sub(app,"進行中のストーリー",x,y + KEY_DIR_23 + 86,9);
		}
		else {
			drawString_sub(app,"Story stage",x,y + KEY_DIR_23 + 86,9);
		}
		
		__setColor(app,0xffffff);
		setShadowColor(app,0);
		
		if(app.sav_tmp_dat[idx][0] != 0){
			
			// Map indexes from KEY_DIR_20 up also show a floor, taken from entry 66 and shown
			// 1-based.
			if(app.sav_tmp_dat[idx][1] < KEY_DIR_20){
				if(japan){
					drawString_sub(app,map_str[app.sav_tmp_dat[idx][1]],x,y + 70,g | 1);
				}
				else {
					drawString_sub(app,e_map_str[app.sav_tmp_dat[idx][1]],x,y + 70,g | 1);
				}
				
			}
			else {
				if(japan){
					drawString_sub(app,map_str[app.sav_tmp_dat[idx][1]] + get_str_large_num(app,app.sav_tmp_dat[idx][66] + 1,1) + "階層",x,y + 70,g | 1);
				}
				else {
					drawString_sub(app,e_map_str[app.sav_tmp_dat[idx][1]] + get_str_large_num(app,app.sav_tmp_dat[idx][66] + 1,1) + " floor",x,y + 70,g | 1);
				}
			}
			
			__setColor(app,0xffffff);
			
			// Masking with 0xffff keeps a negative short from spreading its sign when 7 and 6 are
			// joined into one number.
			draw_kazu_str_sub(app,(app.sav_tmp_dat[idx][7] & 0xffff) << KEY_DIR_2 | app.sav_tmp_dat[idx][6] & 0xffff,1,x - 480 + 903 - 2,y + 281 + 1,1,8,KEY_DIR_2);
			draw_ptn(app,96,x - 480 + 924,y + 281);
			
			__setColor(app,0xffffff);
			
			// The quest number is stored 0-based and shown 1-based; it is drawn only when it is
			// not negative.
			if(app.sav_tmp_dat[idx][4] >= 0){
				if(japan){
					drawString_sub(app,"ＮＯ．" + get_str_large_num(app,app.sav_tmp_dat[idx][4] + 1,1),x,y + 70 + 86,9);
					drawString_sub(app,get_pname_chg(app,quest_name_tbl[app.sav_tmp_dat[idx][4]]),x,y + 70 + 86 + KEY_DIR_20,9);
				}
				else {
					drawString_sub(app,"No. " + get_str_large_num(app,app.sav_tmp_dat[idx][4] + 1,1),x,y + 70 + 86,9);
					drawString_sub(app,get_pname_chg(app,e_quest_name_tbl[app.sav_tmp_dat[idx][4]]),x,y + 70 + 86 + KEY_DIR_20,9);
				}
			}
			
			time_draw(app,x - 480 + 903 - 6,y + 331 - 3,app.sav_tmp_dat[idx][2],app.sav_tmp_dat[idx][3] >> 8 & 0xff,app.sav_tmp_dat[idx][3] & 0xff);
			
			__setColor(app,0xffb000);
			
			// Bit 4 (variable 90 = 2) draws two diamonds, and bit 2 alone draws one; slots from 3
			// up sit further left.
			if((app.sav_tmp_dat[idx][0] & 6) != 0){
				if((app.sav_tmp_dat[idx][0] & 4) != 0){
					if(idx < 3){
						drawString_sub(app,"◆◆",x - 100 - KEY_DIR_SC_UP,y + KEY_DIR_23,g);
					}
					else {
						drawString_sub(app,"◆◆",x - 160 - KEY_DIR_SC_UP,y + KEY_DIR_23,g);
					}
				}
				else if(idx < 3){
					drawString_sub(app,"◆",x - 100,y + KEY_DIR_23,g);
				}
				else {
					drawString_sub(app,"◆",x - 160,y + KEY_DIR_23,g);
				}
			}
			
			// opt_dat_idx_nor[1] is 3, the difficulty option, so the slot's difficulty value
			// selects that option's text.
			d = opt_dat_idx_nor[1];
			setFont(0,KEY_DIR_10);
			
			if(japan){
				drawString_sub(app,"難易度：",x - 480 + KEY_DIR_15,y + 331,g);
				__setColor(app,0xffffff);
				drawString_sub(app,opt_dat_str[d][app.sav_tmp_dat[idx][USER_KEY_BUTTON_MAX]],x - 480 + KEY_DIR_15 + get_str_width("難易度："),y + 331,g);
			}
			else {
				drawString_sub(app,"Difficulty: ",x - 480 + KEY_DIR_15,y + 331,g);
				__setColor(app,0xffffff);
				drawString_sub(app,e_opt_dat_str[d][app.sav_tmp_dat[idx][USER_KEY_BUTTON_MAX]],x - 480 + KEY_DIR_15 + get_str_width("Difficulty: "),y + 331,g);
			}
		}
		else {
			if(japan){
				drawString_sub(app,map_str[app.sav_tmp_dat[idx][1]],x,y + 70,g | 1);
			}
			else {
				drawString_sub(app,e_map_str[app.sav_tmp_dat[idx][1]],x,y + 70,g | 1);
			}
			
			if(japan){
				drawString_sub(app,"－－－－－－－－－－",x,y + 70 + 86,9);
			}
			else {
				drawString_sub(app,"----------",x,y + 70 + 86,9);
			}
			
			// -1 for all three fields makes time_draw show an empty time.
			time_draw(app,x - 480 + 903,y + 331,-1,-1,-1);
		}
		
		draw_ptn(app,84,x - 480 + 920,y + 457 - 11 - 133);
	}

	/// <summary>
	/// Readies variables for a save after the game is cleared. If the snapshot from load_set has 90
	/// = 99, that snapshot replaces the live data. Each party member's 394 and 410 values are then
	/// refilled, and only bit 0x4000 of 864 is kept. Finally the map and clear mark are set,
	/// depending on whether variable KEY_DIR_9 has reached 194.
	/// </summary>
	private void clear_save_make(GameLib app)
	{
		int i,idx;
		if(app.mem_hensu[90] == 99){
			for(i=0;i<2000;i++){
				app.scr_flg[i] = app.mem_flg[i];
			}
			for(i=0;i<4000;i++){
				app.scr_hensu[i] = app.mem_hensu[i];
			}
		}
		for(i=0;i<6;i++){
			idx = app.scr_hensu[269 + i];
			if(idx >= 0){
				sint_set2(app,app.scr_hensu,394 + idx,1115 + idx,chr_para_get(app,idx,8));
				app.scr_hensu[410 + idx] = (short)(
					app.scr_hensu[418 + idx] + app.scr_hensu[554 + idx] + app.scr_hensu[730 + idx]
				);
				app.scr_hensu[864 + idx] &= 0x4000;
			}
		}
		mon_zukan_set(app,3,1);
		app.scr_flg[60] = 1;
		app.scr_hensu[88] = 99;
		
		// At 194 or more, the save is sent to map KEY_DIR_16 with clear mark 2 (two diamonds);
		// otherwise it goes to map KEY_DIR_15 with mark 1.
		if(app.scr_hensu[KEY_DIR_9] >= 194){
			app.scr_hensu[294] = 0xb40;
			app.scr_hensu[295] = 0x474;
			app.scr_hensu[1110] = 3;
			app.scr_hensu[299] = KEY_DIR_16;
			app.scr_hensu[260] = KEY_DIR_16;
			app.scr_hensu[300] = 0;
			app.scr_hensu[90] = 2;
			app.scr_hensu[KEY_DIR_MAX] = 1;
			app.scr_flg[134] = 0;
		}
		else {
			app.scr_hensu[294] = 900;
			app.scr_hensu[295] = 960;
			app.scr_hensu[1110] = 1;
			app.scr_hensu[299] = KEY_DIR_15;
			app.scr_hensu[260] = KEY_DIR_15;
			app.scr_hensu[300] = 0;
			app.scr_hensu[90] = 1;
			app.scr_hensu[KEY_DIR_MAX] = 1;
			app.scr_flg[134] = 0;
		}
	}

	/// <summary>
	/// Acts on the request code in variable 6 and does nothing while efe_wait_pha is 1. Code 8 is
	/// turned into 3 and handled on a later call. Any other nonzero code clears the soft keys,
	/// blanks the screen, frees images, and switches the game phase for that code.
	/// </summary>
	private void game_end_chk(GameLib app)
	{
		if(app.efe_wait_pha == 1) return;
		
		if(app.scr_hensu[6] == 8){
			app.scr_hensu[6] = 3;
		}
		else if(app.scr_hensu[6] != 0){
			_setSoftLabel(app,1,"");
			app.sftKeyChg2 = -1;
			app.sftKeyNum2 = 0;
			_setSoftLabel(app,0,"");
			app.sftKeyChg = -1;
			app.sftKeyNum = 0;
			
			// Sound channel 0 is never stopped for code 6, and codes 10 and KEY_DIR_SC_UP also
			// keep it playing when the phase is KEY_DIR_SC_DN.
			if(app.gamPha != KEY_DIR_SC_DN || (app.scr_hensu[6] != 10 && app.scr_hensu[6] != 6 && app.scr_hensu[6] != KEY_DIR_SC_UP)){
				if(app.scr_hensu[6] != 6){
					snd_stop(app,0);
				}
			}
			
			// The blanking colour is white when flag 101 is 2, and black otherwise.
			if(app.scr_flg[101] == 2){
				__setColor(app,0xffffff);
			}
			else {
				__setColor(app,0);
			}
			
			_fillRect(0,0,960,640);
			ctl_img_free(app);
			
			if(app.gamPha == KEY_DIR_SC_DN && app.scr_hensu[6] != 6){
				app.fldNum = -1;
				app.plaNum = -1;
				app.scr_flg[KEY_DIR_1] = 0;
			}
			
			if(app.scr_hensu[6] == 7){
				app.gamPha = KEY_DIR_30;
				app.sftKeyChg = KEY_DIR_4;
				app.sftKeyChg2 = 0;
				shared_data.sys_window_flg |= KEY_DIR_18;
			}
			else if(app.scr_hensu[6] == 10){
				app.gamPha = KEY_DIR_29;
				app.proPha = 0;
				app.pro_mode = 0;
				shared_data.key_spr_not_draw = 1;
			}
			else if(app.scr_hensu[6] == KEY_DIR_SC_UP){
				app.gamPha = KEY_DIR_29;
				app.proPha = 0;
				app.pro_mode = 1;
				shared_data.key_spr_not_draw = 1;
			}
			else if(app.scr_hensu[6] == 1){
				app.gamPha = 5;
			}
			else if(app.scr_hensu[6] == 2){
				GSYS.route_ctrl_init(1);
				zoom_tx = zoom_ty = -1;
				app.worpWalk = 4;
				app.gamPha = 11;
			}
			else if(app.scr_hensu[6] == 6){
				// worpMap packs the sub-map in bits 0-1 and the map in bits 2-7. For example, 41
				// gives mw 1 and mx 10.
				short mw = (short)(app.worpMap & 3);
				short mx = (short)(app.worpMap >> 2 & 63);
				worp_char_make_set(app);
				GSYS.route_ctrl_init(1);
				zoom_tx = zoom_ty = -1;
				
				// A warp within the current map, with no reload requested, skips reloading and
				// only resets the scene.
				if(app.scr_hensu[299] == mx && app.scr_hensu[300] == mw && app.map_reload_flg == 0){
					app.gamPha = KEY_DIR_SC_UP;
					app.niku_reset_cancel_flg = 1;
					coroutine_make_flg = 2;
				}
				else {
					if(app.scr_hensu[299] == KEY_DIR_17){
						set_map_pos(app,mx);
					}
					app.scr_flg[KEY_DIR_1] = 0;
					app.scr_hensu[299] = mx;
					app.scr_hensu[300] = mw;
					app.gamPha = 11;
					app.map_reload_flg = 0;
					
					if(app.worp_name_bk != -1){
						app.scr_hensu[260] = app.worp_name_bk;
						
						// The name copy reaches 1114 only for indexes from 3 up to KEY_DIR_1.
						if(app.scr_hensu[260] <= KEY_DIR_1 && app.scr_hensu[260] > 2){
							app.scr_hensu[1114] = app.scr_hensu[260];
						}
					}
					if(app.worp_bit_bk > 0){
						app.scr_hensu[268] = app.worp_bit_bk;
						
						// Records the warp's bit in variable 268 and sets it in the bit table at
						// 312 if it is not set yet.
						if(sint_bit_get(app,app.scr_hensu,312,3,app.worp_bit_bk) == 0){
							sint_bit_set(app,app.scr_hensu,312,3,app.worp_bit_bk,1);
						}
					}
				}
				
				// The warp backups are cleared on both paths, so they apply to one warp only.
				app.worp_name_bk = -1;
				app.worp_bit_bk = -1;
				app.scr_flg[59] = 0;
				app.scr_flg[KEY_DIR_MAX] = 0;
				app.worpWalk = 4;
			}
			else {
				app.not_flip_cnt = 0;
			}
			
		}
	}
}
