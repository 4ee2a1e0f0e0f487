public partial class gameSystem
{
	/// <summary>
	/// Adds gold (negative to spend) to the money total kept in variable 308, capping it at
	/// 99999999. Spending also adds the amount actually removed to variable 1005, capped the same
	/// way, and runs trophy_data_chk for 1005. The new total is written back last, after the
	/// spending tally.
	/// </summary>
	void hen_gold_add (GameLib app, int gold)
	{
		int now_gold;
		//現在値取得
		now_gold = sint_get (app, app.scr_hensu, 308);
		//現在値＋増加分
		now_gold += gold;
		// The cap is applied before the spend branch, so a large gain can't push the total past
		// 99999999.
		if (now_gold >= 99999999) {
			now_gold = 99999999;
		}
		//お金を減らした時のみ
		if (gold < 0) {
			//その他の減額
			if (now_gold <= 0) {
				// Overspending floors the total at zero and counts only what was held. With 50
				// held and gold = -80, the total becomes 0 and gold becomes -50, so 1005 grows by
				// 50, not 80.
				now_gold = 0;
				// Variable 308 is read again because it still holds the old total; now_gold has
				// already been changed.
				gold = sint_get (app, app.scr_hensu, 308) * -1;
			}
			sint_add (app, app.scr_hensu, 1005, gold * -1);
			if (sint_get (app, app.scr_hensu, 1005) > 99999999) {
				sint_set(app, app.scr_hensu, 1005, 99999999);
			}
			trophy_data_chk(app, 1005);
		}
		//実数値を配布
		sint_set (app, app.scr_hensu, 308, now_gold);
	}
	
	void mon_zukan_set (GameLib app, int mon_num, int flg)
	{
		// Passes mon_num * 2 as the position to byte_bit_set on flag area 1331, with a fixed final
		// argument of 1.
		byte_bit_set (app, app.scr_flg, 1331, 100, mon_num * 2, 1);
	}
	
	/// <summary>
	/// Copies the first 2000 flags and 4000 variables into the mem_*_q arrays. It then overwrites
	/// slots 294, 295 and 1110 of the copy with the given x, y and muki, so the snapshot holds the
	/// passed position rather than the live values.
	/// </summary>
	void q_save (GameLib app, int x, int y, int muki)
	{
		int i = 0;
		
		for (i = 0; i < 2000; i++) {
			app.mem_flg_q [i] = app.scr_flg [i];
		}
		for (i = 0; i < 4000; i++) {
			app.mem_hensu_q [i] = app.scr_hensu [i];
		}
		app.mem_hensu_q [294] = ((short)x);
		app.mem_hensu_q [295] = ((short)y);
		app.mem_hensu_q [1110] = ((short)muki);
	}
	
	/// <summary>
	/// Caps at 2 the variable 538 + id for each id in the list at variables 269..272; the list ends
	/// at the first negative entry.
	/// </summary>
	void narabi_chk (GameLib app)
	{
		int i;
		int j;
		// After this loop, i counts the leading non-negative entries, 0 to 4. For example, 269 = 3
		// and 270 = -1 gives i = 1, so only variable 541 is checked.
		for (i = 0; i < 4; i++) {
			if (app.scr_hensu [269 + i] < 0)
				break;
		}
		for (j = 0; j < i; j++) {
			if (app.scr_hensu [538 + app.scr_hensu [269 + j]] >= 2)
				app.scr_hensu [538 + app.scr_hensu [269 + j]] = 2;
		}
	}
	
	/// <summary>
	/// Resets message, input and per-script state, then scans scr_data for label markers so jumps
	/// can find their targets.
	/// </summary>
	void scr_init (GameLib app, int datIdx, int scr_size)
	{
		int i;
		int j;
		int sc;
		int d;
		// scr_msg_clr runs before variable 7 is zeroed further down, so it picks its message
		// origin from whatever value variable 7 still holds.
		scr_msg_clr (app);
		
		app.uin_sindo = app.sel_idx = app.uin_cnt = app.uin_cnt_max = app.uin_cnt_copy = 0;
		app.scr_idx = -1;
		app.scr_msg_idx_mem = -1;
		app.scr_msg_idx = -1;
		app.scr_msg_wait_cnt = 0;
		app.scr_msg_wait = app.old_scr_msg_wait = 0;
		app.scr_msg_spd = 0;
		app.mes_fuki_bit = 0;
		app.mes_fuki_cnt = 0;
		
		app.mes_flg_bit = app.mes_hen_bit = app.mes_befe_cnt = app.item_set_cnt = app.item_clr_cnt = app.top_msg_set_cnt = app.tefe_set_cnt = 0;
		app.mes_flg_cnt = app.mes_hen_cnt = app.mes_befe_bit = app.item_set_flg = app.item_clr_flg = app.top_msg_set_flg = app.tefe_set_flg = 0;
		app.mes_flg_hen_rnd_bit = app.mes_flg_hen_rnd_cnt = 0;
		app.mes_medal_flg = app.mes_vib_flg = app.mes_gold_flg = 0;
		app.scr_snd_req_flg = app.scr_bgm_req_flg = app.scr_voice_req_flg = app.scr_voice_req_flg_bk = 0;
		app.mes_clear_save_flg = 0;
		app.mes_kakin_point_flg = 0;
		
		for (i = 0; i < 100; i++) {
			app.tefe_lock_tbl [i] = -1;
		}
		app.tefe_lock_cnt = 0;
		
		for (i = 0; i < 30; i++) {
			app.top_msg_tbl [i] [0] = 9999;
			app.top_msg [i] = string.Empty;
		}
		app.top_msg_tbl_cnt = 0;
		app.top_msg_flg = 0;
		app.top_msg_id = 0;
		
		app.mes_worp_flg = 0;
		
		app.msg_null_flg = 1;
		app.mini_map_wait = 0;
		
		txt_spd_chg (app);
		sc = scr_size;
		for (i = 0; i < 200; i++) {
			app.scr_label [i] = 0;
		}
		for (i = 0; i < 5; i++) {
			app.now_scr_msg [i] = string.Empty;
			app.save_now_scr_msg [i] = string.Empty;
			app.scr_keep_msg_line [i] = 0;
		}
		app.scr_keep_msg_idx2 = 0;
		
		// A label marker is the byte pair 0xFF 0xFC followed by a label byte, and stopping at sc -
		// 3 keeps i + 2 inside the data. Since 0xFC & 3 is 0, d equals the third byte: marker FF
		// FC 05 at offset 10 gives scr_label[5] = 13, the offset just past the marker.
		for (i = 0, j = 0; i < sc - 3; i++) {
			if ((app.scr_data[i] & 0xff) == 0xff && (app.scr_data[i + 1] & 0xff) == 0xfc) {
				d = ((app.scr_data[i + 1] & 3) * SYS_KEY_BUTTON_ON) + (app.scr_data[i + 2] & 0xff);
				app.scr_label [d] = i + 3;
				// The first marker found sets both scr_idx and scr_idxw, so execution starts at
				// the earliest label.
				if (app.scr_idx == -1) {
					app.scr_idxw = app.scr_idx = i + 3;
				}
				// Together with the loop's i++, this skips all three marker bytes.
				i += 2;
			}
		}
		
		app.chrMakChk = false;
		app.mov_next_chk = false;
		app.mov_next_flg = false;
		app.bup_not_clr = false;
		
		app.ret_cnt = 0;
		
		app.scr_flg [36] = 
			app.scr_flg [0] = 
			app.scr_flg [KEY_DIR_SC_DN] = 
			app.scr_flg [16] = 
			app.scr_flg [17] = 
			0;
		for (i = 6; i <= 9; i++) {
			app.scr_flg [i] = 0;
		}
		app.scr_hensu [0] = 0;
		app.scr_hensu [6] = 0;
		app.scr_hensu [7] = 0;
		app.scr_hensu [278] = 9999;
		
		app.makParCnt = 0;
		app.set_par_flg = 0;
		
		app.name_win_cod = 999;
		app.yad_plate_flg = 0;
		app.scr_msg_disp_up_flg = 0;
		app.scr_msg_win_put_flg = 0;
		
		app.msg_jmp_flg = 0;
		app.msg_if_jyoken = -1;
		app.msg_jmp_x = app.msg_jmp_y = app.msg_jmp_muki = -1;
		
		app.ply_atr_now_eve_set_flg = true;
		
		app.scr_msg_fuki_cancel_flg = 0;
		app.scr_msg_fuki_pos_x = 0;
		
		app.scr_hensu[250] = 0;
		
		app.scr_unprotect_flg = 0;
		
		app.scr_work32 = 0;
		app.scr_hensu[318] = 0;
		app.data_FlgHalfDrawAlphaWait = 0;
		app.rireki_disp_flg = 0;
	}
	
	/// <summary>
	/// Stores num as a little-endian 16-bit value in two bytes, so 300 is written as 44 then 1.
	/// Bytes above 127 are held as negative sbytes, which is why readers mask with 0xff.
	/// </summary>
	void set_scr_work (GameLib app, int idx, int num)
	{
		app.scr_data [idx] = (sbyte)(num & 0xff);
		app.scr_data [(idx + 1)] = (sbyte)((num >> 8) & 0xff);
	}
	
	/// <summary>
	/// Reads a script operand and leaves its raw bytes in app.get_w and app.get_w2. A first byte of
	/// 252..254 marks a label reference, numbered (first byte &amp; 3) * SYS_KEY_BUTTON_ON + second
	/// byte. Mode 0 returns one byte, taking it from the label's target for a reference. Other
	/// modes return a 16-bit little-endian word, read at the label for a reference. Mode 2 returns
	/// the label's offset itself, or -1 for a plain value.
	/// </summary>
	int get_scr_code (GameLib app, int idx, int mode)
	{
		app.get_w = app.scr_data [idx] & 0xff;
		app.get_w2 = app.scr_data [idx + 1] & 0xff;
		// In mode 0, any first byte of 255 is returned as 255 whatever follows, so callers looking
		// for the FF FC marker check the second byte themselves.
		if (mode == 0) {
			if (app.get_w == 255) {
				if (app.get_w2 == 252) {
					return 255;
				}
			}
			if ((app.get_w) != 255 && (app.get_w) >= 252) {
				app.get_lidx = ((((app.get_w) & 3) * SYS_KEY_BUTTON_ON) + app.get_w2);
				app.get_w = app.scr_data [app.scr_label [app.get_lidx]] & 0xff;
			}
		} else {
			if ((app.get_w) != 255 && (app.get_w) >= 252) {
				app.get_lidx = ((((app.get_w) & 3) * SYS_KEY_BUTTON_ON) + app.get_w2);
				if (mode == 2)
					return app.scr_label [app.get_lidx];
				app.get_w = app.scr_data [app.scr_label [app.get_lidx]] & 0xff;
				app.get_w = app.get_w + (app.scr_data [app.scr_label [app.get_lidx] + 1] & 0xff) * SYS_KEY_BUTTON_ON;
				app.get_w &= 0xffff;
			} else {
				if (mode == 2)
					return -1;
				// For a plain value, bytes 0x34 then 0x12 give 0x1234, which is 4660.
				app.get_w = app.get_w + app.get_w2 * SYS_KEY_BUTTON_ON;
				app.get_w &= 0xffff;
			}
		}
		return app.get_w;
	}
	
	/// <summary>
	/// Returns the byte at idx as 0..255; the initial -1 is always overwritten.
	/// </summary>
	int get_byte_code (GameLib app, int idx)
	{
		int get_byte = -1;
		get_byte = app.scr_data [idx] & 0xff;
		return get_byte;
	}
	
	/// <summary>
	/// Saves the current message lines and their position to the bk_* fields, then clears message
	/// text, counters, selection and cursor state. Message origin and msgFlg come from two-entry
	/// tables indexed by variable 7, so that variable must be 0 or 1 whenever this runs.
	/// </summary>
	void scr_msg_clr (GameLib app)
	{
		int i;
		int[] tmp1 = {USER_KEY_BUTTON_MAX, 76};
		int[] tmp3 = {186, 191};
		short[] tmp5 = {1544, 1072};
		
		app.bk_scr_msg_up_flg = 0;
		app.bk_scr_msg_user_x = -1;
		app.bk_scr_msg_user_y = -1;
		
		msg_skip_wait = 5;
		msg_show_flg = 0;
		
		app.scr_msg_draw_cnt_old = 0;
		app.scr_msg_draw_cnt = 0;
		
		app.scr_msg_record = 0;
		app.scr_msg_draw_chk = 0;
		app.scr_msg_draw_flg_cnt = 0;
		app.scr_msg_draw_flg_cnt_max = 0;
		for (i = 0; i < 5; i++) {
			app.now_scr_msg [i] = string.Empty;
			app.save_now_scr_msg [i] = string.Empty;
			app.scr_keep_msg_line [i] = 0;
			app.scr_msg_draw_flg [i] = 0;
		}
		for (i = 0; i < 4; i++) {
			app.bk_scr_msg [i] = string.Empty;
			app.bk_a_msg [i] = string.Empty;
			// Each slot is reset to an empty string below, so after the first call none is null.
			// Every later call copies all four and refreshes the saved flag and position.
			if (app.scr_msg [i] != null)
			{
				app.bk_scr_msg [i] = app.scr_msg [i];
				app.bk_a_msg [i] = app.a_msg [i].ToString();
				app.bk_scr_msg_up_flg = app.scr_msg_up_flg;
				app.bk_scr_msg_user_x = app.scr_msg_user_x;
				app.bk_scr_msg_user_y = app.scr_msg_user_y;
			}
			app.scr_msg [i] = string.Empty;
			app.scr_msg_cnt [i] = 0;
		}
		
		fukidasi_ctrl (app, 254);
		app.scr_msg_put_cnt = 0;
		app.scr_msg_cnt_max = 0;
		
		app.rnd_line_sta = 10;
		app.rnd_line_end = 0;
		
		app.rnd_idx = -1;
		app.can_idx = -1;
		app.kaiwa_sel_flg = 0;
		app.sel_cnt = 0;
		app.sel_idx = app.uin_cnt = app.uin_cnt_max = 0;
		app.scr_msg_wait_cnt = 0;
		app.scr_msg_wait = 0;
		
		app.scr_msg_line = 0;
		app.scr_msg_x = tmp1[app.scr_hensu[7]];
		app.scr_msg_y = tmp3[app.scr_hensu[7]];
		
		app.uin_posi[0][2] = 0;
		app.msgFlg = tmp5[app.scr_hensu[7]];
		
		app.cur_center_flg = 0;
		app.cur_msg_len = 0;
		app.msg_null_flg = 1;
		
		app.scr_msg_up_flg = 0;
		
		app.a_msg [0].Length = 0;
		app.a_msg [1].Length = 0;
		app.a_msg [2].Length = 0;
		
		app.sync_time = 90;
		
		app.scr_yad_flg = 0;
		
		app.scr_tp_add_flg = 0;
		
		app.scr_font_size = -1;
		
		app.scr_msg_user_x = -1;
		
		app.scr_work32 = 0;
		app.scr_msg_sel_wait = 0;
		
		for (i = 0; i < app.tbox_wep_param.Length; i++) {
			app.tbox_wep_param [i] = 0;
		}
		
		app.bup_all_clr_flg = 0;
	}
	
	/// <summary>
	/// Supplies the value that chk_hensu compares. This is normally variable hensu_no itself, but
	/// some numbers are computed on demand instead.
	/// </summary>
	int hensu_chk_data_get (GameLib app, int hensu_no, int num)
	{
		int ch;
		int ret = app.scr_hensu[hensu_no];
		switch (hensu_no)
		{
			// Returns num when any of variables 269..274 equals num, else -1, so an == test
			// against num succeeds only if num is in that list.
			case 91:
				ret = -1;
				for (ch = 0; ch < 6; ch++) {
						if (app.scr_hensu [269 + ch] == num) {
										ret = num;
										break;
						}
				}
				break;
			case 92:
				// Returns the player's facing from gchr_muki, masked to one byte when it differs
				// from the stored variable.
				if (ret != (app.gchr_muki [app.plyIdx]))
					ret = (app.gchr_muki [app.plyIdx] & 0xFF);
				break;
			case 82:
				ret = 0;
				// Returns 1 when the weapons held have reached the current maximum, else 0.
				if (get_have_wep_num (app) >= get_now_wep_have_max (app)) {
					ret = 1;
				}
				break;
				
			case 2880:	//秘伝書	「〇回目～〇回目」	表示するだけ
				// Only fills the display strings; ret stays the stored value.
				app.code_put_work_str [0] = get_str_large_num (app, app.scr_hensu [2880], 1);
				app.code_put_work_str [1] = get_str_large_num (app, 5 - app.scr_hensu [2880], 1);
				break;
			case 2881:	//秘伝書	「武器スロット〇つ分空きがありません。」A
				ret = 0;
				// Returns 1 when the weapons held plus variable 2880 would exceed the maximum.
				if (get_have_wep_num (app) + app.scr_hensu [2880] > get_now_wep_have_max (app)) {
					ret = 1;
				}
				break;
				
			case 2884:	//秘伝書	「〇〇回目～〇〇回目」	表示するだけ
				if (japan) {
					// Gives the start of the block of ten containing half the value. For 25: 25 /
					// 2 = 12, 12 / 10 = 1, then 1 * 10 + 1 = 11, and the second string shows 26.
					app.code_put_work_str [0] = get_str_large_num (app, (app.scr_hensu [2884] / 2 / 10) * 10 + 1, 1);
					app.code_put_work_str [1] = get_str_large_num (app, app.scr_hensu [2884] + 1, 1);
				} else {
					app.code_put_work_str [0] = get_str_small_num (app, (app.scr_hensu [2884] / 2 / 10) * 10 + 1, 1);
					app.code_put_work_str [1] = get_str_small_num (app, app.scr_hensu [2884] + 1, 1);
				}
				break;
			case 2885:	//秘伝書	「武器スロット〇つ分空きがありません。」B
				ret = esto_wep_have_num (app);
				break;
			// Variable 83 always reads as 1 here.
			case 83:
				ret = 1;
				break;
		}
		return ret;
	}
	
	/// <summary>
	/// Returns 1 when the value from hensu_chk_data_get satisfies the operator coded by mode (251
	/// &gt;=, 250 &lt;=, 249 &gt;, 248 &lt;, 247 ==, 246 !=), else 0. An unknown mode gives 0. For
	/// example, now 5, num 3 and mode 249 give 1.
	/// </summary>
	int chk_hensu (GameLib app, int hensu_no, int num, int mode)
	{
		int now = hensu_chk_data_get (app, hensu_no, num);
		switch (mode) {
			case 251:
				if (now >= num)
					return 1;
				break;
			case 250:
				if (now <= num)
					return 1;
				break;
			case 249:
				if (now > num)
					return 1;
				break;
			case 248:
				if (now < num)
					return 1;
				break;
			case 247:
				if (now == num)
					return 1;
				break;
			case 246:
				if (now != num)
					return 1;
				break;
		}
		return 0;
	}
	
	int chk_data (GameLib app, int chk_code, int param, int cnt)
	{
		int hit = 0;
		
		// The count reaches item_chk through app.item_chk_cnt, so it is stored right before the
		// mode-2 call. hit is 1 only when the result equals param.
		app.item_chk_cnt = cnt;
		if (item_chk(app, chk_code, 2) == param) {
			hit = 1;
		}
		return hit;
	}
	
	/// <summary>
	/// Same scheme as chk_hensu, but on a flag byte, with operator codes 245..240 in the same
	/// order.
	/// </summary>
	int chk_flg (GameLib app, int flg_no, int num, int mode)
	{
		int now = app.scr_flg [flg_no];
		switch (mode) {
			case 245:
				if (now >= num)
					return 1;
				break;
			case 244:
				if (now <= num)
					return 1;
				break;
			case 243:
				if (now > num)
					return 1;
				break;
			case 242:
				if (now < num)
					return 1;
				break;
			case 241:
				if (now == num)
					return 1;
				break;
			case 240:
				if (now != num)
					return 1;
				break;
		}
		return 0;
	}
	
	int scr_action_chk (GameLib app, int start_idx, int base_size, int makFlg)
	{
		return scr_action_chk_sub (app, start_idx, base_size, makFlg, 0);
	}
	
	/// <summary>
	/// Interprets a chain of script records starting at start_idx. Each record is a base_size
	/// header whose first byte is its kind, followed by condition and action codes. A byte of 255,
	/// 254 or 230 starts the next record, and 254 ends the chain. Conditions clear chk, and actions
	/// run at once if chk is still set, so only conditions placed before an action gate it. Any
	/// nonzero chk_mode suppresses every action.
	/// </summary>
	int scr_action_chk_sub (GameLib app, int start_idx, int base_size, int makFlg, int chk_mode)
	{
		int code;
		int idx_start;
		int chk;
		int chk2;
		int mode;
		int ret;
		int hit;
		int mouse = 0;
		int csr = 0;
		int datIdx;
		int x;
		int y;
		int size_x;
		int size_y;
		int rep_y;
		int cx;
		int cy;
		int ahit;
		int chk_option = 0;
		int ii;
		int num;
		int item_cnt;
		int npc_mode;
		
		start_idx = start_idx & 0xffff;
		app.set_par_flg = 0;
		
		// ♪やシーツからの起動予約登録クリア
		app.makFlgCnt = 0;
		app.makWorpCnt = 0;
		app.makObjCnt = app.makMstCnt = app.makMedalCnt = 0;
		// Resumable mode starts from the position saved in variable 2. When variable 11 holds
		// neither the player index nor 200, chk_option lets a record pass only if it set csr,
		// through code 238 or 232 mode 0.
		if (makFlg == 2) {
			start_idx = app.scr_hensu[2] & 0xffff;
			app.scr_hensu[3] = 0;
			if (app.scr_hensu[11] != app.plyIdx && app.scr_hensu[11] != 200) {
				chk_option = 1;
			}
		}
		idx_start = start_idx;
		code = get_byte_code (app, start_idx);
		// Resuming at the end marker clears the saved position, so the next call starts over.
		if (makFlg == 2 && code == 254) {
			app.scr_hensu [2] = 0;
			return -1;
		}
		chk = 1;
		hit = 0;
		// hit is set when the byte after the record's kind equals KEY_DIR_SC_DN while flag 2 is
		// nonzero. It blocks actions 235, 234, 233 and 232, but not the condition checks.
		if (get_byte_code (app, start_idx + 1) == KEY_DIR_SC_DN &&
			app.scr_flg [2] != 0) {
			hit = 1;
		}
		start_idx += base_size;
		for (; ; ) {
			chk2 = get_byte_code (app, start_idx);
			if (chk2 == 255 || chk2 == 254 || chk2 == 230) {
				if (chk == 1 && chk_option == 1 && csr == 0) {
					chk = 0;
				}
				csr = 0;
				// At a record boundary, makFlg 1 and a failed record that is not the last move on
				// to the next record. Otherwise the scan ends here, returning the passing record's
				// start or -1.
				if (makFlg == 1 || (chk == 0 && chk2 != 254)) {
					if (makFlg == 1) {
						// Kind-230 records are registered only for the tested values of the high
						// nibble of header byte 3. They are sorted into warp, monster, medal and
						// object lists. Other kinds go to makFlgIdx, capped at 200. A failed
						// record still takes a slot, holding 0.
						if (code == 230) {	//ワープ先発見！
							rep_y = get_byte_code (app, idx_start + 3);
							rep_y = rep_y >> 4;
							if (mouse != 0 || rep_y == KEY_DIR_SC_DN || rep_y == 14) {
								switch (rep_y) {
									case 13:	//ワープ置き場
										app.makWorpIdx [app.makWorpCnt] = chk == 1 ? idx_start : 0;
										app.makWorpCnt++;
										break;
									case 1:	//MST置き場
										app.makMstIdx [app.makMstCnt] = chk == 1 ? idx_start : 0;
										app.makMstCnt++;
										break;
									case 14:	//MEDAL置き場
										app.makMedalIdx [app.makMedalCnt] = chk == 1 ? idx_start : 0;
										app.makMedalCnt++;
										break;
									default:	//オブジェ置き場
										app.makObjIdx [app.makObjCnt] = chk == 1 ? idx_start : 0;
										app.makObjCnt++;
										break;
								}
							}
						} else {
							if (app.makFlgCnt < 200) {
								app.makFlgIdx [app.makFlgCnt++] = chk == 1 ? idx_start : 0;
							}
						}
						if (chk2 == 254) {
							return 0;
						}
					}
					chk = 1;
					hit = 0;
					if (get_byte_code (app, start_idx + 1) == KEY_DIR_SC_DN &&
						app.scr_flg [2] != 0) {
						hit = 1;
					}
					idx_start = start_idx;
					start_idx += base_size;
					code = chk2;
					mouse = 0;
				} else {
					if (makFlg == 2) {
						// The saved resume point is the boundary that ended this record, so the
						// next makFlg 2 call starts at the following record.
						app.scr_hensu [2] = (short)start_idx;
					}
					if (chk != 0) {
						return idx_start;
					} else {
						return -1;
					}
				}
			} else {
				ret = 0;
				size_x = 0;
				switch (chk2) {	//コード
					case 253:	//OR
					case 252:	//AND
						// Flag indices are the following bytes below 230. 253 requires each listed
						// flag to equal 1, except flags 6..9, which need bit scr_flg[10] set. 252
						// requires each listed flag to be 0.
						if (chk2 == 253) {
							ret = 1;
						}
						datIdx = -1;
						size_x = 1;
						// The first pass has no index yet. Each later pass checks the index read
						// on the pass before, so the last index is checked before the closing byte
						// ends the loop.
						do {
							if (datIdx != -1) {
								if (ret != 0) {
									if (datIdx >= 6 && datIdx <= 9) {
										ret = (app.scr_flg [datIdx] | (1 << app.scr_flg [10]));
									} else {
										ret = 1;
									}
								}
								if ((app.scr_flg [datIdx]) != ret) {
									chk = 0;
								}
							}
							chk2 = get_byte_code (app, start_idx + size_x);
							if (chk2 < 230) {
								datIdx = get_byte_code (app, start_idx + size_x);
								size_x++;
							}
						} while (chk2 < 230);
						break;
					case 245:	//>=
					case 244:	//<=
					case 243:	//>
					case 242:	//<
					case 241:	//==
					case 240:	//!=
						// Layout is operator, flag index, value, each one byte.
						mode = chk2;
						chk2 = get_byte_code (app, start_idx + 1);
						num = get_byte_code (app, start_idx + 2);
						if (chk_flg (app, chk2, num, mode) == 0) {
							chk = 0;
						}
						size_x = 3;
						break;
					case 251:	//>=
					case 250:	//<=
					case 249:	//>
					case 248:	//<
					case 247:	//==
					case 246:	//!=
						ahit = 1;
						// Layout is operator, variable index, value. Both operands are single
						// bytes, so only variables and values 0..255 are reachable.
						mode = chk2;
						chk2 = get_byte_code (app, start_idx + 1);
						num = get_byte_code (app, start_idx + 2);
						
						if (chk2 == 307 && mode == 247) {
							if (app.scr_flg [230 + num] == 0) {
								app.scr_hensu [307] = chk_event (app, 4, app.scr_hensu [299]);
							} else {
								app.scr_hensu [307] = 9999;
							}
						}
						
						if (ahit != 0 && (chk_hensu (app, chk2, num, mode) == 0))
							chk = 0;
						size_x = 3;
						break;
					case 239:	//アイテムキャラかどうか・道具
						// Layout is 239, item group, offset added to item_base_tbl for that group,
						// and expected value. An optional count byte below 230 follows; without it
						// the count defaults to 1.
						item_cnt = 1;
						chk2 = (byte)get_byte_code (app, start_idx + 1);
						cx = get_byte_code (app, start_idx + 2);
						num = get_byte_code (app, start_idx + 3);
						size_x = 4;
						
						cy = (byte)get_byte_code (app, start_idx + 4);
						if (cy < 230) {
							item_cnt = cy;
							size_x++;
						}
						
						if (chk_data (app, item_base_tbl [chk2] + cx, num, item_cnt) == 0)
							chk = 0;
						break;
					case 237:	//NPCキャラ
					case 238:
						// 237 compares variable 10, and 238 variable 11, against the listed ids;
						// chkChrHit keeps the list position of the last match. 238 also sets csr,
						// which exempts the record from the chk_option rule.
						if (chk2 == 238) {
							csr = 1;
						}
						datIdx = chk2 - 237;
						size_x = 1;
						cx = 0;
						app.chkChrHit = -1;
						for (; ; ) {
							chk2 = get_byte_code (app, start_idx + size_x);
							if (chk2 < 230) {
								if (app.scr_hensu [10 + datIdx] == (short)chk2) {
									cx = 1;
									app.chkChrHit = size_x - 1;
								}
							} else {
								// A record that already failed stays failed even if an id matches.
								if (chk != 0)
									chk = cx;
								break;
							}
							size_x++;
						}
						break;
					case 231:	//座標チェック
						// Coordinate bytes are multiplied by 60 and compared with variables 294
						// and 295. Low nibble 1 selects an inclusive box: x = 2, y = 3, width 1
						// and height 1 accept 120..180 by 180..240. Otherwise the position must
						// match exactly.
						chk2 = num = get_byte_code (app, start_idx + 1);
						ahit = 0;
						size_x = 4;
						x = get_byte_code (app, start_idx + 2) * 60;
						y = get_byte_code (app, start_idx + 3) * 60;
						if ((num & 0x0f) == 1) {	//下位４ビットが１の時、二つ目データを見に行く←座標の範囲チェック
							size_x = 6;
							size_y = get_byte_code (app, start_idx + 4) * 60;
							rep_y = get_byte_code (app, start_idx + 5) * 60;
							if (app.scr_hensu [294] >= x && app.scr_hensu [294] <= x + size_y && app.scr_hensu [295] >= y && app.scr_hensu [295] <= y + rep_y) {
								ahit = 1;
							}
						} else if (app.scr_hensu [294] == x && app.scr_hensu [295] == y) {
							ahit = 1;
						}
						if (ahit == 0)
							chk = 0;
						break;
					case 236:	//NPC配置予約
						// Placement bytes are kept only if the record has passed so far, and they
						// are appended to makParDat in order.
						if (chk != 0) {
							app.makParCnt = 0;
							app.set_par_flg = 1;
						}
						size_x = 1;
						while (true) {
							chk2 = get_byte_code (app, start_idx + size_x);
							if (chk2 < 230) {
								if (chk_mode == 0 && chk != 0) {
									app.makParDat [app.makParCnt++] = (sbyte)chk2;
								}
							} else {
								break;
							}
							size_x++;
						}
						break;
					case 235:	//フラグ設定
						if (chk_mode == 0 && chk != 0 && hit == 0) {
							chk2 = get_byte_code (app, start_idx + 1);
							num = get_byte_code (app, start_idx + 2);
							// Flags 6..9 act as bit sets. A nonzero value sets bit scr_flg[10] and
							// zero clears it, leaving the other bits alone.
							if (chk2 >= 6 && chk2 <= 9) {
								if (num != 0) {	//ビットセット
									num = (app.scr_flg [chk2] | (1 << app.scr_flg [10]));
								} else {	//ビットクリア
									num = (app.scr_flg [chk2] & ~(1 << app.scr_flg [10]));
								}
							}
							app.scr_flg [chk2] = (sbyte)num;
							
							app.chrMakChk = true;
						}
						size_x = 3;
						break;
					case 234:	//ヘンスウ設定
						if (chk_mode == 0 && chk != 0 && hit == 0) {
							chk2 = get_byte_code (app, start_idx + 1);
							num = get_byte_code (app, start_idx + 2);
							app.scr_hensu [chk2] = (short)num;
							app.chrMakChk = true;
						}
						size_x = 3;
						break;
					case 233:	//アイテム設定
						if (chk_mode == 0 && chk != 0 && hit == 0) {
							chk2 = get_byte_code (app, start_idx + 1);
							num = get_byte_code (app, start_idx + 2);
							item_chk (app, chk2, num);
						}
						size_x = 3;
						break;
					case 232:	//NPCの出現・消滅設定・仲間から登録解除
						// This byte selects the effect for each listed NPC. 0 clears bit 0x10,
						// resets the NPC and requests a map redraw, 1 sets bits 0xC2, and 2 clears
						// them.
						npc_mode = get_byte_code (app, start_idx + 1);
						size_x = 2;
						while (true) {
							chk2 = get_byte_code (app, start_idx + size_x);
							if (chk2 < 230) {
								if (chk_mode == 0 && chk != 0 && hit == 0) {
									if (npc_mode == 0) {
										app.gchr_flg [chk2] &= ~0x10;
										gchr_Reset (app, chk2);
										ii = chr_idx_search (app, chk2, app.gchr_x [chk2], app.gchr_y [chk2], 1);
										app.map_rewrite_flg = 1;
										csr = 1;
									} else if (npc_mode == 1) {
										app.gchr_flg [chk2] |= 0xC2;
									} else if (npc_mode == 2) {
										app.gchr_flg [chk2] &= ~0xC2;
									}
								}
								size_x++;
							} else {
								break;
							}
						}
						break;
					default:
						break;
				}
				start_idx += size_x;
			}
		}
	}
	
	/// <summary>
	/// Walks forward one byte at a time, reading with get_scr_code mode 0 so a label reference
	/// compares as its target byte. Returns the first position equal to chk_dat's low byte, or -1
	/// at a 0xFF 0xFC marker.
	/// </summary>
	int chk_scr_dat (GameLib app, int start_idx, int chk_dat)
	{
		int scr_dm;
		
		chk_dat = chk_dat & 0xff;
		for (; ; ) {
			scr_dm = get_scr_code (app, start_idx, 0);
			if (scr_dm == 255 && (app.scr_data[start_idx+1] & 0xff) == 0xfc)
				return -1;
			if (scr_dm == chk_dat) {
				return start_idx;
			}
			start_idx++;
		}
	}
	
	/// <summary>
	/// Finds a message header: byte 92, decimal digits, then a 0 byte. When the number equals
	/// chknum or 9999, it stores the number in scr_now_chk_msg and returns the position after the
	/// 0. Otherwise it keeps searching until chk_scr_dat reaches a label marker.
	/// </summary>
	int chk_scr_msg (GameLib app, int start, int chknum)
	{
		int i, ii;
		int ret = -1;
		int code;
		System.Text.StringBuilder num = new System.Text.StringBuilder(string.Empty);
		
		app.scr_now_chk_msg = -1;
		
		// A negative start keeps only its low 16 bits, so -2 becomes 65534.
		if (start < 0) {
			start = start & 0xffff;
		}
		do {
			start = chk_scr_dat (app, start, 92);
			if (start >= 0) {
				num.Length = 0;
				i = 1;
				ii = 0;
				do {
					code = get_scr_code (app, start + i, 0);
					if (code >= 48 && code <= 57) {
						num.Append((char)code);
						i++;
					} else {
						ii = 1;
					}
				} while (ii == 0);
				// A header whose digits end in anything but 0 is skipped. If there are no digits,
				// int.Parse throws and code becomes 0, so a bare header matches only chknum 0.
				if (code == 0) {
					try {
						code = int.Parse(num.ToString());
					} catch (System.Exception) {
						code = 0;
					}
					num = new System.Text.StringBuilder(string.Empty);
					if (code == chknum || code == 9999) {
						// For example, bytes 92, '1', '2', 0 at start s leave i = 3, giving s + 4
						// for chknum 12.
						ret = start + i + 1;
						app.scr_now_chk_msg = code;
					}
				}
				start++;
			}
		} while (ret == -1 && start >= 0);
		return ret;
	}
	
	/// <summary>
	/// Parses a command from Shift-JIS bytes in stages. It finds a KEY_DIR_26 or KEY_DIR_30 opener
	/// and reads the name up to '=' into app.get_cmd. It then reads the value up to KEY_DIR_30 or
	/// KEY_DIR_27 into app.get_dat. After KEY_DIR_27, it scans for byte 92, returning 1, or
	/// KEY_DIR_26, returning 0; a KEY_DIR_30 end also returns 0.
	/// </summary>
	int cmd_dat_get (GameLib app, sbyte[] str, int idx)
	{
		string wkStr;
		int s_ch=0;
		int mode;
		int retFlg;
		sbyte code;
		byte[] wk = new byte[KEY_DIR_16];
		app.str_num_idx = s_ch = idx;
		app.str_end_cod = '\0';
		mode = 0;
		retFlg = 1;
		while (mode < 4) {
			code = str [idx];
			switch (mode) {
				case 0:
					if (code == KEY_DIR_26 || code == KEY_DIR_30) {
						s_ch = idx;
						mode = 1;
					}
					// s_ch stays one past idx, so when the opener is found the name starts at the
					// byte after it.
					s_ch++;
					break;
				case 1:
					if (code == 61) {
						app.get_cmd = sjis_to_unicode (str, s_ch, (idx - s_ch));
						s_ch = idx + 1;
						mode = 2;
					}
					break;
				case 2:
					if (code == KEY_DIR_30 || code == KEY_DIR_27) {
						// The length includes the terminating byte, so str_num_get sees it
						// alongside its ",)" stop characters.
						wkStr = sjis_to_unicode (str, s_ch, (idx - s_ch + 1));
						app.get_dat = str_num_get (app, wkStr, 0, ",)");
						if (code == KEY_DIR_30) {
							app.str_num_idx = idx;
							retFlg = 0;
							mode = 4;
						} else {
							mode = 3;
						}
					}
					break;
				case 3:
					if (code == 92) {
						app.str_num_idx = idx;
						mode = 4;
					} else if (code == KEY_DIR_26) {
						app.str_num_idx = idx;
						mode = 4;
						retFlg = 0;
					}
					break;
			}
			idx++;
		}
		return retFlg;
	}
}
