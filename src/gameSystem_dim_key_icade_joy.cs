/*
 * Turns stick, digital button and on-screen icon-button input into the bitmask fields of
 * gameLibWork, and drives a cursor over a grid of on-screen buttons. icade_key_ctrl first rebuilds
 * check_key_dim_tbl from the positions in sys_button_key (check_dim_key_get), then
 * dim_key_move_ctrl reads input, builds the direction bits 1, 8, 64 and 128, presses the button
 * under the cursor through sys_key_chk and moves the cursor with dim_key_csr_move. Per-button
 * actions come from save slots 102-108 through icade_joy_data_work_set, icade_joy_tbl and
 * icade_joy_data_get. dim_key_flg and tag_typ_flg are cleared at the end of each
 * dim_key_move_ctrl, so sys_key_req_num_tag must set them again before the next call.
 */
using UnityEngine;

public partial class gameSystem : MonoBehaviour
{
	public bool code_escape_on;
	public bool code_menu_on;
	public bool l_code_escape_on;
	/// <summary>
	/// Buttons that icade_joy_data_get reads; an unselected button yields no bits.
	/// </summary>
	public bool[] icade_button_selected = new bool[12];
	public int battle_auto_trg;
	public int battle_auto_wait;
	public int battle_semi_auto_trg;
	public int battle_waza_trg;
	public int check_dim_key_csr_num;
	public int check_dim_key_csr_num_chg_wait;
	public int check_dim_key_csr_x;
	public int check_dim_key_csr_y;
	public int check_key_dim_min_idx;
	public int check_key_dim_min_y;
	public int check_key_dim_x;
	public int check_key_dim_x_max;
	public int check_key_dim_y;
	public int check_key_dim_y_max;
	public int dim_key_flg;
	public int icade_btn_num;
	/// <summary>
	/// Set to 99999 when a dim_key_move_ctrl call produced any output; sys_key_chk and the
	/// cursor-reset path send codes to gl only while it is above 0.
	/// </summary>
	public int icade_btn_on_cnt;
	public int icade_cur_loop_typ;
	public int icade_cur_snd_ok;
	public int icade_not_flip_flg;
	public int icade_page_over;
	public int icade_page_over_x;
	public int icade_page_over_y;
	public int ios_btag_scut_flg2;
	public int ios_btag_scut_flg;
	public int ios_save_scut_flg;
	/// <summary>
	/// Calls left during which back and menu events are dropped; set to 2 after each such event.
	/// </summary>
	public int menu_ok_wait;
	public int not_game_pad_time;
	public int sys_key_flg;
	public int sys_key_wait;
	public int sys_menu_csr_add_x;
	public int sys_menu_csr_add_y;
	public int sys_menu_csr_select;
	public int sys_menu_csr_select_idx;
	/// <summary>
	/// Key-repeat timer for cursor steps; 0 right after a press, incremented once per
	/// dim_key_move_ctrl.
	/// </summary>
	public int sys_move_key_timer;
	public int tag_typ_flg;
	public int zoom_down_flg;
	public int zoom_up_flg;
	/// <summary>
	/// Cursor grid indexed [column][row], at most 10 columns; each cell holds a row of
	/// sys_button_key or -1 for an empty cell.
	/// </summary>
	public int[][] check_key_dim_tbl = new int[10][];
	public long global_joy;
	public long global_trg;
	public long icade_joy_mem;
	public long map_trb_button_ret;
	public long new_gpad_key;
	public long old_gpad_key;
	public long real_ana_key;
	public long real_ana_key_old;
	public long real_ana_key_trg;
	public long reset_gpad_key;
	public long st_select_key;
	public long trb_button_ret;
	public long zoom_up_down_flg_old;
	// Joy bits by data row: rows 0-3 the directions of buttons 0-3, rows 4-10 the actions of save slots
	// 102-108 (select, back (-2), menu (-3); then the on-screen buttons a screen asks for, by request type).
	public long[][] icade_joy_tbl = {
		new long[] {1L}, new long[] {64L}, new long[] {8L}, new long[] {128L},
		new long[] {1024L}, new long[] {-2L}, new long[] {-3L},
		new long[] {1L << 9, 0L}, new long[] {1L << 16, 1L << 20}, new long[] {0L, 0L}, new long[] {0L, 1L << 27} };
	/// <summary>
	/// Per-button action request stored as request type plus 1, so 0 means none.
	/// </summary>
	public sbyte[] icade_joy_act = new sbyte[12];
	/// <summary>
	/// Nonzero when a button's joy bits depend on a request in icade_joy_act rather than on column
	/// 0 of its data row.
	/// </summary>
	public sbyte[] icade_joy_act_chk = new sbyte[12];
	/// <summary>
	/// Row of icade_joy_tbl used by each button.
	/// </summary>
	public sbyte[] icade_joy_data_idx = new sbyte[12];
	/// <summary>
	/// Called by icade_key_ctrl after the grid is rebuilt. Clears the per-call outputs, turns the
	/// stick or buttons 0-3 into direction bits, sends trigger bits for a pending press or a cursor
	/// reset, merges held bits into gl.joy and gl.joyAdd, moves the cursor, then resets the tag
	/// flags for the next call.
	/// </summary>
	void dim_key_move_ctrl()
	{
		int nrm, keyIdx;
		long l;
		long gpad_key = 0L;
		long gpad_trg = 0L;
		int getAnaKey = 0;
		long gpad_sho_trg = 0L;
		int icade_start_btn = 0;

		if(menu_ok_wait>0){
			menu_ok_wait--;
		}
		if(sys_key_clr_time>0){
			sys_key_clr_time--;
		}
		l_code_escape_on = false;
		bool l_code_menu_on = false;
		code_escape_on = false;
		code_menu_on = false;
		int kakin_key_off = 0;

		// ゲームロジック
		gameSystem.GameLib gl=gameLibWork;

		// アナログ入力をデジタル入力に変化させる為の情報をクリアする
		real_ana_key_old = real_ana_key;
		real_ana_key = 0L;

		nrm = dim_key_flg;
		// デジタル入力化でキーのトリガー関連情報を初期化
		trb_button_ret = 0L;
		map_trb_button_ret = 0L;

		// ICADEコントローラー（データ変更用）
		icade_opt_chg_btn = -1;

		icade_page_over = 0;
		icade_joy_mem = 0L;
		int mat = 0;

		// アナログ入力取得
		if(gl.kakin_save_flg!=0){
			getAnaKey = 1;
		}
		int getch = 0;
		float ah;
		float aa;
		int ady = getch;
		int adx = getch;
		int sy = getch;
		int sx = getch;
		ah = 0.0f;
		aa = 0.0f;
		if(getAnaKey == 0 && ah==0.0f && aa==0.0f){
			// アナログ入力情報取得
			ah = get_ana_key_x() * 1000.0f;
			aa = get_ana_key_y() * 1000.0f;
			if (not_game_pad_time > 0) {
				ah = 0.0f;
				aa = 0.0f;
			}
			sx = adx = (int)ah;
			sy = ady = (int)aa;
			if(adx<0)adx*=-1;
			if(ady<0)ady*=-1;
			if(adx<100 && ady<100){
				ah = aa = 0.0f;
			}
		}
		if(ah!=0.0f || aa!=0.0f){
			if(adx >= 100 || ady >= 100){
				mat = 1;
				// Axes are shifted so -1000 maps to 0 and 1000 to 200 around the centre (100,100);
				// search_deg4096 gives an angle on a 4096-step circle, which is mirrored, rotated
				// by SYS_KEY_BUTTON_OFF and wrapped into 0..4095.
				int adeg = search_deg4096(100,100,(sx+1000)/10,(sy+1000)/10);
				adeg = 4096 - adeg;
				adeg += SYS_KEY_BUTTON_OFF;
				// Eight sectors alternate between 607 steps for one direction bit and 417 for a
				// pair; 4 x 607 + 4 x 417 = 4096 fills the circle. Example: adeg 700 falls in
				// 607..1023 and gives 72 = 64|8.
				int d = 417;
				int d2 = 607;
				while(adeg<0){
					adeg+=4096;
				}
				while(adeg>=4096){
					adeg-=4096;
				}
				if(adeg < d2){
					real_ana_key |= 64L;
				}else if(adeg < d2+d){
					real_ana_key |= 72L;
				}else if(adeg < d2+d+d2){
					real_ana_key |= 8L;
				}else if(adeg < d2+d+d2+d){
					real_ana_key |= 136L;
				}else if(adeg < d2+d+d2+d+d2){
					real_ana_key |= 128L;
				}else if(adeg < d2+d+d2+d+d2+d){
					real_ana_key |= 129L;
				}else if(adeg < d2+d+d2+d+d2+d+d2){
					real_ana_key |= 1L;
				}else{
					real_ana_key |= 65L;
				}
			}
		}
		// Buttons 0-3 are read only when the stick gave no direction, so the stick wins when both
		// are used.
		if(mat == 0){
			// デジタルキー取得
			if(Input_GetButton(0) || Input_GetButtonDown(0)){
				real_ana_key |= 1L;
			}
			if(Input_GetButton(1) || Input_GetButtonDown(1)){
				real_ana_key |= 8L;
			}
			if(Input_GetButton(2) || Input_GetButtonDown(2)){
				real_ana_key |= 64L;
			}
			if(Input_GetButton(3) || Input_GetButtonDown(3)){
				real_ana_key |= 128L;
			}
			if(Input_GetButton(4)){
				icade_start_btn = 1;
			}
		}

		// ＴＲＩＧキー設定
		real_ana_key_trg = real_ana_key & ~real_ana_key_old;
chk_real_ana_key_trg = real_ana_key_trg;
chk_real_ana_key = real_ana_key;
chk_real_ana_key_old = real_ana_key_old;

		// オートモードの入力監視用
		if(battle_auto_wait>0){
			battle_auto_wait--;
		}
		if(battle_auto_trg>0){
			battle_auto_trg--;
		}
		if(battle_semi_auto_trg>0){
			battle_semi_auto_trg--;
		}
		if(battle_waza_trg>0){
			battle_waza_trg--;
		}

		// アビリティ名称キー入力チェック
		if((tag_typ_flg&(1<<12))!=0 && (sys_key_flg==1 && icade_btn_num>=4)){
			keyIdx = check_key_dim_tbl[check_dim_key_csr_x][check_dim_key_csr_y];
			if(keyIdx != -1){
				int key_chg_idx = (int)sys_button_key[keyIdx,KEY_DIR_SC_DN];
				if(key_chg_idx == KEY_DIR_SC_UP){
					int key_chg_num = (int)sys_button_key[keyIdx,KEY_DIR_SC_UP];
					icade_opt_chg_num = key_chg_num;
					icade_opt_chg_btn = icade_btn_num;
					sys_key_flg = 0;
				}
			}
		}

		// アイコンメニューの項目カーソルがリセットされた
		if(sys_menu_csr_select==1){
			sys_key_clr_time = 2;
			sys_key_flg = 0;
			sys_menu_csr_select = 2;
			if(nrm!=0){
				sys_menu_csr_select_idx = keyIdx = check_key_dim_tbl[check_dim_key_csr_x][check_dim_key_csr_y];
				sys_key_chk((int)sys_button_key[keyIdx,0],(int)sys_button_key[keyIdx,1],1);
			}else{
				long icode_get_joy = icade_joy_data_get(icade_btn_num);
				if(icade_btn_on_cnt>0){
					gl.joyTrg |= icode_get_joy;
					gl.joyNowTrg |= icode_get_joy;
				}
				icade_joy_mem|=icode_get_joy;
			}
			sys_menu_csr_add_x = sys_menu_csr_add_y = 0;
		}else if(sys_menu_csr_select<0){
			sys_key_flg = 0;
			sys_menu_csr_select = 0;
			if(nrm!=0){
				sys_key_chk((int)sys_button_key[sys_menu_csr_select_idx,0],(int)sys_button_key[sys_menu_csr_select_idx,1],2);
			}
			sys_menu_csr_add_x = sys_menu_csr_add_y = 0;
		}

		// ゲームパッド
		reset_gpad_key = 0L;
		old_gpad_key = new_gpad_key;
		ios_save_scut_flg = 0;
		ios_btag_scut_flg = 0;
		ios_btag_scut_flg2 = 0;
		// gpad_sho_trg keeps the pad bits minus the direction bits, since -202 is ~201 and 201 =
		// 1|8|64|128.
		global_joy = gpad_sho_trg = gpad_key;
		gpad_sho_trg &= -202L;
		// & binds tighter than ^, so gpad_trg is new & ~old (just pressed) and reset_gpad_key is
		// ~(old & ~new), a mask with 0 only where a bit was held last call and is gone now; it
		// drops released bits from gl.joy below.
		global_trg = gpad_trg = (old_gpad_key & gpad_key ^ -1L) & gpad_key;
		reset_gpad_key = old_gpad_key & (gpad_sho_trg ^ -1L) ^ -1L;
		new_gpad_key = gpad_sho_trg;

		if((gpad_key & _KEY_DIR_SELECT)==0){
			// A pending press (sys_key_flg 1, moved to 2 so it fires once) or a new pad trigger
			// sends this call's trigger bits and restarts the repeat timer.
			if (l_code_menu_on || l_code_escape_on || gpad_trg != 0L || sys_key_flg == 1) {
				sys_move_key_timer = 0;
				if (sys_key_flg == 1) {
					sys_key_flg = 2;
				}
				l = icade_joy_data_get(icade_btn_num) | gpad_trg;
				// Tag bits 13-16 withhold the direction bits 64, 128, 8 and 1 (-65 is ~64, -129
				// ~128, -9 ~8, -2 ~1); dim_key_csr_move gives the same bits back only when the
				// cursor wraps past a grid edge.
				if((tag_typ_flg & (1<<13))!=0){
					l &= -65L;
				}
				if((tag_typ_flg & (1<<14))!=0){
					l &= -129L;
				}
				if((tag_typ_flg & (1<<15))!=0){
					l &= -9L;
				}
				if((tag_typ_flg & (1<<16))!=0){
					l &= -2L;
				}
				gl.joyTrg |= l;
				gl.joyAddTrg |= l;
				gl.joyNowTrg |= l;

				icade_joy_mem|=l;
				btntrg_tag_typ_set();
				// icade_joy_data_get raises the escape and menu flags for table entries -2 and -3;
				// after one fired, menu_ok_wait drops them on the next call.
				if(menu_ok_wait>0){
					l_code_escape_on = code_escape_on = false;
					l_code_menu_on = code_menu_on = false;
				}
				if(l_code_escape_on || code_escape_on){
					menu_ok_wait = 2;
					onKeyEventBack(1);
				}
				if(l_code_menu_on || code_menu_on){
					menu_ok_wait = 2;
					onKeyEventMenu();
				}
			}
		}

		// Held bits: every selected button (a number of KEY_DIR_SC_UP or more selects all), the
		// buttons tagged 7-10 for directions and the pad bits, minus anything released since last
		// call.
		l = icade_joy_data_get(KEY_DIR_SC_UP) | dim_key_tag_dir_btn_get((1<<7)|(1<<8)|(1<<9)|(1<<10)) | gpad_sho_trg;
		l &= reset_gpad_key;
		// After a trb_button_ret or while zoom_up_down_flg_old is nonzero the direction bits are
		// dropped; zoom_up_down_flg_old is then set to 1, so the suppression also covers the next
		// call.
		if(trb_button_ret!=0L || kakin_key_off != 0 || zoom_up_down_flg_old != 0L){
			l &= -65L;
			l &= -129L;
			l &= -9L;
			l &= -2L;
			reset_gpad_key |= DEF_KEY_MOVE;
		}
		if(zoom_up_down_flg_old > 0L){
			zoom_up_down_flg_old--;
		}
		if(kakin_key_off != 0){
			zoom_up_down_flg_old = 2L;
		}else{
			if(trb_button_ret!=0L){
				if(zoom_up_down_flg_old == 0L){
					zoom_up_down_flg_old = 1L;
				}
			}
		}
		if((tag_typ_flg & (1<<13))!=0){
			l &= -65L;
		}
		if((tag_typ_flg & (1<<14))!=0){
			l &= -129L;
		}
		if((tag_typ_flg & (1<<15))!=0){
			l &= -9L;
		}
		if((tag_typ_flg & (1<<16))!=0){
			l &= -2L;
		}
		gl.joy &= reset_gpad_key;
		gl.joyAdd &= reset_gpad_key;
		gl.joy |= l;
		gl.joyAdd |= l;
		icade_joy_mem|=l;

		// The cursor steps on the call after a press (timer 0); if still held it steps again 8
		// calls later and then every 4, since the timer restarts at 4 and rises once per call.
		// Repeats reuse the step saved at the press.
		if (sys_key_flg != 0) {
			// アイコンメニュー表示中
			if (sys_move_key_timer == 0 || sys_move_key_timer >=8) {
				// 押しっぱ状態
				if (sys_move_key_timer >=8) {
					// 押しっぱ状態の動きは遅くする
					sys_move_key_timer = 4;
					sys_menu_csr_add_x = sys_menu_csr_add_x_old;
					sys_menu_csr_add_y = sys_menu_csr_add_y_old;
					btntrg_tag_typ_set();
				}else{
					sys_menu_csr_add_x_old = sys_menu_csr_add_x;
					sys_menu_csr_add_y_old = sys_menu_csr_add_y;
				}
				// タグ'MENU'内でのカーソル移動
				dim_key_csr_move(sys_menu_csr_add_x,sys_menu_csr_add_y);
				sys_menu_csr_add_x = sys_menu_csr_add_y = 0;
			}
		}
		if(sys_key_flg == 3){
			sys_key_flg = 0;
		}
		if(sys_key_flg == 0 && 0<sys_key_wait){
			sys_key_wait--;
		}
		sys_move_key_timer++;

		// These flags and icade_joy_act last for one call only; sys_key_req_num_tag and
		// icase_joy_act_req_set must set them again.
		dim_key_flg = 0;
		tag_typ_flg = 0;
		icade_cur_snd_ok = 1;
		icade_cur_loop_typ = 0;
		icase_joy_act_clr();
		// 99999 is never counted down here; only lower values set elsewhere run out.
		if(icade_joy_mem!=0L){
			icade_btn_on_cnt = 99999;
		}else{
			if(icade_btn_on_cnt>0 && icade_btn_on_cnt!=99999){
				icade_btn_on_cnt--;
			}
		}
		// During a zoom the direction bits (~201) are removed from every output.
		if(zoom_down_flg!=0||zoom_up_flg!=0){
			global_trg &= -202L;
			global_joy &= -202L;
			global_trg &= -202L;
			gl.joy &= -202L;
			gl.joyAdd &= -202L;
			gl.joyTrg &= -202L;
			gl.joyAddTrg &= -202L;
			icade_joy_mem &= -202L;
		}
		// ローリングリストのPgUp,PgDnキー
		gl.joyCntPad = 0L;
		gl.joyPad = 0L;
		if(gl.joyCntPadCnt>0L){
			gl.joyCntPadCnt--;
		}

		// While Start (button 4) is held gl.joyPad holds _KEY_DIR_SELECT and gl.joyCntPad pulses
		// it at once, after 6 calls, then every 5, because joyCntPadCnt starts at 10, falls by 1
		// per call and gets 5 added when under 5.
		if(icade_start_btn != 0){
			if(gl.joyCntPadCnt == 0L){
				gl.joyCntPad = _KEY_DIR_SELECT;
				gl.joyCntPadCnt = 10L;
			}else{
				if(gl.joyCntPadCnt<5L){
					gl.joyCntPadCnt+=5L;
					gl.joyCntPad = _KEY_DIR_SELECT;
				}
			}
			gl.joyPad = _KEY_DIR_SELECT;
		}
		st_select_key = 0L;
	}

	/// <summary>
	/// Turns the pending cursor step into n: x&lt;0 gives 3, x&gt;0 gives 1, else y&lt;0 gives 0
	/// and y&gt;0 gives 2. With tag bit 11 n goes to icade_btn_num_trg; when n matches tag bit 7,
	/// SYS_KEY_BUTTON_OFF, SYS_KEY_BUTTON_MOVE_END or SYS_KEY_BUTTON_ON (n 0, 2, 3, 1), the button
	/// tagged for that direction is triggered.
	/// </summary>
	void btntrg_tag_typ_set()
	{
		long lDataTmp;
		int n;
		// ゲームロジック
		gameSystem.GameLib gl=gameLibWork;
		n = -1;
		if(sys_menu_csr_add_x < 0){
			n = 3;
		}else if(sys_menu_csr_add_x > 0){
			n = 1;
		}else if(sys_menu_csr_add_y < 0){
			n = 0;
		}else if(sys_menu_csr_add_y > 0){
			n = 2;
		}
		if((tag_typ_flg & (1<<11))!=0){
			if(n==3 || n==1 || n==0 || n==2){
				icade_btn_num_trg = n;
			}
		}
		if((tag_typ_flg & (1<<7))!=0 && n==0){
			lDataTmp = dim_key_tag_dir_btn_get((1<<7));
			gl.joyTrg |= lDataTmp;
			gl.joyAddTrg |= lDataTmp;
			gl.joyNowTrg |= lDataTmp;
			icade_joy_mem|=lDataTmp;
		}else if((tag_typ_flg & SYS_KEY_BUTTON_OFF)!=0 && n==2){
			lDataTmp = dim_key_tag_dir_btn_get(SYS_KEY_BUTTON_OFF);
			gl.joyTrg |= lDataTmp;
			gl.joyAddTrg |= lDataTmp;
			gl.joyNowTrg |= lDataTmp;
			icade_joy_mem|=lDataTmp;
		}
		if((tag_typ_flg & SYS_KEY_BUTTON_MOVE_END)!=0 && n==3){
			lDataTmp = dim_key_tag_dir_btn_get(SYS_KEY_BUTTON_MOVE_END);
			gl.joyTrg |= lDataTmp;
			gl.joyAddTrg |= lDataTmp;
			gl.joyNowTrg |= lDataTmp;
			icade_joy_mem|=lDataTmp;
		}else if((tag_typ_flg & SYS_KEY_BUTTON_ON)!=0 && n==1){
			lDataTmp = dim_key_tag_dir_btn_get(SYS_KEY_BUTTON_ON);
			gl.joyTrg |= lDataTmp;
			gl.joyAddTrg |= lDataTmp;
			gl.joyNowTrg |= lDataTmp;
			icade_joy_mem|=lDataTmp;
		}
	}

	// アイコンメニュー内でのカーソル動かし処理
	void dim_key_csr_move(int addx,int addy)
	{
		// Does nothing until check_dim_key_get has built at least one row or when the step is
		// zero.
		if(0<check_key_dim_y){
			if(addx!=0||addy!=0){
				int mx,my;
				int chgx=0,chgy=0;
				mx = check_dim_key_csr_x;
				my = check_dim_key_csr_y;

				// カーソル X, Y 座標
				check_dim_key_csr_x += addx;
				check_dim_key_csr_y += addy;

				// Y座標をループ処理で調整
				while(check_dim_key_csr_y<0){
					check_dim_key_csr_y += check_key_dim_y;
				}
				while(check_dim_key_csr_y>=check_key_dim_y){
					check_dim_key_csr_y = 0;
				}

				// X座標調整
				while(check_dim_key_csr_x<0){
					check_dim_key_csr_x += 10;
				}
				while(check_dim_key_csr_x>=10){
					check_dim_key_csr_x = 0;
				}

				chgx = chgy = 0;

				// An empty cell is resolved by stepping: forward in x wraps to column 0 (chgx 1),
				// back in x steps left (chgx -1), and a vertical move with icade_cur_loop_typ 0
				// slides left to the last filled cell of a shorter row; with icade_cur_loop_typ 1
				// y steps too. Example: row 0 fills cells 0-2, the cursor at 2 moves right to 3,
				// empty, so x becomes 0 and chgx 1.
				while(0<=check_dim_key_csr_x && 0<=check_dim_key_csr_y ){
					if(check_key_dim_tbl[check_dim_key_csr_x][check_dim_key_csr_y] != -1){
						// タグが有った場合
						break;
					}else{
						// 移動方向に対して横方向へ対応をするか
						if(addx>0){
							check_dim_key_csr_x = 0;
							chgx = 1;
						}else if(addx<0){
							check_dim_key_csr_x--;
							chgx = -1;
						}else{
							if(icade_cur_loop_typ==0){
								check_dim_key_csr_x--;
								chgx = -1;
							}
						}
						// 移動方向に対して縦方向へ対応をするか
						if(icade_cur_loop_typ==1){
							if(addy>0){
								if(check_dim_key_csr_y==0 && addx==0){
									check_dim_key_csr_x--;
								}
								check_dim_key_csr_y = 0;
								chgy = 1;
							}else if(addy<0){
								check_dim_key_csr_y--;
								chgy = -1;
							}
						}
					}
				}
				if(check_dim_key_csr_x<0){
					check_dim_key_csr_x=0;
				}
				if(check_dim_key_csr_y<0){
					check_dim_key_csr_y=0;
				}
// A wrap with the matching tag bit 13-16 sends the withheld direction bit as a trigger, records
// the landing cell in icade_page_over and mutes the cursor sound.
int cskw = icade_cur_snd_ok;
				if(chgx!=0||chgy!=0){
					// ページ送りの入力が発生するかをチェック
					gameSystem.GameLib gl=gameLibWork;
					long btn = 0L;
					if(chgx>0 && (tag_typ_flg&(1<<13))!=0){
						btn |= 64L;
					}else if(chgx<0 && (tag_typ_flg&(1<<14))!=0){
						btn |= 128L;
					}
					if(chgy>0 && (tag_typ_flg&(1<<15))!=0){
						btn |= 8L;
					}else if(chgy<0 && (tag_typ_flg&(1<<16))!=0){
						btn |= 1L;
					}
					if(btn != 0L){
						gl.joyTrg |= btn;
						gl.joyAddTrg |= btn;
						gl.joyNowTrg |= btn;
						icade_joy_mem|=btn;
						icade_page_over = 1;
						icade_page_over_x = check_dim_key_csr_x;
						icade_page_over_y = check_dim_key_csr_y;
						cskw = 0;
					}
				}
				if(mx!=check_dim_key_csr_x || my!=check_dim_key_csr_y){
					if(dim_key_flg!=0){
						icade_csr_move_num_set(check_dim_key_csr_x,check_dim_key_csr_y,cskw);
					}
				}
			}
		}
	}

	// エディットタグデータ構造体を初期化
	void check_dim_key_get()
	{
		// Pulls buttons in reading order from chk_dim_near_idx, each into the next column; when a
		// button's y/4 exceeds the previous one's, the rest of the row is filled with -1 and a new
		// row starts. Example: y/4 of 2, 2, 5 gives row 0 = {a, b, -1...} and row 1 = {c, -1...}.
		int i,j,indexnum;
		int finish=0;
		check_key_dim_min_idx=-1;
		check_key_dim_x=check_key_dim_y=0;
		check_key_dim_x_max=check_key_dim_y_max=0;
		while(finish==0){
			indexnum = chk_dim_near_idx(check_key_dim_min_idx);
			if(check_key_dim_min_idx==(-1) && indexnum!=-1){
				check_key_dim_sx=0;
				check_key_dim_sy=0;
				check_key_dim_min_idx = indexnum;
			}else if(indexnum!=-1){
				i = (int)sys_button_key[indexnum,0] / 4;
				j = (int)sys_button_key[indexnum,1] / 4;
				if(check_key_dim_min_y<j){
					for(i=check_key_dim_x;i<10;i++){
						check_key_dim_tbl[i][check_key_dim_y] = -1;
					}
					check_key_dim_y++;
					check_key_dim_y_max = check_key_dim_y;
					if( check_key_dim_x_max < check_key_dim_x ){
						check_key_dim_x_max=check_key_dim_x;
					}
					// X座標リセット
					check_key_dim_x=0;
				}
				check_key_dim_min_idx = indexnum;
			}else{
				finish=1;
			}
			if(finish==0 && check_key_dim_min_idx!=(-1)){
				check_key_dim_tbl[check_key_dim_x][check_key_dim_y] = check_key_dim_min_idx;
				check_key_dim_min_x = (int)sys_button_key[check_key_dim_min_idx,0] / 4;
				check_key_dim_min_y = (int)sys_button_key[check_key_dim_min_idx,1] / 4;
				check_key_dim_x++;
			}
		}
		// 余った列を-1でクリア
		if(0<check_key_dim_x){
			for(i=check_key_dim_x;i<10;i++){
				check_key_dim_tbl[i][check_key_dim_y] = -1;
			}
			check_key_dim_y++;
			check_key_dim_y_max = check_key_dim_y;
			if( check_key_dim_x_max < check_key_dim_x ){
				check_key_dim_x_max=check_key_dim_x;
			}
		}
		
		// A number other than -1 asks to put the cursor on the button with that number in column
		// KEY_DIR_SC_UP. A negative wait holds the request until the grid has cells, a positive
		// one counts down first; the cursor then lands on the first match in row order, or (0,0)
		// if none, and the request is cleared.
		if(check_dim_key_csr_num!=(-1)){
			if( check_dim_key_csr_num_chg_wait < 0 && 0<check_key_dim_x_max && 0<check_key_dim_y_max){
				check_dim_key_csr_num_chg_wait = 0;
			}
			if( check_dim_key_csr_num_chg_wait == 0 ){
				if( 0<check_key_dim_x_max && 0<check_key_dim_y_max){
					int cx,cy;
					int btn_find=0;
					cx=cy=0;
					for( j=0 ; j<check_key_dim_y_max ; j++ ){
						for( i=0 ; i<check_key_dim_x_max ; i++ ){
							// check_key_dim_min_idx is reused here as the scanned cell value.
							check_key_dim_min_idx = check_key_dim_tbl[i][j];
							if(check_key_dim_min_idx!=(-1)){
								indexnum = (int)sys_button_key[check_key_dim_min_idx,KEY_DIR_SC_UP];
								if(indexnum==check_dim_key_csr_num){
									// 指定したボタンナンバーかチェック
									cx = i;
									cy = j;
									btn_find=1;
									break;
								}
							}
						}
						if(btn_find!=0){
							break;
						}
					}
					check_dim_key_csr_x = cx;
					check_dim_key_csr_y = cy;
				}else{
					check_dim_key_csr_x = check_dim_key_csr_y = 0;
				}
				check_dim_key_csr_num=-1;
			}else if( 0<check_dim_key_csr_num_chg_wait){
				check_dim_key_csr_num_chg_wait--;
			}
		}
	}
	// check_dim_key_get()関数の副関数
	int chk_dim_near_idx(int idx)
	{
		// Returns the active button with the smallest key py*SYS_KEY_BUTTON_MOVE_END+px
		// (coordinates divided by 4) strictly above the key of button idx, any key when idx is -1,
		// and -1 when none is left. Only column 11 values 10 and 14-44 count; a second button with
		// the same key as the current one is skipped.
		int i;
		int n;
		int px,py;
		int sr=9999999; // てきとー
		int t=0;
		n = -1;
		if(idx != -1){
			px = (int)sys_button_key[idx,0] / 4;
			py = (int)sys_button_key[idx,1] / 4;
			idx = py*SYS_KEY_BUTTON_MOVE_END+px;
		}
		// 左上から座標位置をずらして検出してる
		for(i=0;i<KEY_ALL_WORK_IDX;i++){
			if(sys_button_key[i,KEY_DIR_SC_UP]!=(-1)){
				switch((int)sys_button_key[i,11]){
					case 10:
					case 14:
					case 15:
					case 16:
					case 17:
					case 18:
					case 19:
					case 20:
					case 21:
					case 22:
					case 23:
					case 24:
					case 25:
					case 26:
					case 27:
					case 28:
					case 29:
					case 30:
					case 31:
					case 32:
					case 33:
					case 34:
					case 35:
					case 36:
					case 37:
					case 38:
					case 39:
					case 40:
					case 41:
					case 42:
					case 43:
					case 44:
						px = (int)sys_button_key[i,0] / 4;
						py = (int)sys_button_key[i,1] / 4;
						t = py*SYS_KEY_BUTTON_MOVE_END+px;
						if(t<sr && idx <t){
							sr = t;
							n = i;
						}
						break;
				}
			}
		}
		return n;
	}

	// アイコンメニューが決定された時点でアイコンボタンの当たり判定の座標,サイズを更新する
	void sys_key_resize()
	{
		// Resets each active hit box (columns 0-3: x, y, width, height) to columns 4-7, then in
		// KEY_DIR_1 passes grows it by 1 on the left, top, right and bottom in turn, keeping a
		// step only if it overlaps no other active button whose KEY_DIR_SC_DN is not 5. Boxes
		// change in place, so earlier buttons claim free space first. Example: boxes 0..10 and
		// 12..20 at equal height each grow once toward each other and then touch, which the
		// half-open test allows.
		int i,j,k,m;

		// タグ情報からXYの当たり判定座標、サイズを取って当たり判定座標、サイズ用の変数に突っ込む
		for(i=0;i<KEY_ALL_WORK_IDX;i++){
			j = (int)sys_button_key[i,KEY_DIR_SC_UP];
			if(j!=(-1)){
				sys_button_key[i,0] = sys_button_key[i,4];
				sys_button_key[i,1] = sys_button_key[i,5];
				sys_button_key[i,2] = sys_button_key[i,6];
				sys_button_key[i,3] = sys_button_key[i,7];
			}
		}

		
		for(m=0;m<KEY_DIR_1;m++){
		// 当たり判定領域の拡大
		for(i=0;i<KEY_ALL_WORK_IDX;i++){
			j = (int)sys_button_key[i,KEY_DIR_SC_UP];
			if(j!=(-1)){
				for(j=0;j<4;j++){
					int px;
					int py;
					int pw;
					int ph;
					int px2;
					int py2;
					int pf=0;
					px = (int)sys_button_key[i,0];
					py = (int)sys_button_key[i,1];
					pw = (int)sys_button_key[i,0] + (int)sys_button_key[i,2];
					ph = (int)sys_button_key[i,1] + (int)sys_button_key[i,3];
					switch(j){
						case 0:
							px--;
							break;
						case 1:
							py--;
							break;
						case 2:
							pw++;
							break;
						case 3:
							ph++;
							break;
					}
					for(k=0;k<KEY_ALL_WORK_IDX;k++){
						if( (int)sys_button_key[k,KEY_DIR_SC_UP]!=(-1) && i!=k && (int)sys_button_key[k,KEY_DIR_SC_DN]!=5){
							px2 = (int)sys_button_key[k,0];
							py2 = (int)sys_button_key[k,1];
							int pw2 = (int)sys_button_key[k,0] + (int)sys_button_key[k,2];
							int ph2 = (int)sys_button_key[k,1] + (int)sys_button_key[k,3];
							if(px<pw2 && pw>px2 && py<ph2 && ph>py2){
								pf = 1;
								break;
							}
						}
					}
					if(pf==0){
						sys_button_key[i,0] = px;
						sys_button_key[i,1] = py;
						sys_button_key[i,2] = pw - px;
						sys_button_key[i,3] = ph - py;
					}
				}
			}
		}
		}
	}

	// 指定座標にあるアイコンボタンの入力を反映する
	void sys_key_chk(int x,int y,int action)
	{
		// Presses each active button whose refreshed hit box holds (x,y). Only actions 1 and 3 act
		// on a hit, so 2 just refreshes the boxes. A hit sends 1 << column 11 as held bits, and
		// for action 1 also as trigger bits with menu_select_flg set; KEY_DIR_SC_DN 1 also makes
		// it the selection. The scan stops at a KEY_DIR_SC_DN 5 hit once another hit fired.
		int i,j;
		int cf=0;
		// ゲームロジック
		gameSystem.GameLib gl=gameLibWork;

		if(action==1 || action==3 || action==2){
		}else{
			return;
		}

		sys_key_resize();
		for(i=0;i<KEY_ALL_WORK_IDX;i++){
			j = (int)sys_button_key[i,KEY_DIR_SC_UP];
			if(j!=(-1) && x>=sys_button_key[i,0] && x<sys_button_key[i,0]+sys_button_key[i,2]
					&& y>=sys_button_key[i,1] && y<sys_button_key[i,1]+sys_button_key[i,3]){
				if( action==1 || action==3 ){
					bool bDecide = false;
					int tmpIndex = (int)sys_button_key[i,KEY_DIR_SC_DN];
					// 下段のアイコンのタグが1の場合は選択番号を更新する
					switch(tmpIndex){
						case 1:
							gl.selNum = shared_data._selNum = j;
							bDecide = true;
							break;
						default:
							bDecide = true;
							break;
					}
					if(cf>0 && sys_button_key[i,KEY_DIR_SC_DN]==5L){
						break;
					}
					if(bDecide && icade_not_flip_flg==0){
						long code_btn;
						code_btn = 1L<<((int)sys_button_key[i,11]);
						// icade_joy_mem records the code even when gl gets nothing, so inside
						// dim_key_move_ctrl the count returns to 99999.
						if(icade_btn_on_cnt>0){
							gl.joy |= code_btn;
							gl.joyAdd |= code_btn;
							if( action == 1 ){
								gl.joyTrg |= code_btn;
								gl.joyAddTrg |= code_btn;
								gl.joyNowTrg |= code_btn;
								shared_data.menu_select_flg=1;
							}
							cf++;
						}
						icade_joy_mem|=code_btn;
					}
				}
			}
		}
	}

	// ボタンの有効時間を減らす処理
	void sys_key_time_chk()
	{
		// Column 14 is a lifetime in calls; a button reaching 0 or below is switched off with -1
		// in column KEY_DIR_SC_UP, the marker every method here treats as inactive. Example:
		// lifetime 3 is removed on the third call.
		int i;
		for(i=0;i<KEY_ALL_WORK_IDX;i++){
			int j = (int)sys_button_key[i,KEY_DIR_SC_UP];
			if(j!=(-1)){
				// 呼ばれる毎にカウンタを減らしていく
				sys_button_key[i,14]--;
				if( sys_button_key[i,14] <= 0L ){
					sys_button_key[i,KEY_DIR_SC_UP] = -1L;
				}
			}
		}
	}

	// ボタン要求番号とタグを設定する
	void sys_key_req_num_tag( int num, int tag )
	{
		// A nonzero tag also sets bit (tag & KEY_DIR_17) of tag_typ_flg, and tag 1 turns on grid
		// handling through dim_key_flg.
		if(tag!=0){
			switch(tag){
				case 1:
					dim_key_flg = 1;
					break;
			}
			tag_typ_flg |= (1<<(tag&KEY_DIR_17));
		}
		sys_key_req_num = num;
		sys_key_req_tag = tag;
	}

	// ICADEコントローラーのアクション定義初期化
	void icade_btn_data_init()
	{
		// Writes the defaults to slots 102-108 in order; the -1 ends the loop and is not stored.
		// No default is 0, the value icade_btn_data_init_chk treats as unset.
		int i;
		gameSystem.GameLib gl=gameLibWork;
		short[] btn_dat = {
				9,11,
				4,8,
				10,7,
				5,-1};

		for( i=0 ; btn_dat[i]!=(-1) ; i++ ) {
			gameLibWork.sys_save[102+i] = (sbyte)btn_dat[i];
		}
	}

	// ICADEコントローラーのアクション定義初期化チェック
	bool icade_btn_data_init_chk(){
		// True when any of slots 102-108 holds 0.
		bool ret = false;
		if(0==gameLibWork.sys_save[102]){
			ret = true;
		}else{
			for(int i=102 ; i<=108 ; i++ ) {
				if(0==gameLibWork.sys_save[i]){
					ret = true;
					break;
				}
			}
		}
		return ret;
	}

	/// <summary>
	/// The grid is built first so cursor moves and hit tests use this call's layout.
	/// </summary>
	void icade_key_ctrl(){
		check_dim_key_get();
		dim_key_move_ctrl();
	}

	// アクション要求をクリアする
	void icase_joy_act_clr()
	{
		for(int i=0;i<KEY_DIR_SC_UP;i++){
			icade_joy_act[i] = 0;
		}
	}

	// キーコードからアクション要求を設定する
	void xplay_btn_act_req( int keyCode,int type ){
		// Unknown key codes (index -1) are ignored.
		int idx = icade_key_code_tbl_idx_get(keyCode);
		if(idx != -1){
			int link_idx = icade_key_code_idx_get(idx);
			icase_joy_act_req_set( link_idx,type );
		}
	}

	// セーブ領域の割り当てからアクション要求を設定する
	void icase_joy_act_req( int idx,int type ){
		// The button number stored in the slot receives the request; other indexes are ignored.
		if(idx>=102 && idx<=108){
			int linkid = gameLibWork.sys_save[idx];
			icase_joy_act_req_set(linkid,type);
		}
	}

	/// <summary>
	/// Only request-driven buttons from 4 up to KEY_DIR_SC_UP accept it; storing type plus 1 keeps
	/// 0 meaning none.
	/// </summary>
	void icase_joy_act_req_set( int idx,int type )
	{
		if((idx>=4 && idx<KEY_DIR_SC_UP) && icade_joy_act_chk[idx]!=0){
			icade_joy_act[idx] = (sbyte)(type+1);
		}
	}

	/// <summary>
	/// Not request-driven: column 0 of the button's data row. Otherwise the requested column, or 0
	/// without a request. Example: a type 1 request stored as 2 reads column 1.
	/// </summary>
	long icase_joy_act_chk(int idx)
	{
		int dat_idx;
		long ret = 0L;
		dat_idx = icade_joy_data_idx[idx];
		if(icade_joy_act_chk[idx]!=0){
			// アクティブチェック
			int act = icade_joy_act[idx];
			if(act>0){
				ret = icade_joy_tbl[dat_idx][act-1];
			}
		}else{
			ret = icade_joy_tbl[dat_idx][0];
		}
		return ret;
	}

	// ボタン割り当てからデータインデックスを設定する
	void icade_joy_data_work_set()
	{
		// Buttons 0-3 always use rows 0-3 without requests. For 4 and up the first slot 102-108
		// holding that number gives row 4 + (slot - 102), and slots 105-108 make it
		// request-driven; buttons without a slot keep their old row. Example: sys_save[106] == 9
		// gives button 9 row 8.
		int i,idx,bidx,sidx;
		gameSystem.GameLib gl=gameLibWork;
		sbyte[] sys_key_tbl = {0,0,0,1,1,1,1};
		icade_joy_data_idx[0] = 0;
		icade_joy_data_idx[1] = 1;
		icade_joy_data_idx[2] = 2;
		icade_joy_data_idx[3] = 3;
		icade_joy_act_chk[0] = 0;
		icade_joy_act_chk[1] = 0;
		icade_joy_act_chk[2] = 0;
		icade_joy_act_chk[3] = 0;
		for(idx=4;idx<KEY_DIR_SC_UP;idx++){
			bidx=-1;
			for(i=102;i<=108;i++){
				if(gameLibWork.sys_save[i] == idx){
					bidx = i;
					break;
				}
			}
			if(bidx!=-1){
				sidx = bidx-102;
				icade_joy_data_idx[idx] = (sbyte)(4+sidx);
				icade_joy_act_chk[idx] = sys_key_tbl[sidx];
			}
		}
		icase_joy_act_clr();
	}

	// ボタン番号に該当するBtnCodeを算出する
	long icade_joy_data_get(int btnNum)
	{
		// btnNum of KEY_DIR_SC_UP or more uses mask 4095 (bits 0-11, all 12 buttons); negative
		// numbers or icade_not_flip_flg give 0. Entries -2 and -3 set code_escape_on and
		// code_menu_on instead of bits, and every call clears them first, so callers read them
		// right after.
		int idx,idx2
		;long jd,ret=0L;
		code_escape_on = code_menu_on = false;
		if(btnNum<0 || icade_not_flip_flg!=0){
			return 0L;
		}
		// 範囲外の番号なら全ボタンを対象にする
		if(btnNum>=KEY_DIR_SC_UP){
			idx=4095;
		}else{
			idx=1<<btnNum;
		}
		for(idx2=0;idx2<KEY_DIR_SC_UP;idx2++){
			if((idx&(1<<idx2))!=0 && icade_button_selected[idx2]==true){
				jd = icase_joy_act_chk( idx2 );
				if(jd==-2L){
					code_escape_on = true;
				}else if(jd==-3L){
					code_menu_on = true;
				}else if(jd!=0L){
					ret |= jd;
				}
			}
		}
		return ret;
	}

	// 指定した列の値が一致するボタンのインデックスを取得する
	int sys_button_key_idx_get(int typ,int dat)
	{
		// First active button whose column typ equals dat, or -1.
		int i;
		int idx = -1;
		for(i=0;i<KEY_ALL_WORK_IDX;i++){
			if(sys_button_key[i,KEY_DIR_SC_UP]!=-1 && sys_button_key[i,typ]==dat){
				idx = i;
				break;
			}
		}
		return idx;
	}

	// タグ取得
	long dim_key_tag_joy_get(int tag)
	{
		// 1 << column 11 of the first active button tagged in column KEY_DIR_SC_DN; 0 for tag 0,
		// no match or column 11 of 0.
		int i,num;
		long osc;
		long ret=0L;
		if(tag!=0){
			i = sys_button_key_idx_get(KEY_DIR_SC_DN,tag);
			if(i!=-1){
				num = (int)sys_button_key[i,11];
				if(num!=0){
					osc = 1L << num;
					ret |= osc;
				}
			}
		}
		return ret;
	}

	// 方向タグから論理に渡すBtnCodeを判定する
	long dim_key_tag_dir_btn_get(int tagFlg)
	{
		// Two independent pairs, each letting at most one tag through with the first test winning:
		// tag 7 or 9, then tag 10 or 8, each only if its button is selected.
		long ret=0L;
		int num = 0;
		if((tagFlg & (1<<7))!=0 && icade_button_selected[0]){
			num = 7;
		}else if((tagFlg & SYS_KEY_BUTTON_OFF)!=0 && icade_button_selected[2]){
			num = 9;
		}
		ret |= dim_key_tag_joy_get(num);
		num = 0;
		if((tagFlg & SYS_KEY_BUTTON_MOVE_END)!=0 && icade_button_selected[3]){
			num = 10;
		}else if((tagFlg & SYS_KEY_BUTTON_ON)!=0 && icade_button_selected[1]){
			num = 8;
		}
		ret |= dim_key_tag_joy_get(num);
		return ret;
	}

	// X,Y座標の数値を取得する関数
	int icade_pos_num_get(int x,int y)
	{
		// Button number at the cell, or -1 for an empty cell.
		int i,n;
		gameSystem.GameLib gl=gameLibWork;
		i = check_key_dim_tbl[x][y];
		n = -1;
		if(i!=-1){
			n = (int)sys_button_key[i,KEY_DIR_SC_UP];
		}
		return n;
	}

	// アイコンメニューでカーソル移動処理
	void icade_csr_move_num_set(int x,int y,int snd)
	{
		// Empty cells change nothing; the sound is requested only when snd is nonzero, which
		// dim_key_csr_move clears on a page wrap.
		int n;
		gameSystem.GameLib gl=gameLibWork;
		n = icade_pos_num_get(x,y);
		if(0<=n){
			gl.selNum = shared_data._selNum = n;
			if( snd!=0){
				snd_req_sub(gl,KEY_DIR_SC_UP,1);
			}
		}
	}
}
