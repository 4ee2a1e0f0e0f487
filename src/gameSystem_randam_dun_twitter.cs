/*
 * Sets up each floor of a random dungeon, picks chest weapons and darkens the screen around a
 * spotlight, strips some weapons from party and bag, and runs a two-button share dialog that opens
 * a tweet link. randam_dun_start_set draws an unused layout from a ten-bit mask in
 * scr_hensu[2873], plus a start cell and a different end cell out of seven. With init_flg 0 it
 * places the player directly; with 1 it queues a warp and moves the floor counter. twitter_req
 * arms the dialog, twitter_ctrl and twitter_draw both switch on twitter_req_stat each frame, and a
 * confirmed tweet goes through twitter_url_req, with daily_chk limiting the location reward.
 */
using System;

public partial class gameSystem {
	/// <summary>
	/// Picks the dialog's text and the tweet: 0 reports the current location, 1 one rare weapon, 2
	/// gatya_rare_cnt rare weapons.
	/// </summary>
	public int twitter_req_mode;
	/// <summary>
	/// 0 closed, 1 opening animation, 2 waiting for input; twitter_ctrl moves it forward and
	/// twitter_draw paints whichever state it holds.
	/// </summary>
	public int twitter_req_stat;
	/// <summary>
	/// Frames since opening; at 5 the dialog takes input, and twitter_draw scales the window by it
	/// until then.
	/// </summary>
	public int twitter_req_time;
	/// <summary>
	/// Highlighted button, 0 cancel or 1 tweet; only 1 leads to a tweet on confirm.
	/// </summary>
	public int twitter_sel_idx;
	// Per random dungeon layout (scr_hensu[2883], ten), seven (x, y) cells a floor starts or ends on: the
	// north cave (map 34) has one, its arrival beside the way out.
	public int[,] rand_map_start_end_pos = {
		{ 2, 4, 2, 4, 2, 4, 2, 4, 2, 4, 2, 4, 2, 4 }, { 2, 4, 2, 4, 2, 4, 2, 4, 2, 4, 2, 4, 2, 4 }, { 2, 4, 2, 4, 2, 4, 2, 4, 2, 4, 2, 4, 2, 4 },
		{ 2, 4, 2, 4, 2, 4, 2, 4, 2, 4, 2, 4, 2, 4 }, { 2, 4, 2, 4, 2, 4, 2, 4, 2, 4, 2, 4, 2, 4 }, { 2, 4, 2, 4, 2, 4, 2, 4, 2, 4, 2, 4, 2, 4 },
		{ 2, 4, 2, 4, 2, 4, 2, 4, 2, 4, 2, 4, 2, 4 }, { 2, 4, 2, 4, 2, 4, 2, 4, 2, 4, 2, 4, 2, 4 }, { 2, 4, 2, 4, 2, 4, 2, 4, 2, 4, 2, 4, 2, 4 },
		{ 2, 4, 2, 4, 2, 4, 2, 4, 2, 4, 2, 4, 2, 4 } };
	/// <summary>
	/// Per random dungeon (scr_hensu[97]), floors per cycle: the floor counter modulo this is the
	/// position in the cycle, and position max - 1 is the last floor.
	/// </summary>
	public int[] rand_map_nanido_max;
	// Per map from 3: the stop areas lit by the spotlight (9999 all), or -1 for none.
	public int[][] map_circle_tbl = { null, null, null, null, null, null, null, null, null, null, null, null, null, null, new int[] { -1 }, new int[] { -1 }, null, null, null, null, null, null, null, null, null, null, new int[] { -1 }, null, null, null, null, new int[] { -1 } };
	// Per map name from 3: the floor of each stop area, or 0 for a map without floors.
	public int[][] map_floor_tbl = { null, null, null, null, null, null, null, null, null, null, null, null, null, null, new int[] { 0 }, new int[] { 0 }, null, null, null, null, null, null, null, null, null, null, new int[] { 0 }, null, null, null, null, new int[] { 0 } };
	// Per map from 3, then from 31 per random dungeon (scr_hensu[97]), the weapons its random chests may
	// hold, or -1 for none: the north cave has no random finds.
	public short[][] rand_get_item_tbl = { null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null,
		null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, new short[] { -1 } };
	/// <summary>
	/// Per random dungeon, text placed between the map name and the floor number in the location
	/// tweet.
	/// </summary>
	public string[] rand_dun_str;
	/// <summary>
	/// init_flg 0 starts a fresh run and places the player at once; init_flg 1 moves to the next
	/// floor through a warp, or, after the last floor of a cycle, only clears the pending flag.
	/// </summary>
	private void randam_dun_start_set(GameLib app, int init_flg) {
		int i, j;
		int lay_pick = 0;
		int free_cnt = 0;
		int[] free_lay = new int[10];
		int[] end_pos = new int[7];
		int[] floor_cand = new int[4];
		int skip_name = 0;
		// Emptying the used-layout mask lets a fresh run draw any of the ten layouts.
		if (init_flg == 0) {
			app.scr_hensu[2873] = 0;
		}
		// Values above 2 count as 0, so a new layout is drawn.
		if (app.scr_hensu[86] > 2) {
			app.scr_hensu[86] = 0;
		}
		// While scr_hensu[86] is nonzero the previous layout, start and end are kept.
		if (app.scr_hensu[86] == 0) {
			free_cnt = 0;
			// Gathers layouts whose bit is clear; with mask 0b101, free_lay is {1, 3, 4, ..., 9}
			// and free_cnt is 8.
			for (i = 0; i < 10; i++) {
				if ((app.scr_hensu[2873] & 1 << i) == 0) {
					free_lay[free_cnt++] = i;
				}
			}
			// A clear bit must exist here: init_flg 0 empties the mask, and it is emptied below
			// once the last free layout is taken.
			lay_pick = srnd(app) % free_cnt;
			app.scr_hensu[2873] |= (short)(1 << free_lay[lay_pick]);
			// Start cell 0..6, also copied to scr_hensu[80].
			app.scr_hensu[2882] = (short)srnd_i(app, (long)((ulong)7));
			app.scr_hensu[80] = app.scr_hensu[2882];
			j = 0;
			// Lists the six other cells so the end never equals the start; start 2 gives {0, 1, 3,
			// 4, 5, 6} and j is 6.
			for (i = 0; i < 7; i++) {
				if (app.scr_hensu[2882] != i) {
					end_pos[j++] = i;
				}
			}
			app.scr_hensu[2886] = (short)end_pos[srnd_i(app, j)];
			app.scr_hensu[2883] = (short)free_lay[lay_pick];
		}
		if (init_flg == 0) {
			// A cell's x sits at column start*2 and y at start*2+1, times 60 for pixels; cell (2,
			// 4) becomes (120, 240), stored in both 294/296 and 295/297.
			app.scr_hensu[294] = app.scr_hensu[296] = (short)(rand_map_start_end_pos[app.scr_hensu[2883], app.scr_hensu[2882] * 2] * 60);
			app.scr_hensu[295] = app.scr_hensu[297] = (short)(rand_map_start_end_pos[app.scr_hensu[2883], app.scr_hensu[2882] * 2 + 1] * 60);
			// Records the stop area the start position falls in.
			app.scr_hensu[79] = (short)map_stop_area_chk(app, app.scr_hensu[294], app.scr_hensu[295]);
			app.worpPosX = app.scr_hensu[294];
			app.worpPosY = app.scr_hensu[295];
		}
		else if (init_flg == 1) {
			// Clearing scr_hensu[86] here sets skip_name, which skips the map name refresh at the end.
			if (app.scr_hensu[86] > 0) {
				app.scr_hensu[86] = 0;
				app.scr_hensu[2887] = 0;
				skip_name = 1;
				// In dungeon 3 the reached floor, one-based, becomes the new best in
				// scr_hensu[2884] when higher and below 500.
				if (app.scr_hensu[97] == 3 && (app.scr_hensu[89] + 1) > app.scr_hensu[2884] && (app.scr_hensu[89] + 1) < 500) {
					app.scr_hensu[2884] = (short)(app.scr_hensu[89] + 1);
				}
			}
			else {
				// With scr_flg[102] set the floor moves by one or two either way without leaving
				// the cycle; otherwise it goes one deeper.
				if (app.scr_flg[102] != 0) {
					j = 0;
					for (i = 1; i < 3; i++) {
						// With max 10 and floor 18 (position 8), +1 fits but +2 does not, and -1
						// and -2 fit, so the candidates are {19, 17, 16} and j is 3; four slots
						// cover the most possible.
						if (app.scr_hensu[89] % rand_map_nanido_max[app.scr_hensu[97]] + i < rand_map_nanido_max[app.scr_hensu[97]]) {
							floor_cand[j++] = app.scr_hensu[89] + (short)i;
						}
					}
					for (i = 1; i < 3; i++) {
						if (app.scr_hensu[89] % rand_map_nanido_max[app.scr_hensu[97]] - i >= 0) {
							floor_cand[j++] = app.scr_hensu[89] - i;
						}
					}
					app.scr_hensu[89] = (short)floor_cand[srnd(app) % j];
				}
				else {
					app.scr_hensu[89] += 1;
				}
				// The warp target map is scr_hensu[299] shifted left two bits; the position comes
				// from the start cell and the facing from the player character.
				app.worpMap = (short)(app.scr_hensu[299] << 2);
				app.worpPosX = rand_map_start_end_pos[app.scr_hensu[2883], app.scr_hensu[2882] * 2] * 60;
				app.worpPosY = rand_map_start_end_pos[app.scr_hensu[2883], app.scr_hensu[2882] * 2 + 1] * 60;
				app.worpMuki = app.gchr_muki[app.plyIdx];
				app.scr_hensu[79] = (short)map_stop_area_chk(app, app.worpPosX, app.worpPosY);
				// free_cnt still holds the free-layout count from before the pick, so 1 means the last
				// free layout was just taken and the mask starts over.
				if (free_cnt == 1) {
					app.scr_hensu[2873] = 0;
				}
				// When the new floor is last in its cycle, scr_hensu[86] becomes 1, so the next
				// call skips the draw and takes the clearing branch above; max 10 and floor 29
				// give position 9.
				i = app.scr_hensu[89] % rand_map_nanido_max[app.scr_hensu[97]];
				if (i >= rand_map_nanido_max[app.scr_hensu[97]] - 1) {
					app.scr_hensu[86] = 1;
				}
				// Dungeon 3 also records every tenth floor reached as the best when it beats the
				// stored value.
				if (app.scr_hensu[97] == 3 && app.scr_hensu[89] > app.scr_hensu[2884] && app.scr_hensu[89] % 10 == 0) {
					app.scr_hensu[2884] = app.scr_hensu[89];
				}
				if (app.scr_hensu[97] == 3) {
					// Counter 1087 gets the one-based floor number.
					Update_Counter(app, 1087, app.scr_hensu[89] + 1);
				}
			}
		}
		// Skipped only when the clearing branch ran; the name lookup restarts from index -1.
		if (skip_name == 0) {
			app.map_name_idx = -1;
			app.map_name_cancel = 0;
			map_name_chk(app, app.scr_hensu[260]);
		}
		return;
	}

	/// <summary>
	/// Returns -1 for maps 0..2 or when the map's row starts with -1; maps from KEY_DIR_20 pick
	/// from row KEY_DIR_17 plus the dungeon number, others from row map - 3, with each entry
	/// equally likely.
	/// </summary>
	private short rand_item_get(GameLib app, int map) {
		short result = -1;
		if (map > 2 && rand_get_item_tbl[map - 3][0] != -1) {
			if (map >= KEY_DIR_20) {
				map = KEY_DIR_17 + app.scr_hensu[97];
			}
			else {
				map -= 3;
			}
			int pick = srnd_i(app, (long)((ulong)rand_get_item_tbl[map].Length));
			result = rand_get_item_tbl[map][pick];
		}
		return result;
	}

	/// <summary>
	/// Draws only while the scrolled character stands in a listed stop area, or on a map whose row
	/// holds 9999; area is reused as the found flag -1.
	/// </summary>
	private void map_circle_draw(GameLib app) {
		if (app.scr_hensu[299] > 2 && map_circle_tbl[app.scr_hensu[299] - 3][0] != -1) {
			int area = map_stop_area_chk(app, app.gchr_x[app.v2_scr_chr], app.gchr_y[app.v2_scr_chr]);
			int i;
			for (i = 0; i < map_circle_tbl[app.scr_hensu[299] - 3].Length; i++) {
				if (map_circle_tbl[app.scr_hensu[299] - 3][i] == area || map_circle_tbl[app.scr_hensu[299] - 3][i] == 9999) {
					area = -1;
					break;
				}
			}
			if (area == -1) {
				// Integer scaling to 150%, so a 200-pixel image becomes 300.
				int img_w = Iget_image_width(shared_data.all_img[9]) * 150 / 100;
				int img_h = Iget_image_height(shared_data.all_img[9]) * 150 / 100;
				// Centers the image on the character position shifted by 30 pixels, relative to
				// the scroll and screen offsets.
				int img_x = app.gchr_x[app.v2_scr_chr] + 30 - app.scr_x - img_w / 2 - screen_ofx;
				int img_y = app.gchr_y[app.v2_scr_chr] + 30 - app.scr_y - img_h / 2 - screen_ofy;
				// Each black bar is drawn only when a gap is left on that side, and overlaps the
				// image edge by 2 pixels; top and bottom span the full width, left and right only
				// the image height.
				if (img_y > -screen_ofy) {
					fillRectRGB(-screen_ofx, -screen_ofy, screen_width, screen_ofy + img_y + 2, -16777216, 0, 1);
				}
				if (img_y + img_h < 640 + screen_ofy) {
					fillRectRGB(-screen_ofx, img_y + img_h - 2, screen_width, 640 + screen_ofy - (img_y + img_h - 2), -16777216, 0, 1);
				}
				if (img_x > -screen_ofx) {
					fillRectRGB(-screen_ofx, img_y, screen_ofx + img_x + 2, img_h, -16777216, 0, 1);
				}
				if (img_x + img_w < 960 + screen_ofx) {
					fillRectRGB(img_x + img_w - 2, img_y, 960 + screen_ofx - (img_x + img_w - 2), img_h, -16777216, 0, 1);
				}
				SprReqSub(shared_data.all_img[9], img_x, img_y, -1, -1, -1, -1, 0, 0, 150, 150, 0, -1, 0, 100, 100);
			}
		}
		return;
	}

	/// <summary>
	/// Sets map_name_floor_flg to the row index for maps whose first floor entry is nonzero, else
	/// -1; twitter_ctrl reads it to choose floor text.
	/// </summary>
	private void map_name_floor_chk(GameLib app, int place) {
		app.map_name_floor_flg = -1;
		if (place > 2 && map_floor_tbl[place - 3][0] != 0) {
			app.map_name_floor_flg = place - 3;
		}
		return;
	}

	/// <summary>
	/// First unequips, in each of four slots of every party member, any weapon with item number
	/// below 195 whose KEY_DIR_2 parameter is nonzero; then scans the 96 bag slots the same way and
	/// makes one more call with slot -1 and mode 1.
	/// </summary>
	private void esuto_wep_clear(GameLib app) {
		int slot;
		int wep_no;
		for (int i = 0; i < player_num_get(app); i++) {
			for (int j = 0; j < 4; j++) {
				int item_no = get_chr_wep_item_no(app, app.scr_hensu[269 + i], j);
				if (item_no != -1 && item_no < 195) {
					wep_no = get_chr_wep_param_no(app, app.scr_hensu[269 + i], j);
					if (get_wep_param(app, wep_no, KEY_DIR_2) != 0) {
						item_soubi(app, soubi_idx[j], 9999, app.scr_hensu[269 + i], -1, 0);
					}
				}
			}
		}
		for (slot = 0; slot < 96; slot++) {
			if (app.scr_hensu[1700 + slot] != -1) {
				// The weapon number is bits 8-15 of the slot value; 0x0A05 gives 10.
				wep_no = (short)(app.scr_hensu[1700 + slot] >> 8 & 255);
				if (get_wep_param(app, wep_no, KEY_DIR_2) != 0) {
					del_have_wep_item_list(app, slot, 0);
				}
			}
		}
		del_have_wep_item_list(app, -1, 1);
		return;
	}

	private void twitter_req(GameLib app, int mode) {
		// Nothing happens unless sys_save[74] is nonzero; otherwise the dialog opens on the cancel
		// button with a reset timer.
		if (app.sys_save[74] != 0) {
			twitter_req_mode = mode;
			twitter_req_stat = 1;
			twitter_req_time = 0;
			twitter_sel_idx = 0;
			app.not_flip_cnt = 1;
		}
	}

	/// <summary>
	/// Runs once per frame for the dialog; every call ends by zeroing all input fields, so a press
	/// read here is not seen by code reading them afterwards.
	/// </summary>
	private void twitter_ctrl(GameLib app) {
		int area;
		int tap_ok = 0;
		int close = 0;
		// Key sprites are hidden only outside a menu, and restored on close under the same test.
		if (app.mnuFlg == 0) {
			shared_data.key_spr_not_draw = 1;
		}
		switch (twitter_req_stat) {
		case 1:
			twitter_req_time++;
			if (twitter_req_time >= 5) {
				twitter_req_stat = 2;
			}
			break;
		case 2:
			// A masked trigger while none of the 1225 bits are held selects a button directly and
			// counts as a confirm.
			if ((app.joyCnt & 1225L) == 0L && (app.joyTrg & 49152L) != 0L) {
				twitter_sel_idx = get_sc_key_idx(app.joyTrg & 49152L);
				tap_ok = 1;
			}
			// Cancel is checked first and closes with no tweet even when the tweet button is
			// highlighted; a confirm leads to a tweet only with index 1.
			if ((app.joyTrg & 256L) != 0L) {
				snd_req_sub(app, 14, 1);
				close = 1;
			}
			else if ((app.joyTrg & 1024L) != 0L || tap_ok != 0) {
				snd_req_sub(app, 13, 1);
				close = 1;
				if (twitter_sel_idx != 0) {
					close = 2;
				}
			}
			else if ((app.joyCnt & 192L) != 0L) {
				snd_req_sub(app, 12, 1);
				// Toggles between the buttons: 0 becomes 1, 1 becomes 0.
				twitter_sel_idx = (twitter_sel_idx + 1 & 1);
			}
			if (close >= 1) {
				twitter_req_stat = 0;
				if (app.mnuFlg == 0) {
					shared_data.key_spr_not_draw = 0;
				}
				if (close == 2) {
					if (twitter_req_mode == 0) {
						// daily_chk with mode 1 both tests and stores today's date, so these 10
						// points come at most once a day while the tweet always opens.
						if (daily_chk(app, 1) != 0) {
							kakin_point_add(app, 10);
						}
						analytics_send_idx(app, 99, 1L);
						string a = string.Empty;
						// Dungeon maps give name, dungeon text and one-based floor; maps with
						// floors use the player's stop area, showing negative floors as
						// underground with the sign flipped, so -2 becomes underground floor 2; an
						// area past the row leaves the text empty.
						if (app.scr_hensu[260] >= KEY_DIR_20 || app.map_name_floor_flg >= 0) {
							if (app.scr_hensu[260] >= KEY_DIR_20) {
								if (gameSystem.japan) {
									a = string.Format(
									       "{0}{1}{2}階層",  map_str[app.scr_hensu[260]],  rand_dun_str[app.scr_hensu[97]],  get_str_large_num(app, app.scr_hensu[89] + 1, 1));
								}
								else {
									a = string.Format(
									       "{0}{1}{2} floor",  e_map_str[app.scr_hensu[260]],  rand_dun_str[app.scr_hensu[97]],  get_str_large_num(app, app.scr_hensu[89] + 1, 1));
								}
							}
							else {
								area = map_stop_area_chk(app, app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx]);
								if (area < map_floor_tbl[app.map_name_floor_flg].Length) {
									if (gameSystem.japan) {
										if (map_floor_tbl[app.map_name_floor_flg][area] < 0) {
											a = string.Format(
											       "{0}地下{1}階",  map_str[app.scr_hensu[260]],  get_str_large_num(app, map_floor_tbl[app.map_name_floor_flg][area] * -1, 1));
										}
										else {
											a = string.Format(
											       "{0}{1}階",  map_str[app.scr_hensu[260]],  get_str_large_num(app, map_floor_tbl[app.map_name_floor_flg][area], 1));
										}
									}
									else if (map_floor_tbl[app.map_name_floor_flg][area] < 0) {
										a = string.Format(
										       "{0}: underground floor {1}",  e_map_str[app.scr_hensu[260]],  get_str_large_num(app, map_floor_tbl[app.map_name_floor_flg][area] * -1, 1));
									}
									else {
										a = string.Format(
										       "{0}: floor {1}",  e_map_str[app.scr_hensu[260]],  get_str_large_num(app, map_floor_tbl[app.map_name_floor_flg][area], 1));
									}
								}
							}
						}
						else if (japan) {
							a = map_str[app.scr_hensu[260]];
						}
						else {
							a = e_map_str[app.scr_hensu[260]];
						}
						string s;
						if (japan) {
							s = string.Format("【グロリアスセイバー】現在{0}を冒険中です。", a);
							twitter_url_req(app, new string[] {
							                s,
							                "エンディングまで遊べる無料版も好評配信中！"
							            });
						}else {
							s = string.Format("【Glorious Savior】Current stage: {0}.", a);
							twitter_url_req(app, new string[] {
							                s,
							                "Play to the end with the free version!"
							            });
						}
					}
					else if (twitter_req_mode == 1) {
						analytics_send_idx(app, 100, 1L);
						// Modes 1 and 2 skip the daily check; mode 2 grants 10 points per rare
						// weapon, so 3 weapons give 30.
						kakin_point_add(app, 10);
						if (japan) {
							twitter_url_req(app, new string[] {
							                "【グロリアスセイバー】妖精の夜会でレアな効果が付いた武器を手に入れました！",
							                "エンディングまで遊べる無料版も好評配信中です。"
							            });
						}
						else {
							twitter_url_req(app, new string[] {
							                "【Glorious Savior】Gained a weapon with a rare effect!",
							                "Play to the end with the free version!"
							            });
						}
					}
					else if (twitter_req_mode == 2) {
						analytics_send_idx(app, 100, 1L);
						kakin_point_add(app, 10 * app.gatya_rare_cnt);
						if (japan) {
							string text = string.Format("【グロリアスセイバー】妖精の夜会でレアな効果が付いた武器を{0}本、手に入れました！",  get_str_large_num(app, app.gatya_rare_cnt, 1));
							twitter_url_req(app, new string[] {
							                text,
							                "エンディングまで遊べる無料版も好評配信中です。"
							            });
						}
						else {
							string text = string.Format("【Glorious Savior】Gained {0} weapons with rare effects!",  get_str_large_num(app, app.gatya_rare_cnt, 1));
							twitter_url_req(app, new string[] {
							                text,
							                "Play to the end with the free version!"
							            });
						}
					}
				}
			}
			break;
		}
		app.joy = (app.joyTrg = (app.joyOld = (app.joyCnt = (app.joyCntPad = (app.joyCntPadCnt = (app.joy_wait = (app.joy_mem = (app.joyNowTrg = (app.joyPad = 0L)))))))));
		return;
	}

	private void twitter_draw(GameLib app) {
		string[] jp_btn = new string[] {
			"やめる",
			"つぶやく"
		};
		string[] en_btn = new string[] {
			"Cancel",
			"Tweet"
		};
		switch (twitter_req_stat) {
		case 1:
			fillRectRGB(0, 0, 960, 640, -1308622848, 0, 1);
			if (twitter_req_time < 5) {
				// The window grows 20% per frame around (480, 283); at time 2 it is 287 by 112
				// pixels at (337, 227), and the full 718 by 280 window at (121, 143) shares that
				// center.
				window_draw(app, 480 - 359 * twitter_req_time * 20 / 100, 283 - 140 * twitter_req_time * 20 / 100, 718 * twitter_req_time * 20 / 100, 280 * twitter_req_time * 20 / 100, 1, 4, 100);
			}
			else {
				window_draw(app, 121, 143, 718, 280, 1, 4, 100);
			}
			break;
		case 2:
		{
			fillRectRGB(0, 0, 960, 640, -1308622848, 0, 1);
			window_draw(app, 121, 143, 718, 280, 1, 4, 100);
			__setColor(app, 16777215);
			setShadowColor(app, 0);
			int num = 480;
			int top_y = 172; 
			if (japan) { 
				if (twitter_req_mode == 0) {
					drawString_sub(app, "Twitterで冒険の内容を皆とシェアしませんか？", num, top_y, 9);
					drawString_sub(app, "メニューからのツイートで、便利アイテムを購入できる", num, top_y + 60, 9);
					drawString_sub(app, "グロリアスセイバーポイントが", num, top_y + 90, 9);
					drawString_sub(app, "１日１回１０Ｐ貰えます！", num, top_y + 120, 9);
				}
				else if (twitter_req_mode == 1) {
					drawString_sub(app, "おめでとうございます！", num, top_y, 9);
					drawString_sub(app, "レアな効果が付いた武器を手に入れました！", num, top_y + 30, 9);
					drawString_sub(app, "結果をツイートする事で、便利アイテムを購入できる", num, top_y + 90, 9);
					drawString_sub(app, "グロリアスセイバーポイントが１０Ｐ貰えます！", num, top_y + 120, 9);
				}
				else if (twitter_req_mode == 2) {
					drawString_sub(app, "おめでとうございます！", num, top_y, 9);
					string text = string.Format("レアな効果が付いた武器を{0}本、手に入れました！",  get_str_large_num(app, app.gatya_rare_cnt, 1));
					drawString_sub(app, text, num, top_y + 30, 9);
					drawString_sub(app, "結果をツイートする事で、便利アイテムを購入できる", num, top_y + 90, 9);
					drawString_sub(app, "グロリアスセイバーポイントが", num, top_y + 120, 9);
					text = string.Format("{0}Ｐ貰えます！",  get_str_large_num(app, app.gatya_rare_cnt * 10, 1));
					drawString_sub(app, text, num, top_y + 150, 9);
				}
			}
			else if (twitter_req_mode == 0) {
				drawString_sub(app, "How about sharing your progress through the adventure on Twitter?", num, top_y, 9);
				drawString_sub(app, "By tweeting from the menu, you can gain", num, top_y + 60, 9);
				drawString_sub(app, "10 Glorious Savior Points per day, which", num, top_y + 90, 9);
				drawString_sub(app, "can be used to purchase useful items!", num, top_y + 120, 9);
			}
			else if (twitter_req_mode == 1) {
				drawString_sub(app, "Congratulations!", num, top_y, 9);
				drawString_sub(app, "You gained a weapon with a rare effect!", num, top_y + 30, 9);
				drawString_sub(app, "If you tweet your result, you can gain 10 Glorious", num, top_y + 90, 9);
				drawString_sub(app, "Savior Points, which can be used to purchase useful items!", num, top_y + 120, 9);
			}
			else if (twitter_req_mode == 2) {
				drawString_sub(app, "Congratulations!", num, top_y, 9);
				string text = string.Format("You gained {0} weapons with rare effects!",  get_str_large_num(app, app.gatya_rare_cnt, 1));
				drawString_sub(app, text, num, top_y + 30, 9);
				drawString_sub(app, "If you tweet your result, you can gain", num, top_y + 90, 9);
				text = string.Format("{0} Glorious Savior Points, which can", get_str_large_num(app, app.gatya_rare_cnt * 10, 1));
				drawString_sub(app, text, num, top_y + 120, 9);
				drawString_sub(app, "be used to purchase useful items!", num, top_y + 150, 9);
			} 
			if (japan) {
				drawString_sub(app, "※ツイッター連携を使用しない場合、オプション画面で", num, top_y + 180, 9);
				drawString_sub(app, "設定を切り替えられます。", num, top_y + 210, 9);
			}
			else {
				drawString_sub(app, "※ If you have not set 'Link to Twitter', you can", num, top_y + 180, 9);
				drawString_sub(app, "change the settings from the options screen.", num, top_y + 210, 9);
			}
			// Buttons sit 312 pixels apart; the highlight flag and second color apply only to the
			// selected one and only while sys_save[31] is nonzero.
			for (int i = 0; i < 2; i++) {
				__setColor(app, 16777215);
				int num2 = 0;
				num = 8; 
				if (i == twitter_sel_idx && app.sys_save[31] != 0) {
					num |= 16384;
					__setColor(app, 16776960);
				}
				draw_win_cur_area(app, 170 + i * 312, 426, 310, 70, num, num2, 100, 14 + i);
				if (japan) {
					drawString_sub(app, jp_btn[i], 325 + i * 312, 450, 9);
				}
				else {
					drawString_sub(app, en_btn[i], 325 + i * 312, 450, 9);
				}
			}
			menu_ckpt_item_draw(app, 0, 10, 10, 2, 0, 8);
			break;
		}
		}
		return;
	}

	/// <summary>
	/// URL-escapes each part, joins the parts with %0a (an encoded line break), appends the escaped
	/// hashtag and link suffix, and opens the result as the intent's text parameter.
	/// </summary>
	private void twitter_url_req(GameLib app, params string[] para) {
		string url_fmt = "https://twitter.com/intent/tweet?&text={0}";
		System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
		int i = 0;
		while (i < para.Length) {
			if (i > 0) {
				stringBuilder.Append("%0a");
			}
			stringBuilder.Append(UnityEngine.WWW.EscapeURL(para[i]));
			i++;
		}
		if (japan) {
			stringBuilder.Append(UnityEngine.WWW.EscapeURL(" #PRIRITEC #グロリアスセイバー http://game.example/j/jtDxT"));
		}
		else {
			stringBuilder.Append(UnityEngine.WWW.EscapeURL(" #PRIRITEC #GloriousSavior http://game.example/j/etDxT"));
		}
		string url = string.Format(url_fmt, stringBuilder.ToString());
		UnityEngine.Application.OpenURL(url);
		return;
	}

	/// <summary>
	/// Returns 1 when no date is stored (year 0) or a full day has passed since midnight of the
	/// stored date; stored day 5 and now day 6 at 00:10 gives 1, while later on day 5 gives 0.
	/// </summary>
	private int daily_chk(GameLib app, int mode) {
		int result = 0;
		System.DateTime now = System.DateTime.Now;
		int year = now.Year;
		int month = now.Month;
		int day = now.Day;
		int last_year = bdat_get(app, app.sys_save, 75, 2);
		int last_month = app.sys_save[77];
		int last_day = app.sys_save[78];
		if (last_year != 0) {
			System.DateTime d = new System.DateTime(last_year, last_month, last_day);
			System.TimeSpan timeSpan = now - d;
			if (timeSpan.Days >= 1) {
				result = 1;
			}
		}
		else {
			result = 1;
		}
		// Only with mode nonzero is a positive result stored: a two-byte year at 75, month at 77,
		// day at 78, then data_idx_save is called on sys_save.
		if (result != 0 && mode != 0) {
			bdat_set(app, app.sys_save, 75, (short)(year & 65535), 2);
			app.sys_save[77] = (sbyte)month;
			app.sys_save[78] = (sbyte)day;
			data_idx_save(app, app.sys_save, 0, 0, 256);
		}
		return result;
	}
}
