/*
 * Runs the item menu. menu_item_ctrl reads each frame's input and changes shared state on app;
 * menu_item_draw renders from that same state. selGrp picks the group tab, selSys says whether
 * focus is on the tabs (0) or the list, and itemIdx and itemIdxSta hold the cursor and the page
 * start. have_item_list holds the item numbers of the visible rows. In group 1, shop_item_list
 * holds weapon slot indices and shop_price_list holds the per-row discard marks. The warp item
 * calls menu_item_warp_init, which pushes menu_item_warp_ctrl and menu_item_warp_ret with
 * menu_item_draw as the draw callback. menu_item_ret handles back.
 */
using System;
using UnityEngine;

public partial class gameSystem
{
	// The item kinds of the item menu's groups.
	public int[] item_grp_tbl = { 0, 1, 2, 3, 5 };
	/// <summary>
	/// Input handler with three modes chosen by app.mnuFlg. With bit 134217728 set it runs the
	/// discard confirmation: genCnt 0 is the yes/no prompt and genCnt 1 the result message.
	/// Otherwise, while none of the bits of 268435584 are set and item_chg_flg is 0, it handles
	/// touches, tab navigation (selSys 0), and paging, use and discard marking in the list (selSys
	/// 1). In every other state it does nothing.
	/// </summary>
	private void menu_item_ctrl(gameSystem.GameLib app)
	{
		int txDir;
		int decide = 0;
		int touched = 0;
		int disp_max = 6;
		if (app.selGrp == 1)
		{
			disp_max = 6;
		}
		if ((app.mnuFlg & 134217728) != 0)
		{
			if (app.genCnt == 0)
			{
				// A touch on a prompt button yields its index from get_sc_key_idx. Touching a
				// different button selects it: with a sound when touch_mode is 0, or it decides at
				// once otherwise. Touching the button already selected decides.
				if ((app.joyCnt & 1225L) == 0 && (app.joyTrg & 49152L) != 0)
				{
					txDir = get_sc_key_idx(app.joyTrg & 49152L);
					if (app.selAsk != txDir)
					{
						app.selAsk = txDir;
						if (touch_mode == 0)
						{
							snd_req_sub(app, 12, 1);
						}
						else
						{
							decide = 1;
						}
					}
					else
					{
						decide = 1;
					}
				}
				if ((app.joyTrg & 1024L) != 0 || decide != 0)
				{
					snd_req_sub(app, 13, 1);
					// selAsk 1 is yes. Each marked row's slot is passed to del_have_wep_item_list,
					// and one final call is made with -1 and mode 1. The list is then rebuilt from
					// the 96 slots scr_hensu[1700..1795], skipping slots holding -1.
					if (app.selAsk == 1)
					{
						app.genCnt = 1;
						txDir = 0;
						while (txDir < app.have_item_list_max)
						{
							if (app.shop_price_list[txDir] != 0)
							{
								del_have_wep_item_list(app, app.shop_item_list[txDir], 0);
							}
							txDir++;
						}
						del_have_wep_item_list(app, -1, 1);
						app.have_item_list_max = 0;
						txDir = 0;
						while (txDir < 96)
						{
							if (app.scr_hensu[1700 + txDir] != -1)
							{
								app.shop_item_list[app.have_item_list_max++] = (short)txDir;
							}
							txDir++;
						}
						// Only the slot indices are sorted; item numbers and cleared marks are
						// then derived per row in sorted order.
						wep_sort_list(app, app.shop_item_list, 0, app.have_item_list_max);
						txDir = 0;
						while (txDir < app.have_item_list_max)
						{
							// The low byte of the slot value plus 115 gives the item number. A
							// slot value of 1283 has low byte 3 and gives item 118, which is
							// inside the 115..194 range that menu_item_draw accepts for group 1.
							app.have_item_list[txDir] = (short)(((ushort)(app.scr_hensu[1700 + app.shop_item_list[txDir]] & 255)) + 115);
							app.shop_price_list[txDir] = 0;
							txDir++;
						}
						// Keeps the page inside the shrunken list. For example, with 12 items left
						// and itemIdxSta 12: 12+6 > 12 gives 12/6*6 = 12, which equals the count,
						// so the start drops to 6 and the cursor moves back one. The loop below
						// then pulls itemIdx under the count.
						if (app.have_item_list_max <= 6)
						{
							app.itemIdxSta = 0;
						}
						else if (app.itemIdxSta + 6 > app.have_item_list_max)
						{
							app.itemIdxSta = app.have_item_list_max / 6 * 6;
							if (app.itemIdxSta == app.have_item_list_max)
							{
								app.itemIdxSta -= 6;
								app.itemIdx--;
							}
						}
						while (app.have_item_list_max > 0 && app.itemIdx >= app.have_item_list_max)
						{
							app.itemIdx--;
						}
					}
					else
					{
						// No closes the prompt and leaves the marks untouched.
						app.mnuFlg &= -134217729;
						app.use_item_num = -1;
					}
				}
				else if ((app.joyTrg & 192L) != 0)
				{
					snd_req_sub(app, 12, 1);
					// The 192 trigger bits flip selAsk between 0 and 1.
					app.selAsk = (app.selAsk + 1 & 1);
				}
			}
			else if ((app.joyTrg & 17408L) != 0)
			{
				snd_req_sub(app, 13, 1);
				app.mnuFlg &= -134217729;
				app.use_item_num = -1;
				app.genCnt = 0;
				if (app.have_item_list_max <= 0)
				{
					app.selSys = 0;
					sel_ctrl_init(app, 1, app.selGrp, 5);
				}
			}
		}
		else if ((app.mnuFlg & 268435584) == 0 && app.item_chg_flg == 0)
		{
			// Touches count only while none of the 1225 held bits are set and no slide is in
			// progress (menu_pos_add_x 0).
			if ((app.joyCnt & 1225L) == 0 && app.menu_pos_add_x == 0)
			{
				if ((app.joyTrg & 507904L) != 0)
				{
					// Touching another tab switches the group. The cursor and page reset, the rows
					// are rebuilt by item_list_make for that tab's item kind from item_grp_tbl,
					// and focus moves to the list if it has rows. item_dust_flg becomes 1 only in
					// group 1, which enables the discard button. Touching the current tab only
					// moves focus into a non-empty list.
					txDir = get_sc_key_idx(app.joyTrg & 507904L);
					if (app.selGrp != txDir)
					{
						snd_req_sub(app, 12, 1);
						app.selGrp = txDir;
						app.itemIdx = 0;
						app.itemIdxSta = 0;
						item_list_make(app, item_grp_tbl[app.selGrp]);
						sel_ctrl_init(app, 1, app.selGrp, 5);
						app.selSys = 0;
						if (app.have_item_list_max > 0)
						{
							app.selSys = 1;
						}
						app.item_dust_flg = 0;
						if (app.selGrp == 1)
						{
							app.item_dust_flg = 1;
						}
					}
					else if (app.selSys == 0 && app.have_item_list_max > 0)
					{
						snd_req_sub(app, 13, 1);
						app.selSys = 1;
					}
					// touched keeps the tab and list handling below from processing the same touch
					// again in this frame.
					touched = 1;
				}
				else if ((app.joyTrg & 133693440L) != 0)
				{
					// The touched slot is offset by the page start. Touching the highlighted slot
					// again acts as confirm (decide 1).
					txDir = get_sc_key_idx(app.joyTrg & 133693440L) - 5 + app.itemIdxSta;
					if (app.itemIdx != txDir)
					{
						snd_req_sub(app, 12, 1);
						app.itemIdx = txDir;
					}
					else
					{
						decide = 1;
					}
					app.selSys = 1;
				}
				else if ((app.joyTrg & 134217728L) != 0)
				{
					// A touch on the discard button is handled further down as decide 2.
					decide = 2;
				}
			}
			if (touched == 0)
			{
				if (app.selSys == 0 && app.menu_pos_add_x == 0)
				{
					// sel_ctrl returns the group chosen by tab navigation. A change resets the
					// page and rebuilds the list as a touch does, but keeps focus on the tabs.
					txDir = sel_ctrl(app);
					if (txDir != app.selGrp)
					{
						app.selGrp = txDir;
						app.itemIdx = 0;
						app.itemIdxSta = 0;
						item_list_make(app, item_grp_tbl[app.selGrp]);
						app.item_dust_flg = 0;
						if (app.selGrp == 1)
						{
							app.item_dust_flg = 1;
						}
					}
					else if (app.have_item_list_max > 0)
					{
						// Enters the list: trigger bit 1 lands on itemIdxSta+4, stepping back 2
						// while past the end, and bit 8 lands on the page's first row. For
						// example, with page 0 and 3 items, 4 steps back to 2. The steps of 2
						// match the 2 passed to item_csr_ctrl3 and item_list_draw2.
						if ((app.joyTrg & 1L) != 0)
						{
							snd_req_sub(app, 12, 1);
							app.selSys = 1;
							app.itemIdx = app.itemIdxSta + disp_max - 2;
							while (app.itemIdx >= app.have_item_list_max)
							{
								app.itemIdx -= 2;
							}
						}
						else if ((app.joyTrg & 8L) != 0)
						{
							snd_req_sub(app, 12, 1);
							app.selSys = 1;
							app.itemIdx = app.itemIdxSta;
						}
					}
				}
				else
				{
					// last_sta is the start of the last page. With 13 items it is 12; with exactly 12
					// items it is 6, because a start of 12 would be empty.
					int last_sta = app.have_item_list_max / disp_max * disp_max;
					if (last_sta == app.have_item_list_max)
					{
						last_sta -= disp_max;
					}
					// menu_flick_chk reports a gesture. Results 2 and 3 start a jump to the first
					// or the last page.
					int flick = menu_flick_chk(app, app.itemIdxSta, last_sta);
					if (flick == 0)
					{
						if (app.battle_flg)
						{
							// page_window_touch_ctrl receives the page count, rounded up, and the
							// current page, and returns the touched page plus one. For example, 13
							// items give (13+5)/6 = 3 pages. Touching a different page starts a
							// move to it; touching the current page just resets the touch state.
							flick = page_window_touch_ctrl(app, 480, 167, 28, 36, (app.have_item_list_max + disp_max - 1) / disp_max, app.itemIdxSta / disp_max);
						}
						else
						{
							flick = page_window_touch_ctrl(app, 480, 195, 28, 36, (app.have_item_list_max + disp_max - 1) / disp_max, app.itemIdxSta / disp_max);
						}
						if (flick > 0)
						{
							if (flick - 1 != app.itemIdxSta / disp_max)
							{
								snd_req_sub(app, 13, 1);
								menu_flick_set(app, flick - 1, app.itemIdxSta, disp_max, 0);
							}
							else
							{
								page_window_touch_init(app);
							}
						}
					}
					else if (flick == 2)
					{
						menu_flick_set(app, 0, app.itemIdxSta, disp_max, 1);
					}
					else if (flick == 3)
					{
						menu_flick_set(app, last_sta / disp_max, app.itemIdxSta, disp_max, 1);
					}
					if (flick == 0)
					{
						// While focus is on the list, the current row gets a one-time mark. For
						// non-weapon kinds this is the row's item-number bit in the scr_flg bit
						// field from 1272. For kind 1 it is weapon parameter 14.
						if (app.selSys != 0)
						{
							if (item_grp_tbl[app.selGrp] != 1)
							{
								if (byte_bit_get(app, app.scr_flg, 1272, 58, app.have_item_list[app.itemIdx]) == 0)
								{
									byte_bit_set(app, app.scr_flg, 1272, 58, app.have_item_list[app.itemIdx], 1);
								}
							}
							else
							{
								// The high byte of the slot value is the weapon parameter index. A
								// slot value of 1283 gives index 5.
								txDir = app.scr_hensu[1700 + app.shop_item_list[app.itemIdx]] >> 8 & 255;
								if (get_wep_param(app, txDir, 14) == 0)
								{
									set_wep_param(app, txDir, 14, 1);
								}
							}
						}
						// Confirm is taken from the 1024 trigger bit unless the discard button is
						// focused, or from a re-touch of the highlighted row. Such a re-touch
						// while the button is focused returns focus to the list.
						if ((app.item_dust_flg != 2 && (app.joyTrg & 1024L) != 0) || decide == 1)
						{
							if (app.item_dust_flg >= 2)
							{
								app.item_dust_flg = 1;
							}
							if (app.have_item_list_max > 0)
							{
								if (app.selGrp == 0)
								{
									app.joy_wait = 3L;
									if (app.battle_flg)
									{
										// In battle, three checks must pass or nothing happens.
										// Effect type 28 is allowed only while living_chr_get(app,
										// 0) differs from btl_ply_max. Items with any 67584 effect
										// bit are refused when scr_hensu[317] is 75, 76, 78 or
										// 999, or when scr_flg[142] is set. Items 23..33 are
										// refused when the acting character, btl_act_que_tbl[0],
										// has the 8388608 flag.
										if (item_dat_tbl[app.have_item_list[app.itemIdx]][2] != 28 || item_dat_tbl[app.have_item_list[app.itemIdx]][2] == 40 || living_chr_get(app, 0) != app.btl_ply_max)
										{
											if ((item_effect_no_tbl[app.have_item_list[app.itemIdx]][2] & 67584) == 0 || (app.scr_hensu[317] != 75 && app.scr_hensu[317] != 78 && app.scr_hensu[317] != 76 && app.scr_hensu[317] != 999 && app.scr_flg[142] == 0))
											{
												if (app.have_item_list[app.itemIdx] < 23 || app.have_item_list[app.itemIdx] > 33 || (app.btl_chr_flg2[app.btl_act_que_tbl[0]] & 8388608) == 0)
												{
													// The previous phase is pushed onto ret_btl_pha so
													// that it can be returned to. The phase becomes 6;
													// effect type 30 uses 7, with skillIdxSta taken from
													// the effect table and fast_tag_set_sub in mode 1.
													int old_pha = app.btl_pha;
													app.btl_pha = 6;
													app.btl_com_dat = 3;
													app.tag_set_flg = false;
													app.not_flip_cnt = 1;
													if (item_dat_tbl[app.have_item_list[app.itemIdx]][2] == 30)
													{
														app.area_check = 0;
														app.btl_pha = 7;
														app.skillIdxSta = item_effect_no_tbl[app.have_item_list[app.itemIdx]][4];
														fast_tag_set_sub(app, 1, 0, item_effect_no_tbl[app.have_item_list[app.itemIdx]][1]);
													}
													else
													{
														fast_tag_set_sub(app, 0, 0, item_effect_no_tbl[app.have_item_list[app.itemIdx]][1]);
													}
													snd_req_sub(app, 13, 1);
													app.ret_btl_pha[app.ret_btl_pha_idx++] = old_pha;
												}
											}
										}
									}
									else
									{
										// Outside battle, the usable flag sits at
										// scr_flg[660+item] for items below 295 and at
										// scr_flg[600+item-295] from 295 on. For example, item 300
										// reads scr_flg[605]. The item also needs the KEY_DIR_2
										// bit in item_dat_tbl.
										txDir = 660;
										int item_ofs = app.have_item_list[app.itemIdx];
										if (app.have_item_list[app.itemIdx] >= 295)
										{
											txDir = 600;
											item_ofs = app.have_item_list[app.itemIdx] - 295;
										}
										if (app.scr_flg[txDir + item_ofs] != 0 && (item_dat_tbl[app.have_item_list[app.itemIdx]][0] & KEY_DIR_2) != 0)
										{
											snd_req_sub(app, 13, 1);
											app.sftKeyChg2 = 0;
											app.max_use_flg = 0;
											// The listed effect types open a selector with one
											// entry under use mode 2. Type 41 is refused with a
											// dialog when the map_escape_tbl entry for
											// scr_hensu[260] is negative or scr_hensu[264] is
											// nonzero.
											if (item_dat_tbl[app.have_item_list[app.itemIdx]][2] == 39 || item_dat_tbl[app.have_item_list[app.itemIdx]][2] == 41 || item_dat_tbl[app.have_item_list[app.itemIdx]][2] == 42 || (item_dat_tbl[app.have_item_list[app.itemIdx]][2] >= 6 && item_dat_tbl[app.have_item_list[app.itemIdx]][2] <= 8) || (item_dat_tbl[app.have_item_list[app.itemIdx]][2] >= KEY_DIR_4 && item_dat_tbl[app.have_item_list[app.itemIdx]][2] <= 20) || item_dat_tbl[app.have_item_list[app.itemIdx]][2] == 62)
											{
												if (item_dat_tbl[app.have_item_list[app.itemIdx]][2] == 41 && (gameSystem.map_escape_tbl[app.scr_hensu[260]][0] < 0 || app.scr_hensu[264] != 0))
												{
													app.sftKeyChg = 0;
													app.dialogFlg = 2;
													if (japan)
													{
														dialog(app, "使用できませんでした｡");
													}
													else
													{
														dialog(app, "Not usable.");
													}
												}
												else
												{
													app.item_use_mode = 2;
													app.selUse = 0;
													sel_ctrl_init(app, 0, app.selUse, 1);
													app.mnuFlg |= 128;
												}
											}
											else if (item_dat_tbl[app.have_item_list[app.itemIdx]][2] == 43)
											{
												// Type 43 opens the warp town list over the world
												// map only while scr_hensu[SYS_KEY_BUTTON_ON] is 0
												// and scr_hensu[299] is at most 2. Flag 1048576
												// makes menu_item_draw show the map.
												if (app.scr_hensu[SYS_KEY_BUTTON_ON] == 0 && app.scr_hensu[299] <= 2)
												{
													app.mnuFlg |= 1048576;
													menu_item_warp_init(app, new gameSystem.Delegate(this.menu_item_draw));
													app.item_use_mode = 1;
												}
												else
												{
													app.sftKeyChg = 0;
													app.dialogFlg = 2;
													if (japan)
													{
														dialog(app, "使用できませんでした｡");
													}
													else
													{
														dialog(app, "Not usable.");
													}
												}
											}
											else
											{
												// Any other type opens a target selector over
												// app.player_max entries. Type 70 sets flag
												// 268435456 instead of 128.
												app.item_use_mode = 1;
												app.selUse = 0;
												sel_ctrl_init(app, 0, app.selUse, app.player_max);
												if (item_dat_tbl[app.have_item_list[app.itemIdx]][2] == 70)
												{
													app.mnuFlg |= 268435456;
												}
												else
												{
													app.mnuFlg |= 128;
												}
											}
											// These four fields are set on every path through this
											// branch, including the two refused ones.
											app.use_item_num = app.have_item_list[app.itemIdx];
											app.use_item_wait_cnt = 0;
											app.last_cur_col = app.cur_col;
											app.max_use_mode = 0;
										}
									}
								}
								else if (app.selGrp == 1)
								{
									snd_req_sub(app, 13, 1);
									// Items whose flags carry the USER_KEY_BUTTON_MAX bit cannot
									// be marked. Any other row's mark toggles between 0 and 1.
									if ((item_dat_tbl[app.have_item_list[app.itemIdx]][0] & USER_KEY_BUTTON_MAX) != 0)
									{
										app.sftKeyChg = 0;
										app.dialogFlg = 2;
										if (japan)
										{
											dialog(app, "このアイテムは捨てられません｡");
										}
										else
										{
											dialog(app, "Cannot be discarded.");
										}
									}
									else
									{
										app.shop_price_list[app.itemIdx] = (short)((app.shop_price_list[app.itemIdx] + 1) & 1);
									}
								}
							}
						}
						else
						{
							// A discard request comes either from the confirm key while the
							// discard button is focused (item_dust_flg 2) or from touching that
							// button (decide 2). It opens the confirmation only if at least one row
							// is marked.
							if (app.selGrp == 1 && app.selSys == 1 && app.have_item_list_max > 0 && ((app.item_dust_flg == 2 && (app.joyTrg & 1024L) != 0) || decide == 2))
							{
								// Finds the first marked row. Reaching have_item_list_max means
								// nothing is marked.
								txDir = 0;
								while (txDir < app.have_item_list_max)
								{
									if (app.shop_price_list[txDir] != 0)
									{
										break;
									}
									txDir++;
								}
								if (txDir < app.have_item_list_max)
								{
									snd_req_sub(app, 13, 1);
									// The prompt opens with selAsk 0, which is No, so discarding
									// needs a deliberate move to Yes.
									app.mnuFlg |= 134217728;
									app.use_item_num = app.have_item_list[app.itemIdx];
									app.selAsk = 0;
								}
							}
							else
							{
								// txDir keeps the old cursor so that an edge press, one that
								// leaves the cursor unmoved, can be detected. Cursor movement is
								// skipped while the discard button holds focus.
								txDir = app.itemIdx;
								if (app.item_dust_flg != 2)
								{
									item_csr_ctrl3(app, disp_max / 2, app.have_item_list_max, 2, ref app.itemIdx, ref app.itemIdxSta);
								}
								if (txDir == app.itemIdx)
								{
									// Outside battle, edge presses cycle focus among the list, the
									// discard button (item_dust_flg 2) and the tabs (selSys 0).
									// Groups without the button (item_dust_flg 0) go straight to
									// the tabs. From the button, bit 1 returns to the bottom row,
									// bit 8 to the top row, and the 192 bits go to the tabs.
									if (!app.battle_flg)
									{
										if ((app.joyCnt & 1L) != 0)
										{
											snd_req_sub(app, 12, 1);
											if (app.item_dust_flg == 2)
											{
												app.item_dust_flg = 1;
												app.itemIdx = app.itemIdxSta + disp_max - 2;
												while (app.itemIdx >= app.have_item_list_max)
												{
													app.itemIdx -= 2;
												}
											}
											else if (app.item_dust_flg == 1)
											{
												app.item_dust_flg = 2;
											}
											else
											{
												app.selSys = 0;
											}
										}
										else if ((app.joyCnt & 8L) != 0)
										{
											snd_req_sub(app, 12, 1);
											if (app.item_dust_flg == 1)
											{
												app.item_dust_flg = 2;
											}
											else if (app.item_dust_flg == 2)
											{
												app.item_dust_flg = 1;
												app.itemIdx = app.itemIdxSta;
											}
											else
											{
												app.selSys = 0;
											}
										}
										else if (app.item_dust_flg == 2 && (app.joyCnt & 192L) != 0)
										{
											snd_req_sub(app, 12, 1);
											app.item_dust_flg = 1;
											app.selSys = 0;
										}
									}
									else if ((app.joyCnt & 1L) != 0)
									{
										// Battle has no tabs: bit 1 jumps four ahead, stepping
										// back 2 while past the end. For example, itemIdx 1 with 4
										// items gives 5 and then 3. Bit 8 returns to the top row
										// in the same column; itemIdxSta is a multiple of 6, so
										// itemIdx%2 keeps the column.
										app.itemIdx = app.itemIdx + disp_max - 2;
										while (app.itemIdx >= app.have_item_list_max)
										{
											app.itemIdx -= 2;
										}
										if (txDir != app.itemIdx)
										{
											snd_req_sub(app, 12, 1);
										}
									}
									else if ((app.joyCnt & 8L) != 0)
									{
										app.itemIdx = app.itemIdxSta + app.itemIdx % 2;
										if (txDir != app.itemIdx)
										{
											snd_req_sub(app, 12, 1);
										}
									}
								}
							}
						}
					}
					// menu_flick_ctrl advances the page animation and updates itemIdxSta. When it
					// finishes, a pending jump sets the cursor outright; otherwise the cursor
					// shifts by the page change. For example, itemIdx 3 moving from page start 0
					// to 6 becomes 9, and with 8 items it is clamped to 7.
					int old_sta = app.itemIdxSta;
					int flick_end = menu_flick_ctrl(app, ref app.itemIdxSta, disp_max);
					if (flick_end != 0)
					{
						if (app.menu_flick_jump_idx >= 0)
						{
							app.itemIdx = app.itemIdxSta = app.menu_flick_jump_idx;
							if (app.menu_flick_jump_csr >= 0)
							{
								app.itemIdx = app.menu_flick_jump_csr;
							}
							app.menu_flick_jump_idx = -1;
							app.menu_flick_jump_csr = -1;
						}
						else
						{
							app.itemIdx += app.itemIdxSta - old_sta;
						}
						if (app.itemIdx >= app.have_item_list_max)
						{
							app.itemIdx = app.have_item_list_max - 1;
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Draws the item menu from the state menu_item_ctrl leaves: the header window, the tab and
	/// discard buttons (outside battle only), the page indicator, the current item's description,
	/// the list, and then an overlay for the warp map or the discard confirmation. In battle the
	/// header is 28 pixels shorter (108 against 136), and the page indicator and list move up by
	/// the same 28.
	/// </summary>
	private void menu_item_draw(gameSystem.GameLib app)
	{
		int sx = 68;
		int wh = 406;
		int ht = 95;
		int xwh = 426;
		int yht = 100;
		int disp_max = 6;
		int draw_type = 0;
		int[] icon_tbl = new int[]
		{
			11,
			48,
			49,
			50,
			51
		};
		int rgb_alpha;
		int dust_key;
		int btn_y;
		int param_idx;
		int stop_sel;
		int tab_key;
		int btn_x;
		int item_no;

		if (app.selGrp == 1)
		{
			disp_max = 6;
			draw_type = 9;
		}
		setShadowColor(app, 0);
		if (app.battle_flg)
		{
			window_draw(app, 0, 54, 960, 108, 1, 3, 100);
		}
		else
		{
			window_draw(app, 0, 54, 960, 136, 1, 3, 100);
			for (int i = 0; i < icon_tbl.Length; i++)
			{
				__setColor(app, 16777215);
				rgb_alpha = 100;
				tab_key = 0;
				btn_x = 370;
				btn_y = 10;
				if (i == app.selGrp)
				{
					__setColor(app, 16776960);
					// When sys_save[17] is set and focus is on the tabs, the selected tab's alpha
					// comes from icade_col_par_get, or from its _sub form with diaTim while a
					// dialog is shown.
					if (app.sys_save[17] != 0 && app.selSys == 0)
					{
						if (app.dialogFlg == 0)
						{
							rgb_alpha = icade_col_par_get();
						}
						else
						{
							rgb_alpha = icade_col_par_get_sub(2, app.diaTim);
						}
					}
				}
				// Tab buttons get touch keys 14..18 only while none of the 403710080 bits are set,
				// no dialog is shown and no slide is running; otherwise they get key 0.
				if ((app.mnuFlg & 403710080) == 0 && app.dialogFlg == 0 && app.menu_pos_spd_x == 0)
				{
					tab_key = 14 + i;
				}
				draw_menu_icon_button(app, icon_tbl[i], btn_x + i * 100, btn_y, 70, tab_key, 100, rgb_alpha, 0, 0, 0, 0);
			}
			if (app.selGrp == 1 && app.item_dust_flg != 0)
			{
				__setColor(app, 16777215);
				rgb_alpha = 100;
				if (app.sys_save[17] != 0 && app.item_dust_flg == 2 && app.selSys != 0)
				{
					__setColor(app, 16776960);
					rgb_alpha = icade_col_par_get();
					if ((app.mnuFlg & 134217728) != 0)
					{
						rgb_alpha = 100;
					}
				}
				dust_key = 0;
				if ((app.mnuFlg & 134217728) == 0)
				{
					dust_key = 27;
				}
				int j;
				for (j = 0; j < app.have_item_list_max; j++)
				{
					if (app.shop_price_list[j] != 0)
					{
						break;
					}
				}
				// With no row marked, the discard button is drawn at half alpha, so 100 becomes
				// 50.
				if (j >= app.have_item_list_max)
				{
					rgb_alpha = 50 * rgb_alpha / 100;
				}
				draw_menu_icon_button(app, 55, 870, 10, 70, dust_key, 100, rgb_alpha, 0, 0, 0, 0);
			}
		}
		// During a page jump the indicator shows the target page with no offset; otherwise it
		// shows the current page shifted by menu_pos_add_x.
		if (app.battle_flg)
		{
			if (app.menu_flick_jump_idx >= 0)
			{
				page_window_draw(app, 480, 167, 28, 36, (app.have_item_list_max + disp_max - 1) / disp_max, app.menu_flick_jump_idx / disp_max, 0, 960);
			}
			else
			{
				page_window_draw(app, 480, 167, 28, 36, (app.have_item_list_max + disp_max - 1) / disp_max, app.itemIdxSta / disp_max, app.menu_pos_add_x, 960);
			}
		}
		else if (app.menu_flick_jump_idx >= 0)
		{
			page_window_draw(app, 480, 195, 28, 36, (app.have_item_list_max + disp_max - 1) / disp_max, app.menu_flick_jump_idx / disp_max, 0, 960);
		}
		else
		{
			page_window_draw(app, 480, 195, 28, 36, (app.have_item_list_max + disp_max - 1) / disp_max, app.itemIdxSta / disp_max, app.menu_pos_add_x, 960);
		}
		drag_area_set(0, -screen_ofx, -screen_ofy, screen_width, screen_height, 0, 0, 0, 0, 0, 0, 0, 0);
		item_no = -1;
		// Picks the item whose description is shown. Outside the confirmation this is the current
		// row when it passes the same usable-flag rule as in menu_item_ctrl, or lies in 115..194
		// for group 1, and use_item_num while flag 128 is set. An empty list falls back to a
		// positive use_item_num.
		if ((app.mnuFlg & 134217728) == 0)
		{
			if (app.have_item_list_max > 0)
			{
				if ((app.selGrp != 1 && ((app.have_item_list[app.itemIdx] < 295 && app.scr_flg[660 + app.have_item_list[app.itemIdx]] != 0) || (app.have_item_list[app.itemIdx] >= 295 && app.scr_flg[600 + app.have_item_list[app.itemIdx] - 295] != 0))) || (app.selGrp == 1 && app.have_item_list[app.itemIdx] >= 115 && app.have_item_list[app.itemIdx] < 195))
				{
					if ((app.mnuFlg & 128) == 0)
					{
						item_no = app.have_item_list[app.itemIdx];
					}
					else
					{
						item_no = app.use_item_num;
					}
				}
			}
			else if (app.use_item_num > 0)
			{
				item_no = app.use_item_num;
			}
		}
		else if (app.have_item_list_max > 0)
		{
			item_no = app.have_item_list[app.itemIdx];
		}
		// 326 bounds item_dat_tbl lookups. The description also waits for list focus and a still
		// slide.
		if (item_no >= 0 && item_no < 326 && app.selSys != 0 && app.menu_pos_spd_x == 0)
		{
			__setColor(app, 16777215);
			setShadowColor(app, 0);
			if (app.item_dust_flg == 2)
			{
				if (japan)
				{
					drawString_sub(app, "選択した武器を捨てます。", 480, 114, 9);
				}
				else
				{
					drawString_sub(app, "Discard selected weapon(s).", 480, 114, 9);
				}
			}
			else if ((item_dat_tbl[item_no][0] & 1) != 0 && get_wep_param(app, app.scr_hensu[1700 + app.shop_item_list[app.itemIdx]] >> 8 & 255, 15) != 0)
			{
				if (japan)
				{
					drawString_sub(app, "未鑑定の武器", 480, 114, 9);
				}
				else
				{
					drawString_sub(app, "Unidentified weapon", 480, 114, 9);
				}
			}
			else if (app.battle_flg)
			{
				// The description tables hold three strings per item at item_no*3+k. Battle draws
				// them at y 68, 96 and 124.
				for (int k = 0; k < 3; k++)
				{
					if (japan)
					{
						drawString_sub(app, get_quest_setumei_chg(app, item_setumei_tbl[item_no * 3 + k]), 480, 68 + k * 28, 9);
					}
					else
					{
						drawString_sub(app, get_quest_setumei_chg(app, e_item_setumei_tbl[item_no * 3 + k]), 480, 68 + k * 28, 9);
					}
				}
			}
			else if ((item_dat_tbl[item_no][0] & 1) != 0)
			{
				// Weapons outside battle show the first description line, the effect of skill
				// parameter 17, and the option lines from wep_option_setumei_draw.
				param_idx = app.scr_hensu[1700 + app.shop_item_list[app.itemIdx]] >> 8 & 255;
				if (japan)
				{
					drawString_sub(app, get_quest_setumei_chg(app, item_setumei_tbl[item_no * 3]), 480, 100, 9);
					drawString_sub(app, "スキル効果：" + skill_one_setumei_tbl[get_wep_param(app, param_idx, 17) * 3], 480, 128, 9);
				}
				else
				{
					drawString_sub(app, get_quest_setumei_chg(app, e_item_setumei_tbl[item_no * 3]), 480, 100, 9);
					drawString_sub(app, "Skill effect: " + e_skill_one_setumei_tbl[get_wep_param(app, param_idx, 17) * 3], 480, 128, 9);
				}
				wep_option_setumei_draw(app, 17, 156, param_idx);
			}
			else
			{
				for (int k = 0; k < 3; k++)
				{
					if (japan)
					{
						drawString_sub(app, get_quest_setumei_chg(app, item_setumei_tbl[item_no * 3 + k]), 480, 100 + k * 28, 9);
					}
					else
					{
						drawString_sub(app, get_quest_setumei_chg(app, e_item_setumei_tbl[item_no * 3 + k]), 480, 100 + k * 28, 9);
					}
				}
			}
		}
		// stop_sel is 2 while a use target selector, the warp map, or the confirmation with
		// sys_save[17] clear is up; 1 while focus is on the tabs or the discard button; and 0
		// otherwise.
		stop_sel = 0;
		if ((app.mnuFlg & 128) != 0 || (app.mnuFlg & 1048576) != 0 || ((app.mnuFlg & 134217728) != 0 && app.sys_save[17] == 0))
		{
			stop_sel = 2;
		}
		else if (app.selSys == 0 || app.item_dust_flg == 2)
		{
			stop_sel = 1;
		}
		if (app.battle_flg)
		{
			if (japan)
			{
				item_list_draw2(app, sx, 199, wh, ht, xwh, yht, app.have_item_list, item_nam_tbl, app.itemIdxSta, disp_max, app.have_item_list_max, 2, app.itemIdx, stop_sel, draw_type, 0, 19);
			}
			else
			{
				item_list_draw2(app, sx, 199, wh, ht, xwh, yht, app.have_item_list, e_item_nam_tbl, app.itemIdxSta, disp_max, app.have_item_list_max, 2, app.itemIdx, stop_sel, draw_type, 0, 19);
			}
		}
		else if (japan)
		{
			item_list_draw2(app, sx, 227, wh, ht, xwh, yht, app.have_item_list, item_nam_tbl, app.itemIdxSta, disp_max, app.have_item_list_max, 2, app.itemIdx, stop_sel, draw_type, 0, 19);
		}
		else
		{
			item_list_draw2(app, sx, 227, wh, ht, xwh, yht, app.have_item_list, e_item_nam_tbl, app.itemIdxSta, disp_max, app.have_item_list_max, 2, app.itemIdx, stop_sel, draw_type, 0, 19);
		}
		if ((app.mnuFlg & 1048576) != 0)
		{
			world_map_show(app);
			if (app.efe_draw_flg != 0)
			{
				efe_draw(app);
			}
		}
		else if ((app.mnuFlg & 134217728) != 0)
		{
			// Dims the whole screen. With genCnt 0 it draws the yes/no window for selAsk and
			// returns.
			fillRectRGB(0, 0, 960, 640, 2130706432, 0, 1);
			if (app.genCnt == 0)
			{
				if (japan)
				{
					sel_window_draw(app, 0, 205, this.menu_sel_str_tbl[10], this.menu_sel_ans_str_tbl[10], 2, app.selAsk, 14, 0);
					return;
				}
				sel_window_draw(app, 0, 205, this.e_menu_sel_str_tbl[10], this.e_menu_sel_ans_str_tbl[10], 2, app.selAsk, 14, 0);
				return;
			}
			else
			{
				window_draw(app, 0, 205, 960, 230, 1, 4, 100);
				__setColor(app, 16777215);
				setShadowColor(app, 0);
				if (japan)
				{
					drawString_sub(app, "武器を捨てました。", 480, 307, 9);
				}
				else
				{
					drawString_sub(app, "Weapon(s) discarded.", 480, 307, 9);
				}
				// The pattern index cycles through 355..359, advancing every 4 sysTim ticks.
				draw_ptn(app, 57, 902, 355 + app.sysTim / 4 % 5);
				// The result message registers touch key 14 over the whole screen.
				sys_key_req(14, -screen_ofx, -screen_ofy, screen_width, screen_height, 1, 2);
			}
		}
	}

	/// <summary>
	/// Back handler. Outside the confirmation it restores the main menu selector at selMnu and its
	/// title, requests a resource unload and closes this menu. During the confirmation it only
	/// closes the prompt, as No does.
	/// </summary>
	private void menu_item_ret(gameSystem.GameLib app)
	{
		if ((app.mnuFlg & 134217728) == 0)
		{
			app.selSys = 0;
			sel_ctrl_sub_init(app, 2, app.selMnu, 10, 5, 1);
			app.sftKeyChg2 = 0;
			if (japan)
			{
				app.menu_title = "メニュー";
			}
			else
			{
				app.menu_title = "Menu";
			}
			GSYS.res_unload_req_flg = 1;
			kill_menu();
		}
		else
		{
			app.mnuFlg &= -134217729;
			app.use_item_num = -1;
		}
	}

	/// <summary>
	/// Builds the warp town list. A town from mini_map_town_point[0] is added when either of its
	/// two map_bit_tbl entries (negative means none) has its bit, offset by one, set in the
	/// scr_hensu bit field from 312. It stores the town id in shop_item_list and its name
	/// (map_str[id+1]) in menu_one_page_data. The break keeps a town from being added twice. The
	/// list is then set up and the warp handlers are pushed.
	/// </summary>
	private void menu_item_warp_init(gameSystem.GameLib app, gameSystem.Delegate func_draw)
	{
		world_map_show_init(app);
		// genCnt 3 makes menu_item_warp_ctrl wait three frames before reading input.
		app.genCnt = 3;
		app.genFlg = 0;
		app.selOpt = 0;
		app.not_flip_cnt = 1;
		if (japan)
		{
			app.menu_title = item_nam_tbl[app.have_item_list[app.itemIdx]];
		}
		else
		{
			app.menu_title = e_item_nam_tbl[app.have_item_list[app.itemIdx]];
		}
		app.mnuMax = 0;
		for (int i = 0; i < this.mini_map_town_point[0].Length; i++)
		{
			for (int j = 0; j < 2; j++)
			{
				if (this.map_bit_tbl[this.mini_map_town_point[0][i]][j] >= 0 && sint_bit_get(app, app.scr_hensu, 312, 3, this.map_bit_tbl[this.mini_map_town_point[0][i]][j] + 1) != 0)
				{
					app.shop_item_list[app.mnuMax] = (short)this.mini_map_town_point[0][i];
					if (japan)
					{
						string[] menu_one_page_data = app.menu_one_page_data;
						short idx;
						// Post-increment: the name goes into the old mnuMax slot, and mnuMax grows
						// by one.
						app.mnuMax = (short)((idx = app.mnuMax) + 1);
						menu_one_page_data[idx] = map_str[this.mini_map_town_point[0][i] + 1];
					}
					else
					{
						string[] menu_one_page_data2 = app.menu_one_page_data;
						short idx;
						app.mnuMax = (short)((idx = app.mnuMax) + 1);
						menu_one_page_data2[idx] = e_map_str[this.mini_map_town_point[0][i] + 1];
					}
					break;
				}
			}
		}
		dram_roll_init(0, 1, 300, 262, app.shop_item_list, app.menu_one_page_data, null, 300, 60, app.mnuMax, 5, -2, 2);
		add_menu(new gameSystem.Delegate(this.menu_item_warp_ctrl), func_draw, new gameSystem.Delegate(this.menu_item_warp_ret));
	}

	/// <summary>
	/// Town list of the warp item (item_use_mode 1) or warp skill (item_use_mode 5), drawn by
	/// world_map_show. The list picks selOpt; genFlg opens the travel prompt. On yes the item or SP
	/// is spent and the fade to black runs here; when it ends the jump is handed to the world map
	/// phase 41, whose town branch (selOdr 0) warps to shop_item_list[selOpt].
	/// </summary>
	private void menu_item_warp_ctrl(gameSystem.GameLib app)
	{
		int decided = 0;
		// The map opens over genCnt frames before input is taken.
		if (app.genCnt != 0)
		{
			app.genCnt--;
			return;
		}
		if (app.efe_draw_flg != 0)
		{
			if (disp_efe_ctrl(app))
			{
				menu_ret_cancel_flg = 0;
				kill_menu_all();
				app.item_use_mode = 0;
				app.selOdr = 0;
				app.gamPha = 41;
			}
			return;
		}
		if (app.genFlg != 0)
		{
			// A touch on a prompt button sets selAsk directly and decides at once.
			if ((app.joyCnt & 1225L) == 0L && (app.joyTrg & 49152L) != 0L)
			{
				app.selAsk = get_sc_key_idx(app.joyTrg & 49152L);
				decided = 1;
			}
			if ((app.joyTrg & _KEY_DIR_SELECT) != 0 || decided != 0)
			{
				snd_req_sub(app, 13, 1);
				// selAsk 0 is No and returns to the town list.
				if (app.selAsk == 0)
				{
					app.genFlg = 0;
				}
				else
				{
					// The skill costs the caster its SP; the item is used up unless its flags
					// keep it, by the same rule as other item use.
					if (app.item_use_mode == 5)
					{
						// The SP at scr_hensu[410+use_item_chr] is reduced by ace_shouhi_sp_get's
						// cost for the skill.
						app.scr_hensu[410 + app.use_item_chr] -= (short)ace_shouhi_sp_get(app, btl_narabi_idx_get(app, app.use_item_chr), skill_data_tbl[app.use_item_num][0], app.use_item_num);
						Update_Counter(app, 1085, 1);
					}
					else if ((item_dat_tbl[app.have_item_list[app.itemIdx]][0] & KEY_DIR_18) == 0 || (item_dat_tbl[app.have_item_list[app.itemIdx]][0] & USER_KEY_BUTTON_MAX) != 0)
					{
						item_chk(app, app.have_item_list[app.itemIdx], 0);
					}
					// Back is refused while the fade runs.
					menu_ret_cancel_flg = 1;
					efe_set(app, 14, 10, 0, 0, 0);
					app.sftKeyChg = 0;
				}
			}
			else if ((app.joyCnt & 192L) != 0)
			{
				// The 192 held bits flip selAsk between 0 and 1.
				app.selAsk = (app.selAsk + 1) & 1;
				snd_req_sub(app, 12, 1);
			}
		}
		else
		{
			// The list sets selOpt every frame. Confirming opens the prompt with Yes (1)
			// preselected.
			app.selOpt = dram_item_list_ctrl(app, 0, app.joyCnt);
			if ((app.joyTrg & _KEY_DIR_SELECT) != 0)
			{
				snd_req_sub(app, 13, 1);
				app.genFlg = 1;
				app.selAsk = 1;
			}
		}
	}

	private void menu_item_warp_ret(gameSystem.GameLib app)
	{
		// Back closes the travel prompt first, then the map, returning to the item or skill list.
		if (app.genFlg != 0)
		{
			app.genFlg = 0;
		}
		else
		{
			// Clearing 1048576 stops menu_item_draw from showing the map. The title is restored to
			// match the list that called the warp.
			app.mnuFlg &= -1048577;
			app.genCnt = 0;
			image_delete(app, 1);
			image_delete(app, 2);
			if (japan)
			{
				app.menu_title = (app.item_use_mode == 5) ? "スキル" : "アイテム";
			}
			else
			{
				app.menu_title = (app.item_use_mode == 5) ? "Skills" : "Items";
			}
			app.item_use_mode = 0;
			kill_menu();
		}
	}
}
