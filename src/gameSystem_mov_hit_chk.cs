/*
 * Decides whether a character may move onto, talk to or jump over the tiles and characters ahead
 * of it, working in pixels over 60-pixel map tiles. mov_hit_chk walks the leading corners of the
 * character's box from move_point_tbl. For each corner it reads the tile attribute and height,
 * lets the hedge, L and block helpers clear partial obstacles, and then tests other characters and
 * warps. talk_chk_sub gathers candidate tiles or characters at those corners and returns the
 * nearest one, while ply_jump_chk_sub looks up to two tiles ahead for a landing. Attribute ranges
 * are compared against thresholds in app.atrWlk, corner heights live in app.gchr_height, and
 * 0x2000 in a status means blocked whatever the attribute value.
 */
using UnityEngine;

/******************************************************
*		プレイヤー(自キャラ)関数群
******************************************************/
/*-------------------------------
*		キャラクター移動
*-------------------------------*/
partial class gameSystem {
	/// <summary>
	/// When nonzero, a mode 3 search in talk_chk_sub accepts highest-range tiles (above atrWlk[5]
	/// up to atrWlk[7]) within KEY_DIR_10 by KEY_DIR_26 pixels instead of KEY_DIR_2 on both axes.
	/// </summary>
	public int warp_chk_flg;
	/// <summary>
	/// Indexed by the two corner numbers recorded in kabe by talk_chk_sub; the value 0 to 3 picks
	/// which side of the character the event position is snapped to a tile boundary on.
	/// </summary>
	public int[][] chr_ver_chk_tbl;
	/// <summary>
	/// Per-direction x and y offset added to the character's object position when ply_jump_chk_sub
	/// scans ahead for its second leading corner.
	/// </summary>
	public int[][] jmp_chk_hosei_tbl;
	// The corners of a character's box (0 top left, 1 top right, 2 bottom left, 3 bottom right) that
	// lead a move in each direction (0 right, 1 up, 2 left, 3 down, 4-7 the diagonals).
	public sbyte[][] move_point_tbl = {
		new sbyte[] { 1, 3 }, new sbyte[] { 0, 1 }, new sbyte[] { 0, 2 }, new sbyte[] { 2, 3 },
		new sbyte[] { 0, 1, 3 }, new sbyte[] { 0, 1, 2 }, new sbyte[] { 0, 2, 3 }, new sbyte[] { 1, 2, 3 } };

	/*-------------------------------------
	*		移動判定
	--------------------------------------*/
	int mov_hit_chk(GameLib app, int num, short x, short y, sbyte vec, int mod) {
		// Returns the attribute status for moving character num to pixel (x, y) along vec: below
		// atrWlk[1] without 0x2000 is passable, and 63 means the leading corners would stand on
		// different heights. With mod 0, a passable move also stores the new corner heights.
		int i, cnt, wx, wy, mapx, mapy, mx, my;
		int sx, sy;
		int lvw = -1;
		// mstatus and height keep one entry per leading corner for the cross-corner height test
		// after the loop.
		int[] mstatus = new int[3];
		int[] height = new int[3];

		// A character with move type 5 gets 0 at once, skipping every check and leaving its
		// heights untouched.
		if (app.gchr_move_type[num] == 5)return 0;
		cnt = 2;
		// Cardinal directions lead with two corners and diagonals (vec 4 to 7) with three; e.g.
		// vec 4 tests corners 0, 1 and 3, the top and right edges.
		if (vec >= 4)cnt = 3;
		// sx, sy reach from the top-left pixel to the far corners: a 60-pixel box at x 120 gives
		// sx 59, so its right corner is pixel 179, still tile 2.
		sx = app.gchr_atr_size_x[num] - 1;
		sy = app.gchr_atr_size_y[num] - 1;
		mx = my = lvw = -1;
		int status = 0;
		int hig_off = 0;
		// Move type 11 ignores height differences between its corners and the tiles.
		if (app.gchr_move_type[num] == 11)hig_off = 1;
		for (i = 0; i < cnt; i++) {
			// wx, wy is the corner at the destination; mapx, mapy is the same corner at the
			// current object position, used to read the tile being left.
			wx = x; wy = y; mapx = app.gchr_object_x[num]; mapy = app.gchr_object_y[num];
			switch (move_point_tbl[vec][i]) {
				case 1:
					wx += sx;
					mapx += sx;
					break;
				case 2:
					wy += sy;
					mapy += sy;
					break;
				case 3:
					wx += sx;
					wy += sy;
					mapx += sx;
					mapy += sy;
					break;
			}
			mx = wx / 60;
			my = wy / 60;

			// Negative pixels are tested before the division result is used, since -1 / 60
			// truncates to 0 and would look in range. Off-map corners take the blocked value
			// atrWlk[1].
			if (wx < 0 || wy < 0 || map_over_chk(app, num, mx, my)) {
				status = app.atrWlk[1];
				break;
			}

			status = mstatus[i] = map_hit_get(app, num, mx, my);
			int hitbase = app.map_hit_base;
			// Only the KEY_DIR_1 bits of the tile height are compared with the corner's stored
			// height.
			lvw = app.map_dat_height[mx][my] & KEY_DIR_1;
			height[i]=app.gchr_height[num][move_point_tbl[vec][i]];
			if (height[i] != lvw && hig_off == 0) {
				// lvw becomes corner height minus tile height. A negative value (tile higher)
				// re-reads the attribute of the tile being left, so a step up is judged by what
				// lies under the character, and the difference is then made positive.
				lvw = height[i] - lvw;
				if (lvw < 0) {
					mstatus[i]=map_hit_get(app,	num, mapx / 60, mapy / 60);
					hitbase=app.map_hit_base;
					lvw *= -1;
				}
				// Only a one-level difference on a tile that toti_kaidan_chk accepts lets the
				// corner change height; e.g. corner 2 against tile 3 may pass, while 1 against 3
				// blocks. On success the corner takes the destination tile's height.
				if (lvw != 1 || !toti_kaidan_chk(app, mstatus[i])) {
					status = app.atrWlk[1];
					hitbase = status;
				} else {
					height[i]=(sbyte)(app.map_dat_height[mx][my] & KEY_DIR_1);
				}
			}

			// For char_type 4, an attribute below atrWlk[KEY_DIR_9], in either status or hitbase,
			// blocks at once with 0x2000.
			if(app.gchr_char_type[num] == 4) {//アリスのとき
				if(status < app.atrWlk[KEY_DIR_9] || hitbase < app.atrWlk[KEY_DIR_9]) {
					status |= 0x2000;
					break;
				}
			}

			// Statuses above atrWlk[KEY_DIR_8] are partial obstacles. Up to hedge_max they go to
			// the hedge check, then up to atrWlk[KEY_DIR_1] to the L check, then up to
			// atrWlk[KEY_DIR_5] to the block check. Each check runs only when its counter in app
			// is positive.
			if(status > app.atrWlk[KEY_DIR_8]) {
				// hedge_max is atrWlk[11], or, if that is 0, the first nonzero of atrWlk[10] and
				// atrWlk[9]; it can stay 0.
				int hedge_max = app.atrWlk[11];
				if(hedge_max == 0) {
					for(int atr_idx = 10; (hedge_max == 0 && atr_idx > 8); atr_idx--) {
						hedge_max = app.atrWlk[atr_idx];
					}
				}
				if(status <= hedge_max && app.atrCnt_hedge_hit > 0) {//行き止まり
					// A negative result means the path misses the obstacle's solid part. status &=
					// 0x2000 then keeps only that flag, dropping the attribute to 0 so the corner
					// counts as walkable.
					if(hedge_hit_chk(app, status, move_point_tbl[vec][i], mapx, mapy, wx, wy, mx, my) < 0) {
						status &= 0x2000;
					}
				} else if(status <= app.atrWlk[KEY_DIR_1] && app.atrCnt_L_hit > 0) {//Lの字
					if(L_hit_chk(app, status, move_point_tbl[vec][i], mapx, mapy, wx, wy, mx, my) < 0) {
						status &= 0x2000;
					}
				} else if(status <= app.atrWlk[KEY_DIR_5] && app.atrCnt_blk_hit > 0) {//ブロック当たれ
					// The block check gets the whole destination box (x, y, sx, sy) rather than
					// one corner's path.
					if(blk_hit_chk(app, status, move_point_tbl[vec][i], x, y, sx, sy, mx, my) < 0) {
						status &= 0x2000;
					}
				}
			}

			if(status >= app.atrWlk[1] || ((status & 0x2000) != 0)) {//属性により移動できない
				// For char_type 0 blocked by attribute alone on the first corner of a cardinal
				// move, the second leading corner is still tested. A character there sets
				// ply_hit_mst and replaces the status with 0x2000, and a warp result of 0 adds
				// 0x2000.
				if(app.gchr_char_type[num] == 0 && ((status & 0x2000) == 0)) {
					if(i == 0 && (vec <= 3)) {
						wx = x; wy = y;
						switch(move_point_tbl[vec][1]) {
							case 1:
								wx += sx;
								break;
							case 2:
								wy += sy;
								break;
							case 3:
								wx += sx;
								wy += sy;
								break;
						}
						if(chr_hit_chk(app, num, (short)wx, (short)wy, 0) > 0) {
							app.ply_hit_mst = 1;
							status = 0x2000;
						} else if(gctrl_ex_worp_hit_chk(app, num, (short)wx, (short)wy) == 0) {	//ワープ判定？
							status |= 0x2000;
						}
					}
				}
				break;
			}
			// char_type 1 (except move type 9) on an attribute from atrWlk[KEY_DIR_7] to atrWlk[3]
			// is blocked. If a cobweb record at the tile origin has ptn_mem set, a set ptn returns
			// atrWlk[KEY_DIR_9] straight away; a ptn of -1 is restored from ptn_mem when gchr_spc
			// is 0.
			if(app.gchr_char_type[num] == 1 && app.gchr_move_type[num] != 9 && app.atrWlk[KEY_DIR_7] <= status && app.atrWlk[3] > 0 && status<=app.atrWlk[3]) {//しょぼ
				status = app.atrWlk[1];
				COBWEB_TCB t = pos_cobweb_tcb_get(app, mx * 60, my * 60);
				if(t != null && t.ptn_mem != -1) {
					if(t.ptn != -1) {
						status = app.atrWlk[KEY_DIR_9];
						return status;
					} else {
						if(app.gchr_spc[num] == 0) {
							t.ptn = t.ptn_mem;
						}
					}
				}
				break;
			}

			// Mode 2 collision test against other characters at this corner; any index of 0 or
			// more blocks, and the player meeting a char_type 1 sets ply_hit_mst.
			int hitnum = chr_hit_chk(app, num, (short)wx, (short)wy, 2);
			if(hitnum >= 0) {
				if(num == app.plyIdx && app.gchr_char_type[hitnum] == 1) {
					app.ply_hit_mst = 1;
				}
				status |= 0x2000;
				break;
			} else if(gctrl_ex_worp_hit_chk(app, num, (short)wx, (short)wy) == 0) {	//ワープ判定？
				status |= 0x2000;
				break;
			}
		}

		// Every break in the loop leaves a blocked status, so this runs only after all cnt corners
		// were checked and mstatus and height are filled.
		if (status < app.atrWlk[1] && ((status & 0x2000) == 0)) {
			for (i = 1; i < cnt; i++) {
				// Two corners that both sit on attributes at or above atrWlk[KEY_DIR_9] but at
				// different heights fail with 63, e.g. heights 1 and 2 under corners 0 and 1.
				if (mstatus[0] >= app.atrWlk[KEY_DIR_9] && mstatus[i] >= app.atrWlk[KEY_DIR_9]
						&& height[0] != height[i]) {
					return 63;
				}
			}

			// mod 0 commits the move's corner heights; other mods only test.
			if (mod == 0) {
				for (i = 0; i < cnt; i++) {
					app.gchr_height[num][move_point_tbl[vec][i]]=(sbyte)height[i];
				}
			}
		}
		// Bit 0x4000 is stripped from the result, while 0x2000 stays for the caller.
		return (status & ~0x4000);
	}

	/// <summary>
	/// Sets all four corner heights of character num to the height bits of the tile under pixel (x,
	/// y), so later mov_hit_chk calls compare against one level.
	/// </summary>
	void gchr_hig_get(GameLib app, int num, short x,short y) {
		int i;
		sbyte height=(sbyte)(app.map_dat_height[x/60][y/60] & KEY_DIR_1);
		for(i=0;i<4;i++){
			app.gchr_height[num][i]=height;
		}
	}

	/*-------------------------------------
	*		話し掛け判定
	--------------------------------------*/
	int talk_chk(GameLib app, int num, short x, short y, sbyte vec, int mode) {
		// Runs the search with no excluded character and dist -1, which makes talk_chk_sub derive
		// its own distance limit. For characters 0 and 1, a hit outside mode 99 also copies the
		// event position into their fall slots.
		int ret = talk_chk_sub(app, num, x, y, vec, mode, -1, -1);
		if (mode != 99 && ret > 0 && num < 2) {
			app.chr_eve_pos_fall_x[num] = app.chr_eve_pos_x;
			app.chr_eve_pos_fall_y[num] = app.chr_eve_pos_y;
		}
		return ret;
	}

	//		mode:0	話し掛け
	//	!=	0		調べる
	//	mode:99	調べるの方向
	int talk_chk_sub(GameLib app, int num, short x, short y, sbyte vec, int mode, int not_chk, int dist) {
		// Finds what character num faces: in modes 3 and 99 a tile by attribute, otherwise another
		// character. Each checked corner i fills mapdat[i] as attribute or character index, tile
		// or pixel x and y, and a kind: 0 for a tile, 1 for a character, 2 for the warp's
		// character. kabe lists corners recorded on the lowest range, with 4 as unused. The
		// nearest candidate within the distance limit is returned, or -1.
		int i, j, cnt, status, wx, wy, sx, sy, mapx, mapy, mapj, hitnum, dis, rx, ry, hitnum2;
		int[][] mapdat = new int[4][];
		int mx, my;
		sbyte[] kabe = new sbyte[4];
		int cobweb_get_x,cobweb_get_y;
		int hit_item = 0;
		int attr, floor_cnt, cobweb_cnt;

		for (i = 0; i < 4; i++){
			mapdat[i]=new int[4];
		}
		cobweb_get_x = cobweb_get_y = 0;
		sx = app.gchr_atr_size_x[num] - 1;
		sy = app.gchr_atr_size_y[num] - 1;
		int num_set =-1;
		int mapcnt = 0;
		j = floor_cnt = cobweb_cnt = dis = 0;
		cnt = 2;
		// The SYS_KEY_BUTTON_ON bit is split off so mode compares as a plain number, and it is
		// passed on to the character search as hit_item.
		if((mode & SYS_KEY_BUTTON_ON) != 0) {
			mode &= ~SYS_KEY_BUTTON_ON;
			hit_item = SYS_KEY_BUTTON_ON;
		}
		// Mode 1 tests from one move ahead, shifted by the character's speed along vec.
		if((mode == 1)) {//移動先位置をチェックする場合
			x = muki_pos_get2(app, 0,  x,vec, app.gchr_spd[num]);//位置取得
			y = muki_pos_get2(app, 1,  y,vec, app.gchr_spd[num]);
		}
		//敵のとき
		if(((num == 0) && app.ply_efe_num == 1 && app.ply_efe_cnt > 0)) {
			// mapcnt forces the four-corner scan while character 0 has effect 1 running.
			mapcnt=1;
		}
        // Modes 3 and above, bit 0x8000 in gchr_flg, or mapcnt scan all four corners facing
        // gchr_muki. A positive num_set from mov_flo_dis_chk later cuts the lowest-range tile
        // search short.
        if ((mode >= 3) || ((app.gchr_flg[num] & 0x8000) != 0) || mapcnt != 0) {
            cnt = 4;
            vec = (sbyte)(app.gchr_muki[num] & 3);
            num_set = mov_flo_dis_chk(app, num, 0, 0);
        } else if (vec >= 4 && mode != 0) {
            cnt = 3;
        }
        for (i = 0; i < cnt; i++) {
            wx = x;
            wy = y;
            mapdat[i][0] = -1;
            kabe[i] = 4;

            // Four-corner scans take corners from move_point_tbl2 by facing; the others use the
            // leading corners from move_point_tbl.
            sbyte mi = (cnt == 4)?move_point_tbl2[vec & 3][i]:move_point_tbl[vec][i];
            switch (mi) {
                case 1:
                    wx += sx;
                    break;
                case 2:
                    wy += sy;
                    break;
                case 3:
                    wx += sx;
                    wy += sy;
                    break;
            }

            mapx = wx / 60;
            mapy = wy / 60;
            // Off-map corners are skipped and keep mapdat[i][0] at -1.
            if (mapx < 0 || mapx >= app.map_size_x || mapy < 0 || mapy >= app.map_size_y)
            {
                continue;
            }
            if (mode == 3 || mode == 99) {	//関数取得の場合
                attr = map_hit_get(app, num, mapx, mapy);
                if (attr > 0) {//何か有効な属性がいた場合
                    // Attributes from atrWlk[KEY_DIR_7] to atrWlk[7] qualify; when atrWlk[7] is 0,
                    // the upper bound is the larger of atrWlk[3] and atrWlk[5].
                    if ((attr >= app.atrWlk[KEY_DIR_7] && attr <= app.atrWlk[7])
                     || (app.atrWlk[7] == 0 && attr >= app.atrWlk[KEY_DIR_7] && (attr <= app.atrWlk[3] || attr <= app.atrWlk[5]))
                    ) {
                        if (mode != 99) {
                            // rx, ry is the mover's centre, taken at its current position or at
                            // (x, y) for mode 99, then lowered by a quarter of its height. mx and
                            // my are the per-axis distances from it to the tile origin offset by
                            // KEY_DIR_16.
                            rx = app.gchr_x[num] + (sx + 1) / 2;
                            ry = app.gchr_y[num] + (sy + 1) / 2;
                        } else {
                            rx = x + (sx + 1) / 2;
                            ry = y + (sy + 1) / 2;
                        }
                        ry += (sy + 1) / 4;

                        int wx2 = mapx * 60 + KEY_DIR_16;
                        int wy2 = mapy * 60 + KEY_DIR_16;
                        mx = sub_dis_get2(app, rx, 0, wx2, 0);
                        my = sub_dis_get2(app, 0, ry, 0, wy2);

                        // Lowest range: sets worp_on_flg and records the tile only when it is near
                        // on both axes, or once an earlier corner was recorded. Recorded corners
                        // are filled into kabe in order.
                        if (attr <= app.atrWlk[3]) {
                            app.worp_on_flg = 1;
                            // A hit here on the second corner, after a floor entry on the first,
                            // drops that floor entry.
                            if (i == 1 && floor_cnt > 0) {
                                mapdat[0][0] = -1;
                            }
                            if (num_set > 0)break;
                            int  mov_x,  mov_y;
                            if (num < 2) {
                                // While the player is mid-move, the allowance shrinks by one step
                                // of 60 / cel_move_cnt pixels.
                                if (app.now_mov_flg > 0) {
                                    mov_x = KEY_DIR_16 - 60 / cel_move_cnt;
                                    mov_y = KEY_DIR_16 - 60 / cel_move_cnt;
                                } else {
                                    mov_x = KEY_DIR_16;
                                    mov_y = KEY_DIR_16;
                                }
                            } else {
                                mov_x = mov_y = KEY_DIR_16;
                            }
                            if ((mx <= mov_x && my <= mov_y)
                                 || cobweb_cnt > 0
                            ) {
                                kabe[j] = mi;
                                j++;
                                mapdat[i][0] = attr;
                                mapdat[i][1] = mapx;
                                mapdat[i][2] = mapy;
                                mapdat[i][3] = 0;
                                dis = 1;
                                cobweb_cnt++;

                                // The player adds a second count from a later corner while the
                                // count is below 2, which feeds the snapping rules after the loop.
                                if (num == app.plyIdx && i > 0 && cobweb_cnt < 2) {
                                    cobweb_cnt++;
                                }
                            }
                        } else if (attr <= app.atrWlk[5]) {
                            // Middle range on the first corner of a two- or three-corner scan
                            // restarts as a four-corner scan: i = -1 becomes 0 at continue, and a
                            // diagonal vec is replaced by the facing.
                            if (i == 0 && cnt != 4) {
                                if (vec >= 4)vec = (sbyte)(app.gchr_muki[num] & 3);
                                cnt = 4;
                                i = -1;
                                continue;
                            } else if(i == 0 || floor_cnt > 0){//しょぼ
                                mapdat[i][0] = attr;
                                mapdat[i][1] = mapx;
                                mapdat[i][2] = mapy;
                                mapdat[i][3] = 0;
                                dis = 1;
                                floor_cnt++;
                            } else {
                                if (cobweb_cnt == 0) dis = 0;
                                floor_cnt = 0;
                            }
                        } else if (attr <= app.atrWlk[7]) {
                            // Highest range: the first tile near enough ends the scan, and
                            // warp_chk_flg widens the limits in mode 3.
                            if (mode == 3 && warp_chk_flg != 0) {
                                if (mx <= KEY_DIR_10 && my <= KEY_DIR_26) {
                                    mapdat[i][0] = attr;
                                    mapdat[i][1] = mapx;
                                    mapdat[i][2] = mapy;
                                    mapdat[i][3] = 0;
                                    dis = 1;
                                    break;
                                }
                            } else if (mx <= KEY_DIR_2 && my <= KEY_DIR_2) {
                                mapdat[i][0] = attr;
                                mapdat[i][1] = mapx;
                                mapdat[i][2] = mapy;
                                mapdat[i][3] = 0;
                                dis = 1;
                                break;
                            }
                        }
                    }
                }
            } else {
                if (mode != 99) {
                    // worp_ret is reset to -1 before each search, so the kind-2 test below sees
                    // only a value set after this point.
                    app.worp_ret = -1;
                    // Talking searches every corner; the other modes search only corners whose
                    // tile has bit 0x2000.
                    if (mode == 0 || (app.map_data[mapx][mapy] & 0x2000) != 0) {
                        attr = gctrl_chr_idx_search(app, num, (short)wx, (short)wy, 0x80 | hit_item | mode);
                        if (attr != -1) {
                            // Mode 0 accepts only char types 2, 9, 11 and KEY_DIR_SC_UP, other
                            // modes only the remaining types, and the target must also pass
                            // chk_scr_area.
                            if ((mode != 0 && (app.gchr_char_type[attr] != 2
                                        && app.gchr_char_type[attr] != 9
                                        && app.gchr_char_type[attr] != 11
                                        && app.gchr_char_type[attr] != KEY_DIR_SC_UP))
                                 || (mode == 0 && (app.gchr_char_type[attr] == 2
                                        || app.gchr_char_type[attr] == 9
                                        || app.gchr_char_type[attr] == 11
                                        || app.gchr_char_type[attr] == KEY_DIR_SC_UP))
                            ) {
                                if (chk_scr_area(app, attr, app.gchr_x[attr], app.gchr_y[attr], 0, 0)){ 
                                    dis = 1;
                                    mapdat[i][3] = 1;
                                    if (app.worp_ret != -1 && app.worp_chr_idx == attr){
                                        mapdat[i][3] = 2;
                                    }
                                    mapdat[i][0] = attr;
                                    mapdat[i][1] = wx;
                                    mapdat[i][2] = wy;
                                }
                            }
                        }
                    } else {
                        // Corners whose tile lacks 0x2000 fall back to the collision search,
                        // skipping not_chk; only a result above 0 counts.
                        if ((attr = chr_hit_chk_sub(app, num, (short)wx, (short)wy, 0, 0, not_chk)) > 0) {//何か有効な属性がいた場合
                            dis = 1;
                            mapdat[i][3] = 1;
                            if (app.worp_ret != -1 && app.worp_chr_idx == attr) {
                                mapdat[i][3] = 2;
                            }
                            mapdat[i][0] = attr;
                            mapdat[i][1] = wx;
                            mapdat[i][2] = wy;
                        }
                    }
                }
            }
        }

        // dis stays 0 when no corner recorded anything.
        if (dis <= 0)return -1;
        // status holds the best distance so far, starting at dist; hitnum2 keeps the kind of the
        // chosen entry.
        status = dist; hitnum = -1; hitnum2 = -1;
        rx = app.gchr_x[num] + app.gchr_atr_size_x[num] / 2;
        ry = app.gchr_y[num] + app.gchr_atr_size_y[num] / 2;
        int idx, sizex, sizey;
        for (i = 0; i < cnt; i++) {
            idx = mapdat[i][0];
            if (idx == -1)continue;
            // Tile entries count as a 60-pixel square at the tile origin; character entries use
            // the target's object position and box size.
            if (mode == 99 || mode == 3 || mapdat[i][3] == 0) {
                wx = mapdat[i][1] * 60;
                wy = mapdat[i][2] * 60;
                sizex = 60;
                sizey = 60;
            } else {
                wx = app.gchr_object_x[idx];
                wy = app.gchr_object_y[idx];
                sizex = app.gchr_atr_size_x[idx];
                sizey = app.gchr_atr_size_y[idx];
            }

			// Without a given limit, the limit becomes sub_dis_get of half the two widths and half
			// the two heights, taken once from the first candidate. For example, two 60-pixel
			// boxes give sub_dis_get(app, 0, 0, 60, 60).
			if(status == -1) {
				int ax=app.gchr_atr_size_x[num]/2 + sizex/2;
				int ay=app.gchr_atr_size_y[num]/2 + sizey/2;
				status = sub_dis_get(app, 0, 0, ax, ay);
			}
            mapj = sub_dis_get(app, rx, ry, wx + sizex / 2, wy + sizey / 2);
            // Only a strictly closer candidate replaces the best, so on a tie the earlier corner
            // wins.
            if (mapj >= 0 && mapj < status) {
                status = mapj;
                hitnum = idx;
                hitnum2 = mapdat[i][3];
                if (mode == 3) {
                    app.chr_eve_pos_x = (short)wx;
                    app.chr_eve_pos_y = (short)wy;
                }
                cobweb_get_x = wx;
                cobweb_get_y = wy;
            }
        }
        if (mode == 3 || mode == 99) {
            // Here hitnum holds a tile attribute, and a cobweb at the chosen tile cancels the
            // result. In mode 3, four or more counts put the event position on the character. With
            // two recorded corners, one side is snapped to a tile boundary via chr_ver_chk_tbl;
            // e.g. case 0 with gchr_x 130 and sx 59 gives 189 / 60 * 60 = 180.
            if (hitnum <= app.atrWlk[3]) {
                if (cobweb_pos_chk(app, cobweb_get_x, cobweb_get_y) != -1) return -1;
                if (mode == 3) {
                    if (cobweb_cnt >= 4) {
                        app.chr_eve_pos_x = app.gchr_x[num];
                        app.chr_eve_pos_y = app.gchr_y[num];
                    } else if (cobweb_cnt > 1 && kabe[0] < 4 && kabe[1] < 4) {
                        app.chr_eve_pos_x = app.gchr_x[num];
                        app.chr_eve_pos_y = app.gchr_y[num];
                        mapj = chr_ver_chk_tbl[kabe[0]][kabe[1]];
                        switch (mapj) {
                            case 0:
                                app.chr_eve_pos_x = (short)((app.gchr_x[num] + sx) / 60 * 60);
                                break;
                            case 1:
                                app.chr_eve_pos_y = (short)(app.gchr_y[num] / 60 * 60);
                                break;
                            case 2:
                                app.chr_eve_pos_x = (short)(app.gchr_x[num] / 60 * 60);
                                break;
                            case 3:
                                app.chr_eve_pos_y = (short)((app.gchr_y[num] + sy) / 60 * 60);
                                break;
                        }
                    }
                }

            } else if (hitnum <= app.atrWlk[5]) {
                // A middle-range result needs floor under all four corners when vec is 0 or 2, and
                // under two otherwise.
                if (vec == 2 || vec == 0) {
                    if (floor_cnt < 4) {
                        hitnum = -1;
                    }
                } else {
                    if (floor_cnt < 2) {
                        hitnum = -1;
                    }
                }
            }
        } else {
            // For talk types, a move type 5 target sets 0x8000 on the player, making its next
            // search a four-corner one. A kind-2 target is kept only when the mover's centre lies
            // within the target's half-size box.
            if (hitnum != -1 && hitnum2 > 0) {
                if (app.gchr_char_type[hitnum] == 2
                 || app.gchr_char_type[hitnum] == 9
                 || app.gchr_char_type[hitnum] == 11
                 || app.gchr_char_type[hitnum] == KEY_DIR_SC_UP) {
                    if (app.gchr_move_type[hitnum] == 5) {
                        if (num == app.plyIdx)
                            app.gchr_flg[num] |= 0x8000;
                    } else if (hitnum2 == 2) {
                        int lx, ly, wx2, wy2, hx, hy;
                        hx = app.gchr_atr_size_x[hitnum] / 2;
                        hy = app.gchr_atr_size_y[hitnum] / 2;
                        wx2 = app.gchr_x[hitnum] + hx;
                        wy2 = app.gchr_y[hitnum] + hy;
                        // E.g. a target 60 wide at x 100 has centre 130 and hx 30, so a mover
                        // centre x of 165 gives lx 35 and is rejected.
                        lx = rx - wx2;
                        if (lx < 0)lx *= -1;
                        ly = ry - wy2;
                        if (ly < 0)ly *= -1;
                        if (lx > hx || ly > hy) {
                            hitnum = -1;
                        }
                    }
                } else {
                    // Other characters, except char_type 1, are dropped when farther than their
                    // size plus half a step on both axes and their weight ends in 0.
                    if (app.gchr_char_type[hitnum] != 1
                        && status > (app.gchr_atr_size_x[hitnum] + 60 / cel_move_cnt / 2)
                        && status > (app.gchr_atr_size_y[hitnum] + 60 / cel_move_cnt / 2)
                        && (app.gchr_weight[hitnum] % 10) == 0
                    ) {
                        hitnum = -1;
                    }
                }
            }
        }
        return hitnum;
    }

	//		0:床判定なし			!=0:床判定あり
	int map_floor_chk(GameLib app, int num, int x, int y, int vec, int flg) {
		// Scans all four corners at (x, y) facing vec. flg 1 returns 1 when all four lie in the
		// middle range (above atrWlk[3] up to atrWlk[5]), and flg 2 returns 1 at the first corner
		// in the highest range up to atrWlk[7]; otherwise 0. Lowest-range corners are ignored.
		int i=0, wx, wy;
		int ret = 0;
		int mapdat;
		int size_x = app.gchr_atr_size_x[num] - 1;
		int size_y = app.gchr_atr_size_y[num] - 1;

		for (i = 0; i < 4; i++) {
			wx = x;
			wy = y;
			switch (move_point_tbl2[vec & 3][i]) {
				case 1:
					wx += size_x;
					break;
				case 2:
					wy += size_y;
					break;
				case 3:
					wx += size_x;
					wy += size_y;
					break;
			}

			// Only the low 12 bits of map_data are the attribute; higher bits such as 0x2000 serve
			// as flags elsewhere in this code.
			mapdat = (app.map_data[wx / 60][wy / 60] & 4095);
			if ((mapdat >= app.atrWlk[KEY_DIR_7] && mapdat <= app.atrWlk[7])
                || (app.atrWlk[7] == 0 && mapdat >= app.atrWlk[KEY_DIR_7] && mapdat <= app.atrWlk[3])
			) {//チェック位置がワープ
				if (mapdat <= app.atrWlk[3]) {
					continue;
				} else if (mapdat <= app.atrWlk[5]) {
					ret++;
					if (flg == 1 && ret >= 4) {
						return 1;
					}
				} else {
					// An atrWlk[7] whose low byte reads as -1 disables the highest range.
					if ((sbyte)app.atrWlk[7] != -1) {
						if (mapdat <= app.atrWlk[7]) {
							if (flg == 2) {
								return 1;
							}
						}
					}
				}
			}
		}
		return 0;
	}

	/// <summary>
	/// Tests one corner's path against a hedge along one edge of tile (mapX, mapY). Returns -1 when
	/// the path misses the hedge strip and the corner is on the open side or far from it, else
	/// toti. In point, bit 0x01 marks right corners (1, 3) and bit 0x02 marks bottom corners (2,
	/// 3).
	/// </summary>
	int hedge_hit_chk(GameLib app, int toti, int point, int souX, int souY, int disX, int disY, int mapX, int mapY) {
		int vofset;
		// Source and destination are ordered so sou is the smaller value on each axis, turning the
		// path into a span.
		if (souX > disX) {
			vofset = disX;
			disX = souX;
			souX = vofset;
		}

		if (souY > disY) {
			vofset = disY;
			disY = souY;
			souY = vofset;
		}

		mapX *= 60;
		mapY *= 60;
        // Top hedge: the strip is the tile's first 60 / cel_move_cnt rows; were cel_move_cnt 4 and
        // mapY 120, rows 120 to 135. A span clear of it passes if the corner is a top one or the
        // span starts more than 60 pixels below the strip.
        if (toti <= app.atrWlk[8] && app.atrWlkCnt[8] > 0) {//上
            if (souY > mapY + 60 / cel_move_cnt
                || disY < mapY) {
                if ((point & 0x02) == 0 || (souY - (mapY + 60 / cel_move_cnt) > 60)) {
                    return -1;
                }
            }
        } else if (toti <= app.atrWlk[9] && app.atrWlkCnt[9] > 0) {//下
            // Bottom hedge: the strip runs from mapY + 60 - 2 * (60 / cel_move_cnt) to mapY + 60.
            // A span clear of it passes for top corners that are not bottom ones, or when the span
            // starts more than 60 pixels above the strip.
            if (souY > mapY + 60
                || disY < mapY + (60 - 60 / cel_move_cnt * 2)) {
                if ((point & 0x02) == 2 || ((mapY + (60 - 60 / cel_move_cnt * 2)) - souY > 60)) {
                    return -1;
                }
            }
        } else if (toti <= app.atrWlk[10] && app.atrWlkCnt[10] > 0) {//左
            // Left and right mirror the top and bottom tests on x, with bit 0x01 telling right
            // corners from left.
            if (souX > mapX + 60 / cel_move_cnt
                || disX < mapX) {
                if ((point & 0x01) == 0 || (souX - (mapX + 60 / cel_move_cnt) > 60)) {
                    return -1;
                }
            }
        } else if (toti <= app.atrWlk[11] && app.atrWlkCnt[11] > 0) {//右
            if (souX > mapX + 60
                || disX < mapX + (60 - 60 / cel_move_cnt * 2)) {
                if ((point & 0x01) == 1 || ((mapX + (60 - 60 / cel_move_cnt * 2)) - souX > 60)) {
                    return -1;
                }
            }
        }
		return toti;
	}

	/// <summary>
	/// Tests an L-shaped obstacle as two hedges. First comes a top edge (range up to
	/// atrWlk[KEY_DIR_SC_DN]) or a bottom edge (up to atrWlk[KEY_DIR_1]), using the same strips as
	/// hedge_hit_chk. Only when that edge is missed is a left or right edge tested. Returns -1 only
	/// when both are missed, else toti.
	/// </summary>
	int L_hit_chk(GameLib app, int toti, int point, int souX, int souY, int disX, int disY, int mapX, int mapY) {
		int vofset;
		if (souX > disX) {
			vofset = disX;
			disX = souX;
			souX = vofset;
		}

		if (souY > disY) {
			vofset = disY;
			disY = souY;
			souY = vofset;
		}
		mapX *= 60;
		mapY *= 60;
        if (toti <= app.atrWlk[KEY_DIR_SC_DN] && app.atrWlkCnt[KEY_DIR_SC_DN] > 0) {
            if (souY > mapY + 60 / cel_move_cnt
                || disY < mapY) {
                if ((point & 0x02) == 0 || (souY - (mapY + 60 / cel_move_cnt) > 60)) {
                    // Attributes up to atrWlk[KEY_DIR_SC_UP] pair the top edge with the left one,
                    // the rest with the right.
                    if (toti <= app.atrWlk[KEY_DIR_SC_UP]) {//左下止まり上
                        if (souX > mapX + 60 / cel_move_cnt
                            || disX < mapX) {
                            if ((point & 0x01) == 0 || (souX - (mapX + 60 / cel_move_cnt) > 60)) {
                                return -1;
                            }
                        }
                    } else {
                        if (souX > mapX + 60
                            || disX < mapX + (60 - 60 / cel_move_cnt * 2)) {
                            if ((point & 0x01) == 1 || ((mapX + (60 - 60 / cel_move_cnt * 2)) - souX > 60)) {
                                return -1;
                            }
                        }
                    }
                }
            }
        } else if (toti <= app.atrWlk[KEY_DIR_1] && app.atrWlkCnt[KEY_DIR_1] > 0) {
            if (souY > mapY + 60
                || disY < mapY + (60 - 60 / cel_move_cnt * 2)) {
                if ((point & 0x02) == 2 || ((mapY + (60 - 60 / cel_move_cnt * 2)) - souY > 60)) {
                    // Up to atrWlk[14] the bottom edge pairs with the left one, above it with the
                    // right.
                    if (toti <= app.atrWlk[14]) {
                        if (souX > mapX + 60 / cel_move_cnt
                            || disX < mapX) {
                            if ((point & 0x01) == 0 || (souX - (mapX + 60 / cel_move_cnt) > 60)) {
                                return -1;
                            }
                        }
                    } else {
                        if (souX > mapX + 60
                            || disX < mapX + (60 - 60 / cel_move_cnt * 2)) {
                            if ((point & 0x01) == 1 || ((mapX + (60 - 60 / cel_move_cnt * 2)) - souX > 60)) {
                                return -1;
                            }
                        }
                    }
                }
            }
        }
        return toti;
    }

    /// <summary>
    /// Tests the destination box (x, y, with size offsets sizX, sizY) against a small solid square
    /// in one corner of the tile, chosen by threshold. Left and top sides span 60 / cel_move_cnt
    /// pixels from the tile origin, right and bottom sides 2 * (60 / cel_move_cnt) in from the far
    /// edge. Returns -1 when the box does not overlap the square, else toti.
    /// </summary>
    int blk_hit_chk(GameLib app, int toti, int point, int x, int y, int sizX, int sizY, int mapX, int mapY) {
        mapX *= 60;
        mapY *= 60;
        // Were cel_move_cnt 4 and the tile at 120, 120, the square spans 120 to 135 on both axes,
        // so a box starting at x 140 misses it.
        if (toti <= app.atrWlk[KEY_DIR_2] && app.atrWlkCnt[KEY_DIR_2] > 0) {
            if (x > mapX + 60 / cel_move_cnt
                || x + sizX < mapX
                || y > mapY + 60 / cel_move_cnt
                || y + sizY < mapY) {
                return -1;
            }
        } else if (toti <= app.atrWlk[KEY_DIR_3] && app.atrWlkCnt[KEY_DIR_3] > 0) {
            if (x > mapX + 60
                || x + sizX < mapX + (60 - 60 / cel_move_cnt * 2)
                || y > mapY + 60 / cel_move_cnt
                || y + sizY < mapY) {
                return -1;
            }
        } else if (toti <= app.atrWlk[KEY_DIR_4] && app.atrWlkCnt[KEY_DIR_4] > 0) {
            if (x > mapX + 60 / cel_move_cnt
                || x + sizX < mapX
                || y > mapY + 60
                || y + sizY < mapY + (60 - 60 / cel_move_cnt * 2)) {
                return -1;
            }
        } else if (toti <= app.atrWlk[KEY_DIR_5] && app.atrWlkCnt[KEY_DIR_5] > 0) {
            if (x > mapX + 60
                || x + sizX < mapX + (60 - 60 / cel_move_cnt * 2)
                || y > mapY + 60
                || y + sizY < mapY + (60 - 60 / cel_move_cnt * 2)) {
                return -1;
            }
        }
        return toti;
    }

    int ply_jump_chk(GameLib app, int x, int y, sbyte vec) {
        // Jump check for a button-driven move, which also stores the landing point.
        return ply_jump_chk_sub(app, x, y, vec, 0);
    }
    //【mode】 0:Zボタン押して移動		それ以外:プレーヤの動き確認
    public int ply_jump_chk_sub(GameLib app, int x, int y, sbyte vec, int mode) {
        // Checks whether the player can jump from (x, y) along vec over its two leading corners: 1
        // or 2 when possible, -2 for a tile that is impassable or off the map during the scan, -3
        // for a character on the path. The ones digit of step counts corners that found a lower
        // landing past an obstacle; the tens digit counts corners standing above the next tile.
        int i, j, lvw, lvw2, sx, sy, mapx, mapy, posx, posy, attr, lv, jmp_cnt, step;
        int[] lvw3 = new int[2];
        int ckflg;
        ckflg = -1;
        //0:通常 1:ジャンプ(3)可能 2:ジャンプ(1)可能 負:ジャンプ不可能!!
        if (app.plyIdx == 0 && app.ply_efe_num >= 0)return -1;
        sx = app.gchr_atr_size_x[app.plyIdx] - 1;
        sy = app.gchr_atr_size_y[app.plyIdx] - 1;
        posx = posy = jmp_cnt = step = mapx = mapy = 0;
        for (i = 0; i < 2; i++) {
            lvw = x;
            lvw2 = y;
            // j counts tiles ahead and jmp_cnt holds the jump length; both restart at 1 for each
            // corner.
            j = jmp_cnt = 1;
            switch (move_point_tbl[vec][i]) {
                case 1:
                    lvw += sx;
                    break;
                case 2:
                    lvw2 += sy;
                    break;
                case 3:
                    lvw += sx;
                    lvw2 += sy;
                    break;
            }
            mapx = lvw / 60;
            mapy = lvw2 / 60;	//調べるのに最適な座標の取得
            posx = lvw;
            posy = lvw2;
            // An off-map corner ends the scan, keeping ckflg as it is.
            if (lvw < 0 || lvw2 < 0 || map_over_chk(app, app.plyIdx, mapx, mapy)) {
                break;
            }
            attr = app.map_data[mapx][mapy] & 4095;
            // An attribute above atrWlk[KEY_DIR_6], any attribute when that threshold is 599, or a
            // blocked attribute on an even vec gives -2.
            if (app.atrWlk[KEY_DIR_6] == 599 || attr > app.atrWlk[KEY_DIR_6] || (((vec & 1) == 0) && attr >= app.atrWlk[1])) {
                ckflg = -2;
                break;//移動量が大きい
            }

            lv = app.map_dat_height[mapx][mapy] & KEY_DIR_1;
            lvw3[i] = app.gchr_height[app.plyIdx][move_point_tbl[vec][i]];
            // A corner level with its tile leaves ckflg alone, so with both corners level the
            // result stays -1 unless a character blocks.
            if (lvw3[i] != lv) {
                lv = lvw3[i] - lv;
                if (lv < 0) {
                    // A higher tile is jumpable only on an odd vec with an attribute from
                    // atrWlk[1] to atrWlk[KEY_DIR_6]. The loop walks tile by tile from the object
                    // position (shifted by jmp_chk_hosei_tbl for the second corner) until it finds
                    // a walkable tile lower than the corner, or gives up after two obstacle tiles.
                    if ((vec & 1) == 1
                     && attr >= app.atrWlk[1]
                     && attr <= app.atrWlk[KEY_DIR_6]) {	//斜め判定
                        do {
                            ckflg = 0;
                            int ox = app.gchr_object_x[app.plyIdx];
                            int oy = app.gchr_object_y[app.plyIdx];
                            if (i > 0) {
                                ox += jmp_chk_hosei_tbl[vec][0];
                                oy += jmp_chk_hosei_tbl[vec][1];
                            }
                            posx = muki_pos_get(app, 0,  (short)ox, vec, 60 * j);
                            posy = muki_pos_get(app, 1,  (short)oy, vec, 60 * j);
                            mapx = posx / 60;
                            mapy = posy / 60;
                            if (posx < 0 || posy < 0 || map_over_chk(app, app.plyIdx, mapx, mapy)) {
                                ckflg = -2;
                                break;
                            }
                            attr = app.map_data[mapx][mapy] & 4095;
                            if (attr < app.atrWlk[1]) {
                                // E.g. a corner at height 2 over a walkable tile of height 1 is a
                                // landing, while 2 over 2 gives -1.
                                if (lvw3[i] - (app.map_dat_height[mapx][mapy] & KEY_DIR_1) > 0) {
                                    step++;
                                    break;
                                } else {
                                    ckflg = -1;
                                    break;
                                }
                            } else if (attr <= app.atrWlk[KEY_DIR_6]) {
                                j++;
                                if (j > 2) {
                                    ckflg = -2;
                                    break;
                                }
                            } else {
                                ckflg = -2;
                                break;
                            }
                        } while (true);
                        if (ckflg < 0) {
                            break;
                        }
                        // posx, posy become the corner moved over j - 1 obstacle tiles; the
                        // character sweep starts from there.
                        posx = muki_pos_get(app, 0,  (short)lvw, vec, 60 * (j - 1));
                        posy = muki_pos_get(app, 1,  (short)lvw2, vec, 60 * (j - 1));
                        // Only once both corners found a landing (ones digit 2) does the jump
                        // length become j and the result 1.
                        if ((step % 10) == 2) {
                            jmp_cnt = j;
                            ckflg = 1;
                        }
                    } else {
                        ckflg = -1;
                        break;
                    }
                } else {
                    // A lower tile on the second corner, after one on the first, gives 2; step
                    // gains 10 for each such corner.
                    if ((step / 10) == 1) {
                        ckflg = 2;
                    }
                    step += 10;
                }
            }
            //座標移動が終了したのでプレーヤ判定
            j = 0;
            // Sweeps 60 / (60 / cel_move_cnt) positions one step apart from posx, posy; any
            // character found gives -3.
            for (; j < 60 / (60 / cel_move_cnt); j++) {
                lvw = muki_pos_get(app, 0,  (short)posx, vec, 60 / cel_move_cnt * j);
                lvw2 = muki_pos_get(app, 1,  (short)posy, vec, 60 / cel_move_cnt * j);
                if (chr_hit_chk(app, app.plyIdx, (short)lvw, (short)lvw2, 0) >= 0) {
                    ckflg = -3;
                    break;
                }
            }
            if (ckflg == -3) break;
        }
        // A result of 2 needs both corners at the same stored height.
        if (ckflg == 2 && lvw3[0] != lvw3[1])ckflg = -1;

        // In mode 0 a successful jump stores its landing, jmp_cnt tiles ahead of the object
        // position, in the player's pair of ply_act_mov_pos; for a result of 2 that is one tile.
        if (ckflg > 0 && mode == 0) {
            app.ply_act_mov_pos[(app.plyIdx + 1) * 2] = muki_pos_get(app, 0,  app.gchr_object_x[app.plyIdx], vec, 60 * jmp_cnt);
            app.ply_act_mov_pos[(app.plyIdx + 1) * 2 + 1] = muki_pos_get(app, 1,  app.gchr_object_y[app.plyIdx], vec, 60 * jmp_cnt);
        }
        return ckflg;
    }

    int chr_throw_chk(GameLib app, int num, int masu, int ofsy) {
        // Runs the throw check for the current player. On result 1, throw_chk_pos goes to the pair
        // at (num + 1) * 2 for characters 0 and 1, and to the pair at 0 for any other.
        int ret = chr_throw_chk_sub(app, num, masu, ofsy, app.plyIdx);
        if (ret == 1) {
            if (num < 2) {
                app.ply_act_mov_pos[(num + 1) * 2] = app.throw_chk_pos[0];
                app.ply_act_mov_pos[(num + 1) * 2 + 1] = app.throw_chk_pos[1];
            } else {
                app.ply_act_mov_pos[0] = app.throw_chk_pos[0];
                app.ply_act_mov_pos[1] = app.throw_chk_pos[1];
            }
        }
        return ret;
    }

}
