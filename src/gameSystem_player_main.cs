public partial class gameSystem {
	public int game_q_save_wait;
	public int mini_map_wait;
	// Per world map tile set, {the first cell class past the land}: the shore a party may step onto
	// from its ship (and an airship land on, from class 12). World 0's classes (atr_world): land 12,
	// shallows 13, sea 14, mountains 15.
	public int[][] map_hit_tbl = { new int[] { 13 } };
	public long game_q_save_flg;

	/// <summary>
	/// Converts the pixel position to a cell index and moves it chrDis pixels, in whole cells,
	/// along muki. It stores the resulting cell's pixel origin in app.hitX/hitY, then returns 255
	/// outside the map or the low byte of map_data for that cell. For example, if map_cel_size were
	/// 60, x 130 with muki 0 and chrDis 60 gives cell 2+1=3, and hitX becomes 180.
	/// </summary>
	private int hit_chk2(GameLib app, short x, short y, sbyte muki, short chrDis) {
		x = muki_pos_get(app, 0, (short)(x / app.map_cel_size), muki, chrDis / app.map_cel_size);
		y = muki_pos_get(app, 1, (short)(y / app.map_cel_size), muki, chrDis / app.map_cel_size);
		app.hitX = (short)(x * app.map_cel_size);
		app.hitY = (short)(y * app.map_cel_size);
		if (x < 0 || x >= app.map_size_x || y < 0 || y >= app.map_size_y) {
			return 255;
		}
		return (app.map_data[x][y] & 255);
	}

	/// <summary>
	/// Works like hit_chk2, but on fixed 60-pixel cells, with bounds of twice
	/// map_size_x/map_size_y. Off that area it returns SYS_KEY_BUTTON_ON; inside it returns
	/// get_atr_data's value for the cell's pixel origin.
	/// </summary>
	private int hit_chk(GameLib app, short x, short y, sbyte muki, short chrDis) {
		x = muki_pos_get(app, 0, (short)(x / 60), muki, chrDis / 60);
		y = muki_pos_get(app, 1, (short)(y / 60), muki, chrDis / 60);
		app.hitX = (short)(x * 60);
		app.hitY = (short)(y * 60);
		if (x < 0 || x >= app.map_size_x * 2 || y < 0 || y >= app.map_size_y * 2) {
			return SYS_KEY_BUTTON_ON;
		}
		int a = get_atr_data(app, x * 60, y * 60);
		return a;
	}

	private short get_atr_data(GameLib app, int x, int y) {
		return 0;
	}

	/// <summary>
	/// Returns 1 if any sampled cell in the block starting at the given pixel position has pattern
	/// ptn in its low byte, else 0. Columns are sampled every second cell across size_x*2. Mode 0
	/// samples every row of size_y*2 rows, and any other mode every second row. For example, size_x
	/// 2, size_y 1, mode 0 tests (x,y), (x,y+1), (x+2,y), (x+2,y+1); mode 1 tests only (x,y) and
	/// (x+2,y).
	/// </summary>
	private int map_ptn_chk(GameLib app, int x, int y, int size_x, int size_y, int ptn, int mode) {
		int a, b;

		x /= app.map_cel_size;
		y /= app.map_cel_size;
		if (mode == 0) {
			for (a = 0; a < size_x * 2; a += 2) {
				for (b = 0; b < size_y * 2; b++) {
					if ((app.map_data[x + a][y + b] & 255) == ptn) {
						return 1;
					}
				}
			}
		}
		else {
			for (a = 0; a < size_x * 2; a += 2) {
				for (b = 0; b < size_y * 2; b += 2) {
					if ((app.map_data[x + a][y + b] & 255) == ptn) {
						return 1;
					}
				}
			}
		}
		return 0;
	}

	/// <summary>
	/// Finds the character index to interact with, or -1. Modes 0 and 3 test the given pixel
	/// position itself; other modes first step one 60-pixel cell along muki, which is the cell
	/// faced.
	/// </summary>
	private int talk_chk(GameLib app, short x, short y, sbyte muki, int mode) {
		if (mode != 0 && mode != 3) {
			x = muki_pos_get(app, 0, x, muki, 60);
			y = muki_pos_get(app, 1, y, muki, 60);
		}
		int a = hit_chk(app, x, y, 0, 0);
		// Modes 0, 3 and 5 always search. Other modes search only when the attribute read by
		// hit_chk has any of bits 0x2, 0x8, 0x20 or 0x80.
		if (mode == 0 || mode == 3 || mode == 5 || ((a & (0x2 | 0x8 | 0x80 | 0x20)) != 0)) {
			int b = chr_idx_search(app, app.plyIdx, x, y, mode);
			if (b != -1) {
				// The type filter splits the two uses. Modes 0 and 3 accept only types 2, 11,
				// KEY_DIR_SC_UP and 9, the ones stepped on or boarded. Other modes accept every
				// type except those four.
				if ((mode != 0 && mode != 3 && (app.gchr_char_type[b] != 2 && app.gchr_char_type[b] != 11 && app.gchr_char_type[b] != KEY_DIR_SC_UP && app.gchr_char_type[b] != 9)) ||
					((mode == 0 || mode == 3) && (app.gchr_char_type[b] == 2 || app.gchr_char_type[b] == 11 || app.gchr_char_type[b] == KEY_DIR_SC_UP || app.gchr_char_type[b] == 9))) {
					return b;
				}
			}
		}
		return -1;
	}

	/// <summary>
	/// True when warp i's origin lies less than 24 pixels from (x,y) on both axes. For example,
	/// worp_x 100 and x 77 give a=23, which is inside; x 76 gives 24, which is outside.
	/// </summary>
	private bool worp_hani_chk(GameLib app, int x, int y, int i) {
		int a, b;

		a = app.worp_x[i] - x;
		b = app.worp_y[i] - y;
		if (a > -24 && a < 24 && b > -24 && b < 24) {
			return true;
		}
		return false;
	}


	/// <summary>
	/// Returns the warp hit by character num at (x,y), or -1. A type-1 character gets the warp zone
	/// index. The player gets worp_chr_idx, with the zone stored in app.worp_hit_idx for
	/// worp_hit_para_set to read.
	/// </summary>
	private int worp_hit_chk(GameLib app, int num, short x, short y, int mode) {
		int a;

		// A character that is neither the player nor type 1 gets no warp, and neither does the
		// player while scr_flg[KEY_DIR_23] is nonzero. In both cases the warp slot's flags are set
		// to 0x10|1 before -1 is returned.
		if ((num != app.plyIdx && app.gchr_char_type[num] != 1) || (num == app.plyIdx && app.scr_flg[KEY_DIR_23] != 0)) {
			app.gchr_flg[app.worp_chr_idx] = 0x10 | 1;
			return -1;
		}
		for (a = 0; a < app.worp_chr_cnt; a++) {
			if (app.worp_flg[a] != 0) {
				// Hits when the character's box fits wholly inside the zone's box, or, in mode 1,
				// when it is near the zone origin. For example, a zone at (120,120) sized 120x60
				// holds a 60x60 box at (180,120), since 240<=240 and 180<=180.
				if ((x >= app.worp_x[a] && (x + app.gchr_atr_size_x[num]) <= (app.worp_x[a] + app.worp_atr_size_x[a]) && y >= app.worp_y[a] && (y + app.gchr_atr_size_y[num]) <= (app.worp_y[a] + app.worp_atr_size_y[a])) ||
					(mode == 1 && worp_hani_chk(app, x, y, a))) {
					if (app.gchr_char_type[num] == 1) {
						return a;
					}
					else {
						app.worp_hit_idx = a;
						return app.worp_chr_idx;
					}
				}
			}
		}
		return -1;
	}


	/// <summary>
	/// Loads warp zone app.worp_hit_idx into the shared warp character slot, so worp_hit_chk must
	/// have set that index first. The slot takes the zone's place, direction and box, and the
	/// zone's parameter list is copied into makParDat.
	/// </summary>
	private void worp_hit_para_set(GameLib app) {
		int a = app.worp_hit_idx;

		app.gchr_flg[app.worp_chr_idx] = 1;
		// All four position arrays get the zone origin, so the slot's spawn, previous, target and
		// current positions agree.
		app.gchr_make_x[app.worp_chr_idx] = app.gchr_old_x[app.worp_chr_idx] = app.gchr_object_x[app.worp_chr_idx] = app.gchr_x[app.worp_chr_idx] = app.worp_x[a];
		app.gchr_make_y[app.worp_chr_idx] = app.gchr_old_y[app.worp_chr_idx] = app.gchr_object_y[app.worp_chr_idx] = app.gchr_y[app.worp_chr_idx] = app.worp_y[a];
		app.gchr_muki[app.worp_chr_idx] = app.worp_muki[a];
		app.gchr_atr_size_x[app.worp_chr_idx] = app.worp_atr_size_x[a];
		app.gchr_atr_size_y[app.worp_chr_idx] = app.worp_atr_size_y[a];
		app.worp_snd_flg = 1;
		app.makParCnt = app.worp_para_cnt[a];
		for (int b = 0; b < app.makParCnt; b++) {
			app.makParDat[b] = app.worp_para[a][b];
		}
		// Only a positive worp_map_name is used, and it is stored minus 1. Values above 2 and up
		// to KEY_DIR_1 are also copied to scr_hensu[1114].
		if (app.worp_map_name[a] > 0) {
			app.scr_hensu[260] = (short)(app.worp_map_name[a] - 1);
			if (app.scr_hensu[260] <= KEY_DIR_1 && app.scr_hensu[260] > 2) {
				app.scr_hensu[1114] = app.scr_hensu[260];
			}
		}
		if (app.worp_bit_num[a] > 0) {
			app.scr_hensu[268] = app.worp_bit_num[a];
			// scr_hensu[268] keeps the last bit number. The numbered flag in the packed array at
			// scr_hensu[312] is set only when sint_bit_get reads it as 0.
			if (sint_bit_get(app, app.scr_hensu, 312, 3, app.worp_bit_num[a]) == 0) {
				sint_bit_set(app, app.scr_hensu, 312, 3, app.worp_bit_num[a], 1);
			}
		}
	}

	private void worp_chr_clr(GameLib app) {
		// Only slot indexes 1 to 199 are touched; -1 and 0 leave every flag unchanged.
		if (app.worp_chr_idx > 0 && app.worp_chr_idx < 200) {
			app.gchr_flg[app.worp_chr_idx] |= KEY_DIR_2;
		}
	}

	/// <summary>
	/// Returns the first live character, other than my, that matches at (x,y), or -1. Modes 0, 3
	/// and 4 scan from the highest index down, and the other modes scan upward. Modes up to 1, plus
	/// 3 and 4, need my's box to fit inside the candidate's target box; any other mode takes a
	/// candidate whose centre-to-centre distance (both offset by 30) is under 60.
	/// </summary>
	private int chr_idx_search(GameLib app, int my, short x, short y, int mode) {
		int a;
		int b;
		int d;
		int e;
		int f = -1;
		bool g;

		// Only modes 0 and 4 look for warps. When the searcher is itself type 1 and stands in one,
		// SYS_KEY_BUTTON_ON is returned before any character is tested.
		if (mode == 0 || mode == 4) {
			f = worp_hit_chk(app, my, x, y, 0);
			if (f >= 0 && app.gchr_char_type[my] == 1) {
				return SYS_KEY_BUTTON_ON;
			}
		}
		if (mode != 0 && mode != 3 && mode != 4) {
			a = 0;
			b = 1;
			d = app.eveChrCnt;
		}
		else {
			a = app.eveChrCnt - 1;
			b = -1;
			d = -1;
		}
		do {
			g = false;

			if (mode <= 1 || mode == 3 || mode == 4) {
				// f is the warp character slot from worp_hit_chk, so it is -1 in the other modes.
				// Reaching that index in the scan returns it. Outside mode 4 it first loads the
				// zone with worp_hit_para_set, unless it is already the player's current event.
				if (f >= 0 && a == f) {
					if (mode != 4 && f != app.ply_atr_now_eve) {
						worp_hit_para_set(app);
					}
					return f;
				}
				if (x >= app.gchr_object_x[a] && (x + app.gchr_atr_size_x[my]) <= (app.gchr_object_x[a] + app.gchr_atr_size_x[a]) &&
					y >= app.gchr_object_y[a] && (y + app.gchr_atr_size_y[my] <= app.gchr_object_y[a] + app.gchr_atr_size_y[a])) {
					g = true;
				}
			}
			else {
				e = sub_dis_get(app, x + 30, y + 30, app.gchr_x[a] + 30, app.gchr_y[a] + 30);
				if (e < 60) {
					g = true;
				}
			}
			// Characters with flag 32, dead characters and the searcher itself never match, even
			// when their box or distance test passed.
			if (a != my && gchr_chk_life(app, a) && (app.gchr_flg[a] & 32) == 0 && g) {
				return a;
			}
			a += b;
		} while (a != d);

		return -1;
	}

	/// <summary>
	/// Moves pos by size only when muki's low bit equals cod (0 for x, 1 for y). Muki 0 adds to x,
	/// 2 subtracts from x, 1 subtracts from y and 3 adds to y. For example, muki 3 gives
	/// ((3+1)&amp;2)==0, so y grows. Only the low two bits of muki decide the move.
	/// </summary>
	private short muki_pos_get(GameLib app, int cod, short pos, sbyte muki, int size) {
		if ((muki & 1) == cod) {
			if (((muki + 1) & 2) == 0) {
				pos += (short)(size);
			}
			else {
				pos -= (short)(size);
			}
		}
		return pos;
	}

	/// <summary>
	/// Runs one frame of map play. The script runs first, and nothing more happens when there are
	/// no characters. A pending effect wait, an open menu, an effect draw or a shop each take the
	/// rest of the frame; otherwise the player is controlled and then every active character
	/// thinks, moves and updates its collision box.
	/// </summary>
	private void run_scr(GameLib app) {
		run_scr_work_clr(app);
		scr_go(app, 0);
		if (app.eveChrCnt == 0) {
			return;
		}

		if (app.efe_wait_pha != 0) {
			if (app.efe_wait_pha == 2) {
				efe_wait_set(app, 3);
			}
			disp_efe_ctrl(app);
			app.map_rewrite_flg = 1;
			return;
		}

		// Moving and icy floors push characters only while no message is shown or waiting and no
		// menu is open.
		if (app.scr_msg_idx == -1 && app.scr_msg_wait == 0 && app.mnuFlg == 0) {
			jidou_yuka_mov_chk(app);
			ice_yuka_mov_chk(app);
		}
		if (app.npc_eve_req != -1) {
			// A queued NPC event starts only when scr_hensu[0] is 0, player_walk_end_flg is not 7,
			// and the player stands exactly on its target position, so it never begins mid-step.
			// Until then it stays in npc_eve_req.
			if (app.scr_hensu[0] == 0 && app.player_walk_end_flg != 7 && app.gchr_x[app.plyIdx] == app.gchr_object_x[app.plyIdx] && app.gchr_y[app.plyIdx] == app.gchr_object_y[app.plyIdx]) {
				app.scr_hensu[3] = 0;
				app.scr_hensu[10] = 200;
				app.scr_hensu[11] = (short)app.npc_eve_req;
				app.scr_hensu[0] = 4;
				app.scr_flg[KEY_DIR_22] = 1;
				app.npc_eve_req = -1;
			}
		}
		fukidasi_ctrl(app, 100);
		// While the script holds a lock or a menu is open, the route control is reset, the zoom
		// target is cleared to -1 and the player's next position is reset.
		if (Scr_lock_chk(app) || app.mnuFlg != 0) {
			GSYS.route_ctrl_init(1);
			zoom_tx = zoom_ty = -1;
			ply_next_pos_init(app);
		}
		if (!Scr_lock_chk(app)) {
			if (app.encounter_init_flg != 0) {
				if (app.map_emy_flg != 0) {
					encounter_init(app);
				}
				app.encounter_init_flg = 0;
			}
			// With a menu open, only counters of active characters without flags 0x30 advance; no
			// character thinks or moves and no collision box changes this frame.
			if (app.mnuFlg != 0) {
				for (int i = 0; i < app.eveChrCnt; i++) {
					if (app.gchr_flg[i] != 0 && (app.gchr_flg[i] & 0x30) == 0) {
						gchr_cnt_ctrl(app, i);
					}
				}
				if (app.mnuFlg == KEY_DIR_18) {
					app.map_rewrite_flg = 1;
				}
				menu_ctrl(app);
				return;
			}
			if (app.scr_msg_wait == 0 && app.efe_draw_flg != 0 && (app.efe_draw_flg & 0x80) == 0) {
				disp_efe_ctrl(app);
				app.map_rewrite_flg = 1;
				app.cptDrw &= (~0x8);
				// Bit 0x80 in efe_draw_flg marks a finished effect. At that point map_effect_mode
				// 1 changes gamPha to KEY_DIR_18, and both mode and flag are cleared.
				if ((app.efe_draw_flg & 0x80) != 0) {
					switch (app.map_effect_mode) {
					case 1:
						app.gamPha = KEY_DIR_18;
						break;
					case 2:
						break;
					}
					app.map_effect_mode = 0;
					app.efe_draw_flg = 0;
				}
				return;
			}
			// A nonzero scr_hensu[301] keeps the shop open. The soft key layout is set to 3 only
			// while shop_sel_flg is below KEY_DIR_7.
			if (app.scr_hensu[301] != 0) {
				if (app.shop_sel_flg < KEY_DIR_7) {
					app.sftKeyChg = 3;
				}
				select_shop_item(app, app.scr_hensu[301]);
				return;
			}
			gctrl_player_main(app);
			if (app.scr_msg_wait != 0) {
				ply_next_pos_init(app);
			}
		}
		else {
			ply_next_pos_init(app);
		}

		if (app.mnuFlg != 0) {
			return;
		}

		int a;
		int b;
		int d = 0;
		app.map_rewrite_flg = 1;
		bool lock_flg = Scr_lock_chk(app);

		view_scrl_ctrl(app);
		for (a = 0; a < app.eveChrCnt; a++) {
			if (app.gchr_flg[a] != 0) {
				b = 0;
				// The player is driven here only under a lock or a running move play, since
				// gctrl_player_main moves it otherwise. Other characters think only while they are
				// being moved or no message is shown or waiting.
				if (a != app.plyIdx || lock_flg || move_play_chk(app, a)) {
					b = 1;
					if (move_char_chk(app, a) || (app.scr_msg_idx == -1 && app.scr_msg_wait == 0)) {
						b = gchr_think(app, a, 0);
						if (a == app.plyIdx) {
							app.map_rewrite_flg = 1;
						}
					}
				}
				// When gchr_think did not run or returned 0, a queued movement code moves the
				// character. An explicit target point is used when both coordinates are set;
				// otherwise the step uses the code, distance and speed.
				if (b == 0 && chr_mov_code_get(app, a)) {
					if (app.chr_mov_x != -1 && app.chr_mov_y != -1) {
						app.gchr_object_x[a] = app.chr_mov_x;
						app.gchr_object_y[a] = app.chr_mov_y;
						app.gchr_spd[a] = app.chr_mov_spd;
					}
					else {
						gchr_move(app, a, app.chr_mov_cod, app.chr_mov_dis, 2, app.chr_mov_spd, 1);
					}
				}
				// Types 2, 11 and KEY_DIR_SC_UP never occupy the collision map. Others clear their
				// box at the previous position and mark it at the new target, so the map follows
				// each step. A flag-8 character at 0 HP is not marked unless scr_flg[KEY_DIR_1] is
				// set.
				if ((app.gchr_flg[a] & 0x30) == 0) {
					if (app.gchr_char_type[a] != 2 && app.gchr_char_type[a] != 11 && app.gchr_char_type[a] != KEY_DIR_SC_UP) {
						set_hit_atr(app, app.gchr_old_x[a], app.gchr_old_y[a], app.gchr_atr_size_x[a], app.gchr_atr_size_y[a], false);
					}
					if (d == 0) {
						gchr_cnt_ctrl(app, a);
					}
					if (app.gchr_char_type[a] != 2 && app.gchr_char_type[a] != 11 && app.gchr_char_type[a] != KEY_DIR_SC_UP && (app.gchr_flg[a] & 0x30) == 0) {
						if (app.scr_flg[KEY_DIR_1] != 0 || (app.gchr_flg[a] & 8) == 0 || app.gchr_hp[a] > 0) {
							set_hit_atr(app, app.gchr_object_x[a], app.gchr_object_y[a], app.gchr_atr_size_x[a], app.gchr_atr_size_y[a], true);
						}
					}
				}
				app.gchr_old_x[a] = app.gchr_object_x[a];
				app.gchr_old_y[a] = app.gchr_object_y[a];
			}
		}
	}

	/// <summary>
	/// Turns player input into actions for one frame. It first handles an airship climbing or
	/// landing, then step-on events at the end of a walk, the menu key, talking and boarding or
	/// leaving vehicles, and finally choosing and starting the next step.
	/// </summary>
	private void gctrl_player_main(GameLib app) {
		int j;
		int d;
		int e;
		int f;
		int g;
		int mx;
		int my;
		int m = -1;
		int n;
		int p;
		int q = 4;
		int r = 0;

		app.map_rewrite_flg = 1;
		if (move_play_chk(app, app.plyIdx)) {
			return;
		}
		if (app.move_aft_eve != -1 && app.move_chr_cnt == 1) {
			if (app.scr_msg_wait == 3 || app.mov_next_flg) {
				return;
			}
		}

		if (app.ply_atr_now_eve_set_flg) {
			app.ply_atr_now_eve = chr_idx_search(app, app.plyIdx, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], 4);
			app.ply_atr_now_eve_set_flg = false;
		}

		// While air_ship_addy is nonzero, the airship's height offset changes by it each frame and
		// all other input is ignored. At 96 the climb stops.
		if (app.air_ship_addy != 0) {
			app.air_ship_ofy = app.air_ship_ofy + app.air_ship_addy;
			app.sftKeyChg = 0;
			app.sftKeyChg2 = 0;
			// At height 0 the landing cell is checked. Landing needs no character there and a tile
			// class from KEY_DIR_SC_UP up to, but not including, the shore class of the current
			// tile set, outside KEY_DIR_23 to KEY_DIR_24. Otherwise addy turns positive and the
			// airship climbs again.
			if (app.air_ship_ofy <= 0) {
				n = chr_idx_search(app, app.plyIdx, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], 0);
				d = 0;
				if (n < 0) {
					j = hit_chk2(app, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], 0, 0);
					if (j < map_hit_tbl[map_png_tbl[0][0]][0] && j >= KEY_DIR_SC_UP) {
						if (j < KEY_DIR_23 || j > KEY_DIR_24) {
							d = 1;
						}
					}
				}
				if (d == 0) {
					app.air_ship_ofy = 0;
					app.air_ship_addy = KEY_DIR_SC_UP;
				}
				else {
					app.air_ship_addy = 0;
					app.air_ship_ofy = 0;
					app.scr_hensu[3] = KEY_DIR_15;
					app.scr_hensu[0] = 1;
					// On landing, character 2 and scr_hensu[93]/[94] take the player's position,
					// and script 3 is set to KEY_DIR_15.
					app.gchr_x[2] = app.scr_hensu[93] = app.gchr_x[app.plyIdx];
					app.gchr_y[2] = app.scr_hensu[94] = app.gchr_y[app.plyIdx];
					bgm_req(app, 0);
				}
			}
			else if (app.air_ship_ofy >= 96) {
				app.air_ship_ofy = 96;
				app.air_ship_addy = 0;
			}
			return;
		}

		if ((app.gchr_flg[app.plyIdx] & 0xC00) == 0) {
			app.sftKeyChg = 2;
			app.sftKeyChg2 = 0;
			if (app.scr_flg[138] != 0) {
				app.sftKeyChg2 = 5;
			}
		}
		// Everything below runs only on frames where gchr_think returns 0 for the player.
		if (gchr_think(app, app.plyIdx, 1) == 0) {
			if (app.scr_hensu[299] <= 2) {
				app.scr_hensu[251] = app.gchr_x[app.plyIdx];
				app.scr_hensu[252] = app.gchr_y[app.plyIdx];
			}
			app.gchr_flg[app.plyIdx] &= (~0x80);
			app.scr_flg[10] = 0;

			if (app.iniMesFlg != 0) {
				if (app.iniMesFlg == 1) {
					app.scr_hensu[3] = 4;
				}
				else {
					app.scr_hensu[3] = KEY_DIR_8;
					eve_msg_go_chk(app);
				}
				app.scr_hensu[0] = 1;
				app.iniMesFlg = 0;
				return;
			}

			if (app.quick_save_flg != 0) {
				app.quick_save_flg = 0;
				app.quick_save_cansel = 0;
			}
			// This part runs once per finished walk, while no character is being pushed. A warp
			// walk counts down, and at 0 quick_save_flg is set to 1. Step-on events are looked for
			// only once warp walking is over.
			if (app.pshChr == -1 && (app.player_walk_end_flg & 4) != 0) {
				if (app.worpWalk != 0) {
					app.worpWalk--;
					if (app.worpWalk == 0) {
						app.quick_save_flg = 1;
					}
				}
				app.player_walk_end_flg = 0;
				if (app.gchr_hp[app.plyIdx] <= 0) {
					return;
				}
				if (app.worpWalk == 0) {
					m = talk_chk(app, app.plyIdx, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], app.gchr_muki[app.plyIdx], 0);
					if (m != -1) {
						// Type-11 events trigger only while scr_flg[KEY_DIR_23] is 2, and every
						// other type only while it is not.
						if (app.scr_flg[KEY_DIR_23] != 2 && app.gchr_char_type[m] == 11) {
							m = -1;
						}
						else if (app.scr_flg[KEY_DIR_23] == 2 && app.gchr_char_type[m] != 11) {
							m = -1;
						}
					}
				}
				if (m != -1) {
					app.scr_hensu[11] = app.plyIdx;
					// The same event is not retriggered while the player stays on it.
					// scr_flg[KEY_DIR_20] is set when player and event face the same way, and a
					// pending quick save moves to state 2.
					if (app.ply_atr_now_eve != m && Scr_event_go_chk(app, (short)m)) {
						app.scr_flg[KEY_DIR_20] = 0;
						if (app.gchr_muki[app.plyIdx] == app.gchr_muki[m]) {
							app.scr_flg[KEY_DIR_20] = 1;
						}
						if (app.quick_save_flg != 0) {
							app.quick_save_flg = 2;
						}
						app.mini_map_wait = 0;
						app.ply_atr_now_eve = m;
						app.jidou_muki = -1;
					} else if (app.gchr_char_type[m] != 9) {
						if (app.ply_atr_now_eve != m) {
							app.ply_atr_now_eve = -1;
						}
						m = -1;
					}
					app.worp_snd_flg = 0;
				}
				else {
					app.ply_atr_now_eve = -1;
					d = 0;
				}
			}
			if (m == -1) {
				if (app.efe_draw_flg == 0 || (app.efe_draw_flg & 0x80) != 0) {
				if (app.gchr_think_cnt[app.plyIdx] == 0 || (tnk_act_chk(app, app.plyIdx) && app.pshChr == -1)) {
					app.genFlg = 1;
					if (r == 0 && app.worpWalk == 0) {
						app.delFlg = app.genFlg = 0;
						if (app.movKey == 0 && (app.joyTrg & _KEY_DIR_SOFT1) != 0) {
							snd_req_sub(app, KEY_DIR_SC_DN, 1);
							app.mnuFlg = KEY_DIR_18;
							shared_data.key_spr_not_draw = 1;
							app.sftKeyChg = 3;
							app.sftKeyChg2 = 0;
							app.scr_hensu[7] = 1;
							app.selMnu = 0;
							sel_ctrl_sub_init(app, 2, app.selMnu, 10, 5, 1);
							app.scr_hensu[294] = app.gchr_object_x[app.plyIdx];
							app.scr_hensu[295] = app.gchr_object_y[app.plyIdx];
							app.scr_hensu[1110] = app.gchr_muki[app.plyIdx];
							app.cur_col = 0;
							app.show_stat_sel = 0;
							app.show_chr = 0;
							app.show_skill_flg = 0;
							app.show_chr_sel = 0;
							app.sub_menu_flg = 0;
							app.item_chg_flg = 0;
							app.player_max = (sbyte)player_num_get(app);
							app.map_name_pha = 0;
							app.show_item_sel = 0;
							app.show_quest_sel = 0;
							app.menu_act_time = -10;
						}
						else {
							if (app.movKey == 0 && ((app.joyTrg & _KEY_DIR_SELECT) != 0 || app.magTrg != 0 || app.mag_atk_cnt != 0)) {
								m = -1;
								if ((app.joyTrg & _KEY_DIR_SELECT) != 0) {
									m = talk_chk(app, app.plyIdx, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], app.gchr_muki[app.plyIdx], 1);
								}
								app.mini_map_wait = 0;
								// Talking on foot to a type-8 character turns it to face the
								// player, using (muki+2)&3: 0 and 2 swap, and so do 1 and 3. This
								// happens only when the event can run, its flags 0xC0 are clear
								// and its image number is from 0 to KEY_DIR_25.
								if (app.scr_flg[KEY_DIR_23] == 0 && m != -1 && app.gchr_char_type[m] == 8) {
									bool go_flg = Scr_event_go_chk(app, (short)m);
									if (go_flg && (app.gchr_flg[m] & 0xC0) == 0 && (app.gchr_image_num[m] >= 0 && app.gchr_image_num[m] <= KEY_DIR_25)) {
										app.gchr_muki[m] = (sbyte)(((app.gchr_muki[app.plyIdx] + 2) & 3));
									}
									if ((app.gchr_flg[m] & 0x20000000) == 0) {
										snd_req_sub(app, KEY_DIR_SC_DN, 1);
									}
								}
								else { 
								if (app.scr_hensu[299] <= 2) {
									if (app.scr_flg[KEY_DIR_23] == 0) {
										// On foot, the player's own cell and then the cell 60
										// pixels left are checked. Finding character 2 while
										// scr_flg[58] is set boards the airship and starts its
										// climb from height 0.
										m = talk_chk(app, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], app.gchr_muki[app.plyIdx], 3);
										if (m < 0 && app.gchr_x[app.plyIdx] >= 60) {
											m = talk_chk(app, (short)(app.gchr_x[app.plyIdx] - 60), app.gchr_y[app.plyIdx], app.gchr_muki[app.plyIdx], 3);
										}
										if (m == 2 && app.scr_flg[58] != 0) {
											app.scr_hensu[3] = KEY_DIR_14;
											app.scr_hensu[0] = 1;
											app.air_ship_ofy = 0;
											app.air_ship_addy = KEY_DIR_SC_UP;
										}
									}
									else if (app.scr_flg[KEY_DIR_23] == 1) {
										// By ship, the faced cell must be below shore class 13 of
										// tile set 0. Leaving the ship needs no character there, a
										// type-11 character, or image KEY_DIR_16; the ship's place
										// is then kept in character 1 and scr_hensu[253]/[254].
										mx = muki_pos_get(app, 0, app.gchr_x[app.plyIdx], app.gchr_muki[app.plyIdx], 60);
										my = muki_pos_get(app, 1, app.gchr_y[app.plyIdx], app.gchr_muki[app.plyIdx], 60);
										j = hit_chk2(app, (short)mx, (short)my, 0, 0);
										if (j < map_hit_tbl[0][0]) {
											m = chr_idx_search(app, app.plyIdx, (short)mx, (short)my, 1);
											if (m < 0 || app.gchr_char_type[m] == 11 || app.gchr_image_num[m] == KEY_DIR_16) {
												app.scr_hensu[3] = KEY_DIR_13;
												app.scr_hensu[0] = 1;
												app.gchr_x[1] = app.scr_hensu[253] = app.gchr_x[app.plyIdx];
												app.gchr_y[1] = app.scr_hensu[254] = app.gchr_y[app.plyIdx];
											}
										}
									}
									else if (app.scr_flg[KEY_DIR_23] == 2) {
										// In the airship, a negative addy starts the descent, and
										// the landing check at the top runs on later frames.
										app.air_ship_addy = -12;
									}
								}
								}
							}
							else if ((app.gchr_flg[app.plyIdx] & 0xC00) == 0) {
								app.genFlg = 1;
								if (app.q_save_flg) {
									q_save(app, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], app.gchr_muki[app.plyIdx]);
									app.q_save_flg = false;
								}
							}
						}
					}
					if (app.genFlg == 1) {
						app.gchr_think_cnt[app.plyIdx] = 0;
						e = -1;
						// f is the pixels moved per frame. For example, cel_move_cnt 10 gives
						// 60/10=6, and scr_hensu[299] up to 2 forces 6.
						f = (60 / cel_move_cnt);
						if (app.scr_hensu[299] <= 2) {
							f = 6;
						}
						if (app.worpWalk != 0) {
							e = app.gchr_muki[app.plyIdx];
						}
						else if (r == 0 && app.movKey == 0) {
							// g holds the direction keys newly pressed this frame. Keys held
							// unchanged keep the last direction in mov_vec. New presses take
							// priority in the order 128, 64, 1, 8, giving directions 2, 0, 1 and
							// 3.
							g = (int)((app.joy ^ app.mov_joy_old) & app.joy & DEF_KEY_MOVE);
							if ((g & DEF_KEY_MOVE) == 0 && (app.joy & DEF_KEY_MOVE) != 0 && (app.mov_joy_old & DEF_KEY_MOVE) == (app.joy & DEF_KEY_MOVE)) {
								e = app.mov_vec;
							}
							else {
								if ((g & 128) != 0) {
									e = 2;
								}
								else if ((g & 64) != 0) {
									e = 0;
								}
								else if ((g & 1) != 0) {
									e = 1;
								}
								else if ((g & 8) != 0) {
									e = 3;
								}
								if (e == -1) {
									// Each new step request raises game_q_save_flg and sets the
									// wait to 1. After a step request, the first frame without a
									// new press only counts the wait down, and a later one saves
									// with game_save mode 3 if steps were requested and
									// scr_hensu[261] is 0.
									if (game_q_save_wait > 0) {
										game_q_save_wait--;
									}
									else{
										if (game_q_save_flg > 0) {
											if (app.scr_hensu[261] == 0) {
												game_q_save_flg = 0;
												game_save(app, now_get_game_time(app), 3);
											}
										}
									}
								}
								else {
									game_q_save_flg++;
									game_q_save_wait = 1;
								}
							}

							// With no new press, a held key still gives a direction, with the same
							// priority.
							if (e == -1) {
								if ((app.joy & 128) != 0) {
									e = 2;
								}
								else if ((app.joy & 64) != 0) {
									e = 0;
								}
								else if ((app.joy & 1) != 0) {
									e = 1;
								}
								else if ((app.joy & 8) != 0) {
									e = 3;
								}
							}
							// With tap control (sys_save[KEY_DIR_14] 0 or 1) and no direction held,
							// the step toward the tapped cell comes from touch_pos_chg_key; a touch on a
							// registered button (touch_posi_key_chk: the menu's, the pad/tap button) is no
							// walk target and is dropped, as pad_chg_wait drops it.
							if (e == -1 && app.sys_save[KEY_DIR_14] <= 1) {
								int mjoy = 0;
								if (touch_pos_x[0] != -1 && touch_posi_key_chk(touch_pos_x[0], touch_pos_y[0]) != -1) {
									touch_pos_clr();
								}
								touch_pos_chg_key(app, ref mjoy, f);
								e = key_vect_get(mjoy);
								// A step toward the tap asks for the quick save as a key press does.
								if (e != -1) {
									q = 0;
									game_q_save_flg++;
									game_q_save_wait = 1;
								}
							}
							app.mov_joy_old = (int)app.joy;
							app.mov_vec = e;
						}
						if (e >= 0) {
							if (app.scr_flg[KEY_DIR_2] != 0) {
								app.movKey = 1;
							}
						}
						else if (app.movKey == 1 || r != 0) {
							app.gchr_flg[app.plyIdx] |= (0x40 | 0x80);
							e = app.gchr_muki[app.plyIdx];
							f *= 2;
						}
						if (e >= 0) {
							app.debComIdx = 0;
							p = 60;
							// Speed rules: the KEY_DIR_1 bit of sys_save[KEY_DIR_10] doubles f,
							// scr_flg[KEY_DIR_3] halves it, and any vehicle fixes it at double.
							// With cel_move_cnt 10, these give 12, 6 or 3 depending on which
							// apply.
							if ((app.sys_save[KEY_DIR_10] & KEY_DIR_1) != 0) {
								f = (60 / cel_move_cnt) * 2;
							}
							app.mini_map_wait = 8;
							if (app.mag_atk_cnt == 0) {
								if (app.scr_flg[KEY_DIR_3] != 0) {
									f /= 2;
								}
								app.player_walk_end_flg = 1;
								app.ply_old_x = app.gchr_x[app.plyIdx];
								app.ply_old_y = app.gchr_y[app.plyIdx];
								if (app.scr_flg[KEY_DIR_23] != 0) {
									f = (60 / cel_move_cnt) * 2;
									if ((app.sys_save[KEY_DIR_10] & KEY_DIR_1) != 0) {
										f = (60 / cel_move_cnt) * 2;
									}
									p = 60;
								}
								// A key step's goal is p on, a whole cell as gchr_move set it; gchr_think walks it out at f a
								// frame, and flg 4 (q) keeps gctrl_gchr_move from cutting it down to f. A tap step (q 0) is
								// half a cell under タッチＡ (touch_mov_cel_chk) and f under タッチＢ, whose goal
								// touch_pos_chg_key2 reaches within f: whole cells from half a cell off never reach it.
								gctrl_gchr_move(app, app.plyIdx, (sbyte)e, (short)p, q, f, 1);
								app.scr_hensu[92] = app.gchr_muki[app.plyIdx];
							}
							else {
								// During a magic attack, directions 4 and 7 fold to 0 and 5 and 6
								// fold to 2 before the step.
								if (e >= 4) {
									if (e == 4 || e == 7) {
										e = 0;
									}
									else {
										e = 2;
									}
								}
								gctrl_gchr_move(app, app.plyIdx, (sbyte)(e | KEY_DIR_2), (short)p, 0, f, 1);
							}
						}
					}
				}
				}
			}
			app.magTrg = 0;
		}
	}

	/// <summary>
	/// Each call counts the character's action counter down by one, so the call itself changes
	/// state. It is false for a flag-0x4000 character at 0 HP; otherwise it is true with flag
	/// 0x2000, or once the counter reaches 0 without a script lock.
	/// </summary>
	private bool tnk_act_chk(GameLib app, int num) {
		bool rtn = false;

		if (app.gchr_act_cnt[num] != 0) {
			app.gchr_act_cnt[num]--;
		}
		if (((app.gchr_flg[num] & 0x4000) != 0) && (app.gchr_hp[num] == 0)) {
			return rtn;
		}
		if (((app.gchr_flg[num] & 0x2000) != 0) || ((app.gchr_act_cnt[num] == 0) && !Scr_lock_chk(app))) {
			rtn = true;
		}
		return rtn;
	}

	private void paint_scr(GameLib app) {
		int a;
		int[] b = new int[]{1, 0};

		// With no characters, only a 960x640 fill is drawn: white when scr_flg[101] is 2, black
		// otherwise.
		if (app.eveChrCnt == 0) {
			if (app.scr_flg[101] == 2) {
				__setColor(app, 0xffffff);
			} else {
				__setColor(app, 0x000000);
			}
			_fillRect(0, 0, 960, 640);
			return;
		}

		gctrl_v2_ctrl_draw(app);

		// The array b orders two passes. Normally the 3D effects are drawn and flushed first and
		// cock_disp comes after; with a menu open, cock_disp goes first and the effects are drawn
		// over it.
		if (msg_game_ctrl(app) != 0) {
			if (app.mnuFlg != 0) {
				b[0] = 0; b[1] = 1;
			}

			for (a = 0; a < 2; a++) {

				if (b[a] == 0) {
					cock_disp(app);
				} else {
					efe_control();
					shared_data.draw_3d_flg = 0;
					draw_req_effect(0, 500);
					draw_req_effect(3, 500);
					i3d_flush(app);
					shared_data.draw_counter = 0;
				}

			}
		}
		else {
			cock_disp(app);
		}

	}

	/// <summary>
	/// Draws the characters. Live, on-screen types 2, KEY_DIR_SC_UP and 11 are drawn at once, under
	/// the rest. The player is skipped while in the airship.
	/// </summary>
	private void char_disp(GameLib app) {
		int a;
		int b;
		int d;
		int e;
		int f;
		int g;
		short[] h = new short[200];

		a = 0;
		// Collection runs from the highest index down into h, which holds up to 200 indexes.
		for (d = app.eveChrCnt - 1; d >= 0; d--) {
			if (gchr_chk_life(app, d) && chk_scr_area(app, d, app.gchr_x[d], app.gchr_y[d], 0)) {
				if (d != app.plyIdx || app.scr_flg[KEY_DIR_23] != 2) {
					if (app.gchr_char_type[d] != 2 && app.gchr_char_type[d] != KEY_DIR_SC_UP && app.gchr_char_type[d] != 11) {
						h[a++] = (short)d;
					}
					else {
						gchr_disp(app, d);
					}
				}
			}
		}
		// A bubble sort by gchr_y puts characters higher on screen first, so lower ones overlap
		// them. For example, y 300, 120 and 200 are drawn as 120, 200, 300. Equal y keep their
		// collection order, since only a strictly smaller y swaps.
		for (d = 0; d < a - 1; d++) {
			for (b = a - 1; b > d; b--) {
				e = app.gchr_y[h[b]];
				f = app.gchr_y[h[b - 1]];
				if (e < f) {
					g = h[b];
					h[b] = h[b - 1];
					h[b - 1] = (short)g;
				}
			}
		}
		for (d = 0; d < a; d++) {
			gchr_disp(app, h[d]);
		}
	}

}
