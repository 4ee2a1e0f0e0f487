/*
 * Runs the equipment screen for the character picked by show_chr, split into a per-frame input
 * handler and a draw routine. Both read the same GameLib state: selOptSta (0 means focus is on the
 * two group buttons at the top, nonzero means focus is on the six-slot grid), selEqu (the slot),
 * selGrp (0 for the shown character, 1 for the whole party) and the 524288 bit of mnuFlg, which
 * marks the confirmation dialog as open. The handler sets these fields and the draw routine
 * renders from them, including the dialog overlay. When the dialog is confirmed, saikyou_soubi_set
 * is called for one character or for every party member.
 */
using UnityEngine;

public partial class gameSystem
{
	/// <summary>
	/// Does nothing while dialogFlg is nonzero. Otherwise it handles either the slot/group screen
	/// or, when the 524288 bit is set, the yes/no question and the result message.
	/// </summary>
	private void menu_soubi_ctrl(GameLib app)
	{
		int tap_open = 0;
		if ((app.mnuFlg & 524288) == 0)
		{
			if (app.dialogFlg == 0)
			{
				bool touched = false;
				// Touch taps are read only while none of the 1225 bits are held in joyCnt. A tap
				// that is handled sets touched, which skips the key handling below for this frame.
				if ((app.joyCnt & 1225L) == 0L)
				{
					if ((app.joyTrg & 1032192L) != 0L)
					{
						int sc_key_idx = get_sc_key_idx(app.joyTrg & 1032192L);
						touched = true;
						// The first tap on a slot only selects it and plays sound 12. Either way,
						// focus moves to the slot grid.
						if (app.selEqu != sc_key_idx)
						{
							app.selEqu = sc_key_idx;
							snd_req_sub(app, 12, 1);
						}
						else
						{
							// Tapping the slot that is already selected clears touched and sets tap_open
							// to 1, so the branch below opens that slot in the same frame.
							tap_open = 1;
							touched = false;
						}
						app.selOptSta = 1;
					}
					else if ((app.joyTrg & 50331648L) != 0L)
					{
						touched = true;
						snd_req_sub(app, 13, 1);
						// A tap on a group button skips the separate selection step. It sets
						// selGrp from the key index minus 10 and opens the question dialog
						// straight away with selOdr 0.
						int grp = get_sc_key_idx(app.joyTrg & 50331648L) - 10;
						app.selAsk = 1;
						app.selOdr = 0;
						app.selGrp = grp;
						app.mnuFlg |= 524288;
					}
				}
				if (!touched)
				{
					if (app.selOptSta == 0 || tap_open == 2)
					{
						if ((app.joyTrg & 1024L) != 0L || tap_open == 2)
						{
							snd_req_sub(app, 13, 1);
							app.selAsk = 1;
							app.selOdr = 0;
							app.mnuFlg |= 524288;
						}
						else if ((app.joyTrg & 128L) != 0L)
						{
							// selGrp cycles through only 0 and 1 and wraps at both ends, so
							// stepping down from 0 gives 1.
							app.selGrp--;
							if (app.selGrp < 0)
							{
								app.selGrp += 2;
							}
						}
						else if ((app.joyTrg & 64L) != 0L)
						{
							app.selGrp++;
							if (app.selGrp >= 2)
							{
								app.selGrp = 0;
							}
						}
						else if ((app.joyTrg & 1L) != 0L)
						{
							// From the group row, bit 1 enters the grid at slot 4 and bit 8 enters
							// it at slot 0. These are the slots the move table leaves from in the
							// opposite directions.
							snd_req_sub(app, 12, 1);
							app.selOptSta = 1;
							app.selEqu = 4;
						}
						else if ((app.joyTrg & 8L) != 0L)
						{
							snd_req_sub(app, 12, 1);
							app.selOptSta = 1;
							app.selEqu = 0;
						}
					}
					else if ((app.joyTrg & 1024L) != 0L || tap_open == 1)
					{
						// Slots 4 and 5 can always be opened. Slots 0 to 3 can be opened only
						// below get_wep_soubi_max, so with a maximum of 2, slots 2 and 3 do
						// nothing. The draw routine dims those same slots.
						if (app.selEqu >= 4 || app.selEqu < get_wep_soubi_max(app))
						{
							snd_req_sub(app, 13, 1);
							menu_soubi_sub_init(app);
						}
					}
					else
					{
						// Grid movement uses held bits in joyCnt, not trigger bits. When several
						// bits are held, the first match in the order 1, 8, 128, 64 wins.
						int move = -1;
						if ((app.joyCnt & 1L) != 0L)
						{
							move = 0;
						}
						else if ((app.joyCnt & 8L) != 0L)
						{
							move = 1;
						}
						else if ((app.joyCnt & 128L) != 0L)
						{
							move = 2;
						}
						else if ((app.joyCnt & 64L) != 0L)
						{
							move = 3;
						}
						if (move >= 0)
						{
							// Each row is a slot (0 to 5) and each column is a move. In the drawn
							// layout (two columns, three rows), column 0 goes one row toward slots
							// 0 and 1, column 1 goes one row toward slots 4 and 5, and columns 2
							// and 3 both swap left and right. For example, slot 2 with move 1 goes
							// to slot 4. The value 6 leaves the grid, so slot 0 with move 0
							// returns focus to the group row.
							int[,] move_tbl = new int[,]
							{
								{
									6,
									2,
									1,
									1
								},
								{
									6,
									3,
									0,
									0
								},
								{
									0,
									4,
									3,
									3
								},
								{
									1,
									5,
									2,
									2
								},
								{
									2,
									6,
									5,
									5
								},
								{
									3,
									6,
									4,
									4
								}
							};
							move = move_tbl[app.selEqu, move];
							if (move == 6)
							{
								snd_req_sub(app, 12, 1);
								app.selOptSta = 0;
								// Leaving the grid always puts the cursor on group 0, whichever
								// slot it came from.
								app.selGrp = 0;
							}
							else
							{
								if (move != -1)
								{
									app.selEqu = move;
									snd_req_sub(app, 12, 1);
								}
							}
						}
					}
				}
			}
		}
		else
		{
			int decide = 0;
			// Dialog touch input, again read only while none of the 1225 bits are held. With the
			// question showing, a tap selects answer odr (key index minus 7). It confirms at once
			// if that answer was already selected, or when touch_mode is nonzero. With the result
			// message showing, a tap on the 8388608 bit confirms.
			if ((app.joyCnt & 1225L) == 0L)
			{
				if (app.selAsk == 1)
				{
					if ((app.joyTrg & 6291456L) != 0L)
					{
						int odr = get_sc_key_idx(app.joyTrg & 6291456L) - 7;
						if (app.selOdr != odr)
						{
							app.selOdr = odr;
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
				}
				else if ((app.joyTrg & 8388608L) != 0L)
				{
					decide = 1;
				}
			}
			if ((app.joyTrg & 1280L) != 0L || decide != 0)
			{
				if ((app.joyTrg & 1024L) != 0L || decide != 0)
				{
					snd_req_sub(app, 13, 1);
					if (app.selAsk == 1)
					{
						// Answer 0 closes the dialog and changes nothing. Any other answer applies
						// saikyou_soubi_set to the shown character (group 0) or to each of the
						// player_num_get party members, then switches to the result message
						// (selAsk 2).
						if (app.selOdr == 0)
						{
							app.mnuFlg &= -524289;
						}
						else
						{
							if (app.selGrp == 0)
							{
								// Slots 269 onward of scr_hensu hold the party's character numbers
								// in order, and show_chr indexes into them.
								int chr = app.scr_hensu[269 + app.show_chr];
								saikyou_soubi_set(app, chr, 0);
							}
							else
							{
								for (int i = 0; i < player_num_get(app); i++)
								{
									int chr = app.scr_hensu[269 + i];
									saikyou_soubi_set(app, chr, 0);
								}
							}
							app.selAsk = 2;
						}
					}
					else if (app.selAsk == 2)
					{
						// Closing from the result message also resets selAsk and selOdr, so the
						// next opening starts at the question with answer 0.
						app.mnuFlg &= -524289;
						app.selAsk = 0;
						app.selOdr = 0;
					}
				}
				else if ((app.joyTrg & 256L) != 0L)
				{
					// The 256 bit closes with sound 14 without resetting selAsk.
					snd_req_sub(app, 14, 1);
					app.mnuFlg &= -524289;
				}
				// Sets bit 2 of cptDrw after any confirm or close handled in dialog mode.
				app.cptDrw |= 2;
			}
			else if ((app.joyCnt & 192L) != 0L && app.selAsk == 1)
			{
				snd_req_sub(app, 12, 1);
				// Bits 64 or 128 held in joyCnt flip the answer between 0 and 1 through (selOdr +
				// 1) & 1. Because this reads held state, the answer flips on every frame the bit
				// is held.
				app.selOdr = (app.selOdr + 1 & 1);
			}
		}
	}

	/// <summary>
	/// Draws the six slot panels, the two group buttons, the description of the focused slot, the
	/// stats panel and, while the 524288 bit is set, the dialog over everything.
	/// </summary>
	private void menu_soubi_draw(GameLib app)
	{
		int chr = app.scr_hensu[269 + app.show_chr];
		window_draw(app, 0, 54, 960, 136, 1, 3, 100);
		window_draw(app, 0, 540, 960, 100, 1, 3, 100);
		int i;
		for (i = 0; i < 6; i++)
		{
			// Slots form a grid of two columns and three rows. For example, slot 3 sits at x 68 +
			// 426 = 494 and y 227 + 100 = 327.
			int x = 68 + i % 2 * 426;
			int y = 227 + i / 2 * 100;
			int w = 406;
			int h = 95;
			int mode = 8;
			__setColor(app, 16777215);
			setShadowColor(app, 0);
			// The focused slot is drawn in yellow. It gets the 16384 mode flag only while the
			// dialog is closed.
			if (i == app.selEqu && app.selOptSta != 0)
			{
				if ((app.mnuFlg & 524288) == 0)
				{
					mode |= 16384;
				}
				__setColor(app, 16776960);
			}
			int col = 100;
			// Weapon slots at or beyond get_wep_soubi_max are drawn grey at 50 and register no
			// touch key. Touch keys 14 + i exist only for enabled slots while the dialog is
			// closed.
			if (i < 4 && i >= get_wep_soubi_max(app))
			{
				col = 50;
				__setColor(app, 9737364);
			}
			int key_req;
			if ((app.mnuFlg & 524288) == 0 && col == 100)
			{
				key_req = 14 + i;
			}
			else
			{
				key_req = 0;
			}
			draw_win_cur_area(app, x, y, w, h, mode, 0, col, key_req);
			// The item number is read from scr_hensu through two lookup tables plus the character
			// number. Values below 115 mean the slot is empty. Values from 115 to 194 are weapons,
			// from 195 to 244 are armour (defence read at item_no - 195), and from 245 up only the
			// name is shown.
			int item_no = app.scr_hensu[this.soubi_idx_tbl[this.soubi_idx_sub_tbl[i]] + chr];
			if (item_no >= 115)
			{
				int item_icon = get_item_icon(item_no);
				// When weapon parameter 16 is nonzero, the icon number is moved from the range
				// based at 157 to the range based at 306.
				if (item_no < 195 && get_wep_param(app, get_chr_wep_param_no(app, chr, i), 16) != 0)
				{
					item_icon = item_icon - 157 + 306;
				}
				draw_ptn_sub2(app, item_icon, x + 4 - 2, y + 4 - 2, 100, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0);
				if (item_no < 195)
				{
					int param_idx = get_chr_wep_param_no(app, chr, i);
					// The weapon name index is 96 + chr * 4 + slot, so character 2 in slot 1 uses
					// 105.
					wep_name_draw(app, 96 + chr * 4 + i, x + 40, y + 6, 0, 8);
					wep_option_draw(app, x + 202, y + 58, param_idx, 0);
					setFont(0, 20);
					if (japan)
					{
						// wep_rod_chk picks the label: MGC when it is nonzero, ATK otherwise. The
						// same result is passed to get_equ_wep_atk.
						if (wep_rod_chk(app, item_no) != 0)
						{
							drawString_sub(app, "ＭＧＣ", x + 40, y + 35, 8);
						}
						else
						{
							drawString_sub(app, "ＡＴＫ", x + 40, y + 35, 8);
						}
					}
					else if (wep_rod_chk(app, item_no) != 0)
					{
						drawString_sub(app, "MGC", x + 40, y + 35, 8);
					}
					else
					{
						drawString_sub(app, "ATK", x + 40, y + 35, 8);
					}
					draw_kazu_str_sub(app, this.wep_str_tbl[item_no - 115], 1, x + 131, y + 35, 1, 8, 16);
					int atk_add = get_equ_wep_atk(app, chr, 2, wep_rod_chk(app, item_no), 0, i);
					// The bonus and its plus sign are drawn only when get_equ_wep_atk returns a
					// positive value.
					if (atk_add > 0)
					{
						if (japan)
						{
							drawString_sub(app, "＋", x + 131 + 20, y + 35, 8);
							draw_kazu_str_sub(app, atk_add, 1, x + 131 + 10 + 22 + 40, y + 35, 1, 8, 16);
						}
						else
						{
							drawString_sub(app, "+", x + 131 + 20, y + 35, 8);
							draw_kazu_str_sub(app, atk_add, 1, x + 131 + 10 + 22 + 40, y + 35, 1, 8, 16);
						}
					}
					wep_skill_draw(app, x + 3, y + 58, param_idx, 0);
					setFont(0, 24);
				}
				else if (item_no < 245)
				{
					if (japan)
					{
						drawString_sub(app, item_nam_tbl[item_no], x + 40, y + 8 - 4, 8);
					}
					else
					{
						drawString_sub(app, e_item_nam_tbl[item_no], x + 40, y + 8 - 4, 8);
					}
					if (japan)
					{
						drawString_sub(app, "ＤＥＦ", x + 40, y + 36 - 6, 8);
						draw_kazu_str_sub(app, this.amr_def_tbl[item_no - 195], 1, x + 40 + 72 + 48 - 6, y + 36 - 6, 1, 8, 16);
					}
					else
					{
						drawString_sub(app, "DEF", x + 40, y + 36 - 6, 8);
						draw_kazu_str_sub(app, this.amr_def_tbl[item_no - 195], 1, x + 40 + 72 + 48 - 6, y + 36 - 6, 1, 8, 16);
					}
				}
				else
				{
					if (japan)
					{
						drawString_sub(app, item_nam_tbl[item_no], x + 40, y + 8 - 4, 8);
					}
					else
					{
						drawString_sub(app, e_item_nam_tbl[item_no], x + 40, y + 8 - 4, 8);
					}
				}
			}
			else
			{
				int ptn;
				// Empty slots show pattern 148 for slots 0 to 3, and pattern 162 or 163 for slots
				// 4 and 5.
				if (i < 4)
				{
					ptn = 148;
				}
				else
				{
					ptn = 162 + (i - 4);
				}
				draw_ptn_sub2(app, ptn, x + 4 - 2, y + 4 - 2, 100, 100, 0, 100, col, 0, 0, 0, 0, 0, 0);
				if (japan)
				{
					drawString_sub(app, "未装備", x + 40, y + 36 - 6, 8);
				}
				else
				{
					drawString_sub(app, "Not equipped", x + 40, y + 36 - 6, 8);
				}
			}
		}
		setFont(0, 14);
		for (i = 0; i < 2; i++)
		{
			__setColor(app, 16777215);
			setShadowColor(app, 0);
			int col2 = 100;
			int key_req = 0;
			int x = 770;
			int y = 10;
			// Both group buttons turn yellow while focus is on the group row. The selected one
			// also takes a colour from icade_col_par_get only when sys_save[31] is nonzero. That
			// colour varies with diaTim while the dialog is open.
			if (app.selOptSta == 0)
			{
				__setColor(app, 16776960);
				if (app.sys_save[31] != 0 && i == app.selGrp)
				{
					if ((app.mnuFlg & 524288) == 0)
					{
						col2 = icade_col_par_get();
					}
					else
					{
						col2 = icade_col_par_get_sub(2, app.diaTim);
					}
				}
			}
			// Touch keys 24 and 25 are registered only while dialogFlg is 0 and menu_pos_spd_x is
			// 0.
			if (app.dialogFlg == 0 && app.menu_pos_spd_x == 0)
			{
				key_req = 24 + i;
			}
			draw_menu_icon_button(app, 311, x + i * 100, y, 70, key_req, 100, col2, 0, 0, 0, 0);
			if (i == 0)
			{
				setFont(0, 16);
				string text = get_chr_name(app, app.scr_hensu[269 + app.show_chr]);
				// The label is centred on the button using half of pattern 10's width and height
				// scaled to 70%. The name label sits 2 pixels higher than the All label.
				drawString_sub(app, text, x + i * 100 + get_ptn_width(app, 10) * 70 / 100 / 2, y - 2 + get_ptn_height(app, 10) * 70 / 100 / 2 - 15 + 8, 9);
			}
			else
			{
				setFont(0, 16);
				string text;
				if (japan)
				{
					text = "全員";
				}
				else
				{
					text = "All";
				}
				drawString_sub(app, text, x + i * 100 + get_ptn_width(app, 10) * 70 / 100 / 2, y + get_ptn_height(app, 10) * 70 / 100 / 2 - 15 + 8, 9);
			}
		}
		setFont(0, 24);
		// The description appears only while focus is in the grid. Items of 326 or more get no
		// text.
		if (app.selEqu < 6 && app.selOptSta != 0)
		{
			int item_no = app.scr_hensu[this.soubi_idx_tbl[this.soubi_idx_sub_tbl[app.selEqu]] + chr];
			__setColor(app, 16777215);
			setShadowColor(app, 0);
			if (item_no >= 115)
			{
				if (item_no < 326)
				{
					// Items with bit 1 set in their first item_dat_tbl entry show one description
					// line, a skill-effect line from weapon parameter 17 and the option text.
					// Other items show their three description lines at y 81, 109 and 137.
					if ((this.item_dat_tbl[item_no][0] & 1) != 0)
					{
						int param_idx = get_chr_wep_param_no(app, chr, app.selEqu);
						if (japan)
						{
							drawString_sub(app, get_quest_setumei_chg(app, item_setumei_tbl[item_no * 3]), 480, 100, 9);
							drawString_sub(app, "スキル効果：" + gameSystem.skill_one_setumei_tbl[get_wep_param(app, param_idx, 17) * 3], 480, 128, 9);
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
						for (i = 0; i < 3; i++)
						{
							if (japan)
							{
								drawString_sub(app, get_quest_setumei_chg(app, item_setumei_tbl[item_no * 3 + i]), 480, 81 + i * 28, 9);
							}
							else
							{
								drawString_sub(app, get_quest_setumei_chg(app, e_item_setumei_tbl[item_no * 3 + i]), 480, 81 + i * 28, 9);
							}
						}
					}
				}
			}
			else if (japan)
			{
				drawString_sub(app, "何も装備されていません。", 480, 81, 9);
			}
			else
			{
				drawString_sub(app, "Nothing equipped.", 480, 81, 9);
			}
		}
		int q_idx;
		// soubi_param_draw receives the selected slot only for slots 0 to 3. Slots 4 and 5 pass 0.
		if (app.selEqu < 4)
		{
			q_idx = app.selEqu;
		}
		else
		{
			q_idx = 0;
		}
		soubi_param_draw(app, 0, 537, chr, q_idx);
		if ((app.mnuFlg & 524288) != 0)
		{
			// Covers the whole 960 by 640 screen before drawing the dialog.
			fillRectRGB(0, 0, 960, 640, 2130706432, 0, 1);
			if (app.selAsk == 1)
			{
				if (japan)
				{
					if (app.selGrp == 0)
					{
						// Question entry 13 is used for the shown character and entry 14 for the
						// whole party, with selOdr marking the highlighted answer.
						sel_window_draw(app, 0, 205, this.menu_sel_str_tbl[13], this.menu_sel_ans_str_tbl[13], 2, app.selOdr, 21, 0);
					}
					else
					{
						sel_window_draw(app, 0, 205, this.menu_sel_str_tbl[14], this.menu_sel_ans_str_tbl[14], 2, app.selOdr, 21, 0);
					}
				}
				else if (app.selGrp == 0)
				{
					sel_window_draw(app, 0, 205, this.e_menu_sel_str_tbl[13], this.e_menu_sel_ans_str_tbl[13], 2, app.selOdr, 21, 0);
				}
				else
				{
					sel_window_draw(app, 0, 205, this.e_menu_sel_str_tbl[14], this.e_menu_sel_ans_str_tbl[14], 2, app.selOdr, 21, 0);
				}
				setFont(0, 24);
			}
			else if (app.selAsk == 2)
			{
				window_draw(app, 0, 205, 960, 230, 1, 5, 100);
				__setColor(app, 16777215);
				setShadowColor(app, 0);
				if (app.selGrp == 0)
				{
					if (japan)
					{
						drawString_sub(app, "自動で装備を行いました。", 480, 307, 9);
					}
					else
					{
						drawString_sub(app, "Equipment set automatically.", 480, 307, 9);
					}
				}
				else if (japan)
				{
					drawString_sub(app, "全員の装備を自動で行いました。", 480, 307, 9);
				}
				else
				{
					drawString_sub(app, "All members' equipment set automatically.", 480, 307, 9);
				}
				// The prompt pattern moves between y 355 and 359, changing every 4 ticks of
				// sysTim. For example, sysTim 36 gives 9 % 5 = 4, so y is 359.
				draw_ptn(app, 57, 902, 355 + app.sysTim / 4 % 5);
				// Registers a full-screen touch area as key 23 for the result message.
				sys_key_req(23, -this.screen_ofx, -this.screen_ofy, this.screen_width, this.screen_height, 1, 2);
			}
			app.clrDrw |= 524288;
		}
	}
}
