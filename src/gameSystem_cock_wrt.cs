/*
 * Draws one frame's layered overlay screens and reports which of them it handled. The caller
 * passes a set of bit flags to cock_wrt. The method tests each bit in a fixed order and hands off
 * to the matching draw routine: battle status, screen tint and fill, the GSP shop menu, the main
 * menu, the target picker, battle result and skill menus, the arena, the name, smith and post
 * screens, the shop, character busts, the message window and text, and the menu title. Some layers
 * clear other bits from flg, so later layers skip them. Every handled bit is collected in the
 * returned value, along with any bits the callees leave in app.clrDrw. The static tables here feed
 * the item, skill and yes/no text that these screens show.
 */
using UnityEngine;

public partial class gameSystem
{
	/// <summary>
	/// Looked up by item number minus 115 in the shop's description panel. Each entry is a skill
	/// number, multiplied by 3 to index skill_one_setumei_tbl or e_skill_one_setumei_tbl.
	/// </summary>
	public static int[] wep_fast_skill_tbl;
	// The GSP shop's items (shop_menu_make 9), a row each: {price in GSP, (not read), item number, items
	// in a set, the most that may be held}: the fairy egg the lottery takes, ten potions.
	public static short[,] kakin_item_para = { { 100, 0, 310, 1, 99 }, { 50, 0, 1, 10, 99 } };
	/// <summary>
	/// The English item descriptions, read with the same item number * 3 + line indexing as
	/// item_setumei_tbl whenever gameSystem.japan is false.
	/// </summary>
	public static string[] e_item_setumei_tbl;
	/// <summary>
	/// The English skill descriptions, indexed like skill_one_setumei_tbl and read in its place
	/// when gameSystem.japan is false.
	/// </summary>
	public static string[] e_skill_one_setumei_tbl;
	// Three lines describing each item (item_dat_tbl).
	public static string[] item_setumei_tbl = {
		"HPを30回復する。", "", "",
		"HPを80回復する。", "", "",
		"SPを20回復する。", "", "",
		null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null,
		null, null, null, null, null, null, null, null, null, null, null, "ダンジョンから脱出する。", "", "", "訪れた町へ飛んでいく。", "", "", null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null,
		null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null,
		null, null, null, null, null, null, null, null, null, "武器の強化に使う石。", "", "", "武器の強化に使う石。", "", "", "武器の強化に使う石。", "", "", "武器の強化に使う石。", "", "", "武器の強化に使う石。", "", "", "武器の強化に使う石。", "", "", "武器の強化に使う石。", "", "", "武器の強化に使う石。", "", "", "武器の強化に使う石。", "", "", "武器の強化に使う石。", "", "", null,
		null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null,
		null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null,
		null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null,
		null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null,
		null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null,
		"幅の広い両刃の剣。", "", "",
		"木を削って作った杖。", "", "",
		null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, "鉄の穂先の槍。", "", "", null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, "重い刃の戦斧。", "", "", null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, "樫の木の長い杖。", "", "", null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, "なめした革で作った鎧。", "", "", "細い鎖を編んで作った鎧。", "", "", null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null,
		"妖精の夜会に一度参加できる卵。", "", "" };
	// Three lines for the skill a weapon carries (its parameter 17), by skill number (skill_data_tbl).
	public static string[] skill_one_setumei_tbl = { "敵1体を斬りつける。", "", "",
		null, null, null, null, null, null, null, null, null, null, null, null, null, null, null,
		"炎で敵1体を攻撃する。", "", "", "味方1人のHPを回復する。", "", "" };
	/// <summary>
	/// The English answers for each yes/no window. The shop reads them by the same window number as
	/// menu_sel_ans_str_tbl when gameSystem.japan is false.
	/// </summary>
	public string[][] e_menu_sel_ans_str_tbl;
	// The answers of each yes/no window (menu_sel_str_tbl), first the one that declines.
	public string[][] menu_sel_ans_str_tbl = { null, null, null, null, new string[] { "いいえ", "はい" }, new string[] { "いいえ", "はい" }, new string[] { "いいえ", "はい" }, new string[] { "いいえ", "はい" }, new string[] { "いいえ", "はい" }, new string[] { "いいえ", "はい" }, new string[] { "いいえ", "はい" }, null, null, new string[] { "いいえ", "はい" }, new string[] { "いいえ", "はい" }, null, new string[] { "いいえ", "はい" }, null, null, null, null, null, null, null, null, null, new string[] { "やめる", "挑戦する" }, null, null, new string[] { "やめる", "１回", "１１回" }, null, new string[] { "いいえ", "はい" }, new string[] { "いいえ", "はい" }, null, null, new string[] { "いいえ", "はい" }, new string[] { "やめる", "挑戦する" }, null, null, null, null, null, null, null, null, null, new string[] { "いいえ", "はい" } };
	/// <summary>
	/// Returns the OR of the bits it drew. Its parameter flg is a local copy, so bits cleared here
	/// only affect later tests inside this call. The one exception is the message draw, which ORs
	/// app.cptDrw into flg so the caption layer can turn on bits tested further down.
	/// </summary>
	private int cock_wrt(gameSystem.GameLib app, int flg)
	{
		// drawn collects one bit per layer handled. app.clrDrw is zeroed first so that only bits
		// the callees set during this call are merged in at the end.
		int drawn = 0;
		app.clrDrw = 0;
		app.draw_name_flg = false;
		// Bit 1 is only acknowledged. Nothing is drawn for it in this method.
		if ((flg & 1) != 0)
		{
			drawn |= 1;
		}
		if ((flg & 2) != 0)
		{
			// The battle status strip is drawn only in game phases 20, 21 and 25, and only while
			// the battle is still running: no result, no jump, no end flag, and battle phase other
			// than 7.
			if (app.gamPha == 20 || app.gamPha == 21 || app.gamPha == 25)
			{
				if (!app.btl_result_flg && app.btl_jump != 1 && !app.btl_end_flg && app.btl_pha != 7)
				{
					if (app.btl_pha == 9 || app.btl_pha == 8)
					{
						this.fillRectGradationRGB(-this.screen_ofx, -this.screen_ofy, 960 + this.screen_ofx * 2, 640 + this.screen_ofx * 2 - 85, 3539071, 0, 80, 80, 0);
					}
					// The strip slides down by 70 pixels for each tick of command_ini_wait_time.
					// For example, a wait of 2 draws it 140 pixels lower, and it settles at y 500
					// once the wait reaches 0.
					this.ply_stat_one_draw_sub(app, 514 + this.screen_ofx, 500 + this.screen_ofy + app.command_ini_wait_time * 70, 1);
					if (app.draw_stat_str_chg_tim != 0)
					{
						app.draw_stat_str_chg_tim--;
					}
				}
			}
			// When the battle layer is active, bit 8 is cleared so the bust-ups and message window
			// below are skipped. Bit 8 is still reported as drawn.
			if ((flg & 8) != 0)
			{
				flg &= -9;
				drawn |= 8;
			}
			drawn |= 2;
		}
		// Bit 1024 is the message text (msgFlg holds it in both layouts); the kakin menu below
		// clears it so no message is drawn over that menu.
		if ((flg & 1024) != 0)
		{
			this.scr_msg_code_set(app);
			// For these effect codes (the low 7 bits of efe_draw_flg), the message window frame is
			// suppressed until mov_next_flg is set. The text itself, still under bit 1024, is
			// drawn later.
			if ((app.efe_draw_flg & 127) == 2 || (app.efe_draw_flg & 127) == 3 || (app.efe_draw_flg & 127) == 1 || (app.efe_draw_flg & 127) == 14 || (app.efe_draw_flg & 127) == 26 || (app.efe_draw_flg & 127) == 8 || (app.efe_draw_flg & 127) == 4)
			{
				if (!app.mov_next_flg)
				{
					flg &= -9;
				}
			}
			drawn |= 1024;
		}
		// A full-screen colour tint applies in game phases 26 and 38 while scr_flg[61] is nonzero.
		// It is skipped whenever app.cptDrw has bit 4096 set.
		if ((int)app.scr_flg[61] != 0 && (app.gamPha == 26 || app.gamPha == 38))
		{
			if ((app.cptDrw & 4096) == 0)
			{
				// scr_flg[61] selects the blend: a value of 1 gives alpha mode 0, a value of 2
				// gives mode 1, and so on. The mode is reset to 0 after the fill, so later draws
				// are not blended.
				this.shared_data.alpha_mode = (sbyte)(0 + ((int)app.scr_flg[61] - 1));
				int ovl_rgb = this.sint_get(app, app.scr_hensu, 262);
				// The low three bytes of the RGB value stored in scr_hensu at 262 are kept, and
				// the top byte becomes the alpha, taken as scr_flg[64] in percent scaled to 255.
				// For example, 50 gives 50 * 255 / 100 = 127.
				int color = (ovl_rgb & 255 & 255) | ((ovl_rgb >> 8 & 255 & 255) << 8) | ((ovl_rgb >> 16 & 255 & 255) << 16) | ((int)((long)((int)app.scr_flg[64] * 255 / 100) & 255L) << 24);
				this.fillRectRGB(0, 0, 960, 640, color, 0, 1);
				// This steps a timed fade of the tint's strength. Each frame adds
				// data_FlgHalfDrawAlphaAdd to a 4096-scaled work value; for example, a work value
				// of 204800 gives strength 50. On the last tick, the strength snaps exactly to the
				// target value.
				if (app.data_FlgHalfDrawAlphaWait > 0)
				{
					if (app.data_FlgHalfDrawAlphaWait == 1)
					{
						app.scr_flg[64] = (sbyte)app.data_FlgHalfDrawAlphaObj;
						// Fading out to 0 switches the tint off entirely, so later frames stop
						// drawing it.
						if ((int)app.scr_flg[64] == 0)
						{
							app.scr_flg[61] = 0;
						}
					}
					else
					{
						app.data_FlgHalfDrawAlphaWork += app.data_FlgHalfDrawAlphaAdd;
						app.scr_flg[64] = (sbyte)((float)app.data_FlgHalfDrawAlphaWork / 4096f);
					}
					app.data_FlgHalfDrawAlphaWait--;
				}
				this.shared_data.alpha_mode = 0;
				// The queued 3D drawing is flushed before the mini map, so the map lands on top of
				// the tint. The map only shows with no menu open, no script lock, no message wait,
				// and scr_hensu[301] equal to 0.
				this.i3d_flush(app);
				if (app.mnuFlg == 0 && !this.Scr_lock_chk(app) && app.scr_msg_wait == 0 && app.scr_hensu[301] == 0)
				{
					this.mini_map_draw(app);
				}
			}
		}
		// While no menu is open in phases 26 and 38, scr_flg[59] covers the screen with a solid
		// fill: value 2 uses colour 0 and value 4 uses 16777215.
		if (((int)app.scr_flg[59] == 2 || (int)app.scr_flg[59] == 4) && (app.gamPha == 26 || app.gamPha == 38))
		{
			if (app.mnuFlg == 0)
			{
				if ((int)app.scr_flg[59] == 2)
				{
					this.__setColor(app, 0);
				}
				else
				{
					this.__setColor(app, 16777215);
				}
				this._fillRect(0, 0, 960, 640);
			}
		}
		if ((flg & 67108864) != 0)
		{
			// -1065 clears bits 1024, 32 and 8. This drops the message text, the main menu and the
			// message window for this frame while the GSP shop menu is up.
			flg &= -1065;
			this.kakin_menu_draw(app, flg);
			drawn |= 67108864;
		}
		// The main menu is skipped while kakin_shop_flg is set, and the same test guards the menu
		// title drawn near the end.
		if ((flg & 32) != 0 && app.kakin_shop_flg == 0)
		{
			this.menu_main_draw(app, 0, flg);
			// The sub-menu's bit 16, which menu_main_draw tests, is reported with the menu, so it
			// does not outlast the sub-menu. When bit 2 is also set, the battle branch below
			// reports bit 2 and menu 32 is not reported on its own.
			drawn |= flg & 16;
			if ((flg & 2) == 0)
			{
				drawn |= 32;
			}
		}
		if ((flg & 2) != 0)
		{
			// In battle, menu_exec is also run with argument 1 after the drawing above.
			this.menu_exec(app, 1);
			drawn |= 2;
		}
		// 268443776 is bits 268435456, 8192 and 128 together: the target picker for using an item
		// or skill on a party member. Bit 8192 selects the skill form, and bit 128 takes the item
		// from use_item_num instead of the held list.
		if ((flg & 268443776) != 0)
		{
			this.window_draw(app, 0, 65, 960, 173, 1, 3, 100);
			for (int i = 0; i < app.player_max; i++)
			{
				int dst_x = 4;
				// Each member gets a 95-pixel window every 100 pixels from y 227. For example,
				// member 2 sits at y 427.
				int row_y = 227 + i * 100;
				int win_mode = 8;
				int act_flg = 0;
				// A row is highlighted when it is the chosen member, or when the use mode is 6 or
				// 2, which light every row. The highlight also needs sys_save[17] to be nonzero.
				// An open dialog or a pending wait count forces the plain window style.
				if (app.selUse == i || app.item_use_mode == 6 || app.item_use_mode == 2)
				{
					if (app.sys_save[17] != 0)
					{
						act_flg = 1;
						win_mode |= 16384;
					}
				}
				if (app.dialogFlg != 0)
				{
					win_mode = 8;
				}
				else if (app.use_item_wait_cnt != 0)
				{
					win_mode = 8;
				}
				this.window_draw(app, dst_x, row_y, 936, 95, win_mode, 0, 100);
				if (app.item_use_mode == 6 || app.item_use_mode == 2)
				{
					this.ply_stat_one_draw(app, dst_x, row_y, i, 6, 1);
				}
				else
				{
					this.ply_stat_one_draw(app, dst_x, row_y, i, 6, act_flg);
				}
				if (app.dialogFlg == 0 && app.use_item_wait_cnt == 0)
				{
					// Touch keys 14, 15 and up are registered per row, but only when no dialog or
					// wait message is covering the rows.
					this.sys_key_req(14 + i, dst_x, row_y, 936, 95, 1, 2);
				}
			}
			this.__setColor(app, 16777215);
			string str;
			int have_num;
			if ((flg & 8192) != 0)
			{
				if (gameSystem.japan)
				{
					str = gameSystem.skill_name_tbl[(int)app.have_item_list[app.itemIdx]];
				}
				else
				{
					str = gameSystem.e_skill_name_tbl[(int)app.have_item_list[app.itemIdx]];
				}
				if (gameSystem.japan)
				{
					for (int j = 0; j < 3; j++)
					{
						this.drawString_sub(app, gameSystem.skill_setumei_tbl[(int)app.have_item_list[app.itemIdx] * 3 + j], 480, 160 + j * 14, 9);
					}
				}
				else
				{
					for (int k = 0; k < 3; k++)
					{
						this.drawString_sub(app, gameSystem.e_skill_setumei_tbl[(int)app.have_item_list[app.itemIdx] * 3 + k], 480, 160 + k * 14, 9);
					}
				}
				// The SP cost is shown only when the skill's first data field is nonzero. The cost
				// comes from ace_shouhi_sp_get for the character currently shown.
				if ((int)this.skill_data_tbl[(int)app.have_item_list[app.itemIdx]][0] != 0)
				{
					int n = this.ace_shouhi_sp_get(app, app.show_chr, (int)this.skill_data_tbl[(int)app.have_item_list[app.itemIdx]][0], (int)app.have_item_list[app.itemIdx]);
					if (gameSystem.japan)
					{
						this.drawString_sub(app, "消費ＳＰ", 405, 129, 9);
					}
					else
					{
						this.drawString_sub(app, "SP used", 405, 129, 9);
					}
					this.draw_kazu_str_sub(app, n, 1, 555, 129, 1, 9, 2);
				}
			}
			else
			{
				int item_id;
				if ((flg & 128) == 0)
				{
					item_id = (int)app.have_item_list[app.itemIdx];
				}
				else
				{
					item_id = app.use_item_num;
				}
				if (gameSystem.japan)
				{
					str = gameSystem.item_nam_tbl[item_id];
				}
				else
				{
					str = gameSystem.e_item_nam_tbl[item_id];
				}
				// An owned count is shown only for numbers below 326. Items below 295 are counted
				// in scr_flg[660 + id], and the rest from 600 upward; for example, item 300 reads
				// scr_flg[605].
				if (item_id < 326)
				{
					if (item_id < 295)
					{
						have_num = (int)app.scr_flg[660 + item_id];
					}
					else
					{
						have_num = (int)app.scr_flg[600 + item_id - 295];
					}
					this.draw_ptn(app, 146, 440, 125);
					this.draw_kazu_str_sub(app, have_num, 1, 500, 129, 1, 8, 2);
				}
				for (int l = 0; l < 3; l++)
				{
					if (gameSystem.japan)
					{
						// Each of the three description lines is passed through
						// get_quest_setumei_chg before drawing. Entries that are empty or null in
						// the tables come through as they are.
						this.drawString_sub(app, this.get_quest_setumei_chg(app, gameSystem.item_setumei_tbl[item_id * 3 + l]), 480, 155 + l * 14, 9);
					}
					else
					{
						this.drawString_sub(app, this.get_quest_setumei_chg(app, gameSystem.e_item_setumei_tbl[item_id * 3 + l]), 480, 155 + l * 14, 9);
					}
				}
			}
			this.setFont(0, 16);
			if (gameSystem.japan)
			{
				this.drawString_sub(app, "誰に使用しますか？", 480, 65, 9);
			}
			else
			{
				this.drawString_sub(app, "Use this on who?", 480, 65, 9);
			}
			this.setFont(0, 10);
			this.drawString_sub(app, str, 480, 98, 9);
			// While use_item_wait_cnt runs, a dimmed popup covers the picker. Use modes 1 and 2
			// report that the item ran out, and the other modes report that SP ran out.
			if (app.use_item_wait_cnt != 0)
			{
				this.fillRectRGB(0, 0, 960, 640, 2130706432, 0, 1);
				this.window_draw(app, 0, 205, 960, 230, 1, 5, 100);
				this.setFont(0, 18);
				this.__setColor(app, 16711680);
				this.setShadowColor(app, 0);
				if (gameSystem.japan)
				{
					if (app.item_use_mode == 1 || app.item_use_mode == 2)
					{
						str = string.Format("{0}を使い切りました｡", gameSystem.item_nam_tbl[(int)app.use_item_num]);
						this.drawString_sub(app, str, 480, 307, 9);
					}
					else
					{
						this.drawString_sub(app, "ＳＰが足りなくなりました。", 480, 307, 9);
					}
				}
				else if (app.item_use_mode == 1 || app.item_use_mode == 2)
				{
					str = string.Format("{0} used up.", gameSystem.e_item_nam_tbl[(int)app.use_item_num]);
					this.drawString_sub(app, str, 480, 307, 9);
				}
				else
				{
					this.drawString_sub(app, "Not enough SP.", 480, 307, 9);
				}
				// The prompt marker bobs through five 1-pixel steps, moving every 4 ticks of
				// sysTim. The whole screen is registered as key 1 so that any tap dismisses the
				// popup.
				this.draw_ptn(app, 57, 860, 355 + app.sysTim / 4 % 5);
				this.sys_key_req(1, -this.screen_ofx, -this.screen_ofy, this.screen_width, this.screen_height, 1, 2);
				this.setFont(0, 10);
			}
			drawn |= 268443776;
		}
		if ((flg & 2048) != 0)
		{
			this.btl_draw_result(app);
			// After the battle result, bit 16384 is cleared from the local flags.
			flg &= -16385;
			drawn |= 2048;
		}
		if ((flg & 4) != 0)
		{
			this.btl_skill_item_menu(app);
			drawn |= 4;
		}
		if ((flg & 262144) != 0)
		{
			// -1033 clears bits 1024 and 8, so no message window or text is drawn over this
			// screen. The name input, smith and two post screens below do the same.
			flg &= -1033;
			this.tougijyou_draw(app);
			drawn |= 262144;
		}
		// The name input screen is drawn only when gameSystem.japan is set. Otherwise, bit 65536
		// is neither drawn nor reported.
		if (gameSystem.japan && (flg & 65536) != 0)
		{
			flg &= -1033;
			this.name_input_draw(app);
			drawn |= 65536;
		}
		if ((flg & 536870912) != 0)
		{
			flg &= -1033;
			this.menu_kajiya_draw(app);
			drawn |= 536870912;
		}
		if ((flg & 16777216) != 0)
		{
			flg &= -1033;
			this.menu_post_draw(app, 0);
			drawn |= 16777216;
		}
		if ((flg & 131072) != 0)
		{
			flg &= -1033;
			this.menu_post_draw(app, 1);
			drawn |= 131072;
		}
		if ((flg & 4096) != 0)
		{
			// The labels are indexed by shop_mode 0 to 5. Mode 8 (the GSP shop) is given its own
			// literal strings wherever a label is needed, because it falls outside these six
			// entries.
			string[] mode_str = new string[]
			{
				"購入",
				"売却",
				"強化",
				"生成",
				"交換",
				string.Empty
			};
			string text = string.Empty;
			string[] e_mode_str = new string[]
			{
				"Purchase",
				"Sell",
				"Upgrade",
				"Create",
				"Exchange",
				string.Empty
			};
			int[] btn_ptn = new int[]
			{
				261,
				217
			};
			int page_item_max = 6;
			int btn_width = 14;
			int btn_ofx = 22;
			// Selling with a nonzero shop_sell_type uses narrower page buttons, with width 7 and
			// offset 12 instead of 14 and 22.
			if (app.shop_mode == 1 && app.shop_sell_type != 0)
			{
				btn_width = 7;
				btn_ofx = 12;
			}
			this.draw_menu_back(app);
			this.window_draw(app, 0, 65, 960, 136, 1, 3, 100);
			this.__setColor(app, 16777215);
			this.setShadowColor(app, 0);
			// The wallet shown depends on the mode. Modes 0 and 1 show the money at scr_hensu 308,
			// mode 4 shows the coin count in scr_hensu[255], and mode 8 shows the GSP balance at
			// kakin_hensu 0.
			if (app.shop_mode == 0 || app.shop_mode == 1)
			{
				this.window_draw(app, 750, 0, 210, 32, 1, 4, 100);
				this.__setColor(app, 16777215);
				this.draw_kazu_str_sub(app, this.sint_get(app, app.scr_hensu, 308), 1, 902, 16, 1, 8, 2);
				this.draw_ptn(app, 96, 925, 14);
			}
			else if (app.shop_mode == 4)
			{
				if (gameSystem.japan)
				{
					this.__setColor(app, 16759296);
					this.drawString_sub(app, "所持コイン", 582, 577, 8);
					this.__setColor(app, 16777215);
					this.draw_kazu_str_sub(app, app.scr_hensu[255], 1, 786, 577, 1, 8, 2);
					this.__setColor(app, 16759296);
					this.drawString_sub(app, "枚", 809, 577, 8);
				}
				else
				{
					this.__setColor(app, 16759296);
					this.drawString_sub(app, "Coins owned", 582, 577, 8);
					this.__setColor(app, 16777215);
					this.draw_kazu_str_sub(app, app.scr_hensu[255], 1, 786, 577, 1, 8, 2);
					this.__setColor(app, 16759296);
					this.drawString_sub(app, " ", 809, 577, 8);
				}
			}
			else if (app.shop_mode == 8)
			{
				this.window_draw(app, 808, 0, 152, 32, 1, 4, 100);
				this.__setColor(app, 16777215);
				this.draw_kazu_str_sub(app, this.sint_get(app, app.kakin_hensu, 0), 1, 903, 16, 1, 8, 2);
				this.draw_ptn(app, 97, 922, 14);
			}
			this.__setColor(app, 16777215);
			this.setShadowColor(app, 0);
			// Selling owned items adds two icon buttons. sell_ok is set when any of the six
			// visible rows has a price of 0 or more and nothing queued; when it stays 0, the first
			// button switches to icon 269.
			if (app.shop_mode == 1 && app.shop_sell_type == 0)
			{
				int sell_ok = 0;
				for (int i = 0; i < 6; i++)
				{
					int idx = app.menu_idx_start + i;
					if (idx < app.mnuMax && (int)app.shop_price_list[idx] >= 0 && app.shop_buy_num_list[idx] == 0)
					{
						sell_ok = 1;
						break;
					}
				}
				for (int j = 0; j < 2; j++)
				{
					this.__setColor(app, 16777215);
					int rgb_alpha = 100;
					if (app.selOdr != 0 && j == app.selGrp && app.sys_save[17] != 0)
					{
						rgb_alpha = this.icade_col_par_get();
						if (app.shop_sel_flg != 0)
						{
							rgb_alpha = 100;
						}
					}
					// With nothing priced in the basket, the second button's alpha is scaled into
					// the 0–255 range. For example, 60 becomes 255 * 60 / 100 = 153, and the
					// default of 100 becomes 255.
					if (j == 1 && app.shop_all_price <= 0)
					{
						if (rgb_alpha != 100)
						{
							rgb_alpha = 255 * rgb_alpha / 100;
						}
						else
						{
							rgb_alpha = 255;
						}
					}
					int key_req = 0;
					if (app.shop_sel_flg == 0 && app.dialogFlg == 0)
					{
						key_req = 4 + j;
					}
					int icon_ptn;
					if (j == 0 && sell_ok == 0)
					{
						icon_ptn = 269;
					}
					else
					{
						icon_ptn = btn_ptn[j];
					}
					this.draw_menu_icon_button(app, icon_ptn, 500 + j * 100, 10, 70, key_req, 100, rgb_alpha, 0, 0, 0, 0);
				}
			}
			// The page count is mnuMax divided by 6, rounded up. For example, 13 entries give (13
			// + 5) / 6 = 3 pages. While a flick jump is pending, the page is taken from its target
			// index with no sideways offset.
			int page_max = (app.mnuMax + page_item_max - 1) / page_item_max;
			if (app.menu_flick_jump_idx >= 0)
			{
				this.page_window_draw(app, 480, 195, btn_width, btn_ofx, page_max, app.menu_flick_jump_idx / page_item_max, 0, 960);
			}
			else
			{
				this.page_window_draw(app, 480, 195, btn_width, btn_ofx, page_max, app.menu_idx_start / page_item_max, app.menu_pos_add_x, 960);
			}
			if (app.mnuMax > 0)
			{
				this.drag_area_set(0, -this.screen_ofx, -this.screen_ofy, this.screen_width, this.screen_height, 0, 0, 0, 0, 0, 0, 0, 0);
			}
			int stop_sel = 0;
			// While a quantity or confirm window is open, stop_sel is 2 for the list.
			if (app.shop_sel_flg != 0)
			{
				stop_sel = 2;
			}
			this.item_list_draw2(app, 68, 227, 406, 95, 426, 100, app.shop_item_list, app.menu_one_page_data, app.menu_idx_start, page_item_max, app.mnuMax, 2, app.menu_csr, stop_sel, 6, 0, 14);
			if (app.mnuMax > 0 && app.menu_pos_spd_x == 0)
			{
				// In the GSP shop, the cap is read from kakin_item_para by cursor row, not by item
				// number. The warning's second line appears only when the item has a price of 0 or
				// more in item_price_tbl.
				if (app.shop_mode == 8 && this.get_have_item_num(app, app.shop_item_list[app.menu_csr], 0) >= (int)gameSystem.kakin_item_para[app.menu_csr, 4])
				{
					this.__setColor(app, 16711680);
					if (gameSystem.japan)
					{
						if (app.shop_item_list[app.menu_csr] < 326)
						{
							this.drawString_sub(app, "所持限界数を超えるため購入する事が出来ません。", 480, 100, 9);
							if ((int)this.item_price_tbl[(int)app.shop_item_list[app.menu_csr]] >= 0)
							{
								this.drawString_sub(app, "再度購入するには一定個数を売却または消費する必要があります。", 480, 128, 9);
							}
						}
					}
					else if (app.shop_item_list[app.menu_csr] < 326)
					{
						this.drawString_sub(app, "You cannot make this purchase: you would go over the limit for owned items.", 480, 100, 9);
						if ((int)this.item_price_tbl[(int)app.shop_item_list[app.menu_csr]] >= 0)
						{
							this.drawString_sub(app, "To make purchases again, you need to sell or use items.", 480, 128, 9);
						}
					}
				}
				else
				{
					this.__setColor(app, 16777215);
					if (app.shop_item_list[app.menu_csr] < 326 && app.menu_pos_spd_x == 0)
					{
						if (app.shop_mode == 1 && app.shop_sell_type == 0)
						{
							// The high byte of the owned entry's stored word selects the weapon
							// parameter set. For example, 0x0A05 gives set 10. Its field 3 is the
							// skill number, which is multiplied by 3 to pick the skill's first
							// description line.
							int param_idx = (int)((ushort)app.scr_hensu[1700 + (int)app.have_item_list[app.menu_csr]] >> 8 & 255);
							if (gameSystem.japan)
							{
								this.drawString_sub(app, this.get_quest_setumei_chg(app, gameSystem.item_setumei_tbl[(int)app.shop_item_list[app.menu_csr] * 3]), 480, 100, 9);
								this.drawString_sub(app, "スキル効果：" + gameSystem.skill_one_setumei_tbl[this.get_wep_param(app, param_idx, 3) * 3], 480, 128, 9);
							}
							else
							{
								this.drawString_sub(app, this.get_quest_setumei_chg(app, gameSystem.e_item_setumei_tbl[(int)app.shop_item_list[app.menu_csr] * 3]), 480, 100, 9);
								this.drawString_sub(app, "Skill effect: " + gameSystem.e_skill_one_setumei_tbl[this.get_wep_param(app, param_idx, 3) * 3], 480, 128, 9);
							}
							this.wep_option_setumei_draw(app, 3, 156, param_idx);
						}
						else if (((int)this.item_dat_tbl[(int)app.shop_item_list[app.menu_csr]][0] & 1) != 0)
						{
							if (gameSystem.japan)
							{
								this.drawString_sub(app, this.get_quest_setumei_chg(app, gameSystem.item_setumei_tbl[(int)app.shop_item_list[app.menu_csr] * 3]), 480, 100, 9);
								this.drawString_sub(app, "スキル効果：" + gameSystem.skill_one_setumei_tbl[(int)gameSystem.wep_fast_skill_tbl[(int)(app.shop_item_list[app.menu_csr] - 115)] * 3], 480, 128, 9);
							}
							else
							{
								this.drawString_sub(app, this.get_quest_setumei_chg(app, gameSystem.e_item_setumei_tbl[(int)app.shop_item_list[app.menu_csr] * 3]), 480, 100, 9);
								this.drawString_sub(app, "Skill effect: " + gameSystem.e_skill_one_setumei_tbl[(int)gameSystem.wep_fast_skill_tbl[(int)(app.shop_item_list[app.menu_csr] - 115)] * 3], 480, 128, 9);
							}
							this.wep_option_setumei_draw2(app, 3, 156, (int)this.wep_fast_kouka_tbl[((int)app.shop_item_list[app.menu_csr] - 115) * 2], (int)this.wep_fast_kouka_tbl[((int)app.shop_item_list[app.menu_csr] - 115) * 2 + 1]);
						}
						else if (gameSystem.japan)
						{
							for (int k = 0; k < 3; k++)
							{
								this.drawString_sub(app, this.get_quest_setumei_chg(app, gameSystem.item_setumei_tbl[(int)app.shop_item_list[app.menu_csr] * 3 + k]), 480, 100 + k * 14, 9);
							}
						}
						else
						{
							for (int l = 0; l < 3; l++)
							{
								this.drawString_sub(app, this.get_quest_setumei_chg(app, gameSystem.e_item_setumei_tbl[(int)app.shop_item_list[app.menu_csr] * 3 + l]), 480, 100 + l * 14, 9);
							}
						}
					}
				}
			}
			if (app.shop_sel_flg != 0)
			{
				// Values of shop_sel_flg below KEY_DIR_7 mean a trade is still being set up.
				// Larger values show the finished-trade message below.
				if (app.shop_sel_flg < KEY_DIR_7)
				{
					if (app.shop_mode == 1 && app.shop_sell_type == 0)
					{
						this.window_draw(app, 0, 189, 960, 345, 1, 4, 100);
						if (gameSystem.japan)
						{
							this.__setColor(app, 16777215);
							this.drawString_sub(app, "本当に売却しますか？", 480, 229, 9);
							this.setFont(0, 10);
							this.__setColor(app, 16776960);
							this.drawString_sub(app, "合計金額", 380, 276, 9);
						}
						else
						{
							this.__setColor(app, 16777215);
							this.drawString_sub(app, "Really sell this?", 480, 229, 9);
							this.setFont(0, 10);
							this.__setColor(app, 16776960);
							this.drawString_sub(app, "Total", 380, 276, 9);
						}
						this.__setColor(app, 16777215);
						this.draw_kazu_str_sub(app, app.shop_all_price, 1, 582, 277, 1, 8, 2);
						this.__setColor(app, 16759296);
						if (app.shop_mode != 8 && app.shop_mode != 4)
						{
							this.draw_ptn(app, 96, 605, 277);
						}
						for (int m = 0; m < 2; m++)
						{
							this.__setColor(app, 16777215);
							int iCol = 8;
							int iFlg = 0;
							if (m == app.selAsk && app.sys_save[17] != 0)
							{
								iCol |= 16384;
								this.__setColor(app, 16776960);
							}
							// Button m starts at sel_btn_pos_tbl[1, 0] plus m times the spacing in
							// [1, 2], with width [1, 1]. Its label is centred at half that width.
							// The unsigned sums are cast back to int for drawing.
							this.draw_win_cur_area(app, (int)(this.sel_btn_pos_tbl[1, 0] + (uint)m * this.sel_btn_pos_tbl[1, 2]), 312, (int)this.sel_btn_pos_tbl[1, 1], 70, iCol, iFlg, 100, (long)(14 + m));
							if (gameSystem.japan)
							{
								this.drawString_sub(app, this.menu_sel_ans_str_tbl[5][m], (int)(this.sel_btn_pos_tbl[1, 0] + (uint)m * this.sel_btn_pos_tbl[1, 2] + this.sel_btn_pos_tbl[1, 1] / 2U), 336, 9);
							}
							else
							{
								this.drawString_sub(app, this.e_menu_sel_ans_str_tbl[5][m], (int)(this.sel_btn_pos_tbl[1, 0] + (uint)m * this.sel_btn_pos_tbl[1, 2] + this.sel_btn_pos_tbl[1, 1] / 2U), 336, 9);
							}
						}
					}
					else
					{
						this.fillRectRGB(0, 190, 960, 450, 2130706432, 0, 1);
						this.window_draw(app, 0, 190, 960, 345, 1, 4, 100);
						this.__setColor(app, 16759552);
						this.setShadowColor(app, 0);
						this.__setColor(app, 16777215);
						this.setShadowColor(app, 0);
						this.setFont(0, 16);
						if (gameSystem.japan)
						{
							this.drawString_sub(app, "合計", 688, 240, 9);
						}
						else
						{
							this.drawString_sub(app, "Total", 688, 240, 9);
						}
						if (app.shop_mode == 8)
						{
							this.draw_ptn(app, 97, 918, 243);
						}
						else if (app.shop_mode == 4)
						{
							this.__setColor(app, 16759296);
							if (gameSystem.japan)
							{
								this.drawString_sub(app, "枚", 827, 340, 8);
							}
							else
							{
								this.drawString_sub(app, " ", 827, 340, 8);
							}
						}
						else
						{
							this.draw_ptn(app, 96, 918, 243);
						}
						this.__setColor(app, 16777215);
						// The running total is hidden while drag button 2 is active, unless the
						// final confirmation at 11 or above is already showing.
						if (app.shop_sel_flg >= 11 || this.drag_button_stat_chk(2) == 0)
						{
							this.draw_kazu_str_sub(app, app.shop_all_price, 1, 888, 240, 1, 8, 5);
						}
						this.setFont(0, 10);
						if (app.shop_sel_flg < KEY_DIR_7)
						{
							// step_num is the step size: 1, or the pack size in mode 8. have_max is
							// the owned cap, pack + limit - 1. For example, a pack of 5 with a
							// limit of 10 gives 14.
							int step_num = 1;
							int have_max = 99;
							if (app.shop_mode == 8)
							{
								step_num = (int)gameSystem.kakin_item_para[app.menu_csr, 3];
								have_max = step_num + (int)gameSystem.kakin_item_para[app.menu_csr, 4] - 1;
							}
							// add_ok becomes 1 when adding one more step still fits the money or
							// coins and the ownership cap: 99 items, the weapon capacity, or
							// have_max. In mode 1 it requires that the owned count minus the queued
							// count stays at zero or above.
							int add_ok = 0;
							if (app.shop_mode == 0)
							{
								if (this.sint_cmp(app, app.scr_hensu, 308, app.shop_all_price + (int)app.shop_price_list[app.menu_csr] * step_num) >= 0 && (((int)this.item_dat_tbl[(int)app.shop_item_list[app.menu_csr]][0] & 1) == 0 && this.get_have_item_num(app, app.shop_item_list[app.menu_csr], 0) + ((int)app.shop_buy_num_list[app.menu_csr] + step_num) <= 99 || ((int)this.item_dat_tbl[(int)app.shop_item_list[app.menu_csr]][0] & 1) != 0 && this.get_have_wep_num(app) + ((int)app.shop_buy_num_list[app.menu_csr] + step_num) <= this.get_now_wep_have_max(app)))
								{
									add_ok = 1;
								}
							}
							else if (app.shop_mode == 1)
							{
								if (this.get_have_item_num(app, app.shop_item_list[app.menu_csr], 1) - ((int)app.shop_buy_num_list[app.menu_csr] + step_num) >= 0)
								{
									add_ok = 1;
								}
							}
							else if (app.shop_mode == 4)
							{
								if (app.scr_hensu[255] >= app.shop_all_price + (int)app.shop_price_list[app.menu_csr] * step_num && this.get_have_item_num(app, app.shop_item_list[app.menu_csr], 0) + ((int)app.shop_buy_num_list[app.menu_csr] + step_num) <= 99)
								{
									add_ok = 1;
								}
							}
							else if (app.shop_mode == 8 && this.sint_get(app, app.kakin_hensu, 0) >= app.shop_all_price + (int)app.shop_price_list[app.menu_csr] && this.get_have_item_num(app, app.shop_item_list[app.menu_csr], 0) + ((int)app.shop_buy_num_list[app.menu_csr] + step_num) <= have_max)
							{
								add_ok = 1;
							}
							int one_step;
							// one_step is nonzero only when no further step fits and no more than one
							// step is queued. In that case the prompt asks about a single step
							// instead of "how many".
							if (add_ok == 0)
							{
								one_step = step_num;
							}
							else
							{
								one_step = 0;
							}
							if ((int)app.shop_buy_num_list[app.menu_csr] > step_num)
							{
								one_step = 0;
							}
							// The quantity roller is laid out as area 2, and it receives
							// itemIdxSta by reference so that rolling updates the shared index.
							this.dram_area_set(2, 321, 249, 271, 185, 400, 362);
							this.dram_roll_item_draw(app, 2, 321, 249, ref app.itemIdxSta, 1, 4);
							this.__setColor(app, 16777215);
							if (one_step == 0)
							{
								if (gameSystem.japan)
								{
									if (app.shop_mode == 8)
									{
										text = "いくつ購入しますか？";
									}
									else
									{
										text = string.Format("いくつ{0}しますか？", mode_str[(int)app.shop_mode]);
									}
								}
								else if (app.shop_mode == 8)
								{
									text = "Purchase how many?";
								}
								else
								{
									text = string.Format("{0} how many?", e_mode_str[(int)app.shop_mode]);
								}
							}
							else if (step_num == 1)
							{
								if (gameSystem.japan)
								{
									if (app.shop_mode == 8)
									{
										text = "１つ購入しますか？";
									}
									else
									{
										text = string.Format("１つ{0}しますか？", mode_str[(int)app.shop_mode]);
									}
								}
								else if (app.shop_mode == 8)
								{
									text = "Do you want to purchase 1?";
								}
								else
								{
									text = string.Format("{0} 1?", e_mode_str[(int)app.shop_mode]);
								}
							}
							else if (gameSystem.japan)
							{
								if (app.shop_mode == 8)
								{
									text = string.Format("{0}個購入しますか？", this.get_str_large_num(app, step_num, 1));
								}
								else
								{
									text = string.Format("１つ{0}しますか？", mode_str[(int)app.shop_mode]);
								}
							}
							else if (app.shop_mode == 8)
							{
								text = string.Format("Do you want to buy {0}?", this.get_str_large_num(app, step_num, 1));
							}
							else
							{
								text = string.Format("{0} 1?", e_mode_str[(int)app.shop_mode]);
							}
							this.setFont(0, 16);
							this.drawString_sub(app, text, 480, 200, 9);
							if (gameSystem.japan)
							{
								this.drawString_sub(app, "最大", 688, 200, 8);
							}
							else
							{
								this.drawString_sub(app, "Max", 688, 200, 8);
							}
							// For packs larger than one, the displayed maximum is multiplied by
							// the pack size. For example, a have_item_list_max of 3 with packs of
							// 10 shows 30.
							if (app.shop_mode == 8 && (int)gameSystem.kakin_item_para[app.menu_csr, 3] > 1)
							{
								this.draw_kazu_str_sub(app, (int)app.have_item_list_max * (int)gameSystem.kakin_item_para[app.menu_csr, 3], 1, 780, 200, 1, 8, 5);
								if (gameSystem.japan)
								{
									this.drawString_sub(app, "個", 805, 200, 8);
								}
								else
								{
									this.drawString_sub(app, " ", 805, 200, 8);
								}
							}
							else
							{
								this.draw_kazu_str_sub(app, (int)app.have_item_list_max, 1, 780, 200, 1, 8, 5);
								if (gameSystem.japan)
								{
									this.drawString_sub(app, "個", 805, 200, 8);
								}
								else
								{
									this.drawString_sub(app, " ", 805, 200, 8);
								}
							}
							for (int n = 0; n < 2; n++)
							{
								int win_mode = 8;
								int col_num = 0;
								this.__setColor(app, 16777215);
								// The Cancel and confirm buttons sit at x 80 and 720. A button is
								// highlighted when selMnu equals n * 2, which is 0 for Cancel and
								// 2 for confirm, and is registered as touch key 14 or 15.
								if (n * 2 == app.selMnu && app.sys_save[17] != 0)
								{
									win_mode |= 16384;
									this.__setColor(app, 16776960);
								}
								this.setFont(0, 10);
								this.window_draw(app, 80 + n * 640, 331, 160, 100, win_mode, col_num, 100);
								this.sys_key_req(14 + n, 80 + n * 640, 331, 160, 100, 1, 2);
								if (gameSystem.japan)
								{
									if (n == 0)
									{
										text = "やめる";
									}
									else if (app.shop_mode == 8)
									{
										text = "購入";
									}
									else
									{
										text = mode_str[(int)app.shop_mode];
									}
								}
								else if (n == 0)
								{
									text = "Cancel";
								}
								else if (app.shop_mode == 8)
								{
									text = "Purchase";
								}
								else
								{
									text = e_mode_str[(int)app.shop_mode];
								}
								this.drawString_sub(app, text, 160 + n * 640, 369, 9);
							}
							this.setFont(0, 10);
						}
						// The final yes/no uses window 5 for selling, window 6 for coin trades,
						// and window 4 for any other mode. The total is drawn with GSP text, the
						// coin counter word, or pattern 96, depending on the mode.
						if (app.shop_sel_flg >= 11)
						{
							if (app.shop_mode == 1)
							{
								if (gameSystem.japan)
								{
									this.sel_window_draw(app, 0, 189, this.menu_sel_str_tbl[5], this.menu_sel_ans_str_tbl[5], 2, app.selAsk, 14, 0);
								}
								else
								{
									this.sel_window_draw(app, 0, 189, this.e_menu_sel_str_tbl[5], this.e_menu_sel_ans_str_tbl[5], 2, app.selAsk, 14, 0);
								}
							}
							else if (app.shop_mode == 4)
							{
								if (gameSystem.japan)
								{
									this.sel_window_draw(app, 0, 189, this.menu_sel_str_tbl[6], this.menu_sel_ans_str_tbl[6], 2, app.selAsk, 14, 0);
								}
								else
								{
									this.sel_window_draw(app, 0, 189, this.e_menu_sel_str_tbl[6], this.e_menu_sel_ans_str_tbl[6], 2, app.selAsk, 14, 0);
								}
							}
							else if (gameSystem.japan)
							{
								this.sel_window_draw(app, 0, 189, this.menu_sel_str_tbl[4], this.menu_sel_ans_str_tbl[4], 2, app.selAsk, 14, 0);
							}
							else
							{
								this.sel_window_draw(app, 0, 189, this.e_menu_sel_str_tbl[4], this.e_menu_sel_ans_str_tbl[4], 2, app.selAsk, 14, 0);
							}
							this.setFont(0, 10);
							this.__setColor(app, 16776960);
							this.setShadowColor(app, 0);
							if (gameSystem.japan)
							{
								if (app.shop_mode == 4)
								{
									this.drawString_sub(app, "合計", 380, 276, 9);
								}
								else
								{
									this.drawString_sub(app, "合計金額", 380, 276, 9);
								}
							}
							else if (app.shop_mode == 4)
							{
								this.drawString_sub(app, "Total", 380, 276, 9);
							}
							else
							{
								this.drawString_sub(app, "Total", 380, 276, 9);
							}
							this.__setColor(app, 16759296);
							if (gameSystem.japan)
							{
								if (app.shop_mode == 8)
								{
									this.drawString_sub(app, "ＧＳＰ", 541, 277, 8, 4);
									this.__setColor(app, 16777215);
									this.draw_kazu_str_sub(app, app.shop_all_price, 1, 520, 277, 1, 8, 2);
								}
								else if (app.shop_mode == 4)
								{
									this.__setColor(app, 16759296);
									this.drawString_sub(app, "枚", 543, 277, 8, 4);
									this.__setColor(app, 16777215);
									this.draw_kazu_str_sub(app, app.shop_all_price, 1, 520, 277, 1, 8, 2);
								}
								else
								{
									this.__setColor(app, 16759296);
									this.draw_ptn(app, 96, 605, 277);
									this.__setColor(app, 16777215);
									this.draw_kazu_str_sub(app, app.shop_all_price, 1, 582, 277, 1, 8, 2);
								}
							}
							else if (app.shop_mode == 8)
							{
								this.drawString_sub(app, "GSP", 541, 277, 8, 4);
								this.__setColor(app, 16777215);
								this.draw_kazu_str_sub(app, app.shop_all_price, 1, 520, 277, 1, 8, 2);
							}
							else if (app.shop_mode == 4)
							{
								this.__setColor(app, 16759296);
								this.drawString_sub(app, " ", 543, 277, 8, 4);
								this.__setColor(app, 16777215);
								this.draw_kazu_str_sub(app, app.shop_all_price, 1, 520, 277, 1, 8, 2);
							}
							else
							{
								this.__setColor(app, 16759296);
								this.draw_ptn(app, 96, 605, 277);
								this.__setColor(app, 16777215);
								this.draw_kazu_str_sub(app, app.shop_all_price, 1, 582, 277, 1, 8, 2);
							}
						}
					}
				}
				else
				{
					// The finished-trade screen dims everything and shows one message chosen by
					// shop_sel_flg: KEY_DIR_7 or KEY_DIR_14 for bought, KEY_DIR_10 for exchanged,
					// and KEY_DIR_8 for sold. The whole screen is then registered as key 14.
					this.fillRectRGB(0, 0, 960, 640, 2130706432, 0, 1);
					this.window_draw(app, 0, 189, 960, 345, 1, 4, 100);
					this.setFont(0, 16);
					this.__setColor(app, 16777215);
					if (gameSystem.japan)
					{
						if (app.shop_sel_flg == KEY_DIR_7 || app.shop_sel_flg == KEY_DIR_14)
						{
							this.drawString_sub(app, "購入しました。", 480, 345, 9);
						}
						else if (app.shop_sel_flg == KEY_DIR_10)
						{
							this.drawString_sub(app, "交換しました。", 480, 345, 9);
						}
						else if (app.shop_sel_flg == KEY_DIR_8)
						{
							this.drawString_sub(app, "売却しました。", 480, 345, 9);
						}
					}
					else if (app.shop_sel_flg == KEY_DIR_7 || app.shop_sel_flg == KEY_DIR_14)
					{
						this.drawString_sub(app, "Purchased.", 480, 345, 9);
					}
					else if (app.shop_sel_flg == KEY_DIR_10)
					{
						this.drawString_sub(app, "Exchanged.", 480, 345, 9);
					}
					else if (app.shop_sel_flg == KEY_DIR_8)
					{
						this.drawString_sub(app, "Sold.", 480, 345, 9);
					}
					this.draw_ptn(app, 57, 860, 437 + app.sysTim / 4 % 5);
					this.sys_key_req(14, -this.screen_ofx, -this.screen_ofy, this.screen_width, this.screen_height, 1, 2);
				}
			}
			// The party stat panels are centred by party size, 240 pixels apart. For example,
			// three members start at x 360 - 80 = 280.
			int dst_x = 360 - 40 * (this.player_num_get(app) - 1);
			int dst_y = 533;
			this.ply_stat_one_draw_sub(app, dst_x, dst_y, 7);
			// Equipment comparison runs only for numbers below 295 whose first data field has any
			// of bits 1, 2, 4 or 256 set, and only while the list is not scrolling sideways.
			if (app.mnuMax > 0 && (int)app.shop_item_list[app.menu_csr] < 295 && app.menu_pos_spd_x == 0 && ((int)this.item_dat_tbl[(int)app.shop_item_list[app.menu_csr]][0] & 263) != 0)
			{
				for (int party_idx = 0; party_idx < app.player_max; party_idx++)
				{
					int arm_opt_fill_num = 0;
					// The fourth value passed depends on the number. For example, item 200 gives 1
					// and item 250 gives 2. Below 195, an owned entry being sold passes 96 plus
					// its have_item_list value, and otherwise 0 is passed.
					if (app.shop_item_list[app.menu_csr] >= 245)
					{
						arm_opt_fill_num = 2;
						if (app.shop_item_list[app.menu_csr] >= 295)
						{
							arm_opt_fill_num = 3;
						}
					}
					else if (app.shop_item_list[app.menu_csr] >= 195)
					{
						arm_opt_fill_num = 1;
					}
					else if (app.shop_mode == 1 && app.shop_sell_type == 0)
					{
						arm_opt_fill_num = 96 + (int)app.have_item_list[app.menu_csr];
					}
					this.soubi_para_draw(app, app.scr_hensu[269 + party_idx], (int)app.shop_item_list[app.menu_csr], dst_x + party_idx * 240, dst_y, arm_opt_fill_num);
				}
			}
			drawn |= 4096;
		}
		if ((flg & 8) != 0)
		{
			// Slots run from 2 down to 0, so slot 0 is drawn last and ends up on top of the
			// others.
			for (int slot = 2; slot >= 0; slot--)
			{
				int rgb_alpha = 100;
				if (app.bupNum[slot] != 0)
				{
					int ptn_add = 0;
					int bup_x = app.bupPosX[slot];
					int bup_y = app.bupPosY[slot];
					// An image code of 10 or more draws image 4 at the slot position without any
					// adjustment. Otherwise, slot 2 is pushed right and slot 1 pushed left by the
					// screen offset, and every slot except the active one is drawn at alpha 192.
					if (app.bupImg[slot] >= 10)
					{
						this._drawImageNum(app, 4, bup_x, bup_y);
					}
					else
					{
						if (slot == 2)
						{
							bup_x += this.screen_ofx;
						}
						else if (slot == 1)
						{
							bup_x -= this.screen_ofx;
						}
						if (app.bup_active_pos == slot)
						{
							rgb_alpha = 100;
						}
						else
						{
							rgb_alpha = 192;
						}
						this.msg_bup_draw(app, bup_x, bup_y, app.bupChr[slot], app.bupNum[slot] + ptn_add, (int)app.face_type[slot], (int)app.mouth_type[slot], (int)app.tere_type[slot], (int)app.bupCnt[slot], rgb_alpha);
						// The sprite flip flag is reset after each bust so that it does not carry
						// over to the next draw.
						this.shared_data.sprite_hanten_flg = 0;
					}
				}
			}
		}
		// The message window is also drawn when scr_msg_win_put_flg is set, even if bit 8 was
		// cleared earlier. The text-box style draws a framed gradient box in mid-screen, while the
		// other style draws the bottom window at y 456.
		if ((flg & 8) != 0 || app.scr_msg_win_put_flg != 0)
		{
			if (app.scr_tbox_msg_flg != 0)
			{
				this.fillRectGradationRGB(80, 160, 800, 242, 3641509, 730155, 100, 100, 0);
				this.window_draw(app, 80, 160, 800, 242, 8, 11, 100);
			}
			else
			{
				this.msg_window_draw(app, 0 - this.screen_ofx, 456 + this.screen_ofy, 0);
			}
			drawn |= 8;
		}
		if ((flg & 1024) != 0)
		{
			this.scr_msg_draw(app);
			// After the text is drawn, the caption bits in app.cptDrw are merged into flg, so they
			// can enable the any_str lines or the menu title below in this same call.
			flg |= app.cptDrw;
			drawn |= 1024;
		}
		if ((flg & 1024) != 0)
		{
			// The speaker name is drawn after the message text so that it layers over the window.
			this.scr_name_draw(app);
			drawn |= 1024;
		}
		if ((flg & 32768) != 0)
		{
			// Four free text lines are drawn one font height apart from y 186. For example, a
			// fontHeight of 24 gives 186, 210, 234 and 258. The prompt marker shows only with no
			// effect running or with effect bit 128 set.
			for (int line = 0; line < 4; line++)
			{
				this._code_drawString(app, app.any_str[line], 0, 65535, 99, 186 + line * app.fontHeight, 0, 65535);
			}
			if (app.efe_draw_flg == 0 || (app.efe_draw_flg & 128) != 0)
			{
				this.draw_ptn(app, 57, 913 + this.screen_ofx, 456 + this.screen_ofy + 125 + app.sysTim / 4 % 5);
			}
			drawn |= 32768;
		}
		if ((flg & 32) != 0 && app.kakin_shop_flg == 0)
		{
			// The title is suppressed by mnuFlg bit 1048576. Otherwise, it appears when mnuFlg bit
			// 2 or show_chr_sel is set.
			if ((app.mnuFlg & 1048576) == 0)
			{
				if ((app.mnuFlg & 2) != 0 || app.show_chr_sel != 0)
				{
					this.menu_title_draw(app, 0, 0);
				}
			}
		}
		// mini_map_wait counts down by one on each call and stops at 0.
		if (app.mini_map_wait > 0)
		{
			app.mini_map_wait--;
		}
		// Bits that callees set in app.clrDrw during this call are reported too. The field is then
		// cleared so they are not reported again on the next call.
		drawn |= app.clrDrw;
		app.clrDrw = 0;
		return drawn;
	}
}
