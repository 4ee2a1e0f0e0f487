/*
 * Turns touches into player movement key bits and runs a name entry screen, where a name of up to
 * ten cells is picked from button tables and handed to name_data_set. The touch code snaps a touch
 * to a 60-pixel tile and records it as the player's next position target. While there is no key
 * input it turns the remaining distance into the same direction bits as the joystick, until the
 * player is within one step. The name screen keeps its state on GameLib: name_input_init prepares
 * it, then name_input_ctrl handles input on each call, switching on selGrp between choosing whose
 * name to edit (0), the input grid (1), the save and quit prompts (2 and 3) and a full-name notice
 * (4). Names live in input_name as codes into name_str_tbl, with -1 for an empty cell and codes of
 * 67 and up taking two cells.
 */
using System.Text;

public partial class gameSystem{
	/// <summary>
	/// When 0, touching an item other than the selected one only moves the selection with a cursor
	/// sound; otherwise that touch also confirms it, as touching the already selected item does.
	/// </summary>
	public int touch_mode;
	// The name_str_tbl codes of each name input button, by mode (0 A-Z, 1 a-z, 2 digits and signs,
	// 3 hiragana, 4 katakana, 5 the list); pressing a button again steps to its next code.
	public short[][][] name_input_btn_tbl = {
		new short[][] { new short[] { 0, 1, 2 }, new short[] { 3, 4, 5 }, new short[] { 6, 7, 8 }, new short[] { 9, 10, 11 }, new short[] { 12, 13, 14 }, new short[] { 15, 16, 17 }, new short[] { 18, 19, 20 }, new short[] { 21, 22, 23 }, new short[] { 24, 25 } },
		new short[][] { new short[] { 26, 27, 28 }, new short[] { 29, 30, 31 }, new short[] { 32, 33, 34 }, new short[] { 35, 36, 37 }, new short[] { 38, 39, 40 }, new short[] { 41, 42, 43 }, new short[] { 44, 45, 46 }, new short[] { 47, 48, 49 }, new short[] { 50, 51 } },
		new short[][] { new short[] { 52, 53, 54 }, new short[] { 55, 56, 57 }, new short[] { 58, 59, 60 }, new short[] { 61, 62, 63 }, new short[] { 64, 65, 66 } },
		new short[][] { new short[] { 68, 70, 72, 74, 76, 67, 69, 71, 73, 75 }, new short[] { 77, 79, 81, 83, 85, 78, 80, 82, 84, 86 }, new short[] { 87, 89, 91, 93, 95, 88, 90, 92, 94, 96 }, new short[] { 97, 99, 102, 104, 106, 101, 98, 100, 103, 105, 107 }, new short[] { 108, 109, 110, 111, 112 }, new short[] { 113, 116, 119, 122, 125, 114, 117, 120, 123, 126, 115, 118, 121, 124, 127 }, new short[] { 128, 129, 130, 131, 132 }, new short[] { 134, 136, 138, 133, 135, 137 }, new short[] { 139, 140, 141, 142, 143 }, new short[] { 145, 146, 147, 144 } },
		new short[][] { new short[] { 149, 151, 153, 155, 157, 148, 150, 152, 154, 156 }, new short[] { 158, 160, 162, 164, 166, 159, 161, 163, 165, 167 }, new short[] { 168, 170, 172, 174, 176, 169, 171, 173, 175, 177 }, new short[] { 178, 180, 183, 185, 187, 182, 179, 181, 184, 186, 188 }, new short[] { 189, 190, 191, 192, 193 }, new short[] { 194, 197, 200, 203, 206, 195, 198, 201, 204, 207, 196, 199, 202, 205, 208 }, new short[] { 209, 210, 211, 212, 213 }, new short[] { 215, 217, 219, 214, 216, 218 }, new short[] { 220, 221, 222, 223, 224 }, new short[] { 226, 227, 228, 225 } },
		new short[][] { new short[] { 52 }, new short[] { 53 }, new short[] { 54 }, new short[] { 55 }, new short[] { 56 }, new short[] { 57 }, new short[] { 58 }, new short[] { 59 }, new short[] { 60 }, new short[] { 61 }, new short[] { 62 }, new short[] { 63 }, new short[] { 64 }, new short[] { 65 }, new short[] { 66 } } };

	/// <summary>
	/// Returns direction bits for the current next-position target without changing it. On each
	/// axis with a target (not negative), a gap of at least gchr_spd sets one bit: 128 or
	/// USER_KEY_BUTTON_MAX for x, 1 or 8 for y. Example: spd 4, target x 100 and player x 90 give
	/// temp 10, so USER_KEY_BUTTON_MAX; a gap of 3 sets nothing.
	/// </summary>
	int ply_next_pos_key_get2(GameLib app){
		int mjoy = 0;
		int spd = app.gchr_spd[app.plyIdx];
		if(app.ply_next_pos_x >= 0){
			int temp = app.ply_next_pos_x - app.gchr_x[app.plyIdx];
			if(temp <= -spd)mjoy |= 128;
			else if(temp >= spd)mjoy |= USER_KEY_BUTTON_MAX;
		}
		if(app.ply_next_pos_y >= 0){
			int temp = app.ply_next_pos_y - app.gchr_y[app.plyIdx];
			if(temp <= -spd)mjoy |= 1;
			else if(temp >= spd)mjoy |= 8;
		}
		return mjoy;
	}

	/// <summary>
	/// mjoy carries the caller's key input in; when it is 0 it receives the bits that walk the
	/// player toward the touched target.
	/// </summary>
	void touch_pos_chg_key2(GameLib app,ref int mjoy,int spd){
		// Cleared first, so key bits are kept only when a target is still active at the end.
		app.ply_next_pos_key = 0;
		if(flick_end_flg != 0){
			// After a flick ends with no touch this frame, the last touch point is reused so the
			// flick's end still sets a target.
			if(touch_pos_x[0] == -1 &&
					last_touch_pos_x[0] != -1){
				touch_pos_x[0] = last_touch_pos_x[0];
				touch_pos_y[0] = last_touch_pos_y[0];
			}
		}
		if(touch_pos_x[0] != -1 && flick_start_x[0] == -1){
			int dst_x,dst_y,target_org,hit;
			// Adds the scroll and rounds down to the 60-pixel grid: touch x 130 with scr_x 20
			// gives 150/60*60 = 120, tile 2.
			dst_x = (touch_pos_x[0]+app.scr_x)/60*60;
			dst_y = (touch_pos_y[0]+app.scr_y)/60*60;
			// target_org ends as -1 when nothing applies, 9999 when the tile's map hit is at or
			// above atrWlk[1], 1000 plus the index from gctrl_worp_idx_search, or the chr_hit_chk
			// result.
			target_org = -1;
			{
				hit = map_hit_get(app,app.plyIdx,
					dst_x/60,dst_y/60);
				// With scr_flg[KEY_DIR_23] set, only the map hit is checked, not characters or
				// gctrl_worp_idx_search.
				if(app.scr_flg[KEY_DIR_23] == 0){
					target_org = chr_hit_chk(app,app.plyIdx,
						 (short)dst_x,(short)dst_y,0);
					if(target_org < 0){
						if(hit >= app.atrWlk[1]){
							target_org = 9999;
						}else{
							int temp = gctrl_worp_idx_search(app,app.plyIdx,(short)dst_x,(short)dst_y);
							if(temp >= 0){
								target_org = 1000 + temp;
							}
						}
					}else if(app.scr_hensu[299] <= 2){
						// While scr_hensu[299] is 2 or less, a chr_hit_chk result of 1 is replaced
						// by the map-hit test.
						if(target_org == 1){
							if(hit >= app.atrWlk[1]){
								target_org = 9999;
							}else{
								target_org = -1;
							}
						}
					}
				}else{
					if(hit >= app.atrWlk[1]){
						target_org = 9999;
					}else{
						target_org = -1;
					}
				}
			}
			// While ply_next_pos_wait is nonzero the touch is dropped instead of setting a target.
			if(app.ply_next_pos_wait == 0){
				ply_next_pos_set(app,dst_x,dst_y,target_org);
			}else{
				touch_pos_x[0] = touch_pos_y[0] = -1;
			}
		}
		// The target drives movement only without key input, and an axis within spd of it is set
		// to -1 as reached; any key input instead cancels an active target through
		// ply_next_pos_init2.
		if(mjoy == 0){
			if(app.ply_next_pos_x >= 0){
				int temp = app.ply_next_pos_x - app.gchr_x[app.plyIdx];
				if(temp <= -spd)mjoy |= 128;
				else if(temp >= spd)mjoy |= USER_KEY_BUTTON_MAX;
				else app.ply_next_pos_x = -1;
			}
			if(app.ply_next_pos_y >= 0){
				int temp = app.ply_next_pos_y - app.gchr_y[app.plyIdx];
				if(temp <= -spd)mjoy |= 1;
				else if(temp >= spd)mjoy |= 8;
				else app.ply_next_pos_y = -1;
			}
		}else if(app.ply_next_pos_x != -1 || app.ply_next_pos_y != -1)
			ply_next_pos_init2(app);

		// Once both axes are reached or cancelled, the display point and ply_next_talk_id are
		// reset; otherwise the bits are stored in ply_next_pos_key.
		if(app.ply_next_pos_x == -1 && app.ply_next_pos_y == -1){
			app.ply_next_pos_disp_x = -1;
			app.ply_next_pos_disp_y = -1;
			app.ply_next_talk_id = -1;
		}else app.ply_next_pos_key = mjoy;
	}

/* ネーム入力 *******************/
	void name_input_init(GameLib app,int chr){

		// Resets the screen's cursors and flags. With chr -1 it starts at choosing whose name to
		// edit; otherwise it goes straight to the input grid for character chr, with that
		// character's stored name loaded.
		app.selGrp = 0;
		app.selEqu = 0;
		app.show_chr = 0;
		app.selOpt = 0;
		app.selOptSta = 0;
		app.genCnt = 0;
		app.genFlg = 0;
		app.selUse = 0;
		app.selSys = 0;
		app.itemIdx = 0;
		app.itemIdxSta = 0;
		app.name_input_on_flg = 0;
		app.name_input_cnt = 0;
		// Stays set while the screen is open; each path that writes the exit values scr_hensu[276]
		// and [277] clears it.
		shared_data.key_spr_not_draw = 1;
		app.player_max = (sbyte)player_num_get(app);
		sel_ctrl_init(app,1,app.selEqu,app.player_max);
		app.sftKeyChg = 3;
		app.name_input_end_chk = 0;
		app.input_chr_no = (short)chr;
		if(app.input_chr_no != -1){

			app.show_chr = (sbyte)chr;
			app.selGrp = 1;
			app.name_input_idx = 0;
			for(int i=0;i<10;i++){
				// Each name slot takes 20 bytes of scr_flg from 0x458, two per cell, low byte
				// first, and the slot comes from scr_hensu[269+show_chr]: slot 2 starts at
				// 0x458+40. Two 0xFF bytes make 0xFFFF, which the short cast turns into -1, an
				// empty cell.
				int temp = 0x458+((app.scr_hensu[269+app.show_chr])*10)*2;
				app.input_name[i] = (short)(((app.scr_flg[temp+i*2]&0xff)) |
					((app.scr_flg[temp+i*2+1]&0xff)<<8));
				// name_input_idx ends past the last used cell: each filled cell counts, and so
				// does the cell after a two-cell code. Cells 5, 70, -1, -1 count cells 0, 1 and 2,
				// giving 3.
				if(i>0 && app.input_name[i-1] >= 67 ||
						app.input_name[i] != -1){
					app.name_input_idx++;
				}
			}
			// With gameSystem.japan the grid opens on mode 3, otherwise on mode 0.
			if(gameSystem.japan){
				app.name_input_mode = 3;
			}else app.name_input_mode = 0;
			app.name_input_end_chk = 1;
		}
	}

	/// <summary>
	/// Handles one call of name screen input, branching on selGrp; triggers are read from joyTrg,
	/// direction bits from joyCnt, and touches arrive as joyTrg bits that get_sc_key_idx turns into
	/// an index.
	/// </summary>
	void name_input_ctrl(GameLib app){
		int i;
		int touch_on = 0;
		app.cptDrw |= 65536;
		if(app.selGrp == 0){
			// Touches are read only while none of the joyCnt bits 0x4c9 are set.
			if(((app.joyCnt&0x4c9) == 0) && (app.joyTrg & 507904)!=0){
				int temp = get_sc_key_idx(app.joyTrg&507904);
				if(temp != app.show_chr){
					app.show_chr = (sbyte)temp;
					if(touch_mode == 0){
						snd_req_sub(app,KEY_DIR_SC_UP,1);
					}else touch_on = 1;
				}else touch_on = 1;
			}
			// Trigger 256 leaves by writing the exit values scr_hensu[276]=1 and [277]=0 and
			// clearing key_spr_not_draw.
			if((app.joyTrg & 256) != 0){
				snd_req_sub(app,14,1);
				app.scr_hensu[276] = 1;
				app.scr_hensu[277] = 0;
				app.not_flip_cnt = 1;
				shared_data.key_spr_not_draw = 0;
			}else if((app.joyTrg & 1024) != 0 || (touch_on == 1)){
				// Confirming enters the grid with the chosen character's stored name, loaded the
				// same way as in name_input_init.
				snd_req_sub(app,KEY_DIR_SC_DN,1);
				app.selGrp = 1;
				app.selEqu = 0;
				app.itemIdx = 0;
				app.itemIdxSta = 0;
				app.name_input_idx = 0;
				for(i=0;i<10;i++){
					int temp = 0x458+((app.scr_hensu[269+app.show_chr])*10)*2;
					app.input_name[i] = (short)(((app.scr_flg[temp+i*2]&0xff)) |
						((app.scr_flg[temp+i*2+1]&0xff)<<8));
					if(i>0 && app.input_name[i-1] >= 67 ||
							app.input_name[i] != -1){
						app.name_input_idx++;
					}
				}
				if(gameSystem.japan){
					app.name_input_mode = 3;
				}else app.name_input_mode = 0;
				app.name_input_end_chk = 1;
			}else if(app.player_max > 1){
				app.show_chr = (sbyte)sel_ctrl(app);
			}

		}else if(app.selGrp == 1){
			// The grid takes touches only while the list (selOptSta) is closed.
			if(((app.joyCnt&0x4c9) == 0) && app.selOptSta == 0 && (app.joyTrg & 549755797504L)!=0){
				int temp = get_sc_key_idx(app.joyTrg&549755797504L);
				if(temp != app.itemIdx){
					app.itemIdx = (sbyte)temp;
					if(touch_mode==0){
						snd_req_sub(app,KEY_DIR_SC_UP,1);
					}else touch_on = 1;
				}else touch_on = 1;
			}

			i = 0;
			// genCnt counts down after a code is placed; while it runs the code is pending and the
			// same button can cycle it. At 0 the code is committed: while name_input_idx is below
			// 10 it moves on one cell, or two for a code of 67 or more, and i skips the rest of
			// this call's input.
			if(app.genCnt > 0){
				app.genCnt--;
				if(app.genCnt == 0){
					app.name_input_cnt = 0;
					int temp = app.input_name[app.name_input_idx];
					if(app.name_input_idx < 10){
						app.name_input_idx++;
						if(temp >= 67)app.name_input_idx++;
					}
					if(app.selOptSta == 0 && app.name_input_idx > 0)
						app.name_input_end_chk = 1;
					i = 1;
				}
			}
			if(i == 0){
				// Trigger 256 opens the quit prompt (selGrp 3) from the grid, or closes the list
				// and restores the grid cursor and mode saved when it opened.
				if((app.joyTrg & 256) != 0){
					snd_req_sub(app,14,1);
					if(app.selOptSta == 0){
						app.selGrp = 3;
						app.selAsk = 1;
						app.name_input_end_chk = 0;
					}else{
						app.genFlg = 0;
						app.selOptSta = 0;
						app.itemIdx = app.menu_csr;
						app.itemIdxSta = 0;
						app.name_input_mode = (short)app.menu_idx_start;
						if(app.name_input_idx > 0)
							app.name_input_end_chk = 1;
					}
				}else if((app.genFlg != 0) && (app.joyCnt&201)!= 0){
					// genFlg is only set while the list is open. From genFlg 1, key 128 moves to
					// selUse 2 under genFlg 2, and key 64 returns to grid cell 9.
					if(app.genFlg == 1){
						if((app.joyCnt & 128) != 0){
							app.selUse = 2;
							app.genFlg = 2;
							snd_req_sub(app,KEY_DIR_SC_UP,1);
						}else if((app.joyCnt & 64) != 0){
							app.itemIdx = 9;
							app.genFlg = 0;
							snd_req_sub(app,KEY_DIR_SC_UP,1);
						}
					}else{
						// Under genFlg 2, keys 1 and 8 step selUse through 0 to 2 with wrap. Key
						// 128 returns to cell 3*(selUse+2)-1, that is 5, 8 or 11. Key 64 goes to
						// cell 3*(selUse+1), 3 or 6, or from selUse 2 to genFlg 1 with selUse 3.
						if((app.joyCnt & 1) != 0){
							app.selUse--;
							if(app.selUse < 0){
								app.selUse = 2;
							}
						}else if((app.joyCnt & 8) != 0){
							app.selUse++;
							if(app.selUse >= 3){
								app.selUse = 0;
							}
						}else if((app.joyCnt & 128) != 0){
							app.itemIdx = 3*(app.selUse+2)-1;
							app.genFlg = 0;
						}else{
							if(app.selUse==2){
								app.selUse = 3;
								app.genFlg = 1;
							}else{
								app.itemIdx = 3*(app.selUse+1);
								app.genFlg = 0;
							}
						}
						snd_req_sub(app,KEY_DIR_SC_UP,1);
					}
				}else if(app.selOptSta == 0){
					// The grid has 5 columns: itemIdx%5 is the column and itemIdx/5 the row.
					// Column 0 rows 0 to 2 pick modes 0 to 2 and row 3 deletes; column 4 rows 0 to
					// 2 pick modes 3 to 5, and lower rows ask to save.
					if((app.joyTrg & 1024) != 0 || (touch_on != 0)){
						int idx1 = app.itemIdx%5;
						byte bbb = 0;
						if(idx1 == 0){
							int idx2 = app.itemIdx/5;
							if(idx2 < 3){
								app.name_input_mode = (short)idx2;
								snd_req_sub(app,KEY_DIR_SC_DN,1);
								app.name_input_on_flg = 1;
							}else if(idx2 == 3 && app.name_input_idx > 0){
								// With nothing pending the index steps back one cell, and once
								// more when the previous cell holds a two-cell code: 5, 70, -1 at
								// index 3 ends at index 1 with cells 1 and 2 cleared. A pending
								// code is just dropped in place.
								if(app.genCnt == 0){
									app.name_input_idx--;
									app.input_name[app.name_input_idx] = -1;
									if(app.name_input_idx > 0 && app.input_name[app.name_input_idx-1] >= 67){
										app.name_input_idx--;
										app.input_name[app.name_input_idx] = -1;
									}
								}else{
									app.genCnt = 0;
									app.input_name[app.name_input_idx] = -1;
								}
								if(app.name_input_idx == 0){
									app.name_input_end_chk = 0;
								}
								snd_req_sub(app,KEY_DIR_SC_DN,1);
								app.name_input_on_flg = 1;
							}
						}else if(idx1 == 4){
							int idx2 = app.itemIdx/5;
							if(idx2 < 3){
								int temp = app.name_input_mode;
								app.name_input_mode = (short)(idx2+3);
								snd_req_sub(app,KEY_DIR_SC_DN,1);
								app.name_input_on_flg = 1;
								// Mode 5 opens the list; menu_csr and menu_idx_start keep the grid
								// cursor and the previous mode for closing it.
								if(idx2 == 2){

									app.selOptSta = 1;
									app.menu_csr = app.itemIdx;
									app.itemIdx = 0;
									app.selOpt = 0;
									app.menu_idx_start = temp;
									app.name_input_on_flg = 0;
									app.name_input_end_chk = 0;
								}
							}else if(app.name_input_end_chk!=0){
								snd_req_sub(app,KEY_DIR_SC_DN,1);
								app.selGrp = 2;
								app.selAsk = 1;
							}
						}else{
							// Columns 1 to 3 are character buttons: idx4 = row*3 + column-1, so
							// itemIdx 7 (row 1, column 2) is button 4 of the current mode. A
							// button past the mode's table does nothing.
							int idx2 = app.itemIdx/5;
							int idx3 = app.itemIdx%5 -1;
							int idx4 = idx2*3+idx3;
							int len;
							bbb = 0;
							len = name_input_btn_tbl[app.name_input_mode].Length;
							if((app.name_input_mode==0 && idx4>=len) ||
								(app.name_input_mode==1 && idx4>=len) ||
								(app.name_input_mode==2 && (idx4>=len||
								name_input_btn_tbl[app.name_input_mode][idx4][0] == -1)) ||
								(app.name_input_mode>=3 && app.name_input_mode<5 && idx4>=len) ||
								(app.name_input_mode==5 && idx4>=15))bbb = 1;
							if(bbb == 0){
								// Needs room for one cell in modes 0 to 2 and two in modes 3 and
								// up; otherwise the full-name notice, selGrp 4, opens.
								if((app.name_input_mode < 3 && 
									app.name_input_idx < 10)||
									(app.name_input_mode >= 3 && 
									app.name_input_idx+1 < 10)){
									len = name_input_btn_tbl[app.name_input_mode][
										idx4].Length;

									int input_org,input_org_chl;

									input_org=input_org_chl = -1;
									// That cell holds -1 or the code still pending from an earlier
									// press.
									int input_new = app.input_name[app.name_input_idx];
									if(input_new != -1){
										input_org = get_input_info(app,input_new,
											out input_org_chl);
									}
		/* 文字一致確認(全角)*/
									if(input_new == -1){
										app.name_input_cnt = 0;
										if(app.name_input_mode < 3 && 
											name_input_btn_tbl[app.name_input_mode][
												idx4][app.name_input_cnt] >= 67 && 
											app.name_input_idx+1 >=10){
											bbb = 1;
										}
									}else{
										// name_input_cnt may be past this button's codes after a
										// press on a longer button, so it restarts at 0.
										if(app.name_input_cnt >= len)
											app.name_input_cnt = 0;
										int input_new_org,input_new_org_chl;
										input_new_org =
											get_input_info(app,name_input_btn_tbl[app.name_input_mode][
											idx4][app.name_input_cnt],
											out input_new_org_chl);
										// When the pending code and this button's current code
										// give the same get_input_info pair, and that info is
										// neither 2 nor 5, the press is a repeat and the button's
										// next code replaces the pending one, wrapping: a
										// three-code button goes 0, 1, 2, 0.
										if(input_new_org != 2 && input_new_org != 5 && 
												input_org == input_new_org &&
												input_org_chl == input_new_org_chl){
											app.name_input_cnt++;
											if(app.name_input_cnt >= len)
												app.name_input_cnt = 0;
										}else{
											// Another button starts from its first code. The new
											// index is one cell past the pending code, or two past
											// a two-cell code, and there is no room when it would
											// reach 10, or 9 for a two-cell new code.
											app.name_input_cnt = 0;
											len = app.name_input_idx;
											if(len < 10){
												len++;
												if(input_new >= 67)len++;
											}
											if(len >= 10 || 
												(name_input_btn_tbl[app.name_input_mode][idx4][
													app.name_input_cnt] >= 67 && len+1 >=10)){
												bbb = 1;
											}else{
												// The pending code is committed: the new one goes
												// after it.
												app.name_input_idx = len;
											}
										}
									}
									// The code is placed as pending; a two-cell code also clears
									// the cell after it, and genCnt starts the KEY_DIR_6 countdown
									// to its commit.
									if(bbb == 0){
										app.input_name[app.name_input_idx] =
											name_input_btn_tbl[app.name_input_mode][
										idx4][app.name_input_cnt];
										if(app.input_name[app.name_input_idx] >= 67){
											app.input_name[app.name_input_idx+1] = -1;
										}
										snd_req_sub(app,KEY_DIR_SC_DN,1);
										app.genCnt = KEY_DIR_6;
										app.name_input_on_flg = 1;
									}else{
										snd_req_sub(app,KEY_DIR_SC_DN,1);
										app.selGrp = 4;
										app.name_input_end_chk = 0;
									}

								}else{
									snd_req_sub(app,KEY_DIR_SC_DN,1);
									app.selGrp = 4;
									app.name_input_end_chk = 0;
								}
							}
						}
					}else{
						int temp = app.itemIdx;
						// Unless gameSystem.japan is set, vertical keys (joyCnt 1 or 8) in column
						// 4 leave the cursor still. Other moves go through item_csr_ctrl and are
						// then corrected from the old position temp.
						if(gameSystem.japan ||
							(temp%5) != 4 || (app.joyCnt&9) == 0){
							item_csr_ctrl(app,5,KEY_DIR_11,5);
							int temp1,temp2;
							temp1 = temp/5;
							temp2 = temp%5;
							// Row 4 is skipped in columns 0 and 4: key 1 steps back to row 3 and
							// key 8 wraps to row 0. Inside row 4, key 128 landing on column 0 goes
							// to column 3, and key 64 landing on column 4 goes to column 1.
							if(gameSystem.japan){
								if(temp2 == 0){
									if((app.joyCnt & 1)!=0 && (app.itemIdx/5) == 4){
										app.itemIdx-=5;
									}else if((app.joyCnt & 8)!=0 &&
											(app.itemIdx/5) == 4){
										app.itemIdx = 0;
									}
								}else if(temp2 == 4){
									if((app.joyCnt & 1)!=0 && (app.itemIdx/5) == 4){
										app.itemIdx-=5;
									}else if((app.joyCnt & 8)!=0 &&
											(app.itemIdx/5) == 4){
										app.itemIdx = 4;
									}
								}else if(temp1 == 4){
									if((app.joyCnt & 128)!=0 &&
											(app.itemIdx%5) == 0){
										app.itemIdx = app.itemIdx/5*5+3;
									}else if((app.joyCnt & 64)!=0 &&
											(app.itemIdx%5) == 4){
										app.itemIdx = app.itemIdx/5*5+1;
									}
								}
							}else{
								// Column 0 and row 4 are handled as above; a move with key 128 or
								// 64 that lands on column 4 goes to cell KEY_DIR_5, except key 64
								// in row 4, which goes to column 1.
								if(temp2 == 0){
									if((app.joyCnt & 1)!=0 && (app.itemIdx/5) == 4){
										app.itemIdx-=5;
									}else if((app.joyCnt & 8)!=0 &&
											(app.itemIdx/5) == 4){
										app.itemIdx = 0;
									}
								}else if(temp1 == 4){
									if((app.joyCnt & 128)!=0 &&
											(app.itemIdx%5) == 0){
										app.itemIdx = app.itemIdx/5*5+3;
									}else if((app.joyCnt & 64)!=0 &&
											(app.itemIdx%5) == 4){
										app.itemIdx = app.itemIdx/5*5+1;
									}
								}else if((app.joyCnt & 128)!=0 &&
										(app.itemIdx%5) == 4){
									app.itemIdx = KEY_DIR_5;
								}else if((app.joyCnt & 64)!=0 &&
										(app.itemIdx%5) == 4){
									if((app.itemIdx/5) == 4){
										app.itemIdx = app.itemIdx/5*5+1;
									}else app.itemIdx = KEY_DIR_5;
								}
							}
						}
					}
				}else{
					// In the list, a touch on the 0x3c000 buttons picks selUse, with genFlg 1
					// while joyCnt bit 131072 is held and 2 otherwise; a touch on the 8589672448L
					// bits picks entry index minus 4. Either touch confirms at once.
					if((app.joyCnt&0x4c9)==0){
						if((app.joyTrg & 0x3c000) != 0){
							app.selUse = get_sc_key_idx(app.joyTrg & 0x3c000);
							touch_on = 1;
							if((app.joyCnt & 131072) != 0){
								app.genFlg = 1;
							}else{
								app.genFlg = 2;
							}
						}else if((app.joyTrg & 8589672448L) != 0){
							app.itemIdx =(sbyte)(get_sc_key_idx(app.joyTrg & 8589672448L)-4);
							app.genFlg = 0;
							touch_on = 1;
						}
					}
					if((app.joyTrg & 1024) != 0 || (touch_on!=0)){
						if(app.genFlg == 0){
							// A list entry needs two free cells and is placed as pending like a
							// grid code; it is entry selSys+itemIdx of table
							// name_input_mode+selOpt, and entries past that table's end are
							// ignored.
							if(app.name_input_idx+1 < 10){
								int temp = app.selSys+app.itemIdx;
								app.name_input_cnt = 0;
								if(temp < name_input_btn_tbl[app.name_input_mode +
										app.selOpt].Length){
									app.input_name[app.name_input_idx] =
										name_input_btn_tbl[app.name_input_mode+
										app.selOpt][temp][app.name_input_cnt];
									app.input_name[app.name_input_idx+1] = -1;
									snd_req_sub(app,KEY_DIR_SC_DN,1);
									app.genCnt = KEY_DIR_6;
									app.name_input_on_flg = 1;
								}
							}else{
								snd_req_sub(app,KEY_DIR_SC_DN,1);
								app.selGrp = 4;
							}
							app.genFlg = 0;
						}else{
							snd_req_sub(app,KEY_DIR_SC_DN,1);
							// selUse 0 and 1 scroll selSys by KEY_DIR_1: below 0 it wraps to
							// KEY_DIR_16, and reaching KEY_DIR_31 wraps it to 0. selUse 2 closes
							// the list as trigger 256 does, and any other value deletes as in the
							// grid.
							if(app.selUse == 0){
								app.selSys -= KEY_DIR_1;
								if(app.selSys < 0)app.selSys = KEY_DIR_16;
								app.name_input_on_flg = 1;
							}else if(app.selUse == 1){
								app.selSys += KEY_DIR_1;
								if(app.selSys >= KEY_DIR_31)app.selSys = 0;
								app.name_input_on_flg = 1;
							}else if(app.selUse == 2){
								app.genFlg = 0;
								app.selOptSta = 0;
								app.itemIdx = app.menu_csr;
								app.selSys = 0;
								app.name_input_mode = (short)app.menu_idx_start;
								if(app.name_input_idx > 0)
									app.name_input_end_chk = 1;
							}else if(app.name_input_idx >0){
								if(app.genCnt == 0){
									app.name_input_idx--;
									app.input_name[app.name_input_idx] = -1;
									if(app.name_input_idx > 0 && app.input_name[app.name_input_idx-1] >= 67){
										app.name_input_idx--;
										app.input_name[app.name_input_idx] = -1;
									}
								}else{
									app.genCnt = 0;
									app.input_name[app.name_input_idx] = -1;
								}
								app.name_input_on_flg = 1;
							}
						}

					}else{
						int temp = app.itemIdx;
						// The list grid has 3 columns. Leaving column 0 with key 128 reaches
						// genFlg 1 with selUse 3, which deletes. Leaving column 2 with key 64
						// reaches genFlg 2 with selUse 0 for rows 0 and 1, 1 for row 2 and 2 for
						// lower rows.
						item_csr_ctrl(app,5,KEY_DIR_1,3);
						if(((app.joyCnt & 128) != 0 && temp%3 == 0) ||
								((app.joyCnt & 64) != 0 && temp%3 == 2)){
							if(temp%3 == 0){
								app.genFlg = 1;
								app.selUse = 3;
							}else{
								app.genFlg = 2;
								if(temp/3 < 2){
									app.selUse = 0;
								}else if(temp/3 >= 3){
									app.selUse = 2;
								}else{
									app.selUse = 1;
								}
							}
						}
					}
				}
			}
		}else if(app.selGrp == 4){
			// The full-name notice closes on any 0x4500 trigger and returns to the grid.
			if((app.joyTrg & 0x4500) != 0){
				snd_req_sub(app,KEY_DIR_SC_DN,1);
				app.selGrp = 1;
				if(app.name_input_idx > 0)
					app.name_input_end_chk = 1;
			}
		}else{
			// selGrp 2 asks to save and 3 to quit; only selAsk 1 acts, and touches pick selAsk
			// from the 49152 bits.
			if((app.joyCnt&0x4c9) == 0 && (app.joyTrg & 49152)!=0){
				int temp = get_sc_key_idx(app.joyTrg&49152);
				if(temp != app.selAsk){
					app.selAsk = (sbyte)temp;
					if(touch_mode == 0){
						snd_req_sub(app,KEY_DIR_SC_UP,1);
					}else touch_on = 1;
				}else touch_on = 1;
			}
			// Trigger 256 answers as selAsk 0 does, whatever the cursor, with sound 14 in place of
			// KEY_DIR_SC_DN.
			if((app.joyTrg & 0x500) != 0 || touch_on != 0){
				if((app.joyTrg & 256) == 0){
					snd_req_sub(app,KEY_DIR_SC_DN,1);
				}else{
					snd_req_sub(app,14,1);
				}
				if((app.joyTrg & 256) == 0 && app.selAsk == 1){
					// Quitting goes back to choosing whose name to edit when the screen started
					// there; otherwise it writes the exit values.
					if(app.selGrp == 3){
							if(app.input_chr_no == -1){
								app.selGrp = 0;
								app.name_input_end_chk = 0;
							}else{
								app.scr_hensu[276] = 1;
								app.scr_hensu[277] = 0;
								app.not_flip_cnt = 1;
								shared_data.key_spr_not_draw = 0;
							}
					}else{
						StringBuilder bld = new StringBuilder();
						// Builds the name from name_str_tbl, skipping the second cell of each
						// two-cell code: cells 5, 70, -1 append the strings for 5 and 70.
						for(i=0;i<10;i++){
							if(app.input_name[i] != -1){
								bld.Append(name_str_tbl[app.input_name[i]].ToString());
								if(app.input_name[i] >= 67)i++;
							}
						}
						name_data_set(app,bld.ToString(),app.scr_hensu[269+app.show_chr]);
						name_str_set(app,app.scr_hensu[269+app.show_chr]);
						// After a save the screen restarts at choosing whose name to edit when it
						// began there.
						if(app.input_chr_no == -1){
							name_input_init(app,-1);
						}else{
							app.scr_hensu[276] = 1;
							app.scr_hensu[277] = 0;
							app.not_flip_cnt = 1;
							shared_data.key_spr_not_draw = 0;
						}
					}
				}else{
					app.selGrp = 1;
					if(app.name_input_idx > 0)
						app.name_input_end_chk = 1;
				}
			}else if((app.joyCnt & 192) != 0){
				snd_req_sub(app,KEY_DIR_SC_UP,1);
				app.selAsk = (sbyte)(app.selAsk+1 &0x1);
			}
		}
	}
}
