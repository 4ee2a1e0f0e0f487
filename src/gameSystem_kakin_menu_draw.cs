/*
 * Draws each frame of the GSP (paid point) menu and its Fairy Party lottery, choosing a screen
 * from the app's selection state alone. selSys 0 shows the entry list, or a one-time notice until
 * sys_save[38] is set; selSys 1 shows the opened entry, picked by selGrp and stepped through by
 * selItm. selAsk, selOdr, selOpt and selPos hold the cursors. The field tables feed the lottery's
 * prices, upgrade levels, trait lists, help text and the yes/no questions passed to
 * sel_window_draw. Each string is taken from a Japanese table or its e_ twin at the same index,
 * depending on japan.
 */
using UnityEngine;
using System;
public partial class gameSystem 
{
	// The eleven draws at once: the eggs they would take, and their GSP.
	public int[] gatya_10_price_tbl = { 10, 2000 };
	// The GSP of one draw, by rank less one (scr_hensu[81] picks the rank: 1 in a new game).
	public int[] gatya_price_tbl = { 200 };
	// The upgrade level a lottery weapon comes with, by rank and rarity.
	public short[][] gatya_atk_tbl = { new short[] { 1, 3, 5 }, new short[] { 2, 4, 6 } };
	// A trait's level by rank and gatya_rare_tbl[2]: none, as no rank draws traits.
	public short[][] gatya_op_lv_tbl = { new short[] { }, new short[] { } };
	// The traits a lottery weapon may draw, by rank and group (gatya_rare_tbl[1]): none.
	public short[][][] gatya_op_tbl = { new short[][] { new short[] { }, new short[] { }, new short[] { } },
		new short[][] { new short[] { }, new short[] { }, new short[] { } } };
	// Choice labels, shown in reverse order: "yes" is entry 1.
	public static string[] ask_str = { "いいえ", "はい" };
	/// <summary>
	/// English twin of ask_str; the same index is read when japan is false, so it must keep "yes"
	/// at entry 1.
	/// </summary>
	public static string[] e_ask_str;
	/// <summary>
	/// English twin of gatya_help, read line for line by the help page's loop; it needs at least as
	/// many entries as gatya_help.
	/// </summary>
	public string[] e_gatya_help;
	/// <summary>
	/// English twin of gatya_rare_str_tbl, read by rarity index on the prize list's strength page.
	/// </summary>
	public string[] e_gatya_rare_str_tbl;
	/// <summary>
	/// English twin of gatya_str_tbl, indexed by the lottery top's cursor selAsk (0 to 3).
	/// </summary>
	public string[] e_gatya_str_tbl;
	/// <summary>
	/// English twin of gatya_type_tbl. The prize list's fifth English tab reads entries 5 and 6, so
	/// this table is longer than the Japanese one.
	/// </summary>
	public string[] e_gatya_type_tbl;
	// The lottery's help page, three lines a topic (the first its heading).
	public string[] gatya_help = { "妖精の卵で挑戦", "妖精の卵１つで１回挑戦できます。", "妖精の卵はＧＳＰショップでも購入できます。",
		"ＧＳＰで挑戦", "剣・槍・斧・杖から選んで挑戦できます。", "１１回まとめて挑戦することもできます。" };
	// The names of the rarities (gatya_rare_tbl[0]).
	public string[] gatya_rare_str_tbl = { "ノーマル", "レア", "スーパーレア" };
	// The lottery's four choices (selAsk): the draw for a fairy egg, the draw for GSP, how it works,
	// the prizes.
	public string[] gatya_str_tbl = { "妖精の卵で挑戦する", "ＧＳＰで挑戦する", "妖精の夜会とは", "当たり一覧" };
	// The prize list's tabs: the draw for an egg, then the draw for GSP's four kinds (gatya_item_tbl).
	public string[] gatya_type_tbl = { "妖精の卵", "剣", "槍", "斧", "杖" };
	/// <summary>
	/// English twin of menu_sel_str_tbl, handed to sel_window_draw with the same question number
	/// when japan is false.
	/// </summary>
	public string[][] e_menu_sel_str_tbl;
	// The question of each yes/no window, by number: 4 and 5 a plain "is this all right?" (the system menu's
	// quit to the title, the shop's buying and selling, which show the total beneath), 6 the exchange's; 8 and 9
	// the options' resets, 9 also the lottery's draw for GSP (its question goes below the two lines the draw
	// writes, and the options show the reset's description above); 10 discard the marked weapons; 16 the town jump ({0} the town); 31 keep the entered name, 32 stop entering it; the lottery's
	// 26 draw again and 36 draw for an egg (its screen writes the question over the blank lines); the
	// battle's 52 the weapon to use, 53 the burst attack, 54 the weapon list; 46 the weapon keeper's check-in.
	// 0, 1, 3 and 33 head the main menu's member choice (equipment, status, skills, upgrade); 13 and 14 ask to
	// auto-equip the member shown or everyone.
	public string[][] menu_sel_str_tbl = { new string[] { "装備を変えるキャラを選んでください。" }, new string[] { "ステータスを見るキャラを選んでください。" }, null, new string[] { "キャラを選んでください。" }, new string[] { "よろしいですか？" }, new string[] { "よろしいですか？" }, new string[] { "交換しますか？" }, null,
		new string[] { "音量を初期設定に戻しますか？" }, new string[] { "", "", "よろしいですか？" }, new string[] { "選択した武器を捨てますか？" }, null, null, new string[] { "自動で装備を行いますか？" }, new string[] { "全員の装備を自動で行いますか？" }, null,
		new string[] { "{0}へ移動しますか？", "" }, null, null, null, null, null, null, null,
		null, null, new string[] { "", "" }, null, null, null, null, new string[] { "この名前でよろしいですか？" },
		new string[] { "名前の入力をやめますか？" }, new string[] { "武器を持つキャラを選んでください。" }, null, new string[] { "強化しますか？" }, new string[] { "", "" }, null, null, null,
		null, null, null, null, null, null, new string[] { "選択した武器を預けますか？" }, null,
		null, null, null, null, new string[] { "使う武器を選んでください。" }, new string[] { "バースト攻撃" }, new string[] { "武器" } };
	/// <summary>
	/// Draws the menu for one frame. A shared header and the egg and GSP counters come first, then
	/// one of the selSys/selGrp/selItm screens. Every cursor row goes through draw_win_cur_area
	/// with flag 0x8, plus 0x4000 on the row under the cursor, which is also drawn in yellow. Touch
	/// ids start at 14 for the first row.
	/// </summary>
	private void kakin_menu_draw(GameLib app, int flg)
	{
		int i;
		int wid = 0;
		int start_idx = 0;
		int j;
		int a;
		int b;
		int d;
		int e;
		int h;
		string str;
		// The five entry labels, by selGrp. Entries 2 and 3 are replaced by shorter labels when
		// the list is drawn.
		String[] input_ita_str = { "アイテムを購入する","妖精の夜会にチャレンジ！","広告の消去、ポイントを購入する", "「広告消去」購入の復元/ポイント情報の更新", "レビューを投稿する" };
		String[] e_input_ita_str = { "Purchase items", "Try your hand at the Fairy Party!", "Remove ads & purchase GSP", "'Remove ads' purchase restore/Refresh point data", "Post a review" };
		// Three description lines per entry, read from selGrp*3 to selGrp*3+2; the fifteen lines
		// cover the five entries.
		string[] input_ita_info_str = { "ＧＳＰ（グロリアスセイバーポイント）を", "使用してアイテムを購入します。", "セーブすると情報が保存されます。", "妖精の卵やＧＳＰを使用して", "便利な武器を手に入れることができます。","","データ保存後、購入画面へ移行します。","ポイントの購入は有料コンテンツです。","","データ保存後､情報取得の通信を実行します。", "未反映分のポイントをアプリへ反映させます。","","Google Playにアクセスします。","",""};
		string[] e_input_ita_info_str = { "Use GSP (Glorious Savior Points)", "to purchase items.", "When you save, the data will be saved.", "Use Fairy Eggs and GSP", "to obtain useful weapons.","", "After saving data, you will be transferred to the purchase screen.", "Obtaining points requires an in-app purchase.", "", "After saving, the device will connect to the network to obtain data.", "Any points not reflected will be updated in the app.","" ,"Access Google Play","",""};
		String[] review_str = { "レビューを書く", "戻る" };
		String[] e_review_str = { "Write a review", "Return" };
		int iii, up;
		// Direction of the neighbouring page drawn during a drag. It becomes -1 on the second pass
		// when the drag offset is positive, so the previous page is shown instead of the next.
		int one = 1;
		// Number of prize pages drawn this frame: 1 normally, 2 while menu_pos_add_x shows a page
		// mid-drag.
		int all = 1;
		int scr_add_jump_idx, num_jump_idx, write_width, func_system, win_id, scr_add_jump, write_base, item_cnt;
		
		
		// One flag per trait id while a trait group is listed: id n uses slot n-1, so ids run from
		// 1 to 58. It is cleared for each group so that duplicates inside one group print once.
		int[] add_wep_idx_work = new int[58];

		// Bit 0x1000 of flg skips the whole menu, background included.
		if (0 != (flg & unchecked(0x00001000)))
		{
			return;
		}

		draw_menu_back(app);

		// The header window and the counters are drawn only when title_jump is 0. With title_jump
		// nonzero the method goes straight to the selSys screens.
		if (app.title_jump == 0)
		{
			// The entry list's top window appears only after the notice has been read
			// (sys_save[38] nonzero), and not while a shop or lottery sub-state is open.
			if (app.selSys == 0 && app.sys_save[38] != 0)
			{
				if ((app.kakin_shop_flg == 0 && app.mnuFlg == 0) || (app.kakin_shop_flg == 1 && app.kakin_gatya_flg == 0))
				{
					window_draw(app, 0, 0, 960, 110, 1, 3, 100);
				}
			}

			// scr_hensu[277] equal to 9 suppresses the egg and GSP counters entirely.
			if (app.scr_hensu[277] != 9)
			{
				// && binds tighter than ||. The counters show in the lottery group with no draw
				// running, or while a draw is set up (selGrp 1, not help or prizes, selSys
				// nonzero), or in the plain shop with no sub-menu.
				if (app.kakin_shop_flg == 1 && (app.kakin_gatya_flg == 0 || (app.selGrp == 1 && app.selItm != 4 && app.selItm != 3 && app.selSys != 0)) || (app.kakin_shop_flg == 0 && app.mnuFlg == 0))
				{
					__setColor(app, 0xFFBB00);
					setShadowColor(app, 0);

					if (japan)
					{
						drawString_sub(app, "妖精の卵", 566, 571, 8);
						drawString_sub(app, "所持ＧＳＰ", 566, 603, 8);
					}
					else
					{
						drawString_sub(app, "Fairy Eggs", 566, 571, 8);
						drawString_sub(app, "GSP owned", 566, 603, 8);
					}

					__setColor(app, 0xFFFFFF);
					// Item 310 is counted as the egg stock; the GSP balance is read from offset 0
					// of kakin_hensu. Both are right-aligned at x 770 before the unit labels at
					// 791.
					draw_kazu_str_sub(app, get_have_item_num(app, 310, 0), 1, 770, 571, 1, 8, 4);
					draw_kazu_str_sub(app, sint_get(app, app.kakin_hensu, 0), 1, 770, 603, 1, 8, 4);

					__setColor(app, 0xFFBB00);

					if (japan)
					{
						drawString_sub(app, "個", 791, 571, 8);
						drawString_sub(app, "ＧＳＰ", 791, 603, 8, 4);
					}
					else
					{
						drawString_sub(app, " ", 791, 571, 8);
						drawString_sub(app, "GSP", 791, 603, 8, 4);
					}
				}
			}

			// States whose body is drawn elsewhere stop here, after the background and header:
			// shop sub-menus, shop modes 2 and 3, and the lottery top once a draw kind is chosen.
			if (app.kakin_shop_flg == 0 && app.mnuFlg != 0 || app.kakin_shop_flg == 2 || app.kakin_shop_flg == 3 || (app.selGrp == 1 && app.selItm == 0 && app.kakin_gatya_flg > 0))
			{
				return;
			}
		}

		if (app.selSys == 0)
		{

			// A zero sys_save[38] means the notice has not been acknowledged. It is drawn instead
			// of the list, with a single OK button on touch id 14.
			if (app.sys_save[38] == 0)
			{
				__setColor(app, 0xFFFFFF);
				setShadowColor(app, 0);

				if (japan)
				{
					drawString_sub(app, "ここでは、ゲームをより楽しんでいただくためのアイテムを入手できます。", 480, 106, 9);

					str = string.Format("アイテム入手には「{0}」を消費します。", "GSP");
					drawString_sub(app, str, 480, 132, 9);

					str = string.Format("「{0}」はゲーム内で入手されるほか、追加でご購入いただくこともできます。", "GSP");
					drawString_sub(app, str, 480, 158, 9);

					__setColor(app, 0xFF0000);
					drawString_sub(app, "【ご注意】", 480, 210, 9);
					__setColor(app, 0xFFFFFF);

					str = string.Format("{0}ご購入時には通信が発生しますが、通信トラブルなどの原因により、", "GSP");
					drawString_sub(app, str, 480, 262, 9);

					str = string.Format("まれに{0}の購入が失敗することがあります。", "GSP");
					drawString_sub(app, str, 480, 288, 9);

					drawString_sub(app, "この場合はお手数ですが、タイトル画面の「攻略／お問い合わせ」などから", 480, 314, 9);
					drawString_sub(app, "KEMCOユーザサポートにご連絡下さい。トラブル解決のご案内を致します。", 480, 340, 9);

					draw_win_cur_area(app, 138, 420, 684, 80, 0x4008, 0, 100, 14);
					__setColor(app, 0xFFFF00);
					drawString_sub(app, "ＯＫ", 480, 448, 9);
				}
				else
				{
					drawString_sub(app, "Here you can obtain items to make playing the game even more enLumible.", 480, 106, 9);

					str = String.Format("You will need {0} in order to make purchases.", "GSP");
					drawString_sub(app, str, 480, 132, 9);

					str = String.Format("{0} can be gained in the game, or can be obtained through an in-app purchase.", "GSP");
					drawString_sub(app, str, 480, 158, 9);

					__setColor(app, 0xFF0000);
					drawString_sub(app, "【Caution】", 480, 210, 9);
					__setColor(app, 0xFFFFFF);

					str = String.Format("Purchasing {0} requires a network connection, but if there is trouble with", "GSP");
					drawString_sub(app, str, 480, 262, 9);

					str = String.Format("the connection, occasionally the purchase of {0} may fail.", "GSP");
					drawString_sub(app, str, 480, 288, 9);

					drawString_sub(app, "In this case, please contact PRIRITEC User Support using the 'Contact' button on", 480, 314, 9);
					drawString_sub(app, "the title screen. We will be able to assist you with solving the problem.", 480, 340, 9);

					draw_win_cur_area(app, 138, 420, 684, 80, 0x4008, 0, 100, 14);
					__setColor(app, 0xFFFF00);
					drawString_sub(app, "OK", 480, 448, 9);
				}
			}
			else
			{
				// Row pitch depends on the entry count: with 5 entries rows sit 90 px apart from y
				// 135 (135, 225 … 495), otherwise 116 px (135, 251, 367, 483).
				e = app.selMax;
				if (e == 5) { iii = 90; }
				else { iii = 116; }
				start_idx = 135;
				for (d = 0; d < e; d++)
				{
					j = start_idx + d * iii;
					// i holds the window flags for row d (0x8 base) and b its transparency. up
					// stays 0 for every row.
					i = 0x8; up = 0;
					__setColor(app, 0xFFFFFF);
					b = 100;
					setShadowColor(app, 0);
					if (d == app.selGrp)
					{
						i |= 0x4000;
						__setColor(app, 0xFFFF00);
					}

					// The buy-points entry is greyed and dimmed (b 160) when the balance is 13000
					// or more. Its cursor bit is kept, so it can still be selected to show the
					// limit message below.
					if (d == 2 && sint_get(app, app.kakin_hensu, 0) >= 13000)
					{
						__setColor(app, 0x949494);
						i = 0x8 | (i & 0x4000);
						b = 160;
					}

					// Touch ids 14+d are registered only while no dialog is open; a dialog gets id
					// 0 so the rows ignore taps.
					draw_win_cur_area(app, 138, j, 684, 80, i, up, b, app.dialogFlg == 0 ? 14 + d : 0);

					if (japan)
					{
						// The two long labels in input_ita_str are replaced here by shorter ones
						// for entries 2 and 3 in both languages.
						str = input_ita_str[d];
						if (d == 2)
						{
							str = "ポイントを購入する";
						}
						else if (d == 3)
						{
							str = "ポイント情報の更新";
						}
					}
					else
					{
						str = e_input_ita_str[d];
						if (d == 2)
						{
							str = "Purchase points";
						}
						else if (d == 3)
						{
							str = "Refresh point data";
						}
					}

					drawString_sub(app, str, 480, j + 22, 9);
				}

				__setColor(app, 0xFFFFFF);
				setShadowColor(app, 0);

				// With the buy-points entry under the cursor and the balance at the limit, the
				// description window explains the limit instead of the usual three lines.
				if (app.selGrp == 2 && sint_get(app, app.kakin_hensu, 0) >= 13000)
				{
					if (japan)
					{
						drawString_sub(app, "ＧＳＰ（グロリアスセイバーポイント）の", 480, 15, 9);
						drawString_sub(app, "所持制限を超えています。ポイントを消費した後、", 480, 42, 9);
						drawString_sub(app, "新たにポイントをご購入ください。", 480, 79, 9);
					}
					else
					{
						drawString_sub(app, "You have more GSP (Glorious Savior Points) than", 480, 15, 9);
						drawString_sub(app, "the limit allowed. Please use some of your points", 480, 42, 9);
						drawString_sub(app, "before purchasing any more.", 480, 79, 9);
					}
				}
				else
				{
					if (japan)
					{
						drawString_sub(app, input_ita_info_str[app.selGrp * 3], 480, 15, 9);
					}
					else
					{
						drawString_sub(app, e_input_ita_info_str[app.selGrp * 3], 480, 15, 9);
					}

					// For entries past the lottery, the second and third description lines are
					// drawn in red. Entry 2's warning that points cost money is one of them.
					if (app.selGrp > 1)
					{
						__setColor(app, 0xFF0000);
					}

					if (japan)
					{
						drawString_sub(app, input_ita_info_str[app.selGrp * 3 + 1], 480, 42, 9);
						drawString_sub(app, input_ita_info_str[app.selGrp * 3 + 2], 480, 76, 9);
					}
					else
					{
						drawString_sub(app, e_input_ita_info_str[app.selGrp * 3 + 1], 480, 42, 9);
						drawString_sub(app, e_input_ita_info_str[app.selGrp * 3 + 2], 480, 76, 9);
					}
				}
			}
		}
		else if (app.selSys == 1)
		{
			// Every opened entry shares this large body window; the per-group code below draws
			// over it.
			window_draw(app, 3, 108, 954, 460, 4, 5, 100);

			if (app.selGrp == 0)
			{
				// Item shop steps by selItm: 0 is the intro with one button; 1 offers to continue
				// or finish; 2 to 4 draw nothing here; 5 asks to save; 6 reports the cancelled
				// save.
				if (app.selItm == 0)
				{
					window_draw(app, 0, 0, 960, 110, 1, 3, 100);
					__setColor(app, 0xFFFFFF);

					if (japan)
					{
						drawString_sub(app, input_ita_info_str[app.selGrp * 3], 480, 15, 9);
						drawString_sub(app, input_ita_info_str[app.selGrp * 3 + 1], 480, 42, 9);
						drawString_sub(app, input_ita_info_str[app.selGrp * 3 + 2], 480, 76, 9);
						drawStringCenter("ポイントでの買い物終了後", 480, 200);
						drawStringCenter("データのセーブが必要となります｡", 480, 224);
					}
					else
					{
						drawString_sub(app, e_input_ita_info_str[app.selGrp * 3], 480, 15, 9);
						drawString_sub(app, e_input_ita_info_str[app.selGrp * 3 + 1], 480, 42, 9);
						drawString_sub(app, e_input_ita_info_str[app.selGrp * 3 + 2], 480, 76, 9);
						drawStringCenter("After making purchases using points,", 480, 200);
						drawStringCenter("it is necessary to save the data.", 480, 224);
					}

					wid = 0x4008;
					draw_win_cur_area(app, 138, 320, 684, 80, wid, 0, 100, 14);
					__setColor(app, 0xFFFF00);
					setShadowColor(app, 0);
					if (japan)
					{
						drawString_sub(app, "買い物画面へ進む", 480, 348, 9);
					}
					else
					{
						drawString_sub(app, "Go to the purchase screen", 480, 348, 9);
					}
				}
				else if (app.selItm == 1)
				{
					// Two fixed rows at y 236 and 326 with touch ids 14 and 15; selAsk 0 continues
					// and 1 finishes.
					string[] aaa = { "アイテム購入", "買い物終了"};
					string[] e_aaa = { "Continue shopping", "Finish shopping" };
					for (i = 0; i < 2; i++)
					{
						up = 0;
						d = 8;
						__setColor(app, 0xFFFFFF);
						setShadowColor(app, 0);

						if (app.selAsk == i)
						{
							__setColor(app, 0xFFFF00);
							d |= 0x4000;
						}

						draw_win_cur_area(app, 138, 236 + i * 90, 684, 80, d, up, 100, 14 + i);

						if (japan)
						{
							drawString_sub(app, aaa[i], 480, 264 + i * 90, 9);
						}
						else
						{
							drawString_sub(app, e_aaa[i], 480, 264 + i * 90, 9);
						}
					}

				}
				else if (app.selItm >= 2 && app.selItm <= 4)
				{
				}
				else if (app.selItm == 5)
				{
					__setColor(app, 0xFFFFFF);
					
					if (japan)
					{
						drawStringCenter("現在のデータをセーブします｡", 480, 150);
						// Warns that answering "no" discards the purchases made in this visit.
						drawStringCenter("｢いいえ｣を選ぶと購入結果は", 480, 280);
						drawStringCenter("全てキャンセルされます。　", 480, 304);
					}
					else
					{
						drawStringCenter("Save the current data?", 480, 150);
						drawStringCenter("If you select 'No', the results of", 480, 280);
						drawStringCenter("the current purchases will all be canceled.", 480, 304);
					}

					for (i = 0; i < 2; i++)
					{
						up = 0;
						d = 8;
						__setColor(app, 0xFFFFFF);
						setShadowColor(app, 0);

						if (app.selAsk == i)
						{
							__setColor(app, 0xFFFF00);
							d |= 0x4000;
						}

						draw_win_cur_area(app, 138, 370 + i * 90, 684, 80, d, up, 100, 14 + i);

						if (japan)
						{
							// ask_str is stored "no, yes", so 1-i puts "yes" on the top row (i 0)
							// and "no" below it: selAsk 0 is yes.
							drawString_sub(app, ask_str[1 - i], 480, 398 + i * 90, 9);
						}
						else
						{
							drawString_sub(app, e_ask_str[1 - i], 480, 398 + i * 90, 9);
						}
					}
				}
				else if (app.selItm == 6)
				{
					// Shown after the save was declined; a single highlighted button at y 420
					// (touch id 14) returns to the list.
					if (japan)
					{
						__setColor(app, 0xFFFFFF);
						drawStringCenter("データのセーブを", 480, 150);
						drawStringCenter("キャンセルしました｡", 480, 174);
						__setColor(app, 0xFFFF00);
						setHutiColor(app, 0);
						up = 5;
						drawString_sub(app, "アイテムの購入は", 480, 250, up);
						drawString_sub(app, "キャンセルされました｡", 480, 274, up);
						draw_win_cur_area(app, 138, 420, 684, 80, 0x4008, 0, 100, 14);
					}
					else
					{
						__setColor(app, 0xFFFFFF);
						drawStringCenter("The data save", 480, 150);
						drawStringCenter("has been canceled.", 480, 174);
						__setColor(app, 0xFFFF00);
						setHutiColor(app, 0);
						up = 5;
						drawString_sub(app, "The purchase of item(s)", 480, 250, up);
						drawString_sub(app, "has been canceled.", 480, 274, up);
						draw_win_cur_area(app, 138, 420, 684, 80, 0x4008, 0, 100, 14);
					}

					__setColor(app, 0xFFFF00);
					setHutiColor(app, 0);

					if (japan)
					{
						drawString_sub(app, "購入選択画面に戻る", 480, 448, 5);
					}
					else
					{
						drawString_sub(app, "Return to the purchase selection page", 480, 448, 5);
					}
				}
			}
			else if (app.selGrp == 1)
			{
				// Both branches draw the same top window; help and prize list share the header
				// with the other lottery steps.
				if (app.selItm == 4 || app.selItm == 3)
				{
					window_draw(app, 0, 0, 960, 110, 0x1, 0x3, 100);
				}
				else
				{
					window_draw(app, 0, 0, 960, 110, 0x1, 0x3, 100);
				}

				// The egg count is redrawn on the draw screens but left off the help page (3) and
				// the prize list (4).
				if (app.selItm != 3 && app.selItm != 4)
				{
					if (japan)
					{
						__setColor(app, 0xFFBB00);
						drawString_sub(app, "妖精の卵", 566, 571, 8);
						__setColor(app, 0xFFFFFF);
						draw_kazu_str_sub(app, get_have_item_num(app, 310, 0), 1, 770, 571, 1, 8, 4);
						__setColor(app, 0xFFBB00);
						drawString_sub(app, "個", 791, 571, 8);
					}
					else
					{
						__setColor(app, 0xFFBB00);
						drawString_sub(app, "Fairy Eggs", 566, 571, 8);
						__setColor(app, 0xFFFFFF);
						draw_kazu_str_sub(app, get_have_item_num(app, 310, 0), 1, 770, 571, 1, 8, 4);
						__setColor(app, 0xFFBB00);
						drawString_sub(app, " ", 791, 571, 8);
					}
				}

				__setColor(app, 0xFFFFFF);
				setShadowColor(app, 0);

				// Lottery top: the explanation, then four choices from gatya_str_tbl at y 200 +
				// i*90 with touch ids 14 to 17, suppressed while a dialog is open.
				if (app.selItm == 0)
				{
					__setColor(app, 0xFFFFFF);
					if (japan)
					{
						drawString_sub(app, "「妖精の夜会」では武器強化レベルと１つ以上の効果が", 480, 15, 9);
						drawString_sub(app, "ランダムに付与された様々な武器がもらえます。", 480, 42, 9);
						drawString_sub(app, "【ＧＳＰ】を使用すれば、より良い武器が当たるチャンスがあります。", 480, 76, 9);
						drawString_sub(app, "妖精の夜会を選んだ後、セーブ画面に移行します。", 480, 110, 9);
						drawString_sub(app, "セーブをした後に妖精の夜会の画面に移行します。", 480, 152, 9);
					}
					else
					{
						drawString_sub(app, "At the Fairy Party, you can obtain weapons with", 480, 15, 9);
						drawString_sub(app, "an upgraded level and one or more random effects.", 480, 42, 9);
						drawString_sub(app, "If you use GSP, you have a chance of gaining better weapons.", 480, 76, 9);
						drawString_sub(app, "After choosing an option below, you will be transferred to the save screen.", 480, 110, 9);
						drawString_sub(app, "After saving, you will be transferred to the Fairy Party screen.", 480, 152, 9);
					}

					for (i = 0; i < 4; i++)
					{
						up = 0;
						d = 8;
						__setColor(app, 0xFFFFFF);
						setShadowColor(app, 0);

						if (app.selAsk == i)
						{
							__setColor(app, 0xFFFF00);
							d |= 0x4000;
						}

						draw_win_cur_area(app, 138, 200 + i * 90, 684, 80, d, up, 100, app.dialogFlg == 0 ? 14 + i : 0);

						if (japan)
						{
							drawString_sub(app, gatya_str_tbl[i], 480, 228 + i * 90, 9);
						}
						else
						{
							drawString_sub(app, e_gatya_str_tbl[i], 480, 228 + i * 90, 9);
						}
					}
				}
				else if (app.selItm == 1 || app.selItm == 8)
				{//ガチャ
					__setColor(app, 0xFFFFFF);
					// kakin_gatya_flg 1 is the egg draw: a single highlighted button costing one
					// egg. Any other value shows the GSP draw with one row per weapon kind.
					if (app.kakin_gatya_flg == 1)
					{
						if (japan)
						{
							drawString_sub(app, "ゲーム中で手に入る妖精の卵１つで", 480, 15, 9);
							drawString_sub(app, "妖精の夜会を１回 試すことができます。", 480, 42, 9);
							drawString_sub(app, "", 480, 76, 9);
						}
						else
						{
							drawString_sub(app, "Using one of the Fairy Eggs you gain during the game,", 480, 15, 9);
							drawString_sub(app, "you can try your luck at the Fairy Party one time.", 480, 42, 9);
							drawString_sub(app, "", 480, 76, 9);
						}

						up = 0;
						d = 0x4008;
						__setColor(app, 0xFFFF00);
						setShadowColor(app, 0);
						// The button's touch id 14 is registered only when neither the
						// confirmation (genFlg) nor a dialog is up.
						draw_win_cur_area(app, 138, 290, 684, 80, d, up, 100, app.genFlg == 0 && app.dialogFlg == 0 ? 14 : 0);

						if (japan)
						{
							drawString_sub(app, "妖精の夜会を試す！", 480, 304, 9);
							__setColor(app, 0x00FF00);
							drawString_sub(app, "妖精の卵１つ消費", 480, 336, 9);
						}
						else
						{
							drawString_sub(app, "Try playing the Fairy Party!", 480, 304, 9);
							__setColor(app, 0x00FF00);
							drawString_sub(app, "Use 1 Fairy Egg", 480, 336, 9);
						}
					}
					else
					{
						if (japan)
						{
							drawString_sub(app, "ＧＳＰを消費して挑戦できます。", 480, 15, 9);
							drawString_sub(app, "ストーリーを進めるとより良い武器が手に入ります。", 480, 42, 9);
						}
						else
						{
							drawString_sub(app, "You can use GSP to play.", 480, 15, 9);
							drawString_sub(app, "As you progress through the story, you can gain better weapons.", 480, 42, 9);
						}

						// Four GSP rows, one per weapon kind, 90 px apart from y 170, with selOdr
						// as the cursor. Touch ids 14 to 17 apply only on step 1 with nothing
						// overlaid.
						for (i = 0; i < 4; i++)
						{
							up = 0;
							d = 8;
							b = 100;
							__setColor(app, 0xFFFFFF);
							setShadowColor(app, 0);

							if (app.selOdr == i)
							{
								__setColor(app, 0xFFFF00);
								d |= 0x4000;
							}

							draw_win_cur_area(app, 138, 170 + i * 90, 684, 80, d, up, b, app.genFlg == 0 && app.dialogFlg == 0 && app.selItm == 1 ? 14 + i : 0);

							if (japan)
							{
								// gatya_type_tbl[0] is the egg tab, so the kinds start at i+1 (1
								// to 4).
								drawString_sub(app, "妖精の夜会　" + gatya_type_tbl[i + 1], 480, 184 + i * 90, 9);
							}
							else
							{
								drawString_sub(app, "The Fairy Party　" + e_gatya_type_tbl[i + 1], 480, 184 + i * 90, 9);
							}

							__setColor(app, 0x00FF00);

							if (b == 160)
							{
								__setColor(app, 0x00FF00);
							}

							if (japan)
							{
								// The single-draw price is gatya_price_tbl[selOpt] and the
								// eleven-draw price is gatya_10_price_tbl[1]. As initialised they
								// read 200 and 2000; gatya_price_tbl holds only one entry, so
								// selOpt 0 is the only index with a price.
								drawString_sub(app, string.Format("１回{0}ＧＳＰ消費　１１回{1}ＧＳＰ消費",
									get_str_large_num(app, gatya_price_tbl[app.selOpt], 1),
									get_str_large_num(app, gatya_10_price_tbl[1], 1)
								), 480, 216 + i * 90, 9);
							}
							else
							{
								drawString_sub(app, string.Format("One time: {0}GSP  11 times: {1}GSP",
									get_str_large_num(app, gatya_price_tbl[app.selOpt], 1),
									get_str_large_num(app, gatya_10_price_tbl[1], 1)
								), 480, 216 + i * 90, 9);
							}
						}
					}

					// Confirmation overlays are drawn only when no dialog is open. genFlg raises
					// the first question and step 8 the final one; both dim the screen with
					// half-transparent black first.
					if (app.dialogFlg == 0)
					{
						if (app.genFlg != 0)
						{
							fillRectRGB(0, 0, 960, 640, 0x7F000000, 0x0, 0x1);

							if (app.kakin_gatya_flg == 1)
							{
								// Egg draw: question table 0x24 (36) with two answers, on selEqu.
								// The question text is drawn over the window's blank lines at y
								// 234 and 266.
								if (japan)
								{
									sel_window_draw(app, 0, 205, menu_sel_str_tbl[0x24], menu_sel_ans_str_tbl[0x24], 2, app.selEqu, 14, 0);
									__setColor(app, 0xFFFFFF);
									drawString_sub(app, "妖精の卵を消費して挑戦しますか？", 480, 234, 9);
									__setColor(app, 0x00FF00);
									drawString_sub(app, "（挑戦するを選択すると妖精の卵を消費します）", 480, 266, 9);
								}
								else
								{
									sel_window_draw(app, 0, 205, e_menu_sel_str_tbl[0x24], e_menu_sel_ans_str_tbl[0x24], 2, app.selEqu, 14, 0);
									__setColor(app, 0xFFFFFF);
									drawString_sub(app, "Do you want to play using Fairy Eggs?", 480, 234, 9);
									__setColor(app, 0x00FF00);
									drawString_sub(app, "(If you choose 'Play', Fairy Eggs will be used.)", 480, 266, 9);
								}
							}
							else
							{
								if (japan)
								{
									// GSP draw: question 0x1D with three answers. The two prices
									// follow at y 266 and 298, drawn with the same sources as the
									// row text.
									sel_window_draw(app, 0, 205, menu_sel_str_tbl[0x1D], menu_sel_ans_str_tbl[0x1D], 0x3, app.selEqu, 0xE, 0x0);
									__setColor(app, 0xFFFFFF);
									drawString_sub(app, "ＧＳＰを消費して挑戦しますか？", 480, 234, 9);
									__setColor(app, 0x00FF00);
									drawString_sub(app, "１回：" + get_str_large_num(app, gatya_price_tbl[app.selOpt], 1) + "消費", 480, 266, 9);
									drawString_sub(app, "１１回：" + get_str_large_num(app, gatya_10_price_tbl[1], 1) + "消費", 480, 298, 9);
								}
								else
								{
									sel_window_draw(app, 0, 205, e_menu_sel_str_tbl[0x1D], e_menu_sel_ans_str_tbl[0x1D], 0x3, app.selEqu, 0xE, 0x0);
									__setColor(app, 0xFFFFFF);
									drawString_sub(app, "Do you want to play using GSP?", 480, 234, 9);
									__setColor(app, 0x00FF00);
									drawString_sub(app, "1 time: " + get_str_large_num(app, gatya_price_tbl[app.selOpt], 1) + "GSP", 480, 266, 9);
									drawString_sub(app, "11 times: " + get_str_large_num(app, gatya_10_price_tbl[1], 1) + "GSP", 480, 298, 9);
								}
							}
						}
						else if (app.selItm == 8)
						{
							fillRectRGB(0, 0, 960, 640, 0x7F000000, 0x0, 0x1);
							if (japan)
							{
								// Step 8 uses question 9 with two answers; its two blank lines
								// receive the question drawn just below, and its third line asks
								// for confirmation.
								sel_window_draw(app, 0, 205, menu_sel_str_tbl[0x9], menu_sel_ans_str_tbl[0x9], 2, app.selEqu, 0xE, 0x0);
							}
							else
							{
								sel_window_draw(app, 0, 205, e_menu_sel_str_tbl[0x9], e_menu_sel_ans_str_tbl[0x9], 2, app.selEqu, 0xE, 0x0);
							}
							if (app.kakin_gatya_flg == 1)
							{
								if (japan)
								{
									__setColor(app, 0xFFFFFF);
									drawString_sub(app, "妖精の卵を消費して挑戦しますか？", 480, 234, 9);
									__setColor(app, 0x00FF00);
									drawString_sub(app, "（挑戦するを選択すると妖精の卵を消費します）", 480, 266, 9);
								}
								else
								{
									__setColor(app, 0xFFFFFF);
									drawString_sub(app, "Do you want to play using Fairy Eggs?", 480, 234, 9);
									__setColor(app, 0x00FF00);
									drawString_sub(app, "(If you choose 'Play', Fairy Eggs will be used.)", 480, 266, 9);
								}
							}
							else
							{
								__setColor(app, 0xFFFFFF);

								if (japan)
								{
									// gatya_renzoku_flg chooses between the single-draw price and
									// the eleven-draw price in the question.
									if (app.gatya_renzoku_flg == 0)
									{
										str = string.Format("{0}ＧＳＰを消費して１回挑戦しますか？", get_str_large_num(app, gatya_price_tbl[app.selOpt], 1));
									}
									else
									{
										str = string.Format("{0}ＧＳＰを消費して１１回挑戦しますか？", get_str_large_num(app, gatya_10_price_tbl[1], 1));
									}
									drawString_sub(app, str, 480, 234, 9);
								}
								else
								{
									if (app.gatya_renzoku_flg == 0)
									{
										str = string.Format("Do you want to use {0}GSP to play 1 time?", get_str_large_num(app, gatya_price_tbl[app.selOpt], 1));
									}
									else
									{
										str = string.Format("Do you want to use {0}GSP to play 11 times?", get_str_large_num(app, gatya_10_price_tbl[1], 1));
									}
									drawString_sub(app, str, 480, 234, 9);
								}
								__setColor(app, 0x00FF00);
								if (japan)
								{
									drawString_sub(app, "（挑戦するを選択するとＧＳＰを消費します）", 480, 266, 9);
								}
								else
								{
									drawString_sub(app, "(If you choose 'Play', GSP will be used.)", 480, 266, 9);
								}
							}
						}
					}
				}
				else if (app.selItm == 3)
				{
					__setColor(app, 0xFFFFFF);
					setShadowColor(app, 0);
					if (japan)
					{
						drawString_sub(app, "「妖精の夜会」では武器強化レベルと１つ以上の効果が", 480, 15, 9);
						drawString_sub(app, "ランダムに付与された様々な武器がもらえます。", 480, 42, 9);
						drawString_sub(app, "【ＧＳＰ】を使用すれば、より良い武器が当たるチャンスがあります。", 480, 76, 9);
					}
					else
					{
						drawString_sub(app, "At the Fairy Party, you can obtain weapons with", 480, 15, 9);
						drawString_sub(app, "an upgraded level and one or more random effects.", 480, 42, 9);
						drawString_sub(app, "If you use GSP, you have a chance of gaining better weapons.", 480, 76, 9);
					}

					wid = 0;
					func_system = 0;

					for (i = 0; i < gatya_help.Length; i++)
					{
						if (i % 3 == 0)
						{
							__setColor(app, 0xFFFF00);
							wid = (i / 3) * 115;
							func_system = i;
						}
						else
						{
							__setColor(app, 0xFFFFFF);
						}

						if (japan)
						{
							drawString_sub(app, gatya_help[i], 480, 173 + ((i - func_system) * 16) + wid, 9);
						}
						else
						{
							drawString_sub(app, e_gatya_help[i], 480, 173 + ((i - func_system) * 16) + wid, 9);
						}
					}
				}
				else if (app.selItm == 4)
				{
					// Prize list: the overview tab (selOdr 0) has 6 pages and each weapon tab has
					// 3. The page marker follows menu_flick_jump_idx while a flick target is set
					// (0 or more), otherwise itemIdxSta shifted by the drag offset.
					num_jump_idx = 6;

					if (app.selOdr != 0)
					{
						num_jump_idx = 3;
					}

					if (app.menu_flick_jump_idx >= 0)
					{
						page_window_draw(app, 480, 4, 14, 22, num_jump_idx, app.menu_flick_jump_idx, 0, 960);
					}
					else
					{
						page_window_draw(app, 480, 4, 14, 22, num_jump_idx, app.itemIdxSta, app.menu_pos_add_x, 960);
					}

					window_draw(app, 3, 134, 954, 546, 4, 5, 100);
					// Five tabs down the left edge, 90 px apart from y 132, with selOdr as the
					// cursor and touch ids 14 to 18.
					for (i = 0; i < 5; i++)
					{
						up = 0;
						d = 8;
						__setColor(app, 0xFFFFFF);
						setShadowColor(app, 0);

						if (app.selOdr == i)
						{
							__setColor(app, 0xFFFF00);
							d |= 0x4000;
						}

						draw_win_cur_area(app, 10, 132 + i * 90, 148, 70, d, up, 100, 14 + i);

						if (japan)
						{
							drawString_sub(app, gatya_type_tbl[i], 84, 154 + i * 90, 9);
						}
						else
						{
							// The fifth English tab is split over two lines at y 146 and 166, from
							// entries 5 and 6, at a font two sizes smaller; the earlier size is
							// restored afterwards.
							if (i == 4)
							{
								int preFont = setFont(0, 999);
								preFont = setFont(0, preFont - 2);
								drawString_sub(app, e_gatya_type_tbl[i + 1], 84, 146 + i * 90, 9);
								drawString_sub(app, e_gatya_type_tbl[i + 2], 84, 166 + i * 90, 9);
								preFont = setFont(0, preFont);
							}
							else
							{
								drawString_sub(app, e_gatya_type_tbl[i], 84, 154 + i * 90, 9);
							}
						}
					}

					// The page origin starts at 0,0 and only moves while a drag is in progress.
					// The whole screen is registered as the drag area so a swipe can turn pages.
					write_width = write_base = 0;
					num_jump_idx = scr_add_jump_idx = 0;
					drag_area_set(0, -screen_ofx, -screen_ofy, screen_width, screen_height, 0, 0, 0, 0, 0, 0, 0, 0);

					// During a drag the page content goes through the zoom layer with clipping
					// off. write_base and scr_add_jump_idx are moved back by the layer's origin so
					// page coordinates still land in the right place. The state is undone after
					// the loop.
					if (app.menu_pos_add_x != 0)
					{
						req_flush(1);
						g2d_req_init(layer_zoom[cam_layer], (float)172 + screen_ofx, (float)scr_add_jump_idx - screen_ofy, 770, 640, 385, 320);
						clip_enable_flg = false;
						write_base -= 172 + screen_ofx;
						scr_add_jump_idx -= 0 + screen_ofy;
						all = 2;
					}

					__setColor(app, 0xFFFFFF);
					setShadowColor(app, 0);

					// Each pass draws one page. Pass 0 draws itemIdxSta at the drag offset. Pass 1
					// draws its neighbour (next, or previous when the offset is positive) 960 px
					// to the side, or the flick target if one is set. For example, at page 2 with
					// offset +100, pass 1 draws page 1 at write_base + 100 - 960.
					scr_add_jump = app.itemIdxSta;
					start_idx = scr_add_jump * 6;

					for (iii = 0; iii < all; iii++)
					{
						write_width = write_base + app.menu_pos_add_x;
						if (iii != 0 && app.menu_pos_add_x > 0) { one = -1; }

						if (app.menu_flick_jump_idx >= 0 && iii > 0)
						{
							scr_add_jump = app.menu_flick_jump_idx;
						}
						else
						{
							scr_add_jump += iii * one;
						}

						start_idx = scr_add_jump * 6;
						write_width += 960 * (iii * one);

						// Page kinds: overview pages 0 to 3 and each weapon tab's page 0 list
						// weapons; overview page 4 and tab page 1 list traits. Every other page
						// shows the strength and trait-value tables.
						if ((app.selOdr == 0 && scr_add_jump < 4) || (app.selOdr != 0 && scr_add_jump == 0))
						{
							// h is fixed at 1, which moves the "obtainable weapons" header down
							// 174 px and the weapon rows down 172 px.
							h = 1;
							setFont(0, 10);
							__setColor(app, 0xFFFF00);

							d = 0;

							if (h != 0)
							{
								d = 174;
							}

							if (japan)
							{
								drawString_sub(app, "出現する武器", write_width + 536 + 6, scr_add_jump_idx + 76 - 14 + d, 9);
							}
							else
							{
								drawString_sub(app, "Obtainable weapons", write_width + 536 + 6, scr_add_jump_idx + 76 - 14 + d, 9);
							}

							// Tier whose weapons are listed: the page number on the overview,
							// otherwise selOdr - 1. shop_price_list holds four band counts per
							// tier at tier*4 + band. Weapon ids are read from have_item_list
							// starting at tier*KEY_DIR_6, where kakin_chk_ctrl lists each tier's,
							// consecutively across bands.
							func_system = scr_add_jump;
							// win_id is the start of this tier's block in have_item_list; item_cnt
							// then walks it band after band.
							win_id = func_system * KEY_DIR_6;
							if (app.selOdr != 0)
							{
								func_system = app.selOdr - 1;
								win_id = func_system * KEY_DIR_6;
							}

							num_jump_idx = 0;
							item_cnt = 0;
							// With h set, the break ends the loop on its first pass, so only band
							// 0 of the tier is listed.
							for (a = 0; a < 4; a++)
							{
								if (h != 0)
								{
									if (app.shop_price_list[func_system * 4 + a] > 0)
									{
										setFont(0, 6);
										// Slots alternate between two columns 320 px apart, with a
										// row every two slots 6 px apart. The first two slots are
										// skipped so names start one row down. Rounding up to an
										// even slot afterwards starts the next band on a fresh
										// row: 3 names fill slots 2 to 4, and the count rounds to
										// 6.
										num_jump_idx+=2;
										__setColor(app, 0xFFFFFF);
										for (b = 0; b < app.shop_price_list[func_system * 4 + a]; b++)
										{
											if (japan)
											{
												drawString_sub(app, item_nam_tbl[app.have_item_list[win_id + item_cnt]], write_width + 376 + 6 + num_jump_idx % 2 * 320, scr_add_jump_idx + 102 - 10 + num_jump_idx / 2 * 6 + a * 10 + 172, 9);
											}
											else
											{
												drawString_sub(app, e_item_nam_tbl[app.have_item_list[win_id + item_cnt]], write_width + 376 + 6 + num_jump_idx % 2 * 320, scr_add_jump_idx + 102 - 10 + num_jump_idx / 2 * 6 + a * 10 + 172, 9);
											}
											num_jump_idx++; item_cnt++;
										}
										num_jump_idx = (num_jump_idx + 1) / 2 * 2;
									}
									break;
								}
								else
								{
									// This path lists every band that has weapons, each under its
									// appearance-rate header from gatya_rare_tbl[0][selOpt][band],
									// offset 10 px per band.
									if (app.shop_price_list[func_system * 4 + a] > 0)
									{
										setFont(0, 6);
										__setColor(app, 0xFFFF00);
										if (japan)
										{
											drawString_sub(app, "出現確率【" + get_str_large_num(app, gatya_rare_tbl[0][app.selOpt][a], 1) + "％】", write_width + 536 + 6, scr_add_jump_idx + 102 - 20 + num_jump_idx / 2 * 6 + a * 10, 9);
										}
										else
										{
											drawString_sub(app, "Likelihood of appearance【" + get_str_large_num(app, gatya_rare_tbl[0][app.selOpt][a], 1) + "％】", write_width + 536 + 6, scr_add_jump_idx + 102 - 20 + num_jump_idx / 2 * 6 + a * 10, 9);
										}
										num_jump_idx+=2;
										__setColor(app, 0xFFFFFF);
										for (b = 0; b < app.shop_price_list[func_system * 4 + a]; b++)
										{
											if (japan)
											{
												drawString_sub(app, item_nam_tbl[app.have_item_list[win_id + item_cnt]], write_width + 376 + 6 + num_jump_idx % 2 * 320, scr_add_jump_idx + 102 - 10 + num_jump_idx / 2 * 6 + a * 10, 9);
											}
											else
											{
												drawString_sub(app, e_item_nam_tbl[app.have_item_list[win_id + item_cnt]], write_width + 376 + 6 + num_jump_idx % 2 * 320, scr_add_jump_idx + 102 - 10 + num_jump_idx / 2 * 6 + a * 10, 9);
											}
											num_jump_idx++; item_cnt++;
										}
										num_jump_idx = (num_jump_idx + 1) / 2 * 2;
									}
								}
							}
						}
						else if ((app.selOdr == 0 && scr_add_jump == 4) || app.selOdr != 0 && scr_add_jump == 1)
						{
							setFont(0, 10);
							__setColor(app, 0xFFFF00);

							if (japan)
							{
								drawString_sub(app, "付与される効果", write_width + 536 + 2, scr_add_jump_idx + 76 + 30 - 14, 9);
							}
							else
							{
								drawString_sub(app, "Applied effects", write_width + 536 + 2, scr_add_jump_idx + 76 + 30 - 14, 9);
							}
							num_jump_idx = 0;

							// Trait groups come from gatya_op_tbl[selOpt], each under its rate
							// from gatya_rare_tbl[1]. The header takes one row of three slots, and
							// traits fill three columns 262 px apart. As initialised each group is
							// empty, so only the three headers appear.
							for (a = 0; a < gatya_op_tbl[app.selOpt].Length; a++)
							{
								for (b = 0; b < add_wep_idx_work.Length; b++) { add_wep_idx_work[b] = 0; }
								setFont(0, 6);
								__setColor(app, 0xFFFF00);
								if (japan)
								{
									drawString_sub(app, "付与確率【" + get_str_large_num(app, gatya_rare_tbl[1][app.selOpt][a], 1) + "％】", write_width + 536 + 6, scr_add_jump_idx + 102 + 30 - 20 + num_jump_idx / 3 * 6 + a * 15, 9);
								}
								else
								{
									drawString_sub(app, "Likelihood of application【" + get_str_large_num(app, gatya_rare_tbl[1][app.selOpt][a], 1) + "％】", write_width + 536 + 6, scr_add_jump_idx + 102 + 30 - 20 + num_jump_idx / 3 * 6 + a * 15, 9);
								}

								num_jump_idx += 3;
								for (b = 0; b < gatya_op_tbl[app.selOpt][a].Length; b++)
								{
									
									// Trait ids are 1-based, so id n is checked and marked at slot
									// n-1; a repeat within the same group is skipped without using
									// a slot.
									if (add_wep_idx_work[gatya_op_tbl[app.selOpt][a][b] - 1] == 0)
									{
										// Traits that gatya_only_chk reports are drawn in green,
										// matching the footnote below about effects found only in
										// this lottery.
										if (gatya_only_chk(app, gatya_op_tbl[app.selOpt][a][b]) != 0)
										{
											__setColor(app, 0x00FF00);
										}
										else
										{
											__setColor(app, 0xFFFFFF);
										}

										if (japan)
										{
											drawString_sub(app, add_para_name[gatya_op_tbl[app.selOpt][a][b] - 1], write_width + 536 + 6 - 262 + num_jump_idx % 3 * 262, scr_add_jump_idx + 102 + 30 - 10 + num_jump_idx / 3 * 6 + a * 15, 9);
										}
										else
										{
											drawString_sub(app, e_add_para_name[gatya_op_tbl[app.selOpt][a][b] - 1], write_width + 536 + 6 - 262 + num_jump_idx % 3 * 262, scr_add_jump_idx + 102 + 30 - 10 + num_jump_idx / 3 * 6 + a * 15, 9);
										}
										num_jump_idx++; 
										add_wep_idx_work[gatya_op_tbl[app.selOpt][a][b] - 1] = 1;
									}
								}
								// Rounds the slot count to a multiple of three before the next
								// group, so it starts on a new row. For example, a header and two
								// traits (5 slots) become 6.
								num_jump_idx = (num_jump_idx + 1) / 3 * 3;
							}

							__setColor(app, 0x00FF00);
							if (japan)
							{
								drawString_sub(app, "＊この色で記載されている効果は「妖精の夜会」でのみ", write_width + 556, scr_add_jump_idx + 480 + 4, 9);
								drawString_sub(app, "付与される可能性がある効果です。", write_width + 556, scr_add_jump_idx + 480 + 4 + 10, 9);
							}
							else
							{
								drawString_sub(app, "* Effects shown in this color are those", write_width + 556, scr_add_jump_idx + 480 + 4, 9);
								drawString_sub(app, "that will only be applied at the Fairy Party.", write_width + 556, scr_add_jump_idx + 480 + 4 + 10, 9);
							}
						}
						else
						{
							setFont(0, 6);
							__setColor(app, 0xFFFF00);
							if (japan)
							{
								drawString_sub(app, "付与される強さ", write_width + 400, scr_add_jump_idx + 76 + 113 - 14, 9);
								drawString_sub(app, "付与されるレア度", write_width + 400 + 260, scr_add_jump_idx + 76 + 113 - 14, 9);
							}
							else
							{
								drawString_sub(app, "Application strength", write_width + 400, scr_add_jump_idx + 76 + 113 - 14, 9);
								drawString_sub(app, "Application rarity", write_width + 400 + 260, scr_add_jump_idx + 76 + 113 - 14, 9);
							}

							__setColor(app, 0xFFFFFF);

							// One row per rarity, 16 px apart: the rarity name on the right and
							// its upgrade level as "+n" on the left. With selOpt 0 these are +1,
							// +3 and +5.
							for (a = 0; a < gatya_atk_tbl[app.selOpt].Length; a++)
							{
								if (japan)
								{
									drawString_sub(app, gatya_rare_str_tbl[a], write_width + 400 + 260, scr_add_jump_idx + 76 + 113 + 16 - 14 + a * 16, 9);
									drawString_sub(app, string.Format("＋{0}", get_str_large_num(app, gatya_atk_tbl[app.selOpt][a], 1)),
										write_width + 400, scr_add_jump_idx + 76 + 113 + 16 - 14 + a * 16, 9);
								}
								else
								{
									drawString_sub(app, e_gatya_rare_str_tbl[a], write_width + 400 + 260, scr_add_jump_idx + 76 + 113 + 16 - 14 + a * 16, 9);
									drawString_sub(app, string.Format("+{0}", get_str_large_num(app, gatya_atk_tbl[app.selOpt][a], 1)),
										write_width + 400, scr_add_jump_idx + 76 + 113 + 16 - 14 + a * 16, 9);
								}
							}

							setFont(0, 6);
							__setColor(app, 0xFFFF00);
							if (japan)
							{
								drawString_sub(app, "付与される効果の数値", write_width + 400, scr_add_jump_idx + 76 + 113 - 14 + 180, 9);
								drawString_sub(app, "付与確率", write_width + 400 + 260, scr_add_jump_idx + 76 + 113 - 14 + 180, 9);
							}
							else
							{
								drawString_sub(app, "Applied effect value", write_width + 400, scr_add_jump_idx + 76 + 113 - 14 + 180, 9);
								drawString_sub(app, "Likelihood of application", write_width + 400 + 260, scr_add_jump_idx + 76 + 113 - 14 + 180, 9);
							}

							__setColor(app, 0xFFFFFF);

							// Trait-value table: one row per entry of gatya_rare_tbl[2][selOpt],
							// with the percentage on the right and the level at the same index of
							// gatya_op_lv_tbl on the left.
							for (a = 0; a < gatya_rare_tbl[2][app.selOpt].Length; a++)
							{
								drawString_sub(app, get_str_large_num(app, gatya_rare_tbl[2][app.selOpt][a], 1) + "％", write_width + 400 + 260, scr_add_jump_idx + 76 + 113 - 14 + 210 + a * 16, 9);
								drawString_sub(app, string.Format("{0}", get_str_large_num(app, gatya_op_lv_tbl[app.selOpt][a], 1)),
									write_width + 400, scr_add_jump_idx + 76 + 113 - 14 + 210 + a * 16, 9);
							}
						}
					}
					// Undoes the drag setup: pending requests are flushed, the zoom layer returns
					// to its plain state and clipping is turned back on.
					if (app.menu_pos_add_x != 0)
					{
						req_flush(1);
						g2d_req_init(layer_zoom[cam_layer]);
						clip_enable_flg = true;
					}

					__setColor(app, 0xFFFFFF);
					if (japan)
					{
						// The Japanese footnote is drawn twice at the same point. First the white
						// frame goes down, with ideographic spaces where the key words belong.
						// Then a pink string, spaced to match, fills those gaps. Changing either
						// string's width breaks the alignment.
						drawString_sub(app, "「\u3000\u3000\u3000\u3000\u3000\u3000」は「\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000」が「\u3000\u3000\u3000\u3000」になります。", 480, 603, 9);

						__setColor(app, 0xFF7676);
						drawString_sub(app, "\u3000雑魚敵即殺率\u3000\u3000\u3000付与される効果の数値\u3000\u3000\u3000４分の１\u3000\u3000\u3000\u3000\u3000\u3000\u3000", 480, 603, 9);
					}
					else
					{
						__setColor(app, 0xFFFFFF);
						drawString_sub(app, "　Small-fry enemies instant death rate 'becomes' applied effect value　1/4.", 480, 603, 9);
					}
				}
				else if (app.selItm == 5 || app.selItm == 6)
				{//ガチャ演出
					// Steps 5 and 6 play the draw: step 6 stops it because the weapon stock is
					// full, and step 5 runs it in stages through genCnt.
					if (japan)
					{
						drawString_sub(app, "妖精の夜会中････", 480, 30, 9);
					}
					else
					{
						drawString_sub(app, "At the Fairy Party...", 480, 30, 9);
					}
					if (app.selItm == 6)
					{//所持武器が上限
						fillRectRGB(0, 0, 960, 640, 0x7F000000, 0x0, 0x1);
						window_draw(app, 0, 205, 960, 230, 1, 4, 100);
						__setColor(app, 0xFFFFFF);
						if (japan)
						{
							drawString_sub(app, "武器がいっぱいなので妖精の夜会を終了します。", 480, 307, 9);
						}
						else
						{
							drawString_sub(app, "You can't carry any more weapons. The Fairy Party will now end.", 480, 307, 9);
						}
						// The prompt marker cycles through five frames, changing every 4 ticks of
						// sysTim. sys_key_req then registers the whole screen as touch id 14 to
						// dismiss the window.
						draw_ptn(app, 57, 860, 355 + app.sysTim / 4 % 5);
						sys_key_req(14, -screen_ofx, -screen_ofy, screen_width, screen_height, 1, 2);
					}
					else
					{
						if (app.genCnt == 0)
						{
							up = 0;
							d = 8;
							__setColor(app, 0xFFFFFF);
							setShadowColor(app, 0);

							// Stage 0 offers the skip button (touch id 18), lit when sys_save[17]
							// is nonzero.
							if (app.sys_save[17] != 0)
							{
								__setColor(app, 0xFFFF00);
								d |= 0x4000;
							}

							draw_win_cur_area(app, 750, 480, 200, 70, d, up, 100, 18);
							if (japan)
							{
								drawString_sub(app, "スキップ", 850, 502, 9);
							}
							else
							{
								drawString_sub(app, "Skip", 850, 502, 9);
							}
						}
						else if (app.genCnt == 1)
						{
							fillRectRGB(0, 0, 960, 640, 0x7F000000, 0x0, 0x1);
							window_draw(app, 0, 205, 960, 230, 1, 4, 100);
							__setColor(app, 0xFFFFFF);
							_code_drawString2(app, app.code_put_work_str[0], 480, 286, 0, 1, 0);
							draw_ptn(app, 57, 860, 362 + app.sysTim / 4 % 5);
							// Stage 1 shows the result. Bits 8 to 15 of scr_hensu[1700 + selUse]
							// give the weapon whose trait slots are drawn. The row starts 60 px
							// further left per extra slot, so 3 slots begin at x 360.
							d = get_wep_slot_num(app, (short)((app.scr_hensu[1700 + app.selUse] >> 8) & 0xFF));
							if (d > 0)
							{
								wep_option_draw(app, 480 - ((d - 1) * 60), 316, (short)((app.scr_hensu[1700 + app.selUse] >> 8) & 0xFF), 3);
							}
							sys_key_req(14, -screen_ofx, -screen_ofy, screen_width, screen_height, 1, 2);
						}
						else
						{
							//続ける分
							fillRectRGB(0, 0, 960, 640, 0x7F000000, 0x0, 0x1);
							// Later stages ask whether to draw again (question 0x1A, cursor
							// selPos). The cost line shows an egg or the GSP price for one draw or
							// eleven, by gatya_renzoku_flg.
							if (app.dialogFlg == 0)
							{
								if (japan)
								{
									sel_window_draw(app, 0, 205, menu_sel_str_tbl[0x1A], menu_sel_ans_str_tbl[0x1A], 2, app.selPos, 14, 0);
								}
								else
								{
									sel_window_draw(app, 0, 205, e_menu_sel_str_tbl[0x1A], e_menu_sel_ans_str_tbl[0x1A], 2, app.selPos, 14, 0);
								}
								__setColor(app, 0xFFFFFF);
								if (japan)
								{
									drawString_sub(app, "続けて、挑戦しますか？", 480, 234, 9);
								}
								else
								{
									drawString_sub(app, "Do you want to continue?", 480, 234, 9);
								}
								__setColor(app, 0x00FF00);
								if (app.kakin_gatya_flg == 1)
								{
									if (japan)
									{
										drawString_sub(app, "（挑戦するを選択すると妖精の卵を消費します）", 480, 266, 9);
									}
									else
									{
										drawString_sub(app, "(If you choose to continue, you will use Fairy Eggs.)", 480, 266, 9);
									}
								}
								else
								{
									if (japan)
									{
										if (app.gatya_renzoku_flg != 0)
										{
											drawString_sub(app, string.Format("{0}ＧＳＰ消費", get_str_large_num(app, gatya_10_price_tbl[1], 1)), 480, 266, 9);
										}
										else
										{
											drawString_sub(app, string.Format("{0}ＧＳＰ消費", get_str_large_num(app, gatya_price_tbl[app.selOpt], 1)), 480, 266, 9);
										}
									}
									else
									{
										if (app.gatya_renzoku_flg != 0)
										{
											drawString_sub(app, string.Format("{0}GSP will be used.", get_str_large_num(app, gatya_10_price_tbl[1], 1)), 480, 266, 9);
										}
										else
										{
											drawString_sub(app, string.Format("{0}GSP will be used.", get_str_large_num(app, gatya_price_tbl[app.selOpt], 1)), 480, 266, 9);
										}
									}
								}
							}
						}
						// Submits the 2D requests built during the draw stages; the weapon-full
						// notice in step 6 returns without it.
						draw_2d_req_draw(app);
					}
				}
			}
			else if (app.selGrp == 2)
			{
				// Buy-points notice, then yes/no rows at y 380 and 470 (touch ids 14 and 15);
				// "yes" is on top at selAsk 0.
				window_draw(app, 0, 0, 960, 110, 1, 3, 100);

				__setColor(app, 0xFFFFFF);

				if (japan)
				{
					drawStringCenter("ポイントを購入するには､通信を行い", 480, 15);
					drawStringCenter("購入画面で手続きを行う必要があります。", 480, 42);
					drawStringCenter("｢は　い｣を選択すると､セーブ画面に", 480, 139);
					drawStringCenter("移行し､セーブ完了後に通信を行います。", 480, 169);
					drawStringCenter("ポイント購入後に、ポイントの確認の為､", 480, 211);
					drawStringCenter("再度通信を行います。", 480, 241);
					drawStringCenter("通信後ポイントが確認できない場合", 480, 271);
					drawStringCenter("は｢ポイント情報の更新｣を選択し､", 480, 301);
					drawStringCenter("手動で行って下さい｡", 480, 331);
				}
				else
				{
					drawStringCenter("In order to purchase points, you need to go to the purchase screen.", 480, 15);
					drawStringCenter("Making a purchase requires a network connection.", 480, 42);
					drawStringCenter("If you choose 'Yes', you will be transferred to the save screen.", 480, 139);
					drawStringCenter("After saving, your device will communicate with the network.", 480, 169);
					drawStringCenter("After purchasing points, your device will connect to the network", 480, 211);
					drawStringCenter("again, to confirm the points purchase.", 480, 241);
					drawStringCenter("If the points purchase cannot be confirmed,", 480, 271);
					drawStringCenter("please select 'Refresh point data',", 480, 301);
					drawStringCenter("and refresh the data manually.", 480, 331);
				}

				for (i = 0; i < 2; i++)
				{
					__setColor(app, 0xFFFFFF);
					setShadowColor(app, 0);

					d = 8;
					up = 0;

					if (app.selAsk == i)
					{
						__setColor(app, 0xFFFF00);
						d |= 0x4000;
					}

					draw_win_cur_area(app, 138, 380 + i * 90, 684, 80, d, up, 100, 14 + i);

					if (japan)
					{
						drawString_sub(app, ask_str[1 - i], 480, 408 + i * 90, 9);
					}
					else
					{
						drawString_sub(app, e_ask_str[1 - i], 480, 408 + i * 90, 9);
					}
				}
			}
			else if (app.selGrp == 3)
			{
				// Refresh notice, then yes/no rows at y 320 and 410 laid out in the same way as
				// the purchase screen.
				window_draw(app, 0, 0, 960, 110, 1, 3, 100);

				__setColor(app, 0xFFFFFF);

				if (japan)
				{
					drawStringCenter("ポイント情報の確認をするには", 480, 15);
					drawStringCenter("通信を行う必要があります｡", 480, 42);
					drawStringCenter("｢は　い｣を選択すると､セーブ画面に", 480, 200);
					drawStringCenter("移行し､セーブ完了後に通信を行います。", 480, 224);
				}
				else
				{
					drawStringCenter("In order to confirm point data, ", 480, 15);
					drawStringCenter("a network connection is required.", 480, 42);
					drawStringCenter("If you choose 'Yes', you will be transferred to the save screen.", 480, 200);
					drawStringCenter("After saving, your device will communicate with the network.", 480, 224);
				}

				for (i = 0; i < 2; i++)
				{
					__setColor(app, 0xFFFFFF);
					setShadowColor(app, 0);

					d = 8;
					up = 0;

					if (app.selAsk == i)
					{
						__setColor(app, 0xFFFF00);
						d |= 0x4000;
					}

					draw_win_cur_area(app, 138, 320 + i * 90, 684, 80, d, up, 100, 14 + i);
					if (japan)
					{
						drawString_sub(app, ask_str[1 - i], 480, 348 + i * 90, 9);
					}
					else
					{
						drawString_sub(app, e_ask_str[1 - i], 480, 348 + i * 90, 9);
					}
				}
			}
			else if (app.selGrp == 4)
			{
				// The store or web page step draws its content through web_view_ctrl_draw only,
				// with no text from this method.
				web_view_ctrl_draw(app);
			}
			else if (app.selGrp == 5)
			{
				__setColor(app, 0xFFFFFF);

				if (japan)
				{
					drawStringCenter("このアプリのレビューをGoogle Playに書いてみませんか？", 480, 138);
					drawStringCenter("あなたのご意見・ご感想はゲームの発展に役立てられます！", 480, 162);
				}
				else
				{
					drawStringCenter("How about leaving a review of this app on Google Play?", 480, 138);
					drawStringCenter("Your comments and opinions will help us to make even better games in the future!", 480, 162);
				}

				// The line saying a save comes first appears only when title_jump is 0; the two
				// buttons are drawn either way.
				if (app.title_jump == 0)
				{
					if (japan)
					{
						drawStringCenter("｢レビューを書く｣を選択すると､セーブ画面に", 480, 234);
						drawStringCenter("移行し､セーブ完了後に通信を行います。", 480, 258);
					}
					else
					{
						drawStringCenter("If you choose 'Write a review', you will be taken to the save screen,", 480, 234);
						drawStringCenter("and after saving, your device will connect to the network.", 480, 258);
					}
				}

				for (i = 0; i < 2; i++)
				{
					__setColor(app, 0xFFFFFF);
					setShadowColor(app, 0);

					d = 8;
					up = 0;

					if (app.selAsk == i)
					{
						__setColor(app, 0xFFFF00);
						d |= 0x4000;
					}

					draw_win_cur_area(app, 138, 320 + i * 90, 684, 80, d, up, 100, 14 + i);

					if (japan)
					{
						// Unlike the yes/no screens, review_str is read in its own order: "write a
						// review" on top (selAsk 0), "return" below.
						drawString_sub(app, review_str[i], 480, 348 + i * 90, 9);
					}
					else
					{
						drawString_sub(app, e_review_str[i], 480, 348 + i * 90, 9);
					}
				}
			}
		}
	}
}
