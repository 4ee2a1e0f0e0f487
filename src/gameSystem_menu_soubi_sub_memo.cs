/*
 * Implements the equipment-change item list with its stat preview, and the quest memo menu that
 * opens the story or sub-quest list. Each screen works as a triple of control, draw and return
 * delegates pushed with add_menu and popped with kill_menu. The screens share state through
 * GameLib fields such as itemIdx, itemIdxSta, have_item_list, show_equ_sel, selEqu and selSys. The
 * preview in soubi_param_draw equips the highlighted item with item_soubi_sub, re-reads the stats,
 * and then puts the previous item back. Confirming in menu_soubi_sub_ctrl calls item_soubi and
 * rebuilds the list with soubi_list_set.
 */
using System;
using System.Runtime.CompilerServices;
using UnityEngine;
public partial class gameSystem
{
	// The equipment mode of each row of the equipment screen (weapons 1-4, armour, accessory, 466); for a
	// weapon mode 0/4/5/6, entry mode is its weapon index 0-3.
	public int[] soubi_idx_sub_tbl = { 0, 4, 5, 6, 1, 2, 3 };
	// The equipment type (item_type_tbl) of each equipment mode.
	public int[] soubi_type_tbl = { 0, 1, 2, 3, 0, 0, 0 };
	/// <summary>
	/// Draws the character's bust and current stats, keeping each value in old_stat. If the list is
	/// open, it then previews the highlighted item: it equips that item, draws a marker and the new
	/// value for each stat that changed, and restores the previous item. The restore runs every
	/// time a preview was applied, so drawing does not leave the equipment changed.
	/// </summary>
	private void soubi_param_draw(gameSystem.GameLib app, int x, int y, int chr, int wep_idx)
	{
		int item_no = 0;
		int param_idx = 0;
		// Each row lists scr_hensu base offsets for one stat (HP, SP, STR, VIT, INT, SPD). The
		// stat is the sum of the three slots at offset + chr. Row 0 has a single entry because HP
		// comes from chr_para_get, so ofs_tbl[0][1] must never be read.
		int[][] ofs_tbl = new int[][]
		{
			new int[]
			{
				402
			},
			new int[]
			{
				418,
				554,
				730
			},
			new int[]
			{
				474,
				562,
				936
			},
			new int[]
			{
				490,
				570,
				944
			},
			new int[]
			{
				498,
				586,
				960
			},
			new int[]
			{
				506,
				578,
				952
			}
		};
		string[] name_tbl = new string[]
		{
			"ＨＰ",
			"ＳＰ",
			"ＳＴＲ",
			"ＶＩＴ",
			"ＩＮＴ",
			"ＳＰＤ"
		};
		string[] e_name_tbl = new string[]
		{
			"HP",
			"SP",
			"STR",
			"VIT",
			"INT",
			"SPD"
		};
		// The slots are 0-5 for HP to SPD, 6 for ATK, 7 for DEF and 8 for MGC. The preview code
		// compares against these same indices.
		int[] old_stat = new int[9];
		this.__setColor(app, 16777215);
		this.setHutiColor(app, 0);
		this.menu_bup_draw_sub(app, x + 24, y + 10 - 2, chr, 5, 0, 0, 0, -1);
		// HP and SP form the left column, with rows 28 px apart.
		for (int i = 0; i < 2; i++)
		{
			if (gameSystem.japan)
			{
				this.drawString_sub(app, name_tbl[i], x + 150 + 10, y + 12 + i * 28, 5, 20);
			}
			else
			{
				this.drawString_sub(app, e_name_tbl[i], x + 150 + 10, y + 12 + i * 28, 5, 20);
			}
			int stat;
			if (i == 0)
			{
				// HP comes from chr_para_get parameter 8 and is not clamped to 9999 here, unlike
				// the summed stats.
				stat = this.chr_para_get(app, chr, 8);
			}
			else
			{
				stat = app.scr_hensu[ofs_tbl[i][0] + chr] + app.scr_hensu[ofs_tbl[i][1] + chr] + app.scr_hensu[ofs_tbl[i][2] + chr];
				if (stat > 9999)
				{
					stat = 9999;
				}
			}
			old_stat[i] = stat;
			this.draw_kazu_str_sub(app, stat, 1, x + 255 - 16 + 10, y + 12 + i * 28, 1, 8, 16);
		}
		// STR, VIT, INT and SPD form a 2x2 grid. (i - 2) % 2 picks one of two columns 254 px
		// apart, and (i - 2) / 2 picks the row. For example, SPD (i = 5) lands in column 1, row 1.
		for (int i = 2; i < 6; i++)
		{
			if (gameSystem.japan)
			{
				this.drawString_sub(app, name_tbl[i], x + 406 + 30 + (i - 2) % 2 * 254 + 46 + 10 - 5, y + 12 + (i - 2) / 2 * 28, 9, 24);
			}
			else
			{
				this.drawString_sub(app, e_name_tbl[i], x + 406 + 30 + (i - 2) % 2 * 254 + 46 + 10 - 5, y + 12 + (i - 2) / 2 * 28, 9, 24);
			}
			int stat = app.scr_hensu[ofs_tbl[i][0] + chr] + app.scr_hensu[ofs_tbl[i][1] + chr] + app.scr_hensu[ofs_tbl[i][2] + chr];
			if (stat > 9999)
			{
				stat = 9999;
			}
			old_stat[i] = stat;
			this.draw_kazu_str_sub(app, stat, 1, x + 536 + 30 - 32 + (i - 2) % 2 * 254 + 36 + 10, y + 12 + (i - 2) / 2 * 28, 1, 8, 16);
		}
		if (gameSystem.japan)
		{
			this.drawString_sub(app, "ＡＴＫ", x + 172 + 20, y + 12 + 56, 8, 24);
		}
		else
		{
			this.drawString_sub(app, "ATK", x + 172 + 20, y + 12 + 56, 8, 24);
		}
		// ATK and MGC both come from get_equ_wep_atk for weapon wep_idx. Only the fourth argument
		// differs: 0 here, 1 for MGC.
		int btl_stat = this.get_equ_wep_atk(app, chr, 0, 0, 0, wep_idx);
		old_stat[6] = btl_stat;
		this.draw_kazu_str_sub(app, btl_stat, 1, x + 308 + 20, y + 12 + 56, 1, 8, 16);
		if (gameSystem.japan)
		{
			this.drawString_sub(app, "ＭＧＣ", x + 406 + 30 + 46 + 10 - 5, y + 12 + 56, 9, 24);
		}
		else
		{
			this.drawString_sub(app, "MGC", x + 406 + 30 + 46 + 10 - 5, y + 12 + 56, 9, 24);
		}
		btl_stat = this.get_equ_wep_atk(app, chr, 0, 1, 0, wep_idx);
		old_stat[8] = btl_stat;
		this.draw_kazu_str_sub(app, btl_stat, 1, x + 536 + 30 - 32 + 36 + 10, y + 12 + 56, 1, 8, 16);
		if (gameSystem.japan)
		{
			this.drawString_sub(app, "ＤＥＦ", x + 406 + 30 + 280 + 20 + 10 - 5, y + 12 + 56, 9, 24);
		}
		else
		{
			this.drawString_sub(app, "DEF", x + 406 + 30 + 280 + 20 + 10 - 5, y + 12 + 56, 9, 24);
		}
		// DEF adds VIT's three slots (490, 570, 944) plus slot 976. A value of 195 or more at 522
		// + chr adds amr_def_tbl[value - 195], so 197 reads entry 2. Lower values add nothing.
		btl_stat = app.scr_hensu[490 + chr] + app.scr_hensu[570 + chr] + app.scr_hensu[944 + chr] + app.scr_hensu[976 + chr];
		if (app.scr_hensu[522 + chr] >= 195)
		{
			btl_stat += this.amr_def_tbl[app.scr_hensu[522 + chr] - 195];
		}
		old_stat[7] = btl_stat;
		this.draw_kazu_str_sub(app, btl_stat, 1, x + 536 + 30 - 32 + 280 + 10 + 10, y + 12 + 56, 1, 8, 16);
		// The preview runs only when the list has entries, the item list is open and
		// menu_pos_add_x is zero.
		if (app.have_item_list_max > 0 && app.show_equ_sel != 0 && app.menu_pos_add_x == 0)
		{
			// The slot's current item is read before anything is changed, so the restore at the
			// end can put it back.
			int old_item = app.scr_hensu[this.soubi_idx_tbl[this.soubi_idx_sub_tbl[app.selEqu]] + chr];
			item_no = app.have_item_list[app.itemIdx];
			if (this.soubi_type_tbl[this.soubi_idx_sub_tbl[app.selEqu]] == 0)
			{
				param_idx = this.get_chr_wep_param_no(app, chr, app.selEqu);
				if (item_no != 9999)
				{
					// Weapon list entries index scr_hensu from 1700. The low byte plus 115, with
					// the next byte moved to bits 16 and up, is passed to item_soubi_sub. For
					// example, 0x0305 gives (3 << 16 | 5) + 115 = 196728. The 9999 entry is passed
					// unchanged.
					short low = (short)(app.scr_hensu[1700 + app.have_item_list[app.itemIdx]] & 255);
					item_no = (((short)(app.scr_hensu[1700 + app.have_item_list[app.itemIdx]] >> 8 & 255) & 255) << 16 | (low & 255)) + 115;
				}
			}
			// This equips the candidate, so the recalculation below reads the changed scr_hensu
			// slots and the changed get_equ_wep_atk results.
			this.item_soubi_sub(app, this.soubi_idx_sub_tbl[app.selEqu], item_no, app.scr_hensu[269 + app.show_chr], -1, 1, 1);
			for (int i = 0; i < 2; i++)
			{
				int stat;
				if (i == 0)
				{
					stat = this.chr_para_get(app, chr, 8);
				}
				else
				{
					stat = app.scr_hensu[ofs_tbl[i][0] + chr] + app.scr_hensu[ofs_tbl[i][1] + chr] + app.scr_hensu[ofs_tbl[i][2] + chr];
					if (stat > 9999)
					{
						stat = 9999;
					}
				}
				// A stat that did not change gets no marker. The sign of the difference picks the
				// colour and the + or - mark, and para_num_str_draw receives both the new and the
				// old value.
				if (stat - old_stat[i] != 0)
				{
					if (stat - old_stat[i] > 0)
					{
						this.__setColor(app, 65490);
						if (gameSystem.japan)
						{
							this.drawString_sub(app, "＋", x + 278 - 10 + 16 + 10, y + 12 + i * 28, 8);
						}
						else
						{
							this.drawString_sub(app, "+", x + 278 - 10 + 16 + 10, y + 12 + i * 28, 8);
						}
					}
					else
					{
						this.__setColor(app, 16711680);
						if (gameSystem.japan)
						{
							this.drawString_sub(app, "－", x + 278 - 10 + 16 + 10, y + 12 + i * 28, 8);
						}
						else
						{
							this.drawString_sub(app, "-", x + 278 - 10 + 16 + 10, y + 12 + i * 28, 8);
						}
					}
					this.para_num_str_draw(app, stat, old_stat[i], x + 366 - 10 + 16 + 10, y + 12 + i * 28, 1, 8, 16);
				}
			}
			for (int i = 2; i < 6; i++)
			{
				int stat = app.scr_hensu[ofs_tbl[i][0] + chr] + app.scr_hensu[ofs_tbl[i][1] + chr] + app.scr_hensu[ofs_tbl[i][2] + chr];
				if (stat > 9999)
				{
					stat = 9999;
				}
				if (stat - old_stat[i] != 0)
				{
					if (stat - old_stat[i] > 0)
					{
						this.__setColor(app, 65490);
						if (gameSystem.japan)
						{
							this.drawString_sub(app, "＋", x + 560 + 30 - 32 + (i - 2) % 2 * 254 + 36 + 10, y + 12 + (i - 2) / 2 * 28, 8);
						}
						else
						{
							this.drawString_sub(app, "+", x + 560 + 30 - 32 + (i - 2) % 2 * 254 + 36 + 10, y + 12 + (i - 2) / 2 * 28, 8);
						}
					}
					else
					{
						this.__setColor(app, 16711680);
						if (gameSystem.japan)
						{
							this.drawString_sub(app, "－", x + 560 + 30 - 32 + (i - 2) % 2 * 254 + 36 + 10, y + 12 + (i - 2) / 2 * 28, 8);
						}
						else
						{
							this.drawString_sub(app, "-", x + 560 + 30 - 32 + (i - 2) % 2 * 254 + 36 + 10, y + 12 + (i - 2) / 2 * 28, 8);
						}
					}
					this.para_num_str_draw(app, stat, old_stat[i], x + 630 + 30 - 32 + (i - 2) % 2 * 254 + 30 + 10 + 6, y + 12 + (i - 2) / 2 * 28, 1, 8, 16);
				}
			}
			btl_stat = this.get_equ_wep_atk(app, chr, 0, 0, 0, wep_idx);
			if (btl_stat - old_stat[6] != 0)
			{
				if (btl_stat - old_stat[6] > 0)
				{
					this.__setColor(app, 65490);
					if (gameSystem.japan)
					{
						this.drawString_sub(app, "＋", x + 308 + 24 + 20, y + 12 + 56, 8);
					}
					else
					{
						this.drawString_sub(app, "+", x + 308 + 24 + 20, y + 12 + 56, 8);
					}
				}
				else
				{
					this.__setColor(app, 16711680);
					if (gameSystem.japan)
					{
						this.drawString_sub(app, "－", x + 308 + 24 + 20, y + 12 + 56, 8);
					}
					else
					{
						this.drawString_sub(app, "-", x + 308 + 24 + 20, y + 12 + 56, 8);
					}
				}
				this.para_num_str_draw(app, btl_stat, old_stat[6], x + 402 + 20, y + 12 + 56, 1, 8, 16);
			}
			btl_stat = this.get_equ_wep_atk(app, chr, 0, 1, 0, wep_idx);
			if (btl_stat - old_stat[8] != 0)
			{
				if (btl_stat - old_stat[8] > 0)
				{
					this.__setColor(app, 65490);
					if (gameSystem.japan)
					{
						this.drawString_sub(app, "＋", x + 560 + 30 - 32 + 36 + 10, y + 12 + 56, 8);
					}
					else
					{
						this.drawString_sub(app, "+", x + 560 + 30 - 32 + 36 + 10, y + 12 + 56, 8);
					}
				}
				else
				{
					this.__setColor(app, 16711680);
					if (gameSystem.japan)
					{
						this.drawString_sub(app, "－", x + 560 + 30 - 32 + 36 + 10, y + 12 + 56, 8);
					}
					else
					{
						this.drawString_sub(app, "-", x + 560 + 30 - 32 + 36 + 10, y + 12 + 56, 8);
					}
				}
				this.para_num_str_draw(app, btl_stat, old_stat[8], x + 630 + 30 - 32 + 30 + 10 + 6, y + 12 + 56, 1, 8, 16);
			}
			btl_stat = app.scr_hensu[490 + chr] + app.scr_hensu[570 + chr] + app.scr_hensu[944 + chr] + app.scr_hensu[976 + chr];
			if (app.scr_hensu[522 + chr] >= 195)
			{
				btl_stat += this.amr_def_tbl[app.scr_hensu[522 + chr] - 195];
			}
			if (btl_stat - old_stat[7] != 0)
			{
				if (btl_stat - old_stat[7] > 0)
				{
					this.__setColor(app, 65490);
					if (gameSystem.japan)
					{
						this.drawString_sub(app, "＋", x + 560 + 30 - 32 + 254 + 36 + 10, y + 12 + 56, 8);
					}
					else
					{
						this.drawString_sub(app, "+", x + 560 + 30 - 32 + 254 + 36 + 10, y + 12 + 56, 8);
					}
				}
				else
				{
					this.__setColor(app, 16711680);
					if (gameSystem.japan)
					{
						this.drawString_sub(app, "－", x + 560 + 30 - 32 + 254 + 36 + 10, y + 12 + 56, 8);
					}
					else
					{
						this.drawString_sub(app, "-", x + 560 + 30 - 32 + 254 + 36 + 10, y + 12 + 56, 8);
					}
				}
				this.para_num_str_draw(app, btl_stat, old_stat[7], x + 630 + 30 - 32 + 254 + 36 + 10, y + 12 + 56, 1, 8, 16);
			}
			// A negative old_item is restored as 9999. For weapons, the low 16 bits are kept and
			// param_idx from get_chr_wep_param_no goes into bits 16-23, the same layout the
			// preview decode builds.
			if (old_item >= 0)
			{
				if (this.soubi_type_tbl[this.soubi_idx_sub_tbl[app.selEqu]] == 0)
				{
					old_item = ((param_idx & 255) << 16 | (old_item & 65535));
				}
				this.item_soubi_sub(app, this.soubi_idx_sub_tbl[app.selEqu], old_item, app.scr_hensu[269 + app.show_chr], -1, 1, 1);
			}
			else
			{
				this.item_soubi_sub(app, this.soubi_idx_sub_tbl[app.selEqu], 9999, app.scr_hensu[269 + app.show_chr], -1, 1, 1);
			}
		}
	}
	/// <summary>
	/// Backs out one level per call. If bit 524288 of mnuFlg is set, it only clears that bit.
	/// Otherwise an open item list is closed and the 5-entry row selector is reset to selEqu.
	/// Failing both, it returns to character selection, deletes image 4 and pops the equipment
	/// menu.
	/// </summary>
	private void menu_soubi_ret(gameSystem.GameLib app)
	{
		if ((app.mnuFlg & 524288) != 0)
		{
			app.mnuFlg &= -524289;
		}
		else if (app.show_equ_sel != 0)
		{
			app.show_equ_sel = 0;
			this.sel_ctrl_init(app, 0, app.selEqu, 5);
		}
		else
		{
			app.sftKeyChg2 = 0;
			app.genCnt = 0;
			app.show_chr_sel = 1;
			this.sel_ctrl_sub_init(app, 0, app.show_chr, app.player_max, 1, 1);
			this.image_delete(app, 4);
			app.sub_cock_draw_cancel_flg = 0;
			this.kill_menu();
		}
	}
	/// <summary>
	/// Builds the list for row selEqu of the character in party slot show_chr (looked up through
	/// scr_hensu[269 + show_chr]). It puts the cursor on entry 0 and pushes the item-list
	/// delegates.
	/// </summary>
	private void menu_soubi_sub_init(gameSystem.GameLib app)
	{
		app.joy_wait = 5L;
		app.itemIdx = 0;
		app.itemIdxSta = 0;
		app.genCnt = 0;
		app.show_equ_sel = 1;
		this.soubi_list_set(app, app.scr_hensu[269 + app.show_chr], app.selEqu);
		this.menu_flick_init(app);
		this.page_window_touch_init(app);
		this.add_menu(new gameSystem.Delegate(this.menu_soubi_sub_ctrl), new gameSystem.Delegate(this.menu_soubi_sub_draw), new gameSystem.Delegate(this.menu_soubi_sub_ret));
	}
	private void menu_soubi_sub_ctrl(gameSystem.GameLib app)
	{
		int decide = 0;
		// num2 is the start index of the last 6-entry page. With 14 items, 14 / 6 * 6 = 12. With
		// exactly 12 items, index 12 would begin an empty page, so num2 drops to 6.
		int num2 = app.have_item_list_max / 6 * 6;
		if (num2 == app.have_item_list_max)
		{
			num2 -= 6;
		}
		// A result of 0 falls through to the page-window touch check. A result of 2 jumps to the
		// first page and 3 jumps to the last.
		int flick = this.menu_flick_chk(app, app.itemIdxSta, num2);
		if (flick == 0)
		{
			// The page count rounds up, so 13 items give 3 pages. A touched page returns page + 1;
			// touching the current page only re-initialises the touch state.
			flick = this.page_window_touch_ctrl(app, 480, 195, 28, 36, (app.have_item_list_max + 6 - 1) / 6, app.itemIdxSta / 6);
			if (flick > 0)
			{
				if (flick - 1 != (app.itemIdxSta / 6))
				{
					this.snd_req_sub(app, 13, 1);
					this.menu_flick_set(app, flick - 1, app.itemIdxSta, 6, 0);
				}
				else
				{
					this.page_window_touch_init(app);
				}
			}
		}
		else if (flick == 2)
		{
			this.menu_flick_set(app, 0, app.itemIdxSta, 6, 1);
		}
		else if (flick == 3)
		{
			this.menu_flick_set(app, num2 / 6, app.itemIdxSta, 6, 1);
		}
		if (flick == 0)
		{
			// A shortcut key maps to a position on the current page. The first press moves the
			// cursor there, and pressing the key for the entry already under the cursor confirms
			// it.
			if ((app.joyCnt & 1225L) == 0L && (app.joyTrg & 4177920L) != 0L)
			{
				num2 = this.get_sc_key_idx(app.joyTrg & 4177920L) + app.itemIdxSta;
				if (app.itemIdx != num2)
				{
					this.snd_req_sub(app, 12, 1);
					app.itemIdx = (short)num2;
				}
				else
				{
					decide = 1;
				}
			}
			if ((app.joyTrg & 1024L) != 0L || decide != 0)
			{
				// The list must be non-empty. The remove entry 9999 and rows whose mode is not 2
				// or 3 always go through. For modes 2 and 3, the item must have a nonzero
				// item_dat_tbl column 2, or chr_soubi_chk must return 0 for it, or the slot at
				// soubi_idx_tbl[selEqu] must already hold it; otherwise nothing happens.
				if (app.have_item_list_max > 0 && (app.have_item_list[app.itemIdx] == 9999 || this.soubi_idx_sub_tbl[app.selEqu] < 2 || this.soubi_idx_sub_tbl[app.selEqu] > 3 || this.item_dat_tbl[app.have_item_list[app.itemIdx]][2] != 0 || this.chr_soubi_chk(app, app.show_chr, app.have_item_list[app.itemIdx]) == 0 || app.scr_hensu[this.soubi_idx_tbl[app.selEqu] + app.scr_hensu[269 + app.show_chr]] == app.have_item_list[app.itemIdx]))
				{
					this.snd_req_sub(app, 13, 1);
					num2 = app.have_item_list[app.itemIdx];
					// Weapons use the same decode as the preview. item_soubi takes 0 as its last
					// argument, where the preview passes 1s to item_soubi_sub. Afterwards the list
					// is rebuilt, the cursor is reset and the list menu is popped.
					if (this.soubi_type_tbl[this.soubi_idx_sub_tbl[app.selEqu]] == 0 && num2 != 9999)
					{
						short low = (short)(app.scr_hensu[1700 + app.have_item_list[app.itemIdx]] & 255);
						num2 = ((((short)(app.scr_hensu[1700 + app.have_item_list[app.itemIdx]] >> 8 & 255) & 255) << 16) | (low & 255)) + 115;
					}
					this.item_soubi(app, this.soubi_idx_sub_tbl[app.selEqu], num2, app.scr_hensu[269 + app.show_chr], -1, 0);
					this.soubi_list_set(app, app.scr_hensu[269 + app.show_chr], app.selEqu);
					app.itemIdx = 0;
					app.itemIdxSta = 0;
					app.show_equ_sel = 0;
					app.joy_wait = 5L;
					this.kill_menu();
				}
			}
			else
			{
				num2 = app.itemIdx;
				// Sometimes item_csr_ctrl3 leaves the cursor where it was. Then joyCnt bit value 1
				// moves the cursor 4 entries on, stepping back 2 at a time until it is inside the
				// list, which keeps the column. For example, index 1 with 4 items goes 5 → 3. Bit
				// value 8 moves the cursor to the page's top row in the same column.
				this.item_csr_ctrl3(app, 3, app.have_item_list_max, 2, ref app.itemIdx, ref app.itemIdxSta);
				if (num2 == app.itemIdx)
				{
					if ((app.joyCnt & 1L) != 0L)
					{
						app.itemIdx = (short)(app.itemIdx + 6 - 2);
						while (app.itemIdx >= app.have_item_list_max)
						{
							app.itemIdx -= 2;
						}
						if (num2 != app.itemIdx)
						{
							this.snd_req_sub(app, 12, 1);
						}
					}
					else if ((app.joyCnt & 8L) != 0L)
					{
						app.itemIdx = (short)(app.itemIdxSta + app.itemIdx % 2);
						if (num2 != app.itemIdx)
						{
							this.snd_req_sub(app, 12, 1);
						}
					}
				}
			}
		}
		// When the page slides and a jump is pending, both indices take the jump index, the cursor
		// takes jump_csr if that is set, and both jump fields reset to -1. Otherwise the cursor
		// moves by the same amount as the page start: start 0 → 6 with cursor 3 gives 9, and with
		// 8 items that is clamped to 7.
		num2 = app.itemIdxSta;
		flick = this.menu_flick_ctrl(app, ref app.itemIdxSta, 6);
		if (flick != 0)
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
				app.itemIdx += (short)(app.itemIdxSta - num2);
			}
			if (app.itemIdx >= app.have_item_list_max)
			{
				app.itemIdx = (short)(app.have_item_list_max - 1);
			}
		}
	}
	/// <summary>
	/// Draws the page indicator (showing the target page while a jump is pending), two frames and
	/// the item list. While the list is still, it also draws the highlighted item's description. It
	/// ends with the stat panel inside the lower frame.
	/// </summary>
	private void menu_soubi_sub_draw(gameSystem.GameLib app)
	{
		int item_no = 0;
		int param_idx = 0;
		int chr = app.scr_hensu[269 + app.show_chr];
		if (app.menu_flick_jump_idx >= 0)
		{
			this.page_window_draw(app, 480, 195, 28, 36, (app.have_item_list_max + 6 - 1) / 6, app.menu_flick_jump_idx / 6, 0, 960);
		}
		else
		{
			this.page_window_draw(app, 480, 195, 28, 36, (app.have_item_list_max + 6 - 1) / 6, app.itemIdxSta / 6, app.menu_pos_add_x, 960);
		}
		this.window_draw(app, 0, 54, 960, 136, 1, 3, 100);
		this.window_draw(app, 0, 540, 960, 100, 1, 3, 100);
		this.drag_area_set(0, -this.screen_ofx, -this.screen_ofy, this.screen_width, this.screen_height, 0, 0, 0, 0, 0, 0, 0, 0);
		if (gameSystem.japan)
		{
			this.item_list_draw2(app, 68, 227, 406, 95, 426, 100, app.have_item_list, gameSystem.item_nam_tbl, app.itemIdxSta, 6, app.have_item_list_max, 2, app.itemIdx, 0, 5, 0, 14);
		}
		else
		{
			this.item_list_draw2(app, 68, 227, 406, 95, 426, 100, app.have_item_list, gameSystem.e_item_nam_tbl, app.itemIdxSta, 6, app.have_item_list_max, 2, app.itemIdx, 0, 5, 0, 14);
		}
		if (app.have_item_list_max > 0 && app.menu_pos_spd_x == 0)
		{
			item_no = app.have_item_list[app.itemIdx];
			if (this.soubi_type_tbl[this.soubi_idx_sub_tbl[app.selEqu]] == 0 && item_no != 9999)
			{
				// Only the low byte plus 115 is used here, as the index into item_dat_tbl and the
				// description tables. The high byte is read separately below as param_idx.
				item_no = ((short)(app.scr_hensu[1700 + app.have_item_list[app.itemIdx]] & 255)) + 115;
			}
			this.__setColor(app, 16777215);
			this.setShadowColor(app, 0);
			if (item_no != 9999)
			{
				// Only item numbers 115-325 have descriptions, at three lines per item (item_no * 3 +
				// line).
				if (item_no >= 115 && item_no < 326)
				{
					// Items with bit 1 set in item_dat_tbl column 0 show the first description
					// line, a skill-effect line from entry get_wep_param(param_idx, 17) * 3, and
					// the weapon option text. Other items show all three lines, 28 px apart.
					if ((this.item_dat_tbl[item_no][0] & 1) != 0)
					{
						param_idx = (short)(app.scr_hensu[1700 + app.have_item_list[app.itemIdx]] >> 8 & 255);
						if (gameSystem.japan)
						{
							this.drawString_sub(app, this.get_quest_setumei_chg(app, gameSystem.item_setumei_tbl[item_no * 3]), 480, 100, 9);
							this.drawString_sub(app, "スキル効果：" + gameSystem.skill_one_setumei_tbl[this.get_wep_param(app, param_idx, 17) * 3], 480, 128, 9);
						}
						else
						{
							this.drawString_sub(app, this.get_quest_setumei_chg(app, gameSystem.e_item_setumei_tbl[item_no * 3]), 480, 100, 9);
							this.drawString_sub(app, "Skill effect: " + gameSystem.e_skill_one_setumei_tbl[this.get_wep_param(app, param_idx, 17) * 3], 480, 128, 9);
						}
						this.wep_option_setumei_draw(app, 17, 156, param_idx);
					}
					else
					{
						for (int i = 0; i < 3; i++)
						{
							if (gameSystem.japan)
							{
								this.drawString_sub(app, this.get_quest_setumei_chg(app, gameSystem.item_setumei_tbl[item_no * 3 + i]), 480, 81 + i * 28, 9);
							}
							else
							{
								this.drawString_sub(app, this.get_quest_setumei_chg(app, gameSystem.e_item_setumei_tbl[item_no * 3 + i]), 480, 81 + i * 28, 9);
							}
						}
					}
				}
			}
			else if (gameSystem.japan)
			{
				this.drawString_sub(app, "装備を外します", 480, 81, 9);
			}
			else
			{
				this.drawString_sub(app, "Take off equipment", 480, 81, 9);
			}
		}
		int wep_idx;
		// Rows 0-3 are the weapon rows. Other rows use weapon 0 for the ATK and MGC figures.
		if (app.selEqu < 4)
		{
			wep_idx = app.selEqu;
		}
		else
		{
			wep_idx = 0;
		}
		this.soubi_param_draw(app, 0, 537, chr, wep_idx);
	}
	/// <summary>
	/// Closes the item list without equipping anything.
	/// </summary>
	private void menu_soubi_sub_ret(gameSystem.GameLib app)
	{
		app.show_equ_sel = 0;
		this.kill_menu();
	}
	/// <summary>
	/// Opens a two-entry selector with the cursor on entry 0 and pushes the memo delegates.
	/// </summary>
	private void menu_memo_init(gameSystem.GameLib app)
	{
		app.sftKeyChg = 3;
		app.selSys = 0;
		app.selOpt = 0;
		app.selOptSta = 1;
		this.sel_ctrl_init(app, 1, app.selOpt, 2);
		if (gameSystem.japan)
		{
			app.menu_title = "クエスト";
		}
		else
		{
			app.menu_title = "Quests";
		}
		this.add_menu(new gameSystem.Delegate(this.menu_memo_ctrl), new gameSystem.Delegate(this.menu_memo_draw), new gameSystem.Delegate(this.menu_memo_ret));
	}
	private void menu_memo_ctrl(gameSystem.GameLib app)
	{
		int decide = 0;
		// In touch mode, choosing a different entry confirms it at once. With keys, the first
		// press only moves the selection.
		if ((app.joyCnt & 1225L) == 0L && (app.joyTrg & 49152L) != 0L)
		{
			int sel = this.get_sc_key_idx(app.joyTrg & 49152L);
			if (sel != app.selSys)
			{
				app.selSys = (short)sel;
				this.sel_ctrl_sub_init(app, 1, app.selSys, 2, 1, 1);
				if (this.touch_mode == 0)
				{
					this.snd_req_sub(app, 12, 1);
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
		if ((app.joyTrg & 1024L) != 0L || decide != 0)
		{
			this.snd_req_sub(app, 13, 1);
			// Both entries run menu_quest_init, which reads selSys to choose between the story
			// list and the sub-quest list.
			gameSystem.Delegate[] init_tbl = new gameSystem.Delegate[]
			{
				new gameSystem.Delegate(this.menu_quest_init),
				new gameSystem.Delegate(this.menu_quest_init)
			};
			app.sub_cock_draw_cancel_flg = 1;
			init_tbl[app.selSys](app);
		}
		else
		{
			app.selSys = this.sel_ctrl(app);
		}
	}
	/// <summary>
	/// The two buttons are 220 px apart. The selected one takes the icade_col_par_get colour only
	/// when sys_save[31] is nonzero.
	/// </summary>
	private void menu_memo_draw(gameSystem.GameLib app)
	{
		int[] ptn_tbl = new int[]
		{
			28,
			27
		};
		for (int i = 0; i < 2; i++)
		{
			int x = 292 + i * 220 + 15;
			int y = 216;
			int col = 100;
			if (i == app.selSys && app.sys_save[31] != 0)
			{
				col = this.icade_col_par_get();
			}
			this.draw_menu_icon_button(app, ptn_tbl[i], x, y, 100, 14 + i, 100, col, 0, 0, 0, 0);
		}
	}
	/// <summary>
	/// Resets the 10-entry top menu selector to selMnu, restores the title and pops the memo menu.
	/// </summary>
	private void menu_memo_ret(gameSystem.GameLib app)
	{
		this.sel_ctrl_sub_init(app, 2, app.selMnu, 10, 5, 1);
		app.genCnt = 0;
		if (gameSystem.japan)
		{
			app.menu_title = "メニュー";
		}
		else
		{
			app.menu_title = "Menu";
		}
		this.kill_menu();
	}
	/// <summary>
	/// Builds the quest list for selSys, puts the cursor on get_top_quest_no and scrolls so that
	/// quest is the first row shown. For sub-quests it also counts entries into genCnt.
	/// </summary>
	private void menu_quest_init(gameSystem.GameLib app)
	{
		app.show_quest = (sbyte)app.selSys;
		app.sftKeyChg = 3;
		app.sftKeyChg2 = 0;
		app.selCurPos = -1;
		if (app.show_quest == 0)
		{
			app.itemIdx = 0;
			app.itemIdxSta = 0;
			app.have_item_list_max = 0;
			this.set_quest_list(app, app.selSys);
			// With 5 quests: a top quest of 4 sets itemIdxSta to 4, a top quest of 2 sets it to 2,
			// and 0 leaves it at 0. A negative result moves the cursor to 0.
			app.itemIdx = this.get_top_quest_no(app);
			if (app.itemIdx < 0)
			{
				app.itemIdx = 0;
			}
			else if (app.have_item_list_max > 1 && app.itemIdx >= app.have_item_list_max - 1)
			{
				app.itemIdxSta = (short)(app.have_item_list_max - 1);
			}
			else if (app.itemIdx >= 1)
			{
				app.itemIdxSta = app.itemIdx;
			}
		}
		else
		{
			// This branch builds the list first and clears itemIdxSta afterwards. The placement
			// steps that follow match the story branch.
			this.set_quest_list(app, app.selSys);
			app.itemIdxSta = 0;
			app.itemIdx = this.get_top_quest_no(app);
			if (app.itemIdx < 0)
			{
				app.itemIdx = 0;
			}
			else if (app.have_item_list_max > 1 && app.itemIdx >= app.have_item_list_max - 1)
			{
				app.itemIdxSta = (short)(app.have_item_list_max - 1);
			}
			else if (app.itemIdx >= 1)
			{
				app.itemIdxSta = app.itemIdx;
			}
		}
		app.genCnt = 0;
		if (gameSystem.japan)
		{
			app.menu_title = "ストーリー";
		}
		else
		{
			app.menu_title = "Story";
		}
		if (app.show_quest == 1)
		{
			// genCnt counts sub-quests whose scr_flg[400 + quest number] equals 1. For the story
			// list it stays 0.
			for (int i = 0; i < app.have_item_list_max; i++)
			{
				if (app.scr_flg[400 + app.have_item_list[i]] == 1)
				{
					app.genCnt += 1;
				}
			}
			if (gameSystem.japan)
			{
				app.menu_title = "サブ";
			}
			else
			{
				app.menu_title = "Sub-quests";
			}
		}
		this.menu_flick_init(app);
		this.page_window_touch_init(app);
		app.sub_cock_draw_cancel_flg = 1;
		// The cancel flag is set before the quest delegates are pushed, matching how
		// menu_memo_ctrl sets it before calling this method.
		this.add_menu(new gameSystem.Delegate(this.menu_quest_ctrl), new gameSystem.Delegate(this.menu_quest_draw), new gameSystem.Delegate(this.menu_quest_ret));
	}
}
