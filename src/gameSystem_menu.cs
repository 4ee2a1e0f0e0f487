public partial class gameSystem
{
	// Icon patterns (set_006) of the field menu's ten icons, then of the system menu's five: save,
	// load, records, options, quit.
	public int[] fld_menu_idx_tbl = { 11, 12, 13, 14, 15, 16, 17, 18, 19, 20, 22, 23, 24, 25, 26 };
	/// <summary>
	/// Runs the skill menu for one frame. A touch or a key press first picks or confirms an item or
	/// a character; after that, exactly one of three branches runs. The character row runs when
	/// selSys is 2 or a touch changed character, the swap question runs when selOptSta is above 0,
	/// and otherwise the paged item list runs. tap is 0 for no touch, 1 for a tap on the selected
	/// item (treated as confirm) and 2 for a character changed by touch.
	/// </summary>
	private void menu_skill_ctrl(GameLib app)
	{
		int chr_no = 0;
		int tap = 0;
		// The table at scr_hensu[269 + slot] gives the character number shown in a party slot,
		// which chr_para_get and use_skill_list_set then take.
		chr_no = app.scr_hensu[269 + app.show_chr];
		// Kept so the character-row branch can tell whether show_chr changed this frame and reload
		// the list only then.
		int show_chr = app.show_chr;
		if (app.dialogFlg != 0)
		{
			return;
		}
		// 0x4C9 is exactly the bits this method reads as keys (1, 8, 0x40, 0x80, 0x400), so touch
		// is taken only while none of them is held.
		if ((app.joyCnt & 0x4C9) == 0L)
		{
			// Touch is read in the main skill list, or in reorder mode (selSubMnu 2) while no swap
			// question is open.
			if (app.selSubMnu == 0 || (app.selSubMnu == 2 && app.selOptSta == 0))
			{
				if (app.menu_pos_add_x == 0)
				{
					if ((app.joyTrg & 0x7F80000L) != 0L)
					{
						// Key ids are the mask bit number less 14, as the draw code registers
						// them, so the first item key becomes 0 and itemIdxSta turns it into a
						// list index. Tapping the item that is already selected sets tap = 1,
						// which later acts as confirm.
						int key = get_sc_key_idx(app.joyTrg & 0x7F80000L) - 5 + app.itemIdxSta;
						if (app.itemIdx != key)
						{
							snd_req_sub(app, 12);
							app.itemIdx = key;
						}
						else
						{
							tap = 1;
						}
						app.selSys = 1;
					}
					else if (!app.battle_flg && app.selSubMnu == 0 && (app.joyTrg & 0xF8000000L) != 0L)
					{
						// Character keys map to slots 0 to 4. tap = 2 marks a character change
						// made by touch.
						int key = get_sc_key_idx(app.joyTrg & 0xF8000000L) - 13;
						if (app.show_chr != key)
						{
							app.show_chr = (sbyte)key;
							tap = 2;
							app.selSys = 1;
						}
					}
				}
			}
		}
		// Character row: 0x80 and 0x40 step show_chr back and forward with wrap-around; for
		// example, with player_max 4, going back from 0 gives -1 + 4 = 3.
		if ((app.selSys == 2 || tap == 2) && app.menu_pos_add_x == 0)
		{
			if ((app.joyTrg & 0x80L) != 0L)
			{
				app.show_chr--;
				if (app.show_chr < 0)
				{
					app.show_chr = (sbyte)(app.show_chr + app.player_max);
				}
			}
			else if ((app.joyTrg & 0x40L) != 0L)
			{
				app.show_chr++;
				if (app.show_chr >= app.player_max)
				{
					app.show_chr = 0;
				}
			}
			else if ((app.joyTrg & 1L) != 0L)
			{
				// Moves focus into the list at itemIdxSta + 2, stepping back two at a time past
				// the end; for example, itemIdxSta 8 with 9 items gives 10, then 8.
				if (app.have_item_list_max > 0)
				{
					snd_req_sub(app, 12);
					app.selSys = 1;
					app.itemIdx = app.itemIdxSta + 4 - 2;
					while (app.itemIdx >= app.have_item_list_max)
					{
						app.itemIdx -= 2;
					}
				}
			}
			else if ((app.joyTrg & 8L) != 0L && app.have_item_list_max > 0)
			{
				snd_req_sub(app, 12);
				app.selSys = 0;
			}
			// A new character means a new list, so cursor, paging and touch state are reset before
			// use_skill_list_set rebuilds have_item_list. After a touch change, focus goes to the
			// list if it has entries, otherwise it stays on the row.
			if (show_chr != app.show_chr)
			{
				snd_req_sub(app, 12);
				chr_no = app.scr_hensu[269 + app.show_chr];
				app.selPos = 0;
				app.selGrp = 0;
				app.itemIdx = 0;
				app.itemIdxSta = 0;
				app.sftKeyChg2 = 0;
				use_skill_list_set(app, 0, chr_no, 0);
				menu_flick_init(app);
				page_window_touch_init(app);
				if (tap == 2)
				{
					app.selSys = 2;
					if (app.have_item_list_max > 0)
					{
						app.selSys = 1;
					}
				}
			}
		}
		else if (app.selOptSta > 0)
		{
			if ((app.joyTrg & 0x400L) != 0L || tap != 0)
			{
				snd_req_sub(app, 13);
				if (app.selOptSta == 1)
				{
					if (app.selAsk == 0)
					{
						app.selOptSta = 0;
					}
					else
					{
						short swap = app.have_item_list[app.skill_chg_base];
						app.have_item_list[app.skill_chg_base] = app.have_item_list[app.itemIdx];
						app.have_item_list[app.itemIdx] = swap;
						app.selOptSta = 2;
					}
				}
				else
				{
					app.skill_chg_base = -1;
					app.selOptSta = 0;
				}
			}
			else if (app.selOptSta == 1 && (app.joyTrg & 0xC0L) != 0L)
			{
				snd_req_sub(app, 12);
				// Toggles selAsk between 0 and 1.
				app.selAsk = (app.selAsk + 1 & 1);
			}
		}
		else
		{
			int old;
			// Start index of the last page of four; for example, 9 items give 8, and 8 items give
			// 8, which drops to 4 so the page is not empty.
			int last_sta = app.have_item_list_max / 4 * 4;
			if (last_sta == app.have_item_list_max)
			{
				last_sta -= 4;
			}
			// Results 2 and 3 jump to the first or last page. With 0, the page bar is tried next;
			// it returns a 1-based page number, where a new page starts a flick and the current
			// page only resets the bar.
			int flick = menu_flick_chk(app, app.itemIdxSta, last_sta);
			if (flick == 0)
			{
				flick = ((!app.battle_flg) ? page_window_touch_ctrl(app, 480, 195, 28, 36, (app.have_item_list_max + 4 - 1) / 4, app.itemIdxSta / 4) : page_window_touch_ctrl(app, 480, 167, 28, 36, (app.have_item_list_max + 4 - 1) / 4, app.itemIdxSta / 4));
				if (flick > 0)
				{
					if (flick - 1 != app.itemIdxSta / 4)
					{
						snd_req_sub(app, 13);
						menu_flick_set(app, flick - 1, app.itemIdxSta, 4, 0);
					}
					else
					{
						page_window_touch_init(app);
					}
				}
			}
			else if (flick == 2)
			{
				menu_flick_set(app, 0, app.itemIdxSta, 4, 1);
			}
			else if (flick == 3)
			{
				menu_flick_set(app, last_sta / 4, app.itemIdxSta, 4, 1);
			}
			// Confirm and cursor moves run only on frames with no page change, so one input never
			// does both.
			if (flick == 0)
			{
				if (((app.joyTrg & 0x400L) != 0L || tap != 0) && app.have_item_list_max > 0)
				{
					// Entries equal to 9999 can't be confirmed.
					if (app.have_item_list[app.itemIdx] != 9999)
					{
						if (!app.battle_flg)
						{
							if (app.selSubMnu == 0)
							{
								// The skill can be used only when parameter 6 of the character is
								// above 0 and the status bits 0x40400 at scr_hensu[864 +
								// character] are clear; skill_use_chk returning 0 means the check
								// passed.
								if (chr_para_get(app, app.scr_hensu[269 + app.show_chr], 6) > 0 && (app.scr_hensu[864 + app.scr_hensu[269 + app.show_chr]] & 0x40400) == 0)
								{
									if (skill_use_chk(app, app.scr_hensu[269 + app.show_chr], app.have_item_list[app.itemIdx], app.scr_hensu[410 + app.scr_hensu[269 + app.show_chr]], 0) == 0)
									{
										snd_req_sub(app, 13);
										// Skills with 117 in column 8 or 9 and 0 in column 7 start
										// the warp sequence, which is allowed only while
										// scr_hensu[256] is 0 and scr_hensu[299] is at most 2.
										if ((skill_data_tbl[app.have_item_list[app.itemIdx]][8] == 117 || skill_data_tbl[app.have_item_list[app.itemIdx]][9] == 117) && skill_data_tbl[app.have_item_list[app.itemIdx]][7] == 0)
										{
											if (app.scr_hensu[256] == 0 && app.scr_hensu[299] <= 2)
											{
												app.mnuFlg |= 1048576;
												menu_item_warp_init(app, menu_skill_draw);
												app.item_use_mode = 5u;
												app.use_item_num = app.have_item_list[app.itemIdx];
												app.use_item_chr = app.scr_hensu[269 + app.show_chr];
												app.use_item_wait_cnt = 0u;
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
											// Other skills open target selection. Column 2 equal
											// to 10 with column 3 equal to 0 gives mode 5 with a
											// selector over the party; every other skill gives
											// mode 6 with a one-entry selector. The skill and its
											// user are recorded for that mode.
											app.joy_wait = 3L;
											if (skill_data_tbl[app.have_item_list[app.itemIdx]][2] == 10)
											{
												if (skill_data_tbl[app.have_item_list[app.itemIdx]][3] == 0)
												{
													app.item_use_mode = 5u;
													app.selUse = 0;
													sel_ctrl_sub_init(app, 0, app.selUse, app.player_max);
												}
												else
												{
													app.item_use_mode = 6u;
													app.selUse = 0;
													sel_ctrl_init(app, 0, app.selUse, 1);
												}
											}
											else
											{
												app.item_use_mode = 6u;
												app.selUse = 0;
												sel_ctrl_init(app, 0, app.selUse, 1);
											}
											app.use_item_num = app.have_item_list[app.itemIdx];
											app.use_item_chr = app.scr_hensu[269 + app.show_chr];
											app.mnuFlg |= 8192;
											app.sftKeyChg2 = 0;
											app.show_chr_sel = 0;
											app.not_flip_cnt = 1u;
											app.use_item_wait_cnt = 0u;
											app.sub_cock_draw_cancel_flg = 1;
										}
									}
								}
								else
								{
									app.dialogFlg = 2;
									if (japan)
									{
										dialog(app, "使用できる状態ではありません！");
									}
									else
									{
										dialog(app, "Not in a usable state!");
									}
								}
							}
							else if (app.skill_chg_base != app.itemIdx)
							{
								snd_req_sub(app, 13);
								if (app.skill_chg_base < 0)
								{
									app.skill_chg_base = (short)app.itemIdx;
								}
								else
								{
									app.selOptSta = 1;
									app.selAsk = 1;
								}
							}
						}
						else
						{
							// In battle, when selBtl is 104, an entry of 0 is ignored and the
							// others hold the skill index plus 1 in their low 12 bits; for
							// example, 0x1005 gives 4.
							int skill = app.have_item_list[app.itemIdx];
							if (app.selBtl != 104 || skill != 0)
							{
								if (app.selBtl == 104)
								{
									skill = (skill & 0xFFF) - 1;
								}
								// Column 8 equal to 22 is refused when living_chr_get(app, 0)
								// equals btl_ply_max, and column 8 equal to 117 needs btl_esc_flg.
								if ((skill_data_tbl[skill][8] != 22 || living_chr_get(app, 0) != app.btl_ply_max) && (skill_data_tbl[skill][8] != 117 || app.btl_esc_flg))
								{
									chr_no = app.scr_hensu[269 + app.btl_act_que_tbl[0]];
									app.skillIdxSta = skill;
									// The current phase is pushed so that a failed check below can
									// pop it back in the same frame, leaving the stack depth
									// unchanged.
									app.ret_btl_pha[app.ret_btl_pha_idx++] = app.btl_pha;
									app.selUse = 0;
									app.btl_com_dat = 2;
									// A set bcombo_ply_flg skips the cost check; otherwise the
									// check uses the SP of the first character in btl_act_que_tbl.
									if (app.bcombo_ply_flg || skill_use_chk(app, chr_no, app.skillIdxSta, app.btl_chr_sp_write[app.btl_act_que_tbl[0]], 1) == 0)
									{
										snd_req_sub(app, 13);
										app.btl_chr_flg[app.btl_act_que_tbl[0]] |= 4;
										app.btl_chr_skill[app.btl_act_que_tbl[0]] = (short)app.skillIdxSta;
										app.not_flip_cnt = 1u;
										app.sftKeyChg2 = 0;
										app.tag_set_flg = false;
										// Type 10 or 11 goes to phase 6 with fast_tag_set(app, 0),
										// and every other type goes to phase 7 with
										// fast_tag_set(app, 1).
										if (skill_data_tbl[app.skillIdxSta][2] == 10 || skill_data_tbl[app.skillIdxSta][2] == 11)
										{
											app.btl_pha = 6;
											fast_tag_set(app, 0);
										}
										else
										{
											app.btl_pha = 7;
											fast_tag_set(app, 1);
										}
									}
									else
									{
										app.ret_btl_pha_idx--;
										app.btl_pha = app.ret_btl_pha[app.ret_btl_pha_idx];
									}
								}
							}
						}
					}
				}
				else
				{
					// When item_csr_ctrl3 leaves the cursor where it was, the key moves focus
					// instead. In the field, key 8 goes to the character row, or to selSys 0 if
					// the list is empty. In battle, the cursor is moved by arithmetic instead.
					old = app.itemIdx;
					item_csr_ctrl3(app, 3, app.have_item_list_max, 2, ref app.itemIdx, ref app.itemIdxSta);
					if (old == app.itemIdx && app.selSubMnu == 0)
					{
						if (!app.battle_flg)
						{
							if ((app.joyCnt & 8L) != 0L)
							{
								snd_req_sub(app, 12);
								if (app.have_item_list_max > 0)
								{
									app.selSys = 2;
								}
								else
								{
									app.selSys = 0;
								}
							}
						}
						else if ((app.joyCnt & 1L) != 0L)
						{
							snd_req_sub(app, 12);
							// Adds two and steps back two at a time while past the end; for
							// example, index 7 with 9 items stays 7, because 9 is reduced to 7.
							app.itemIdx = app.itemIdx + 4 - 2;
							while (app.itemIdx >= app.have_item_list_max)
							{
								app.itemIdx -= 2;
							}
						}
						else if ((app.joyCnt & 8L) != 0L)
						{
							snd_req_sub(app, 12);
							// Goes to the same column on the page's first row; for example,
							// itemIdxSta 4 and itemIdx 7 give 5.
							app.itemIdx = app.itemIdxSta + app.itemIdx % 2;
						}
					}
				}
			}
			// When a flick moves the page start, a pending jump target (with an optional cursor)
			// wins and is then cleared to -1. Otherwise the cursor shifts by the same amount as
			// the page; for example, a start going 0 to 4 moves cursor 3 to 7, which is clamped to
			// 5 if there are 6 items.
			old = app.itemIdxSta;
			flick = menu_flick_ctrl(app, ref app.itemIdxSta, 4);
			if (flick != 0)
			{
				if (app.menu_flick_jump_idx >= 0)
				{
					app.itemIdx = (app.itemIdxSta = app.menu_flick_jump_idx);
					if (app.menu_flick_jump_csr >= 0)
					{
						app.itemIdx = app.menu_flick_jump_csr;
					}
					app.menu_flick_jump_idx = -1;
					app.menu_flick_jump_csr = -1;
				}
				else
				{
					app.itemIdx += app.itemIdxSta - old;
				}
				if (app.itemIdx >= app.have_item_list_max)
				{
					app.itemIdx = app.have_item_list_max - 1;
				}
			}
		}
	}

	/// <summary>
	/// Also handed to menu_item_warp_init as the draw routine for the warp sequence.
	/// </summary>
	private void menu_skill_draw(GameLib app)
	{
		chr_skill_draw(app, 0);
	}

	/// <summary>
	/// Back key. At the top level it closes the menu and restores the character selector on
	/// show_chr. In sub-modes it leaves option mode or reorder mode, saving the list order, and in
	/// reorder mode it first cancels a marked item.
	/// </summary>
	private void menu_skill_ret(GameLib app)
	{
		if (app.selSubMnu > 0)
		{
			if (app.selOpt != 0 || app.selSubMnu == 1 || (app.selSubMnu < 3 && app.skill_chg_base < 0))
			{
				if (app.selOpt != 0)
				{
					app.selSys = 1;
					app.selSubMnu = 0;
					app.selOpt = 0;
					chr_skill_list_chg_save(app, app.scr_hensu[269 + app.show_chr]);
				}
				else if (app.selSubMnu == 2)
				{
					app.selSubMnu--;
					chr_skill_list_chg_save(app, app.scr_hensu[269 + app.show_chr]);
				}
				else
				{
					app.selSubMnu = 0;
					app.selSys = 1;
				}
			}
			else if (app.selSubMnu >= 3)
			{
				// Sub-menu values of 3 and above return to level 1 with selAsk set from them; for
				// example, 4 gives selAsk 2.
				app.selAsk = app.selSubMnu - 2;
				app.selSubMnu = 1;
			}
			else if (app.skill_chg_base >= 0)
			{
				// At selOptSta 1 only the question closes and the marked item stays; at 0 or 2 the
				// mark is dropped too.
				if (app.selOptSta != 1)
				{
					app.skill_chg_base = -1;
				}
				app.selOptSta = 0;
			}
		}
		else
		{
			app.selSys = 0;
			app.sftKeyChg2 = 0;
			app.show_chr_sel = 1;
			sel_ctrl_sub_init(app, 0, app.show_chr, app.player_max);
			kill_menu();
		}
	}

	/// <summary>
	/// Opens the formation menu. selCurPos -1 means no character is picked yet. scr_hensu[538 +
	/// character] holds the character's column, 0 or 1, which the draw code places 100 pixels
	/// apart.
	/// </summary>
	private void menu_narabi_init(GameLib app)
	{
		app.sftKeyChg = 3;
		app.selCurPos = -1;
		app.selPos = 0;
		narabi_chk(app);
		sel_ctrl_sub_init(app, 2, 0, app.player_max, 1, 0);
		app.selSubPos = app.scr_hensu[538 + app.scr_hensu[269 + app.selPos]];
		if (japan)
		{
			app.menu_title = "隊列";
		}
		else
		{
			app.menu_title = "Formations";
		}
		add_menu(menu_narabi_ctrl, menu_narabi_draw, menu_narabi_ret);
	}

	private void menu_narabi_ctrl(GameLib app)
	{
		int tap = 0;
		if ((app.joyCnt & 0x4C9) == 0L && (app.joyTrg & 0xFFC000L) != 0L)
		{
			if (app.selCurPos < 0)
			{
				// Before a pick, only each character's own cell is registered, as key 14 + slot *
				// 2 + column; the returned index halved gives the slot.
				int key = get_sc_key_idx(app.joyTrg & 0xFFC000L);
				key /= 2;
				if (key == app.selPos)
				{
					tap = 1;
				}
				else
				{
					app.selPos = (short)key;
					app.selSubPos = app.scr_hensu[538 + app.scr_hensu[269 + app.selPos]];
					tap = 1;
				}
			}
			else
			{
				int key = get_sc_key_idx(app.joyTrg & 0xFFC000L);
				int cur_key = app.selPos * 2 + app.selSubPos;
				if (key == cur_key)
				{
					tap = 1;
				}
				else
				{
					app.selPos = (short)(key / 2);
					app.selSubPos = (short)(key & 1);
					tap = 1;
				}
			}
		}
		// The first confirm picks a slot and its column. The second moves the picked character to
		// the target cell and the character there to the picked one's old slot. If both characters
		// already share the target column, they swap columns; otherwise only the mover's column
		// changes.
		if ((app.joyTrg & 0x400L) != 0L || tap != 0)
		{
			snd_req_sub(app, 13);
			if (app.selCurPos < 0)
			{
				app.selCurPos = app.selPos;
				app.selCurSubPos = app.scr_hensu[538 + app.scr_hensu[269 + app.selCurPos]];
			}
			else
			{
				int swap;
				if (app.scr_hensu[538 + app.scr_hensu[269 + app.selPos]] == app.selSubPos)
				{
					swap = app.scr_hensu[538 + app.scr_hensu[269 + app.selCurPos]];
					app.scr_hensu[538 + app.scr_hensu[269 + app.selCurPos]] = app.scr_hensu[538 + app.scr_hensu[269 + app.selPos]];
					app.scr_hensu[538 + app.scr_hensu[269 + app.selPos]] = (short)swap;
				}
				else
				{
					app.scr_hensu[538 + app.scr_hensu[269 + app.selCurPos]] = app.selSubPos;
				}
				swap = app.scr_hensu[269 + app.selCurPos];
				app.scr_hensu[269 + app.selCurPos] = app.scr_hensu[269 + app.selPos];
				app.scr_hensu[269 + app.selPos] = (short)swap;
				app.selCurPos = -1;
			}
		}
		else if ((app.joyCnt & 1L) != 0L)
		{
			app.selPos--;
			if (app.selPos < 0)
			{
				app.selPos += app.player_max;
			}
			if (app.selCurPos < 0)
			{
				app.selSubPos = app.scr_hensu[538 + app.scr_hensu[269 + app.selPos]];
			}
			if (app.player_max > 1)
			{
				snd_req_sub(app, 12);
			}
		}
		else if ((app.joyCnt & 8L) != 0L)
		{
			app.selPos++;
			if (app.selPos >= app.player_max)
			{
				app.selPos = 0;
			}
			if (app.selCurPos < 0)
			{
				app.selSubPos = app.scr_hensu[538 + app.scr_hensu[269 + app.selPos]];
			}
			if (app.player_max > 1)
			{
				snd_req_sub(app, 12);
			}
		}
		else if ((app.joyCnt & 0xC0L) != 0L && app.selCurPos >= 0)
		{
			if ((app.joyCnt & 0x40L) != 0L)
			{
				app.selSubPos++;
				if (app.selSubPos >= 2)
				{
					app.selSubPos = 0;
				}
			}
			else if ((app.joyCnt & 0x80L) != 0L)
			{
				app.selSubPos--;
				if (app.selSubPos < 0)
				{
					app.selSubPos = 1;
				}
			}
			snd_req_sub(app, 12);
		}
	}

	/// <summary>
	/// Draws two header windows, two explanation panels, a prompt that depends on whether a
	/// character is picked, and two cells per party slot. Each character is drawn at half scale in
	/// its own column.
	/// </summary>
	private void menu_narabi_draw(GameLib app)
	{
		string[] jp_head = new string[4] { "ＦＲＯＮＴ", "ＦＲＯＮＴの説明", "ＢＡＣＫ", "ＢＡＣＫの説明" };
		string[] jp_desc = new string[4] { "与えるダメージが２５％アップします", "受けるダメージが２５％アップします", "与えるダメージが２５％ダウンします", "受けるダメージが２５％ダウンします" };
		string[] en_head = new string[4] { "Vanguard", "Vanguard explanation", "Rearguard", "Rearguard explanation" };
		string[] en_desc = new string[4] { "Damage inflicted 25% up", "Damage sustained 25% up", "Damage inflicted 25% down", "Damage sustained 25% down" };
		__setColor(app, 16777215);
		setShadowColor(app, 0);
		for (int i = 0; i < 2; i++)
		{
			window_draw(app, 5 + i * 330, 110, 150, 50, 1, 3);
			if (japan)
			{
				drawString_sub(app, jp_head[i * 2], 80 + i * 330, 123, 9);
			}
			else
			{
				drawString_sub(app, en_head[i * 2], 80 + i * 330, 123, 9);
			}
		}
		for (int i = 0; i < 2; i++)
		{
			window_draw(app, 480, 110 + i * 195, 472, 50, 1, 3);
			if (japan)
			{
				drawString_sub(app, jp_head[i * 2 + 1], 716, 123 + i * 195, 9);
			}
			else
			{
				drawString_sub(app, en_head[i * 2 + 1], 716, 123 + i * 195, 9);
			}
			window_draw(app, 480, 160 + i * 195, 472, 128, 1, 3);
			if (japan)
			{
				drawString_sub(app, jp_desc[i << 1], 716, 196 + i * 195, 9);
				drawString_sub(app, jp_desc[(i << 1) + 1], 716, 228 + i * 195, 9);
			}
			else
			{
				drawString_sub(app, en_desc[i << 1], 716, 196 + i * 195, 9);
				drawString_sub(app, en_desc[(i << 1) + 1], 716, 228 + i * 195, 9);
			}
		}
		window_draw(app, 345, 0, 615, 55, 1, 3);
		__setColor(app, 16777215);
		if (japan)
		{
			if (app.selCurPos < 0)
			{
				drawString_sub(app, "移動させたいキャラを選んでください", 632, 13, 9);
			}
			else
			{
				drawString_sub(app, "移動させたい場所を選んでください", 632, 13, 9);
			}
		}
		else if (app.selCurPos < 0)
		{
			drawString_sub(app, "Please choose the character you want to move.", 632, 13, 9);
		}
		else
		{
			drawString_sub(app, "Please choose the location to move to.", 632, 13, 9);
		}
		int chr_max = app.player_max;
		for (int i = 0; i < chr_max; i++)
		{
			int chr_no = app.scr_hensu[269 + i];
			for (int j = 0; j < 2; j++)
			{
				int win_flg = 8;
				int win_col = 0;
				// The cursor cell is highlighted only when sys_save[31] is set, while the picked
				// cell always is, with flag 0x14000.
				if (i == app.selPos && j == app.selSubPos && app.sys_save[31] != 0)
				{
					win_flg |= 0x4000;
					win_col = 0;
				}
				else if (i == app.selCurPos && j == app.selCurSubPos)
				{
					win_flg |= 0x14000;
					win_col = 0;
				}
				int key = 0;
				// Before a pick only the occupied cell is touchable; after a pick every cell is.
				if (app.selCurPos < 0 && app.scr_hensu[538 + chr_no] == j)
				{
					key = 14 + i * 2 + j;
				}
				else if (app.selCurPos >= 0)
				{
					key = 14 + i * 2 + j;
				}
				window_draw(app, 148 + j * 100, 164 + i * 95, 90, 68, win_flg, win_col);
				if (key != 0)
				{
					sys_key_req(key, 148 + j * 100, 164 + i * 95, 90, 68, 1, 2);
				}
			}
			chr_draw_scale_half_flg = 1;
			int muki = 2;
			// The picked character is drawn with facing 3 instead of 2.
			if (app.selCurPos >= 0 && app.selCurPos == i)
			{
				muki = 3;
			}
			int ply_chr = get_ply_chr(app, chr_no);
			int pat = chr_pat_get(app, ply_chr, muki, app.sysTim % 10);
			int ptm_no = chr_ptn_idx_tbl[ply_chr][1];
			gchr_draw_chr(app, ptm_no, 168 + app.scr_hensu[538 + chr_no] * 100, 164 + i * 95, (short)pat, 100, 100, 0, 0, 0);
			chr_draw_scale_half_flg = 0;
		}
	}

	/// <summary>
	/// Back with a character picked cancels the pick and puts the cursor on that character.
	/// Otherwise it refreshes image_ptn[1] from the slot-0 character and returns to the strategy
	/// menu with the selector on selOpt.
	/// </summary>
	private void menu_narabi_ret(GameLib app)
	{
		if (app.selCurPos >= 0)
		{
			app.selPos = app.selCurPos;
			app.selSubPos = app.scr_hensu[538 + app.scr_hensu[269 + app.selPos]];
			app.selCurPos = -1;
			return;
		}
		app.image_ptn[1] = get_ply_ptn(app, app.scr_hensu[269]);
		app.genCnt = 0;
		if (japan)
		{
			app.menu_title = "戦略";
		}
		else
		{
			app.menu_title = "Strategy";
		}
		app.selMnu = 7;
		sel_ctrl_sub_init(app, 1, app.selOpt, 2);
		kill_menu();
	}

	private void jinkei_set(GameLib app, int jinkei_no)
	{
	}

	/// <summary>
	/// Opens the strategy menu of two icons: 0 opens formation and 1 opens tactics.
	/// </summary>
	private void menu_senryaku_init(GameLib app)
	{
		app.sftKeyChg = 3;
		app.selGrp = 0;
		app.selOpt = 0;
		app.selOptSta = 0;
		app.selEqu = 0;
		app.genCnt = 0;
		sel_ctrl_sub_init(app, 1, app.selOpt, 2);
		if (japan)
		{
			app.menu_title = "戦略";
		}
		else
		{
			app.menu_title = "Strategy";
		}
		add_menu(menu_senryaku_ctrl, menu_senryaku_draw, menu_senryaku_ret);
	}

	private void menu_senryaku_ctrl(GameLib app)
	{
		int tap = 0;
		// Touch keys 34 and 35, which the draw code registers as 34 + i, come back as 20 and 21,
		// so subtracting 20 gives the option; any tap also confirms.
		if ((app.joyCnt & 0x4C9) == 0L && (app.joyTrg & 0xC00000000L) != 0L)
		{
			int key = get_sc_key_idx(app.joyTrg & 0xC00000000L) - 20;
			if (key != app.selOpt)
			{
				app.selOpt = key;
			}
			tap = 1;
		}
		if ((app.joyTrg & 0x400L) != 0L || tap != 0)
		{
			snd_req_sub(app, 13);
			app.sub_cock_draw_cancel_flg = 0;
			int selOpt = app.selOpt;
			app.selMnu = 17 + app.selOpt;
			app.selEqu = selOpt;
			// Table order must match selOpt. selMnu becomes 17 or 18, and selEqu records which
			// submenu was opened.
			Delegate[] init_tbl = new Delegate[2]
			{
				menu_narabi_init,
				menu_tactics_init
			};
			init_tbl[selOpt](app);
		}
		else if ((app.joyCnt & 0xC0L) != 0L)
		{
			snd_req_sub(app, 12);
			app.selOpt = (app.selOpt + 1 & 1);
		}
	}

	/// <summary>
	/// Icons are brightened by icade_col_par_get only for the selected entry, and only when
	/// sys_save[31] is set.
	/// </summary>
	private void menu_senryaku_draw(GameLib app)
	{
		int[] icon_tbl = new int[2] { 21, 29 };
		for (int i = 0; i < 2; i++)
		{
			int x = 285 + i * 220;
			int y = 206;
			int bright = 100;
			if (i == app.selOpt && app.sys_save[31] != 0)
			{
				bright = icade_col_par_get();
			}
			draw_menu_icon_button(app, (short)icon_tbl[i], (short)(x + 22), (short)(y + 10), 100, (short)(34 + i), 100, bright);
		}
	}

	/// <summary>
	/// Back returns to the main menu with selMnu 7 and its selector rebuilt on entry 7.
	/// </summary>
	private void menu_senryaku_ret(GameLib app)
	{
		app.selMnu = 7;
		sel_ctrl_sub_init(app, 2, app.selMnu, 10, 5);
		if (japan)
		{
			app.menu_title = "メニュー";
		}
		else
		{
			app.menu_title = "Menu";
		}
		kill_menu();
	}

	/// <summary>
	/// Opens the system menu. It keeps gamPha and the BGM number in the bk_ fields, and
	/// save_item_make fills sav_tmp_dat. ttlDsp turns on when any of the three slots has a non-zero
	/// first value, which enables loading.
	/// </summary>
	private void menu_sys_init(GameLib app)
	{
		app.sftKeyChg = 3;
		app.selSys = 0;
		app.selGrp = 0;
		app.selOpt = 0;
		app.bk_gamPha = app.gamPha;
		app.bk_bgm = shared_data.bgm_no;
		app.genCnt = 0;
		app.ttlDsp = 0;
		save_item_make(app);
		for (int i = 0; i < 3; i++)
		{
			if (app.sav_tmp_dat[i][0] != 0)
			{
				app.ttlDsp = 1;
				break;
			}
		}
		sel_ctrl_sub_init(app, 1, app.selSys, 5);
		if (japan)
		{
			app.menu_title = "システム";
		}
		else
		{
			app.menu_title = "System";
		}
		add_menu(menu_sys_ctrl, menu_sys_draw, menu_sys_ret);
	}

	/// <summary>
	/// genCnt 0 is the icon row and 1 is the quit question. While an effect runs (efe_draw_flg
	/// non-zero) input is ignored and only the effect advances.
	/// </summary>
	private void menu_sys_ctrl(GameLib app)
	{
		int tap = 0;
		if (app.efe_draw_flg == 0)
		{
			if ((app.joyCnt & 0x4C9) == 0L)
			{
				if (app.genCnt == 0)
				{
					if ((app.joyTrg & 0x7C000L) != 0L)
					{
						int key = get_sc_key_idx(app.joyTrg & 0x7C000L);
						if (app.selSys != key)
						{
							app.selSys = key;
							sel_ctrl_sub_init(app, 1, app.selSys, 5);
							tap = 1;
						}
						else
						{
							tap = 1;
						}
					}
				}
				else if ((app.joyTrg & 0xC000L) != 0L)
				{
					// In the question, keys 14 and 15 are the two answers; with touch_mode 0,
					// tapping a new answer only moves to it, otherwise it confirms.
					int key = get_sc_key_idx(app.joyTrg & 0xC000L);
					if (app.selAsk != key)
					{
						app.selAsk = key;
						if (touch_mode == 0)
						{
							snd_req_sub(app, 12);
						}
						else
						{
							tap = 1;
						}
					}
					else
					{
						tap = 1;
					}
				}
			}
			if ((app.joyTrg & 0x400L) != 0L || tap != 0)
			{
				// Load needs ttlDsp, and save needs scr_hensu[261] to be 0. Confirming a dimmed
				// icon plays nothing but still ends the frame.
				if ((app.selSys != 1 || app.ttlDsp != 0) && (app.selSys != 0 || app.scr_hensu[261] == 0))
				{
					snd_req_sub(app, 13);
					if (app.genCnt == 0)
					{
						// Icons 0 to 3 open save, load, records and options as selMnu 12 to 15;
						// icon 4 opens the quit question with answer 0 preselected.
						if (app.selSys < 4)
						{
							app.not_flip_cnt = 1u;
							app.selMnu = 12 + app.selSys;
							Delegate[] init_tbl = new Delegate[4]
							{
								menu_save_init,
								menu_load_init,
								menu_rireki_init,
								menu_option_init
							};
							init_tbl[app.selSys](app);
						}
						else
						{
							app.selAsk = 0;
							app.genCnt = 1;
						}
					}
					else if (app.selAsk != 0)
					{
						// A "yes" starts effect 14, and what happens after it ends is handled in
						// the effect branch below.
						efe_set(app, 14, 10, 0, 0, 0);
					}
					else
					{
						app.genCnt = 0;
					}
				}
				return;
			}
			if (app.genCnt == 0)
			{
				app.selSys = sel_ctrl(app);
			}
			else if ((app.joyCnt & 0xC0L) != 0L)
			{
				app.selAsk = (app.selAsk + 1 & 1);
				snd_req_sub(app, 12);
			}
		}
		else
		{
			disp_efe_ctrl(app);
			// Bit 0x80 marks the effect as finished. With selEqu 1 the flag is only cleared.
			// Otherwise btl_shouhi_agp_num is added into kakin_hensu and saved when btl_jump is
			// set, then all menus close and gamPha becomes 5.
			if ((app.efe_draw_flg & 0x80) != 0)
			{
				app.efe_draw_flg = 0;
				if (app.selEqu == 1)
				{
					app.selEqu = 0;
					return;
				}
				if (app.btl_jump != 0 && app.btl_shouhi_agp_num != 0)
				{
					sint_add(app, app.kakin_hensu, 0, app.btl_shouhi_agp_num);
					data_idx_save_short(app, app.kakin_hensu, 6, 0, app.kakin_hensu.Length);
					kakin_point_update(app);
					app.btl_shouhi_agp_num = 0;
				}
				kill_menu_ret_all(app);
				app.gamPha = 5;
			}
		}
	}

	/// <summary>
	/// Draws the five system icons from fld_menu_idx_tbl[10..14] or the quit question, then any
	/// running effect on top.
	/// </summary>
	private void menu_sys_draw(GameLib app)
	{
		if (app.genCnt == 0)
		{
			for (int i = 0; i < 5; i++)
			{
				int x = 57 + i * 180;
				int y = 216;
				int bright = 100;
				if (i == app.selSys && app.sys_save[31] != 0)
				{
					bright = icade_col_par_get();
				}
				if ((i == 1 && app.ttlDsp == 0) || (i == 0 && app.scr_hensu[261] != 0))
				{
					// Unavailable icons draw at half brightness; for example, 100 becomes 50.
					bright = bright * 50 / 100;
				}
				int key = 14 + i;
				// Icons are drawn with key 0 instead of 14 + i while a dialog is open.
				if (app.dialogFlg != 0)
				{
					key = 0;
				}
				draw_menu_icon_button(app, (short)fld_menu_idx_tbl[10 + i], (short)x, (short)y, 100, (short)key, 100, bright);
			}
		}
		else if (japan)
		{
			sel_window_draw(app, 0, 205, menu_sel_str_tbl[4], menu_sel_ans_str_tbl[4], 2, app.selAsk, 14, 0);
		}
		else
		{
			sel_window_draw(app, 0, 205, e_menu_sel_str_tbl[4], e_menu_sel_ans_str_tbl[4], 2, app.selAsk, 14, 0);
		}
		if (app.efe_draw_flg != 0)
		{
			efe_draw(app);
		}
	}
}
