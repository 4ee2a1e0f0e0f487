public partial class gameSystem
{
	/// <summary>
	/// Used two ways here: as the last argument of each image_ptn_set_name_png call in this method,
	/// and as the 120-pixel row pitch (k * KEY_ALL_WORK_IDX) of the buttons on the storage,
	/// download and re-download screens. Changing it also moves those buttons.
	/// </summary>
	public const int KEY_ALL_WORK_IDX = 120;
	/// <summary>
	/// Key number of the title's contact button, passed to draw_win_cur_area as its cur_key. A tap
	/// on it arrives as joyTrg bit 1 &lt;&lt; 24, the 16777216 that phase 7 tests, so the two
	/// values change together.
	/// </summary>
	public const long KEY_LADDER = 24;
	/// <summary>
	/// Key number of the title's manual button. Its tap is joyTrg bit 1 &lt;&lt; 25, the 33554432
	/// that phase 7 turns into phase 100.
	/// </summary>
	public const long KEY_MANUVA = 25;
	/// <summary>
	/// Bit 14, the trigger of key 14. On the title it picks entry 0 (New game); on the difficulty
	/// screen it picks entry 0.
	/// </summary>
	public const long _KEY_DIR_0 = 1L << 14;
	/// <summary>
	/// Bit 15, the trigger of key 15. On the title it picks entry 4 (Help); on the difficulty
	/// screen it picks entry 1.
	/// </summary>
	public const long _KEY_DIR_1 = 1L << 15;
	/// <summary>
	/// Bit 17, the trigger of key 17. It picks entry 3 both on the title (Options) and on the
	/// difficulty screen.
	/// </summary>
	public const long _KEY_DIR_3 = 1L << 17;
	/// <summary>
	/// Bit 19, the trigger of key 19. It picks title entry 5 (Review); phase 57 does not test it.
	/// </summary>
	public const long _KEY_DIR_5 = 1L << 19;
	/// <summary>
	/// Bit 10 of joyTrg is the confirm bit that the selection screens below test. The mask 17408
	/// used on the intro, quit and logo screens is this bit plus bit 14.
	/// </summary>
	public const long _KEY_DIR_SELECT = 1024;
	/// <summary>
	/// While positive, paint_sub fills the screen black, counts this down and returns without
	/// drawing anything else. The same black fill is repeated after the phase switch when a phase
	/// sets it during the frame.
	/// </summary>
	public int back_draw_cnt;
	/// <summary>
	/// Loading step 8 compares this with 1 and repeats while it holds 1. Phase 12 enters the map
	/// only when this is 0 and coroutine_make_flg is also 0.
	/// </summary>
	public int coroutine_pha;
	/// <summary>
	/// Phase 107 sets this to 8 when it sends the contact request. While it is non-zero, the title
	/// hides its contact button, counts this down by one per frame and clears joyTrg, so no title
	/// key acts during those frames.
	/// </summary>
	public int otoiawase_wait;
	// Text colours (0xRRGGBB) by number: 0 plain, 1-9 script colours, 10 gold, 11-14 item groups (10 +
	// group, one less above 3), 15 a voiced line.
	public static int[] col_tbl = {
		0xffffff, 0xffff00, 0xff8080, 0x80c0ff, 0x80ff80, 0xffc040, 0xc080ff, 0x808080, 0x000000, 0xff4040,
		0xffe060, 0xffffff, 0x80c0ff, 0x80ff80, 0xffc080, 0xffd0ff };
	// Loading steps of get_res_mode 1 (start-up: fonts) and 2 (map load: wait for the loader); 4 ends.
	public int[][] get_res_mode_tbl = { new int[] { 1, 2, 3, 7, 9, 4 }, new int[] { 1, 2, 8, 7, 9, 4 } };
	// Per town: the two bits (from 0) of scr_hensu[312] that a visit sets (-1 none); 16 the start village,
	// whose bit 12 (the bit 13 a new game sets, game_data_init; its gate's warp sets it too) lists it.
	public int[][] map_bit_tbl = { null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null,
		new int[] { 12, -1 } };
	// Per world, the towns of its town jump list: world 0 the start village.
	public int[][] mini_map_town_point = { new int[] { 16 } };
	// The images of each scroll (0 the prologue): {set1 image, start, length, x, y, 0 full screen / 1 own size};
	// the prologue shows none.
	public static int[][][] prologue_img_tbl = { new int[][] { } };
	// Per map name: {map, x, y, map name} an escape leads to, 9999 for the ex table, or -1 where escape is barred.
	public static short[][] map_escape_tbl = { new short[] { -1 }, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null,
		new short[] { -1 }, new short[] { 17, 17, 7, 17 }, null, null, null, null, null, null, null, null, null, null, new short[] { -1 }, null, null, null, null, new short[] { 0, 21, 12, 0 } };
	/// <summary>
	/// Copied from sys_save[101] each time boot step 2 or title phase 6 runs.
	/// </summary>
	public static bool icade_active;
	/// <summary>
	/// Stamped with Unity's realtimeSinceStartup when phase 6 sets up the title menu.
	/// </summary>
	public static float movie_loop_cnt;
	/// <summary>
	/// Set to 1 by the title setup in phase 5.
	/// </summary>
	public static int back_enable_flg;
	/// <summary>
	/// Values set here: 3 before a download, 4 before a version check, and 1 at the map load of
	/// phase 11. Phase 12 enters the map only once it reads 0.
	/// </summary>
	public static int coroutine_make_flg;
	/// <summary>
	/// Holds a request made while a fade runs. When gamMod 33's fade ends, the request is copied
	/// into coroutine_make_flg and this is reset to -1, the "nothing pending" value that phase 60
	/// starts with.
	/// </summary>
	public static int coroutine_make_flg_req;
	/// <summary>
	/// Cleared by the title setup. While non-zero, the title ignores its menu keys and its contact
	/// and manual buttons.
	/// </summary>
	public static int daily_bonus_flg;
	/// <summary>
	/// Cleared together with the other download counters when gamMod 22 starts.
	/// </summary>
	public static int data_download_hash_chk_flg;
	/// <summary>
	/// Position in data_download_tbl of the file being verified (gamMod 32) or fetched (gamMod 28).
	/// gamMod 32 shows it plus 1 as the "n" of "n/total".
	/// </summary>
	public static int data_download_idx;
	/// <summary>
	/// Number of files queued in data_download_tbl. gamMod 25 adds one for each file whose hash
	/// check fails; gamMod 26 adds one for every file.
	/// </summary>
	public static int data_download_max;
	/// <summary>
	/// Counts hundredths of files done: each finished file or part adds 100. The progress bars draw
	/// (progress + progress_add) out of total * 100.
	/// </summary>
	public static int data_download_progress;
	/// <summary>
	/// Failures of the current file in a row. It returns to 0 on each success; the fourth failure
	/// in a row (count 4, above 3) leads to the error screen, gamMod 30.
	/// </summary>
	public static int data_download_retry_cnt;
	/// <summary>
	/// Size in MB printed on the first-download prompt; phase 60 sets it.
	/// </summary>
	public static int dl_all_size;
	/// <summary>
	/// Cleared at the top of each field frame (phase 13) and read at its end. If it is still 0,
	/// with no key direction and no icade move key held, cock_half_wait climbs.
	/// </summary>
	public static int player_move_flg;
	/// <summary>
	/// Selects where the external data lives: 1 reads and writes under sdcard_path, 0 under
	/// mem_path.
	/// </summary>
	public static int storage_mode;
	/// <summary>
	/// Per file, the position in data_download_sub_tbl of the next part to fetch. Once it reaches
	/// data_download_sub_max, gamMod 28 checks the joined whole file instead.
	/// </summary>
	public static int[] data_download_sub_idx = new int[100];
	/// <summary>
	/// Per file, the number of part numbers listed in data_download_sub_tbl. The arrays' size of
	/// 100 bounds both the file count and the number of parts per file.
	/// </summary>
	public static int[] data_download_sub_max = new int[100];
	// Frames each start-up logo shows, and the phase after it (5 = title).
	public static int[] logo_cnt_tim = { 90 };
	/// <summary>
	/// Phase 4 reads the entry at logo_idx and then advances logo_idx. Only the value 5 runs the
	/// save-counter and analytics step before the title.
	/// </summary>
	public static int[] logo_pha_chg = { 5 };
	/// <summary>
	/// Used with map_escape_ex_tbl by escape rows marked 9999. Rows ex_top to ex_top + count - 1
	/// are searched, and a row matches when this table's value plus 1 equals scr_hensu[268].
	/// </summary>
	public static int[] map_escape_ex_idx_tbl;
	// The external data set: parts of each file "dataNN" (1 = not split), and each file's extension.
	public static int[] sub_download_file_tbl = { 1 };
	// Per town, the world map cell a town jump moves the airship to: 16 the start village, the land east of
	// its gate.
	public static int[][] air_ship_jump_pos_tbl = { null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null,
		new int[] { 12, 11 } };
	// Per town, the world map cell a town jump lands on: 16 the start village, below its gate.
	public static int[][] map_jump_pos_tbl = { null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null,
		new int[] { 11, 12 } };
	// Per town, the world map cell a town jump moves a parked ship to: 16 the start village, the sea's west
	// end below its gate.
	public static int[][] ship_jump_pos_tbl = { null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null,
		new int[] { 12, 15 } };
	// Per move direction, the spots probed when a move off the world map is blocked ({x, y, direction}
	// rows; {-1, -1} ends): only the next step ahead, so a blocked move never slides aside.
	public static int[][][] nuru_chk_tbl_base = {
		new int[][] { new int[] { 15, 0, 0 }, new int[] { 15, 0, 0 }, new int[] { 15, 0, 0 }, new int[] { -1, -1, 0 } },
		new int[][] { new int[] { 0, -15, 1 }, new int[] { 0, -15, 1 }, new int[] { 0, -15, 1 }, new int[] { -1, -1, 0 } },
		new int[][] { new int[] { -15, 0, 2 }, new int[] { -15, 0, 2 }, new int[] { -15, 0, 2 }, new int[] { -1, -1, 0 } },
		new int[][] { new int[] { 0, 15, 3 }, new int[] { 0, 15, 3 }, new int[] { 0, 15, 3 }, new int[] { -1, -1, 0 } },
		new int[][] { new int[] { 15, -15, 4 }, new int[] { 15, -15, 4 }, new int[] { 15, -15, 4 }, new int[] { -1, -1, 0 } },
		new int[][] { new int[] { -15, -15, 5 }, new int[] { -15, -15, 5 }, new int[] { -15, -15, 5 }, new int[] { -1, -1, 0 } },
		new int[][] { new int[] { -15, 15, 6 }, new int[] { -15, 15, 6 }, new int[] { -15, 15, 6 }, new int[] { -1, -1, 0 } },
		new int[][] { new int[] { 15, 15, 7 }, new int[] { 15, 15, 7 }, new int[] { 15, 15, 7 }, new int[] { -1, -1, 0 } } };
	// The same on the world maps, where a step is 10 pixels (cel_move_cnt 6).
	public static int[][][] nuru_chk_tbl_world = {
		new int[][] { new int[] { 10, 0, 0 }, new int[] { 10, 0, 0 }, new int[] { 10, 0, 0 }, new int[] { -1, -1, 0 } },
		new int[][] { new int[] { 0, -10, 1 }, new int[] { 0, -10, 1 }, new int[] { 0, -10, 1 }, new int[] { -1, -1, 0 } },
		new int[][] { new int[] { -10, 0, 2 }, new int[] { -10, 0, 2 }, new int[] { -10, 0, 2 }, new int[] { -1, -1, 0 } },
		new int[][] { new int[] { 0, 10, 3 }, new int[] { 0, 10, 3 }, new int[] { 0, 10, 3 }, new int[] { -1, -1, 0 } },
		new int[][] { new int[] { 10, -10, 4 }, new int[] { 10, -10, 4 }, new int[] { 10, -10, 4 }, new int[] { -1, -1, 0 } },
		new int[][] { new int[] { -10, -10, 5 }, new int[] { -10, -10, 5 }, new int[] { -10, -10, 5 }, new int[] { -1, -1, 0 } },
		new int[][] { new int[] { -10, 10, 6 }, new int[] { -10, 10, 6 }, new int[] { -10, 10, 6 }, new int[] { -1, -1, 0 } },
		new int[][] { new int[] { 10, 10, 7 }, new int[] { 10, 10, 7 }, new int[] { 10, 10, 7 }, new int[] { -1, -1, 0 } } };
	/// <summary>
	/// Quick-save state for the title: -1 means unchecked; the first phase 7 frame sets it to 0 or
	/// 1 from quick_save_chk. At 0, Continue is drawn greyed and its key does nothing.
	/// </summary>
	public static long game_q_save_data;
	/// <summary>
	/// Part numbers per file: row k lists, from column 0, the parts of split file k that are still
	/// to be fetched.
	/// </summary>
	public static short[,] data_download_sub_tbl = new short[100, 100];
	/// <summary>
	/// File numbers to fetch, in order, at indices 0 to data_download_max - 1.
	/// </summary>
	public static short[] data_download_tbl = new short[100];
	/// <summary>
	/// Passed to image_ptn_set_name_png, together with 337, when phase 5 loads title image 1.
	/// </summary>
	public static short[] title_new_ptn;
	/// <summary>
	/// Rows are {map, x, y, map name}. x and y are cells, multiplied by 60 to get pixels. A map
	/// name below 0 leaves scr_hensu[260] unchanged.
	/// </summary>
	public static short[][] map_escape_ex_tbl;
	/// <summary>
	/// Drawn under the analytics question. Its measured width sizes both the tap key 24 around it
	/// and the underline, and a tap opens it with Application.OpenURL.
	/// </summary>
	public static string analytics_privacy_url = "https://example.com/privacy/";
	/// <summary>
	/// English counterpart, read whenever japan is false; nothing in this method fills it.
	/// </summary>
	public static string e_analytics_privacy_url;
	/// <summary>
	/// Base folder in internal storage. File names are appended to it with no separator added, so
	/// it needs its own trailing separator.
	/// </summary>
	public static string mem_path;
	/// <summary>
	/// Base folder on external storage, appended to in the same way. It may be null, in which case
	/// gamMod 23 skips the card. gamMod 23 fills it from Binding.sdcard_path when no data is found
	/// anywhere and the card can be read.
	/// </summary>
	public static string sdcard_path;
	/// <summary>
	/// "Ver:" followed by Binding's version string. Phase 2 sets it and phase 4 sends it to
	/// analytics when the title opens.
	/// </summary>
	public static string ver_str;
	/// <summary>
	/// Drawn centred, 36 px apart, from text_y. The URL goes on row 5, so at most five lines fit
	/// above it; with these four lines, one row stays blank.
	/// </summary>
	public static string[] analytics_qes_msg_str = {
		"アプリの改善のため、利用状況の情報を",
		"匿名で送信してもよろしいですか？",
		"個人を特定する情報は送信されません。",
		"この設定はオプションで変更できます。"
	};
	/// <summary>
	/// Answer 0 stores 0 in sys_save[KEY_DIR_SHARP]; answer 1 stores 1.
	/// </summary>
	public static string[] analytics_qes_str = { "送信しない", "送信する" };
	// The answers of the game over screen's confirmation (the first goes ahead).
	public static string[] ask_str2 = { "はい", "いいえ" };
	/// <summary>
	/// One extension per entry of sub_download_file_tbl, used only for whole files; split parts and
	/// hash files always end in .bin. With "bin", file 0 is "data00.bin" and its hash is
	/// "data00_hs.bin".
	/// </summary>
	public static string[] download_file_ext_tbl = { "bin" };
	/// <summary>
	/// The e_ tables hold the English texts used whenever japan is false; this method only reads
	/// them.
	/// </summary>
	public static string[] e_analytics_qes_msg_str;
	public static string[] e_analytics_qes_str;
	public static string[] e_ask_str2;
	public static string[] e_prologue_str;
	public static string[] e_res_down_str;
	public static string[] e_res_redown_str;
	public static string[] e_shokai_msg_str;
	// The prologue's lines, scrolled up from below.
	public static string[] prologue_str = {
		"遠い昔、世界は光に守られていた。",
		"だが、その光は少しずつ弱まっている。",
		"小さな村に住む若者は、",
		"まだ何も知らずにいた……。"
	};
	/// <summary>
	/// Choices of gamMod 24. Choice 0 deletes the internal copy and keeps the external one
	/// (storage_mode 1). Choice 1 deletes the external copy. The last choice deletes nothing and
	/// uses the internal copy.
	/// </summary>
	public static string[] res_del_str = { "本体のデータを削除する", "外部ストレージのデータを削除する", "キャンセル" };
	/// <summary>
	/// gamMod 26 shows this from index two_sel. When a card can be read, all three entries show;
	/// otherwise only entries 1 and 2 show, so the first button then means internal storage.
	/// </summary>
	public static string[] res_down_str = { "外部ストレージに保存する", "本体に保存する", "キャンセル" };
	/// <summary>
	/// Choices of gamMod 27: 0 re-downloads the queued files; 1 quits through gamMod 29.
	/// </summary>
	public static string[] res_redown_str = { "再ダウンロードする", "キャンセル" };
	/// <summary>
	/// Phase 79 draws entry 0 in yellow at y 186, and each later entry i at 154 + i * 36 in white
	/// (red from entry 10 on). Entry 1 therefore sits at y 190.
	/// </summary>
	public static string[] shokai_msg_str = {
		"はじめに",
		"このアプリでは、最初に追加データを",
		"ダウンロードします。",
		"画面をタッチして進んでください。"
	};
	// The ending's lines, scrolled up like the prologue's: {col_tbl index, text}. The scroll reads
	// both languages' tables for its bounds.
	public static string[][] e_prologue2_str = {
		new string[] { "0", "The light that guarded the world" },
		new string[] { "0", "shines again." },
		new string[] { "0", "The young man's journey has ended," },
		new string[] { "0", "and another is about to begin." }
	};
	/// <summary>
	/// Japanese counterpart with the same {colour, text} layout. Phase 43 runs int.Parse on element
	/// 0 every frame, so it must hold a number that is a valid col_tbl index.
	/// </summary>
	public static string[][] prologue2_str = {
		new string[] { "0", "世界を守る光は、" },
		new string[] { "0", "ふたたび輝きをとりもどした。" },
		new string[] { "0", "若者の旅はここで終わり、" },
		new string[] { "0", "また新しい旅が始まろうとしている。" }
	};
	/// <summary>
	/// English soft-key labels, indexed the same way as sftKeyTbl.
	/// </summary>
	public string[] e_sftKeyTbl;
	// Soft key labels by number (sftKeyChg); c_menu_return keeps the number of the label shown.
	public string[] sftKeyTbl = {
		"", "", "メニュー", "戻る", "やめる", "速度", "作戦", "戻る", "", "終了", "", "", "", "",
		"", "", "地図", "スキップ", "次へ", "", "戻る", "閉じる", "", "", "", "", "", "",
		"", "", "売買", "戻る", "", "", "", "", "", "", "", "", "", "履歴",
	};
	/// <summary>
	/// Entry point for each frame. It hands the whole frame either to the end dialog or to
	/// paint_sub, never to both.
	/// </summary>
	private void paint(gameSystem.GameLib app){
		// The Back key's quit / back-to-title dialog (game_end_flg 1) takes the frame until it
		// closes (4).
		if(app.game_end_flg == 1){
			app.game_end_flg = 2;
		}
		// Values 2 and 3, and any value above 4, keep the dialog drawn. Values 0 and 4 let the
		// game draw its own frame.
		if(app.game_end_flg >= 2 && app.game_end_flg != 4){
			this.draw_end_dialog(app);
			return;
		}
		this.paint_sub(app);
	}
	/// <summary>
	/// Runs one frame: a series of early exits (the first call, forced blank frames,
	/// game_center_ctrl, an open dialog, a loading sequence) each returns before sysTim advances.
	/// Otherwise the timers tick, the gamPha switch draws and steps the current screen, and the
	/// soft-key labels requested during the frame are applied at the end.
	/// </summary>
	private void paint_sub(gameSystem.GameLib app){
		// msg_show_flg counts down by one per frame; once it is 0, msg_skip_wait is held at 5
		// every frame.
		if(this.msg_show_flg > 0){
			this.msg_show_flg --;
		}else{
			this.msg_skip_wait = 5;
		}
		// The first call only sets init_flg and draws nothing.
		if(app.init_flg == 0){
			app.init_flg = 1;
			return;
		}
		if(this.back_draw_cnt > 0){
			this.__setColor(app,0);
			this._fillRect(0,0,960,640);
			this.back_draw_cnt --;
			return;
		}
		// A non-zero result means game_center_ctrl handled the frame, so key processing is skipped
		// as well.
		if(this.game_center_ctrl(app) != 0){
			return;
		}
		// Each frame starts from font size 24. Screens that draw at 18, 30 or 32 set it back to 24
		// afterwards.
		this.setFont(0,24);
		this.key_proc(app);
		if(app.keep_data_chk_start != 0){
			this.chr_soubi_keep(app);
		}
		this.zoom_normal_flg = 0;
		// An open dialog takes the whole frame. The closing trigger (mask 33792, bits 10 and 15)
		// also ends the frame here, so the screen underneath resumes on the next frame.
		if(app.dialogFlg != 0){
			this.dialog(app,"rewrite");
			// Closing clears the dialog's texts and flags, sets joy_wait to 5 and requests a map
			// redraw before the screen underneath resumes.
			if((app.joyTrg & 33792) != 0){
				if(app.gamPha == 13 || app.gamPha == 10){
					app.not_flip_cnt = 2;
				}
				app.diaSubStr = string.Empty;
				int i = 0;
				while(i < 2){
					app.dia_sub_str[i] = string.Empty;
					i ++;
				}
				app.dia_sub_str_col_num = 0;
				app.map_rewrite_flg = 1;
				app.dialogFlg = 0;
				app.dialog_disp_flg = 0;
				app.joy_wait = 5;
				// sysTim advances only below this block, so frames spent in the dialog never add
				// to it; here it takes the value of diaTim.
				app.sysTim = app.diaTim;
				// Bit 524288 of mnuFlg. Copying sftKeyNum into sftKeyChg and zeroing sftKeyNum
				// makes the label step at the end of a later frame rewrite label 0, unless it was
				// 0. Label 1 gets 21 with sftKeyNum2 already at 21, so it is not rewritten. The
				// party selection over player_max is rebuilt.
				if((app.mnuFlg & 524288) != 0){
					app.sftKeyChg = app.sftKeyNum;
					app.sftKeyNum = 0;
					app.sftKeyChg2 = 21;
					app.sftKeyNum2 = 21;
					this.sel_ctrl_init(app,2,app.selUse,app.player_max);
					this.drag_ctrl_wait_set(0,5);
				}else{
					// The same forced rewrite is applied to both soft keys; each is redrawn unless
					// its number was 0.
					app.sftKeyChg = app.sftKeyNum;
					app.sftKeyNum = 0;
					app.sftKeyChg2 = app.sftKeyNum2;
					app.sftKeyNum2 = 0;
					this.drag_ctrl_wait_set(0,5);
					// If the dialog closed while an item or skill was in use, this checks whether
					// the use can continue and, if so, rebuilds the target selection.
					if(app.item_use_mode != 0){
						this.snd_req_sub(app,13,1);
						int item_ok = 0;
						// Modes 1, 2 and 7 continue while at least one of use_item_num is held.
						// Mode 2 allows a single target; the other modes allow player_max targets.
						if(app.item_use_mode == 1 || app.item_use_mode == 2 || app.item_use_mode == 7){
							if(this.get_have_item_num(app,app.use_item_num,0) != 0){
								item_ok = 1;
								if(app.item_use_mode == 2){
									this.sel_ctrl_init(app,0,app.selUse,1);
								}else{
									this.sel_ctrl_init(app,0,app.selUse,app.player_max);
								}
							}
						}else if(app.item_use_mode == 5 || app.item_use_mode == 6){
							// Modes 5 and 6 continue without reselection if the shown character's
							// parameter 6 is 0 or less, or if any bit of 263168 is set at
							// scr_hensu[864 + chr]. Otherwise the value at scr_hensu[410 +
							// use_item_chr] must be at least the cost from ace_shouhi_sp_get.
							if(this.chr_para_get(app,app.scr_hensu[269 + app.show_chr],6) <= 0 || (app.scr_hensu[864 + app.scr_hensu[269 + app.show_chr]] & 263168) != 0){
								item_ok = 1;
							}else{
								if(app.scr_hensu[410 + app.use_item_chr] >= this.ace_shouhi_sp_get(app,this.btl_narabi_idx_get(app,app.use_item_chr),this.skill_data_tbl[app.use_item_num][0],app.use_item_num)){
									item_ok = 1;
									if(app.item_use_mode == 6){
										this.sel_ctrl_init(app,0,app.selUse,1);
									}else{
										this.sel_ctrl_init(app,0,app.selUse,app.player_max);
									}
								}
							}
						}
						// When the use cannot continue, all item-use state is cleared. -8321 is
						// ~8320, so only bits 8192 and 128 of mnuFlg are dropped.
						if(item_ok == 0){
							app.mnuFlg &= -8321;
							app.use_item_num = -1;
							app.use_item_chr = -1;
							app.item_use_mode = 0;
							app.use_item_wait_cnt = 0;
							// If the item list is now empty, selSys returns to 0.
							if(app.have_item_list_max <= 0){
								app.selSys = 0;
							}
							app.sub_cock_draw_cancel_flg = 0;
						}
					}
				}
			}
			return;
		}
		// A loading sequence takes the frame. get_res_mode selects a row of get_res_mode_tbl (1
		// selects row 0), and get_res_mode_idx walks that row one step per frame. sysTim stays
		// still while curTim counts the frames.
		if(app.get_res_mode != 0){
			this.shared_data.sys_window_flg = 32;
			// Most steps only set the gauge length (0, 90, 180, 270, 360). Step 3 also needs
			// check_free_size(409600) to pass, and it loads two font sets.
			switch(get_res_mode_tbl[app.get_res_mode - 1][app.get_res_mode_idx]){
				case 1:
					app.curTim = app.sysTim;
					app.draw_gage_len = 0;
					break;
				case 2:
					app.draw_gage_len = 90;
					break;
				case 3:
					// On failure, err_code 2 is set and the index is not advanced, so the step
					// runs again on the next frame.
					if(this.check_free_size(app,409600) == 0){
						this.shared_data.err_code = 2;
						return;
					}
					this.char_font_set(app,1);
					this.char_font_set(app,2);
					app.datIni = 1;
					app.draw_gage_len = 180;
					break;
				case 7:
					app.draw_gage_len = 270;
					break;
				case 9:
					app.draw_gage_len = 360;
					break;
				case 8:
					// While coroutine_pha is 1, step 8 cancels its own advance, so the sequence
					// waits on it.
					if(coroutine_pha == 1){
						app.get_res_mode_idx -= 1;
					}
					break;
			}
			// The index stops on the 4 entry, so the end check below runs every frame until it
			// passes.
			if(get_res_mode_tbl[app.get_res_mode - 1][app.get_res_mode_idx] != 4){
				app.get_res_mode_idx += 1;
			}
			// Only mode 2 paints the screen: white when scr_flg[101] is 2, black otherwise. The
			// loading graphic appears only when scr_flg[101] is 0 and either scr_hensu[2887] is 0
			// or continue_flg is set.
			if(app.get_res_mode != 1){
				if(app.scr_flg[101] == 2){
					this.__setColor(app,16777215);
				}else{
					this.__setColor(app,0);
				}
				this._fillRect(0,0,960,640);
				if(app.scr_flg[101] == 0){
					if(app.scr_hensu[2887] == 0 || app.continue_flg != 0){
						this.draw_now_loading(app,app.curTim,this.icade_col_par_get_sub(1,app.curTim));
					}
				}
			}
			// The sequence ends once curTim % 8 equals sysTim % 8. With sysTim 100 and curTim 105
			// on the first frame at step 4, it ends at curTim 108 and sysTim takes 108. The &= -33
			// (that is, ~32) clears the bit 32 set on entry.
			if(get_res_mode_tbl[app.get_res_mode - 1][app.get_res_mode_idx] == 4 && app.sysTim % 8 == app.curTim % 8){
				app.get_res_mode = 0;
				app.get_res_mode_idx = 0;
				this.shared_data.sys_window_flg &= -33;
				app.sysTim = app.curTim;
			}
			app.curTim ++;
			return;
		}
		// curTim and curTim2 are 0-2 counters derived from sysTim: curTim changes every 2 frames,
		// curTim2 every 4. sysTim 10 gives curTim 5 % 3 = 2 and curTim2 2 % 3 = 2.
		app.sysTim ++;
		app.curTim = app.sysTim / 2 % 3;
		app.curTim2 = app.sysTim / 4 % 3;
		app.key_pad_chg_draw = 0;
		// While pad_chg_wait counts down, the touch positions and the next walk target are cleared
		// each frame.
		if(app.pad_chg_wait != 0){
			this.touch_pos_clr();
			this.ply_next_pos_init(app);
			app.pad_chg_wait --;
		}
		if(this.twitter_req_stat != 0){
			this.twitter_ctrl(app);
		}
		// gamPha selects the screen. Set-up phases jump into their per-frame phase with goto case,
		// so the set-up and the first drawn frame happen in one call.
		switch(app.gamPha){
			case 0:
				this._setSoftLabel(app,0,string.Empty);
				app.sftKeyChg = -1;
				app.sftKeyNum = 0;
				this._setSoftLabel(app,1,string.Empty);
				app.sftKeyChg2 = -1;
				app.sftKeyNum2 = 0;
				this.__setColor(app,0);
				this._fillRect(0,0,960,640);
				this.__setColor(app,16777215);
				switch(app.gamMod){
					case 0:
						// Boot runs gamMod 0, then 20, then 3, then 1 (only when sys_save[0] is
						// 0), then 2, one step per frame.
						this.shared_data.sys_window_flg = 2;
						// err_code 1 is set only when no error is pending and file_free_size
						// returns 0.
						if(this.shared_data.err_code == 0 && this.file_free_size(app) == 0){
							this.shared_data.err_code = 1;
							return;
						}
						app.gamMod = 20;
						break;
					case 20:
						this._initRecordStore(app);
						if(this.shared_data.err_code != 0){
							return;
						}
						app.gamMod = 3;
						break;
					case 3:
						// The saved index is first read into any_buff. A zero first byte, or
						// gamIniFlg, counts as no save and wipes the script, temporary and
						// purchase variables.
						this.data_idx_load(app,app.any_buff,0,app.sys_save.Length);
						if(app.gamIniFlg || app.any_buff[0] == 0){
							app.gamIniFlg = false;
							int i = 0;
							while(i < 2000){
								app.scr_flg[i] = 0;
								i ++;
							}
							i = 0;
							while(i < 4000){
								app.scr_hensu[i] = 0;
								i ++;
							}
							i = 0;
							// tmp_hensu holds three blocks of 121 entries each.
							while(i < 3){
								int j = 0;
								while(j < 121){
									app.tmp_hensu[i * 121 + j] = 0;
									j ++;
								}
								i ++;
							}
							i = 0;
							while(i < app.kakin_hensu.Length){
								app.kakin_hensu[i] = 0;
								i ++;
							}
							app.gamMod = 1;
							this.snd_vol_chg(app);
						}else{
							this.data_idx_load(app,app.sys_save,0,app.sys_save.Length);
							this.snd_vol_chg(app);
							// Each of the two key positions is a 16-bit little-endian value, at
							// bytes 200-201 and 202-203. For example, bytes 0x2C and 0x01 give
							// 0x012C = 300.
							this.key_pos_chg((app.sys_save[201] & 255) << 8 | (app.sys_save[200] & 255),(app.sys_save[203] & 255) << 8 | (app.sys_save[202] & 255));
							// If sys_save[0] is 0, boot passes through gamMod 1, which sets it to
							// 1 and saves.
							if(app.sys_save[0] == 0){
								app.gamMod = 1;
							}else{
								app.gamMod = 2;
							}
						}
						// Four 32-bit words at bytes 110, 114, 118 and 122. Each is masked to
						// 0..4294967295, so a negative int becomes its unsigned value.
						long seed_x = this.bdat_get(app,app.sys_save,110,4) & 4294967295L;
						long seed_y = this.bdat_get(app,app.sys_save,114,4) & 4294967295L;
						long seed_z = this.bdat_get(app,app.sys_save,118,4) & 4294967295L;
						long seed_w = this.bdat_get(app,app.sys_save,122,4) & 4294967295L;
						// All four at zero means no seed has been stored, as on a first start.
						// The seed then comes from the current millisecond plus 1, a value from
						// 1 to 1000 and never 0. The generator state is written back and saved,
						// so later starts take the stored branch.
						if(seed_x == 0L && seed_y == 0L && seed_z == 0L && seed_w == 0L){
							this.set_seed(app,1,global::System.DateTime.Now.Millisecond + 1);
							this.bdat_set(app,app.sys_save,110,(int)(app.srnd_x[1] & 4294967295L),4);
							this.bdat_set(app,app.sys_save,114,(int)(app.srnd_y[1] & 4294967295L),4);
							this.bdat_set(app,app.sys_save,118,(int)(app.srnd_z[1] & 4294967295L),4);
							this.bdat_set(app,app.sys_save,122,(int)(app.srnd_w[1] & 4294967295L),4);
							this.data_idx_save(app,app.sys_save,0,0,SYS_KEY_BUTTON_ON);
						}else{
							this.set_seed(app,1,seed_x,seed_y,seed_z,seed_w);
						}
						// srnd's stream 0 (battles, encounters, every roll) starts where the stored stream 1
						// stands.
						this.set_seed(app,0,app.srnd_x[1],app.srnd_y[1],app.srnd_z[1],app.srnd_w[1]);
						// Shadows are used only when sys_save[71] is non-zero and shadow_taiou_flg
						// is true. Otherwise the light casts none, and phase 4 attaches a separate
						// "cha/S" model under each character.
						if(app.sys_save[71] == 0 || !app.shadow_taiou_flg){
							app.shadow_use_flg = false;
						}else{
							app.shadow_use_flg = true;
						}
						if(!app.shadow_use_flg){
							app.d_light.shadows = UnityEngine.LightShadows.None;
						}
						app.gage_disp_flg = 1;
						break;
					case 1:
						if(app.sys_save[0] != 1){
							app.sys_save[0] = 1;
							this.data_idx_save(app,app.sys_save,0,0,SYS_KEY_BUTTON_ON);
						}
						app.gamMod = 2;
						break;
					case 2:
						// From the next frame, the loading block above takes the frames until it
						// finishes; the phase chosen here runs after it.
						app.get_res_mode = 1;
						app.get_res_mode_idx = 0;
						app.draw_gage_len = 0;
						// sys_save[KEY_DIR_MOVE] becomes 1 once the analytics question is
						// answered, so only starts before that go through the intro (78) and the
						// question.
						if(app.sys_save[KEY_DIR_MOVE] == 0){
							app.gamPha = 78;
						}else{
							app.gamPha = 60;
						}
						app.gage_disp_flg = 0;
						app.fade_cnt = -1;
						this.shared_data.key_spr_not_draw = 1;
						this.analytics_setting(app);
						if(this.icade_btn_data_init_chk()){
							this.icade_btn_data_init();
						}
						this.icade_joy_data_work_set();
						if(app.sys_save[101] != 0){
							gameSystem.icade_active = true;
						}else{
							gameSystem.icade_active = false;
						}
						this.icade_key_csr_init();
						break;
				}
				break;
			case 78:
				this._setSoftLabel(app,0,string.Empty);
				app.sftKeyChg = -1;
				app.sftKeyNum = 0;
				// The intro counts three seconds of Unity time from this stamp before it accepts a
				// tap.
				app.time_f = UnityEngine.Time.time;
				app.gamPha = 79;
				app.genCnt = 0;
				app.gamIniFlg2 = false;
				goto case 79;
			case 79:
			{
				int win_x = KEY_DIR_ANA_ALL;
				int win_y = 160;
				this.fillRectGradationRGB(win_x,win_y,860,160,16711680,0,100,100,0);
				this.fillRectGradationRGB(win_x,win_y + 160,860,160,0,16711680,100,100,0);
				this.window_draw(app,win_x,win_y,860,320,1,4,100);
				this.__setColor(app,16776960);
				this.setShadowColor(app,0);
				if(gameSystem.japan){
					this.drawString_sub(app,gameSystem.shokai_msg_str[0],480,186,9);
				}else{
					this.drawString_sub(app,gameSystem.e_shokai_msg_str[0],480,186,9);
				}
				int line_max;
				if(gameSystem.japan){
					line_max = gameSystem.shokai_msg_str.Length;
				}else{
					line_max = gameSystem.e_shokai_msg_str.Length;
				}
				int i = 1;
				while(i < line_max){
					this.__setColor(app,16777215);
					if(i >= 10){
						this.__setColor(app,16711680);
					}
					if(gameSystem.japan){
						this.drawString_sub(app,gameSystem.shokai_msg_str[i],480,154 + i * 36,9);
					}else{
						this.drawString_sub(app,gameSystem.e_shokai_msg_str[i],480,154 + i * 36,9);
					}
					i ++;
				}
				// After 3 seconds, a full-screen key 14 and the bobbing arrow appear. A trigger in
				// 17408 sets genCnt to 5, which starts a fade whose black alpha goes 0, 51, 102,
				// 153, 204 over the next frames before phase 110.
				if(UnityEngine.Time.time - app.time_f >= 3f){
					if(app.genCnt == 0){
						this.sys_key_req(14,-this.screen_ofx,-this.screen_ofy,this.screen_width,this.screen_height,1,2);
						// The arrow's y runs from 400 to 404, moving one pixel every 4 frames.
						this.draw_ptn(app,57,850,400 + app.sysTim / 4 % 5);
						if((app.joyTrg & 17408) != 0){
							app.genCnt = 5;
						}
					}else{
						this.fillRectRGB(0,0,960,640,0 | (255 * (5 - app.genCnt) / 5 & 255) << 24,0,1);
						app.genCnt --;
						if(app.genCnt == 0){
							app.gamPha = 110;
						}
					}
				}
				break;
			}
			case 110:
				this._setSoftLabel(app,0,string.Empty);
				app.sftKeyChg = -1;
				app.sftKeyNum = 0;
				app.gamPha = 111;
				// genFlg states on this screen: 1 is the fade-in, 2 waits for the first input, 0
				// is normal choosing, and 3 to 15 are the flash after a decision.
				app.genFlg = 1;
				app.genCnt = 5;
				app.selAsk = 0;
				this.sel_ctrl_init(app,0,app.selAsk,2);
				goto case 111;
			case 111:
			{
				int decided = 0;
				long cur_key = 0L;
				int win_x = -this.screen_ofx;
				int win_y = 0;
				int win_w = this.screen_width;
				int win_h = 640;
				this.fillRectGradationRGB(win_x,win_y,win_w,win_h / 2,16711680,0,100,100,0);
				this.fillRectGradationRGB(win_x,win_y + win_h / 2,win_w,win_h / 2,0,16711680,100,100,0);
				this.window_draw(app,win_x,win_y,win_w,win_h,1,4,100);
				int text_y = KEY_DIR_ANA_ALL;
				int line_h = 36;
				this.__setColor(app,16777215);
				this.setShadowColor(app,0);
				int url_y;
				int url_w;
				if(gameSystem.japan){
					int msg_max = gameSystem.analytics_qes_msg_str.Length;
					for(int i = 0; i < msg_max; i ++){
						this.drawString_sub(app,gameSystem.analytics_qes_msg_str[i],480,text_y + i * line_h,9);
					}
					url_y = text_y + 5 * line_h;
					int pad_x = 10;
					int pad_y = 4;
					// The URL's drawn width sizes a tap key that extends 10 px on each side and
					// starts 4 px above the text, centred on the 960-wide screen. A 400 px URL
					// gives a 420 px key at x 270.
					url_w = this.get_str_width(gameSystem.analytics_privacy_url);
					int key_w = url_w + pad_x * 2;
					int key_h = line_h;
					int key_x = (960 - key_w) / 2;
					int key_y = url_y - pad_y;
					this.sys_key_req(24,key_x,key_y,key_w,key_h,1,2);
					this.__setColor(app,65535);
					this.drawString_sub(app,gameSystem.analytics_privacy_url,480,url_y,9);
				}else{
					int msg_max = gameSystem.e_analytics_qes_msg_str.Length;
					for(int i = 0; i < msg_max; i ++){
						this.drawString_sub(app,gameSystem.e_analytics_qes_msg_str[i],480,text_y + i * line_h,9);
					}
					url_y = text_y + 5 * line_h;
					int pad_x = 10;
					int pad_y = 4;
					url_w = this.get_str_width(gameSystem.e_analytics_privacy_url);
					int key_w = url_w + pad_x * 2;
					int key_h = line_h;
					int key_x = (960 - key_w) / 2;
					int key_y = url_y - pad_y;
					this.sys_key_req(24,key_x,key_y,key_w,key_h,1,2);
					this.__setColor(app,65535);
					this.drawString_sub(app,gameSystem.e_analytics_privacy_url,480,url_y,9);
				}
				int line_w = url_w;
				int line_ht = 2;
				int line_gap = 4;
				int line_x = (960 - line_w) / 2;
				// The underline is as wide as the URL and sits 4 px below the text height.
				int line_y = url_y + this.str_getHeight() + line_gap;
				this._fillRect(line_x,line_y,line_w,line_ht);
				for(int k = 0; k < app.selMax; k ++){
					int win_flg = 8;
					int win_flg2 = 0;
					this.__setColor(app,16777215);
					// The chosen button is highlighted only in state 0 or state 3 and above. Bit
					// 1048576 is added during the flash after a decision.
					if(k == app.selAsk){
						if(app.genFlg == 0 || app.genFlg >= 3){
							win_flg = 16392;
							if(app.genFlg >= 3){
								win_flg |= 1048576;
							}
							this.__setColor(app,16776960);
						}
					}
					// Touch keys 14 + k are attached only while no fade runs; otherwise cur_key
					// stays 0.
					if(app.genCnt == 0){
						cur_key = 14L + k;
					}
					int btn_w = 684;
					int btn_h = 60;
					int btn_x = (960 - btn_w) / 2;
					int btn_y = 460 + k * (btn_h + 20);
					this.draw_win_cur_area(app,btn_x,btn_y,btn_w,btn_h,win_flg,win_flg2,100,cur_key);
					if(gameSystem.japan){
						this.drawString_sub(app,gameSystem.analytics_qes_str[k],btn_x + btn_w / 2,btn_y + btn_h / 2 - 10,9);
					}else{
						this.drawString_sub(app,gameSystem.e_analytics_qes_str[k],btn_x + btn_w / 2,btn_y + btn_h / 2 - 10,9);
					}
				}
				if(app.genCnt == 0){
					// A tap on either button (mask 49152, keys 14 and 15) counts only when no bit
					// of 1225 is set in joyCnt. Tapping the chosen button decides, and tapping the
					// other one moves the choice. In state 2 the move also decides, so any tap
					// there decides.
					if((app.joyCnt & 1225L) == 0L && (app.joyTrg & 49152L) != 0L){
						int old_sel = app.selAsk;
						app.selAsk = this.get_sc_key_idx(app.joyTrg & 49152L);
						if(old_sel == app.selAsk){
							decided = 1;
						}else{
							this.snd_req_sub(app,12,1);
							this.sel_ctrl_init(app,0,app.selAsk,app.selMax);
							if(app.genFlg == 2){
								decided = 1;
							}
						}
					}
					// The confirm bit decides only in state 0, that is, after the first input.
					if((app.joyTrg & _KEY_DIR_SELECT) != 0 && app.genFlg == 0){
						decided = 1;
					}
					if(decided != 0){
						this.snd_req_sub(app,13,1);
						// Saving the answer together with KEY_DIR_MOVE = 1 makes phase 0 skip this
						// screen from then on. analytics_setting applies the answer at once.
						if(app.selAsk == 0){
							app.sys_save[KEY_DIR_SHARP] = 0;
						}else{
							app.sys_save[KEY_DIR_SHARP] = 1;
						}
						app.sys_save[KEY_DIR_MOVE] = 1;
						this.data_idx_save(app,app.sys_save,0,0,SYS_KEY_BUTTON_ON);
						// After a decision, genFlg climbs from 3 to 16 (13 flash frames) and
						// resets to 0. With genCnt still at 5, the fade-out branch then runs for 5
						// frames and moves to phase 60.
						app.genCnt = 5;
						this.analytics_setting(app);
						app.genFlg = 3;
					}else{
						// 16777216 is 1 << 24, the key 24 placed over the URL. A tap opens the URL
						// for the language shown.
						if((app.joyTrg & 16777216) != 0){
							if(gameSystem.japan){
								UnityEngine.Application.OpenURL(gameSystem.analytics_privacy_url);
							}else{
								UnityEngine.Application.OpenURL(gameSystem.e_analytics_privacy_url);
							}
						}else{
							// In state 2, bits 1 and 8 of joyTrg pick answer 0 or 1 and switch to
							// state 0.
							if(app.genFlg == 2){
								if((app.joyTrg & 1L) != 0){
									app.selAsk = 0;
									app.genFlg = 0;
								}else{
									if((app.joyTrg & 8L) != 0){
										app.selAsk = 1;
										app.genFlg = 0;
									}
								}
								if(app.genFlg == 0){
									this.snd_req_sub(app,12,1);
									this.sel_ctrl_init(app,0,app.selAsk,2);
								}
							}else{
								if(app.genFlg == 0){
									app.selAsk = this.sel_ctrl(app);
								}
							}
						}
					}
				}else{
					if(app.genFlg == 1){
						// During the fade-in, the black cover's alpha goes 255, 204, 153, 102, 51,
						// and then the state becomes 2.
						this.fillRectRGB(0,0,960,640,0 | (255 * app.genCnt / 5 & 255) << 24,0,1);
						app.genCnt --;
						if(app.genCnt == 0){
							app.genFlg = 2;
						}
					}else{
						if(app.genFlg >= 3){
							app.genFlg ++;
							if(app.genFlg >= 16){
								app.genFlg = 0;
							}
						}else{
							this.fillRectRGB(0,0,960,640,0 | (255 * (5 - app.genCnt) / 5 & 255) << 24,0,1);
							app.genCnt --;
							if(app.genCnt == 0){
								app.gamPha = 60;
							}
						}
					}
				}
				break;
			}
			case 60:
				// Entering the data screen starts the plugin, sets the base name "data" and uses
				// gamMod 22 to reset the counters. The -1 marks that no request is parked.
				app.gamMod = 22;
				app.gamPha = 61;
				Binding.exe_plugin_init();
				gameSystem.dl_fname = "data";
				gameSystem.dl_all_size = KEY_DIR_ANA_ALL2;
				app.fade_cnt = 0;
				gameSystem.coroutine_make_flg_req = -1;
				goto case 61;
			case 61:
			{
				int decided = 0;
				int fade_draw = 0;
				this.__setColor(app,0);
				this._fillRect(0,0,960,640);
				// gamMod drives the external-data check. 22 resets; 23 looks for files; it then
				// goes to 24, 26, or 32/25; 25 verifies; 27 prompts; 28 downloads; 31 reports
				// completion. 29 and 30 quit. 33 is a 5-frame fade into gamModNext.
				switch(app.gamMod){
					// The fade darkens over 5 frames. fade_cnt is left at 5 for the next mode to
					// read; gamMod 25 then skips a second fade.
					case 33:
						fade_draw = 1;
						app.fade_cnt ++;
						if(app.fade_cnt >= 5){
							// A gamModNext of 34 sends the game to phase 2 instead of another
							// mode.
							if(app.gamModNext == 34){
								app.gamPha = 2;
							}else{
								app.gamMod = app.gamModNext;
								if(gameSystem.coroutine_make_flg_req >= 0){
									gameSystem.coroutine_make_flg = gameSystem.coroutine_make_flg_req;
									gameSystem.coroutine_make_flg_req = -1;
								}
							}
							fade_draw = 0;
						}
						break;
					case 22:
					{
						fade_draw = 1;
						gameSystem.data_download_idx = 0;
						gameSystem.data_download_max = 0;
						gameSystem.data_download_retry_cnt = 0;
						gameSystem.data_download_progress = 0;
						gameSystem.data_download_progress_add = 0;
						gameSystem.data_download_hash_chk_flg = 0;
						for(int l = 0; l < gameSystem.sub_download_file_tbl.Length; l ++){
							gameSystem.data_download_tbl[l] = 0;
						}
						app.gamMod = 23;
						break;
					}
					case 23:
					{
						fade_draw = 1;
						int found = 0;
						// found gathers bit 1 for a copy on the card and bit 2 for one in internal
						// storage, across all files. The scan stops as soon as both are seen.
						for(int k = 0; k < gameSystem.sub_download_file_tbl.Length; k ++){
							// The file number is padded to two digits: file 0 with "bin" gives
							// "data00.bin", and its hash file is "data00_hs.bin".
							string path = string.Format("{0}{1, 2:d2}.{2}","data",k,gameSystem.download_file_ext_tbl[k]);
							string path2 = string.Format("{0}{1, 2:d2}_hs.bin","data",k);
							if(gameSystem.sdcard_path != null){
								if(global::System.IO.File.Exists(gameSystem.sdcard_path + path) || global::System.IO.File.Exists(gameSystem.sdcard_path + path2)){
									found |= 1;
								}
							}
							if(global::System.IO.File.Exists(gameSystem.mem_path + path) || global::System.IO.File.Exists(gameSystem.mem_path + path2)){
								found |= 2;
							}
							// Split files are also looked for part by part, named like
							// "X03data00.bin" for part 3 of file 0, while the two locations are
							// not both known.
							if(gameSystem.sub_download_file_tbl[k] > 1 && found != 3){
								for(int j = 0; j < gameSystem.sub_download_file_tbl[k]; j ++){
									path = string.Format("X{0, 2:d2}{1}{2, 2:d2}.bin",j,"data",k);
									path2 = string.Format("X{0, 2:d2}{1}{2, 2:d2}_hs.bin",j,"data",k);
									if(gameSystem.sdcard_path != null){
										if(global::System.IO.File.Exists(gameSystem.sdcard_path + path) || global::System.IO.File.Exists(gameSystem.sdcard_path + path2)){
											found |= 1;
										}
									}
									if(global::System.IO.File.Exists(gameSystem.mem_path + path) || global::System.IO.File.Exists(gameSystem.mem_path + path2)){
										found |= 2;
									}
								}
							}
							if(found == 3){
								break;
							}
						}
						// found 0 means nothing anywhere, so the first download is offered. found
						// 3 means copies in both places, so deleting one is offered. found 1 or 2
						// selects that place and goes on to check versions.
						if(found != 3){
							if(found == 0){
								app.gamModNext = 26;
								app.gamMod = 33;
								app.selAsk = 0;
								int sel_max = 3;
								// Without a readable card, the prompt offers two choices. With
								// one, sdcard_path is filled in if it is still null.
								if(!Binding.sdcard_read_chk()){
									sel_max = 2;
								}else{
									if(gameSystem.sdcard_path == null){
										gameSystem.sdcard_path = Binding.sdcard_path;
									}
								}
								this.sel_ctrl_init(app,0,app.selAsk,sel_max);
							}else{
								if((found & 1) != 0){
									gameSystem.storage_mode = 1;
								}else{
									gameSystem.storage_mode = 0;
								}
								// The version check (32) runs after a fade unless bytes 33-36 of
								// sys_save already hold 8, the value stored after a completed
								// check or download.
								if(this.bdat_get(app,app.sys_save,33,4) != 8){
									app.gamModNext = 32;
									app.gamMod = 33;
									gameSystem.coroutine_make_flg_req = 4;
								}else{
									app.gamMod = 25;
								}
							}
						}else{
							app.gamModNext = 24;
							app.gamMod = 33;
							app.selAsk = 0;
							this.sel_ctrl_init(app,0,app.selAsk,3);
						}
						break;
					}
					case 24:
					{
						this.__setColor(app,16777215);
						if(gameSystem.japan){
							this.drawStringCenter("外部データが本体と外部ストレージの両方に存在します。",480,100);
							this.drawStringCenter("容量削減のために、片方を削除することをおすすめします。",480,128);
							this.drawStringCenter("データが削除されるまで、時間がかかる場合があります。",480,156);
							this.drawStringCenter("キャンセル時は本体のデータを使用します。",480,184);
						}else{
							this.drawStringCenter("Data exists both in internal memory and on external storage.",480,100);
							this.drawStringCenter("We recommend deleting one of the copies to free up storage.",480,128);
							this.drawStringCenter("It may take a short while to delete the data.",480,156);
							this.drawStringCenter("If you cancel, the data on the internal memory will be used.",480,184);
						}
						// Buttons are 120 px apart, starting at y 238. The chosen one gets window
						// flag 16448, yellow text and string flag 4.
						for(int k = 0; k < app.selMax; k ++){
							int win_flg = 32;
							int str_flg = 1;
							this.__setColor(app,16777215);
							if(k == app.selAsk){
								win_flg = 16448;
								this.__setColor(app,16776960);
								this.setHutiColor(app,0);
								str_flg |= 4;
							}
							this.draw_win_cur_area(app,138,238 + k * KEY_ALL_WORK_IDX,684,80,win_flg,14 + k);
							this.drawString_sub(app,gameSystem.res_del_str[k],480,266 + k * KEY_ALL_WORK_IDX,str_flg);
						}
						// Taps on keys 14-16 (mask 114688) move the choice; tapping the chosen
						// button again decides.
						if((app.joyCnt & 1225L) == 0L && (app.joyTrg & 114688L) != 0L){
							int old_sel = app.selAsk;
							app.selAsk = this.get_sc_key_idx(app.joyTrg & 114688L);
							if(old_sel == app.selAsk){
								decided = 1;
							}else{
								this.snd_req_sub(app,12,1);
								this.sel_ctrl_init(app,0,app.selAsk,app.selMax);
							}
						}
						if((app.joyTrg & _KEY_DIR_SELECT) != 0 || decided != 0){
							this.snd_req_sub(app,13,1);
							// Cancel keeps both copies and reads the internal one.
							if(app.selAsk == (app.selMax - 1)){
								gameSystem.storage_mode = 0;
							}else{
								string path;
								if(app.selAsk == 0){
									gameSystem.storage_mode = 1;
									path = gameSystem.mem_path;
								}else{
									gameSystem.storage_mode = 0;
									path = gameSystem.sdcard_path;
								}
								// Every whole file, hash file and part at the chosen location is
								// deleted. Each Delete is wrapped separately, so a file that
								// cannot be deleted is skipped without stopping the rest.
								for(int k = 0; k < gameSystem.sub_download_file_tbl.Length; k ++){
									string file = string.Format("{0}{1, 2:d2}.{2}","data",k,gameSystem.download_file_ext_tbl[k]);
									string file2 = string.Format("{0}{1, 2:d2}_hs.bin","data",k);
									try{
										global::System.IO.File.Delete(path + file);
									}catch(global::System.Exception){
									}
									try{
										global::System.IO.File.Delete(path + file2);
									}catch(global::System.Exception){
									}
									if(gameSystem.sub_download_file_tbl[k] > 1){
										for(int j = 0; j < gameSystem.sub_download_file_tbl[k]; j ++){
											file = string.Format("X{0, 2:d2}{1}{2, 2:d2}.bin",j,"data",k);
											file2 = string.Format("X{0, 2:d2}{1}{2, 2:d2}_hs.bin",j,"data",k);
											try{
												global::System.IO.File.Delete(path + file);
											}catch(global::System.Exception){
											}
											try{
												global::System.IO.File.Delete(path + file2);
											}catch(global::System.Exception){
											}
										}
									}
								}
							}
							// This mode has no fade, so the request goes straight into
							// coroutine_make_flg rather than the parked request.
							if(this.bdat_get(app,app.sys_save,33,4) != 8){
								app.gamMod = 32;
								gameSystem.coroutine_make_flg = 4;
							}else{
								app.gamMod = 25;
							}
						}else{
							app.selAsk = this.sel_ctrl(app);
						}
						break;
					}
					case 32:
					{
						this.__setColor(app,16777215);
						string text;
						if(gameSystem.japan){
							text = string.Format("外部データのバージョンをチェックしています。({0}/{1})",gameSystem.data_download_idx + 1,gameSystem.sub_download_file_tbl.Length);
						}else{
							text = string.Format("Checking the version of the external data. ({0}/{1})",gameSystem.data_download_idx + 1,gameSystem.sub_download_file_tbl.Length);
						}
						this.drawStringCenter(text,480,240);
						// The bar is 560 px wide and progress is a 16.16 fraction. With 2 files
						// and a progress of 150: 150 * 65536 / 200 = 49152, and 49152 * 560 /
						// 65536 = 420 px filled. The rest is painted black.
						int progress = (gameSystem.data_download_progress + gameSystem.data_download_progress_add) * 65536 / (gameSystem.sub_download_file_tbl.Length * 100);
						this.fillRectGradationRGB(200,300,560,KEY_DIR_ANA_ALL,7253,21758,100,100,1);
						int bar_w = progress * 560 / 65536;
						if(bar_w < 560){
							this.__setColor(app,0);
							this._fillRect(200 + bar_w,300,560 - bar_w,KEY_DIR_ANA_ALL);
						}
						this.window_draw3(app,195,295,570,60,2048);
						// A data_download_end_flg of 1 means the current file passed; any other
						// non-zero value is a failure.
						if(gameSystem.data_download_end_flg != 0){
							gameSystem.data_download_progress_add = 0;
							if(gameSystem.data_download_end_flg == 1){
								gameSystem.data_download_progress += 100;
								gameSystem.data_download_idx ++;
								gameSystem.data_download_retry_cnt = 0;
								if(gameSystem.data_download_idx >= gameSystem.sub_download_file_tbl.Length){
									app.gamMod = 25;
									this.bdat_set(app,app.sys_save,33,8,4);
									// Storing 8 at bytes 33-36 lets later starts skip the version
									// check.
									this.data_idx_save(app,app.sys_save,0,0,SYS_KEY_BUTTON_ON);
								}else{
									gameSystem.coroutine_make_flg = 4;
								}
								gameSystem.data_download_end_flg = 0;
							}else{
								// A failure holds the frame for three seconds with Thread.Sleep
								// and then retries. The fourth failure in a row, reaching count 4,
								// goes to the error screen.
								global::System.Threading.Thread.Sleep(3000);
								gameSystem.data_download_retry_cnt ++;
								if(gameSystem.data_download_retry_cnt > 3){
									app.gamMod = 30;
								}else{
									gameSystem.coroutine_make_flg = 4;
									gameSystem.data_download_end_flg = 0;
								}
							}
						}
						break;
					}
					case 25:
					{
						string path;
						if(gameSystem.storage_mode == 1){
							path = gameSystem.sdcard_path;
						}else{
							path = gameSystem.mem_path;
						}
						gameSystem.data_download_idx = 0;
						gameSystem.data_download_max = 0;
						gameSystem.data_download_retry_cnt = 0;
						gameSystem.data_download_progress = 0;
						gameSystem.data_download_progress_add = 0;
						// Each file is checked with chk_md5 against its _hs.bin. Failing files are
						// queued in data_download_tbl at index data_download_max.
						for(int k = 0; k < gameSystem.sub_download_file_tbl.Length; k ++){
							gameSystem.data_download_tbl[k] = 0;
							gameSystem.data_download_sub_idx[k] = 0;
							string file = string.Format("{0}{1}{2, 2:d2}.{3}",new object[]{
							path,
							"data",
							k,
							gameSystem.download_file_ext_tbl[k]
						});
							string file2 = string.Format("{0}{1}{2, 2:d2}_hs.bin",path,"data",k);
							if(!this.chk_md5(file,file2)){
								gameSystem.data_download_tbl[gameSystem.data_download_max] = (short)k;
								gameSystem.data_download_sub_max[k] = 0;
								// For a split file, every part is also checked, and the numbers of
								// failing parts are listed for download.
								if(gameSystem.sub_download_file_tbl[k] > 1){
									for(int j = 0; j < gameSystem.sub_download_file_tbl[k]; j ++){
										gameSystem.data_download_sub_tbl[k,j] = 0;
										file = string.Format("{0}X{1, 2:d2}{2}{3, 2:d2}.bin",new object[]{
										path,
										j,
										"data",
										k
									});
										file2 = string.Format("{0}X{1, 2:d2}{2}{3, 2:d2}_hs.bin",new object[]{
										path,
										j,
										"data",
										k
									});
										if(!this.chk_md5(file,file2)){
											gameSystem.data_download_sub_tbl[k,gameSystem.data_download_sub_max[k] ++] = (short)j;
										}
									}
									// If every part passes but the whole file fails: an existing
									// whole file queues part 0 alone. A missing whole file is
									// built from the parts by sub_download_file_make; max-- and
									// k-- then cancel the max++ below and the loop's k++, so the
									// same file is checked again.
									if(gameSystem.data_download_sub_max[k] == 0){
										file = string.Format("{0}{1}{2, 2:d2}.{3}",new object[]{
										path,
										"data",
										k,
										gameSystem.download_file_ext_tbl[k]
									});
										if(global::System.IO.File.Exists(file)){
											gameSystem.data_download_sub_tbl[k,gameSystem.data_download_sub_max[k] ++] = 0;
										}else{
											if(this.sub_download_file_make(path,k) != 0){
												// A failed build goes straight to the error screen
												// and marks end flag 3.
												app.gamMod = 30;
												gameSystem.data_download_end_flg = 3;
												return;
											}
											gameSystem.data_download_max --;
											k --;
										}
									}
								}
								gameSystem.data_download_max ++;
							}else{
								// For a file that passes, any leftover parts and their hash files
								// are deleted.
								if(gameSystem.sub_download_file_tbl[k] > 1){
									for(int j = 0; j < gameSystem.sub_download_file_tbl[k]; j ++){
										file = string.Format("{0}X{1, 2:d2}{2}{3, 2:d2}.bin",new object[]{
										path,
										j,
										"data",
										k
									});
										file2 = string.Format("{0}X{1, 2:d2}{2}{3, 2:d2}_hs.bin",new object[]{
										path,
										j,
										"data",
										k
									});
										if(global::System.IO.File.Exists(file)){
											try{
												global::System.IO.File.Delete(file);
											}catch(global::System.Exception){
											}
										}
										if(global::System.IO.File.Exists(file2)){
											try{
												global::System.IO.File.Delete(file2);
											}catch(global::System.Exception){
											}
										}
									}
								}
							}
						}
						// With nothing to fetch, phase 9 fades toward the logos and the plugin is
						// closed. Otherwise the re-download prompt opens, after a fade unless
						// fade_cnt has already reached 5.
						if(gameSystem.data_download_max == 0){
							if(app.fade_cnt >= 5){
								app.gamPha = 9;
								app.fade_cnt = 0;
								fade_draw = 1;
							}else{
								app.gamPha = 9;
								fade_draw = 1;
							}
							Binding.exe_plugin_end();
						}else{
							if(app.fade_cnt >= 5){
								app.gamMod = 27;
							}else{
								app.gamModNext = 27;
								app.gamMod = 33;
								fade_draw = 1;
							}
							app.selAsk = 0;
							this.sel_ctrl_init(app,0,app.selAsk,2);
						}
						break;
					}
					case 26:
					{
						this.__setColor(app,16777215);
						// two_sel is 1 when only two choices show. The text then starts at y 100
						// instead of 40, the buttons sit 60 px lower, and the labels start at
						// res_down_str[1].
						int two_sel = 0;
						if(app.selMax == 2){
							two_sel = 1;
						}
						if(gameSystem.japan){
							this.drawStringCenter("アプリに必要なデータをダウンロードします。",480,100 - 60 * (1 - two_sel));
						}else{
							this.drawStringCenter("The necessary data for the app will be downloaded.",480,100 - 60 * (1 - two_sel));
						}
						if(gameSystem.japan){
							string text = string.Format("約{0}MBのデータがダウンロードされますので、",gameSystem.dl_all_size);
							this.drawStringCenter(text,480,128 - 60 * (1 - two_sel));
							this.drawStringCenter("容量を十分に確保し、通信状況のよい環境で実行するようお願いします。",480,156 - 60 * (1 - two_sel));
						}else{
							string text = string.Format("Approximately {0}MB of data will be downloaded.",gameSystem.dl_all_size);
							this.drawStringCenter(text,480,128 - 60 * (1 - two_sel));
							this.drawStringCenter("Please make sure you have enough capacity, and a good network connection.",480,156 - 60 * (1 - two_sel));
						}
						if(gameSystem.japan){
							this.drawStringCenter("通信環境によって、ダウンロード完了までしばらく時間がかかります。",480,200 - 60 * (1 - two_sel));
							this.drawStringCenter("外部ストレージが何らかの理由で利用できない際、",480,228 - 60 * (1 - two_sel));
							this.drawStringCenter("データが端末本体に保存される場合があります。",480,SYS_KEY_BUTTON_ON - 60 * (1 - two_sel));
						}else{
							this.drawStringCenter("Depending on your connection, the download may take some time.",480,200 - 60 * (1 - two_sel));
							this.drawStringCenter("If external storage cannot be used for some reason, the data",480,228 - 60 * (1 - two_sel));
							this.drawStringCenter("may be saved to the device\'s internal storage.",480,SYS_KEY_BUTTON_ON - 60 * (1 - two_sel));
						}
						int ofs_y = 0;
						for(int k = 0; k < app.selMax; k ++){
							int win_flg = 32;
							int str_flg = 1;
							this.__setColor(app,16777215);
							if(k == app.selAsk){
								win_flg = 16448;
								this.__setColor(app,16776960);
								this.setHutiColor(app,0);
								str_flg |= 4;
							}
							this.draw_win_cur_area(app,138,238 + two_sel * 60 + k * KEY_ALL_WORK_IDX + ofs_y,684,80,win_flg,14 + k);
							if(gameSystem.japan){
								this.drawString_sub(app,gameSystem.res_down_str[two_sel + k],480,238 + two_sel * 60 + 28 + k * KEY_ALL_WORK_IDX + ofs_y,str_flg);
							}else{
								this.drawString_sub(app,gameSystem.e_res_down_str[two_sel + k],480,238 + two_sel * 60 + 28 + k * KEY_ALL_WORK_IDX + ofs_y,str_flg);
							}
						}
						if((app.joyCnt & 1225L) == 0L && (app.joyTrg & 114688L) != 0L){
							int old_sel = app.selAsk;
							app.selAsk = this.get_sc_key_idx(app.joyTrg & 114688L);
							if(old_sel == app.selAsk){
								decided = 1;
							}else{
								this.snd_req_sub(app,12,1);
								this.sel_ctrl_init(app,0,app.selAsk,app.selMax);
							}
						}
						// A decision queues every file and, for split files, every part number,
						// counting up from the 0 left by gamMod 22.
						if((app.joyTrg & _KEY_DIR_SELECT) != 0 || decided != 0){
							this.snd_req_sub(app,13,1);
							app.gamMod = 28;
							for(int k = 0; k < gameSystem.sub_download_file_tbl.Length; k ++){
								gameSystem.data_download_tbl[gameSystem.data_download_max] = (short)k;
								gameSystem.data_download_sub_max[k] = 0;
								if(gameSystem.sub_download_file_tbl[k] > 1){
									for(int j = 0; j < gameSystem.sub_download_file_tbl[k]; j ++){
										gameSystem.data_download_sub_tbl[k,gameSystem.data_download_sub_max[k] ++] = (short)j;
									}
								}
								gameSystem.data_download_max ++;
							}
							// The last choice cancels. Among the others, choice 0 means external
							// storage when three choices show and internal when two show; any
							// other choice means internal.
							if(app.selAsk == (app.selMax - 1)){
								app.gamMod = 29;
							}else{
								if(app.selAsk == 0){
									if(app.selMax == 2){
										gameSystem.storage_mode = 0;
									}else{
										gameSystem.storage_mode = 1;
									}
								}else{
									gameSystem.storage_mode = 0;
								}
								// Request 3, with the end flag and the added progress cleared,
								// starts the first file.
								gameSystem.coroutine_make_flg = 3;
								gameSystem.data_download_end_flg = 0;
								gameSystem.data_download_progress_add = 0;
							}
						}else{
							app.selAsk = this.sel_ctrl(app);
						}
						break;
					}
					case 27:
					{
						this.__setColor(app,16777215);
						if(gameSystem.japan){
							this.drawStringCenter("データが破損しているか、見つからない。",480,128);
							this.drawStringCenter("又は古いデータが存在します。",480,156);
							this.drawStringCenter("データの再ダウンロードを行う必要があります。",480,184);
						}else{
							this.drawStringCenter("The data is corrupted, or cannot be found.",480,128);
							this.drawStringCenter("Alternatively, old data may exist.",480,156);
							this.drawStringCenter("It is necessary to re-download the data.",480,184);
						}
						int ofs_y = 0;
						for(int k = 0; k < 2; k ++){
							int win_flg = 32;
							int str_flg = 1;
							this.__setColor(app,16777215);
							if(k == app.selAsk){
								win_flg = 16448;
								this.__setColor(app,16776960);
								this.setHutiColor(app,0);
								str_flg |= 4;
							}
							this.draw_win_cur_area(app,138,270 + k * KEY_ALL_WORK_IDX + ofs_y,684,80,win_flg,14 + k);
							if(gameSystem.japan){
								this.drawString_sub(app,gameSystem.res_redown_str[k],480,298 + k * KEY_ALL_WORK_IDX + ofs_y,str_flg);
							}else{
								this.drawString_sub(app,gameSystem.e_res_redown_str[k],480,298 + k * KEY_ALL_WORK_IDX + ofs_y,str_flg);
							}
						}
						if((app.joyCnt & 1225L) == 0L && (app.joyTrg & 49152L) != 0L){
							int old_sel = app.selAsk;
							app.selAsk = this.get_sc_key_idx(app.joyTrg & 49152L);
							if(old_sel == app.selAsk){
								decided = 1;
							}else{
								this.snd_req_sub(app,12,1);
								this.sel_ctrl_init(app,0,app.selAsk,app.selMax);
							}
						}
						if((app.joyTrg & _KEY_DIR_SELECT) != 0 || decided != 0){
							this.snd_req_sub(app,13,1);
							// Choice 1 quits; choice 0 downloads the list that gamMod 25 built.
							if(app.selAsk == 1){
								app.gamMod = 29;
							}else{
								app.gamMod = 28;
								gameSystem.coroutine_make_flg = 3;
								gameSystem.data_download_end_flg = 0;
								gameSystem.data_download_progress_add = 0;
							}
						}else{
							app.selAsk = this.sel_ctrl(app);
						}
						break;
					}
					case 28:
					{
						// Both the bar and the "n/total" text use get_all_data_download_max and
						// get_all_data_download_idx(1) + 1.
						int dl_max = this.get_all_data_download_max();
						int dl_now = this.get_all_data_download_idx(1) + 1;
						string text;
						if(gameSystem.japan){
							text = string.Format("ファイルをダウンロードしています。({0}/{1})",dl_now,dl_max);
						}else{
							text = string.Format("Downloading file(s). ({0}/{1})",dl_now,dl_max);
						}
						this.__setColor(app,16777215);
						this.drawStringCenter(text,480,240);
						int progress = (gameSystem.data_download_progress + gameSystem.data_download_progress_add) * 65536 / (dl_max * 100);
						this.fillRectGradationRGB(200,300,560,KEY_DIR_ANA_ALL,7253,21758,100,100,1);
						int bar_w = progress * 560 / 65536;
						if(bar_w < 560){
							this.__setColor(app,0);
							this._fillRect(200 + bar_w,300,560 - bar_w,KEY_DIR_ANA_ALL);
						}
						this.window_draw3(app,195,295,570,60,2048);
						if(gameSystem.data_download_end_flg != 0){
							gameSystem.data_download_progress_add = 0;
							string path;
							if(gameSystem.storage_mode == 1){
								path = gameSystem.sdcard_path;
							}else{
								path = gameSystem.mem_path;
							}
							string file;
							string file2;
							// The file just fetched is the current part while parts remain;
							// otherwise it is the whole file.
							if(gameSystem.sub_download_file_tbl[gameSystem.data_download_tbl[gameSystem.data_download_idx]] > 1 && gameSystem.data_download_sub_idx[gameSystem.data_download_tbl[gameSystem.data_download_idx]] < gameSystem.data_download_sub_max[gameSystem.data_download_tbl[gameSystem.data_download_idx]]){
								file = string.Format("{0}X{1, 2:d2}{2}{3, 2:d2}.bin",new object[]{
								path,
								gameSystem.data_download_sub_tbl[gameSystem.data_download_tbl[gameSystem.data_download_idx],gameSystem.data_download_sub_idx[gameSystem.data_download_tbl[gameSystem.data_download_idx]]],
								"data",
								gameSystem.data_download_tbl[gameSystem.data_download_idx]
							});
								file2 = string.Format("{0}X{1, 2:d2}{2}{3, 2:d2}_hs.bin",new object[]{
								path,
								gameSystem.data_download_sub_tbl[gameSystem.data_download_tbl[gameSystem.data_download_idx],gameSystem.data_download_sub_idx[gameSystem.data_download_tbl[gameSystem.data_download_idx]]],
								"data",
								gameSystem.data_download_tbl[gameSystem.data_download_idx]
							});
							}else{
								file = string.Format("{0}{1}{2, 2:d2}.{3}",new object[]{
								path,
								"data",
								gameSystem.data_download_tbl[gameSystem.data_download_idx],
								gameSystem.download_file_ext_tbl[gameSystem.data_download_tbl[gameSystem.data_download_idx]]
							});
								file2 = string.Format("{0}{1}{2, 2:d2}_hs.bin",path,"data",gameSystem.data_download_tbl[gameSystem.data_download_idx]);
							}
							// Success requires end flag 1 and a matching hash.
							if(gameSystem.data_download_end_flg == 1 && this.chk_md5(file,file2)){
								gameSystem.data_download_retry_cnt = 0;
								// For a part, 100 is added and the next part is selected. After
								// the last part, the file is joined, and the break leaves the end
								// flag set, so on the next frame this block runs again and checks
								// the joined file.
								if(gameSystem.sub_download_file_tbl[gameSystem.data_download_tbl[gameSystem.data_download_idx]] > 1 && gameSystem.data_download_sub_idx[gameSystem.data_download_tbl[gameSystem.data_download_idx]] < gameSystem.data_download_sub_max[gameSystem.data_download_tbl[gameSystem.data_download_idx]]){
									gameSystem.data_download_progress += 100;
									gameSystem.data_download_sub_idx[gameSystem.data_download_tbl[gameSystem.data_download_idx]] ++;
									if(gameSystem.data_download_sub_idx[gameSystem.data_download_tbl[gameSystem.data_download_idx]] >= gameSystem.data_download_sub_max[gameSystem.data_download_tbl[gameSystem.data_download_idx]]){
										if(this.sub_download_file_make(path,gameSystem.data_download_tbl[gameSystem.data_download_idx]) != 0){
											app.gamMod = 30;
											gameSystem.data_download_end_flg = 3;
										}
										break;
									}
									dl_now = this.get_all_data_download_idx(0);
								}else{
									// For a joined file (sub_idx above 0), the parts are deleted
									// and sub_idx is stepped back by one. A whole file adds its
									// 100 instead. The next queued file then starts, with its
									// sub_idx reset if it is split.
									if(gameSystem.data_download_sub_idx[gameSystem.data_download_tbl[gameSystem.data_download_idx]] != 0){
										for(int j = 0; j < gameSystem.sub_download_file_tbl[gameSystem.data_download_tbl[gameSystem.data_download_idx]]; j ++){
											file = string.Format("{0}X{1, 2:d2}{2}{3, 2:d2}.bin",new object[]{
											path,
											j,
											"data",
											gameSystem.data_download_tbl[gameSystem.data_download_idx]
										});
											file2 = string.Format("{0}X{1, 2:d2}{2}{3, 2:d2}_hs.bin",new object[]{
											path,
											j,
											"data",
											gameSystem.data_download_tbl[gameSystem.data_download_idx]
										});
											if(global::System.IO.File.Exists(file)){
												try{
													global::System.IO.File.Delete(file);
												}catch(global::System.Exception){
												}
											}
											if(global::System.IO.File.Exists(file2)){
												try{
													global::System.IO.File.Delete(file2);
												}catch(global::System.Exception){
												}
											}
										}
										gameSystem.data_download_sub_idx[gameSystem.data_download_tbl[gameSystem.data_download_idx]] --;
									}else{
										gameSystem.data_download_progress += 100;
									}
									gameSystem.data_download_idx ++;
									dl_now = this.get_all_data_download_idx(0);
									if(dl_now < dl_max && gameSystem.sub_download_file_tbl[gameSystem.data_download_tbl[gameSystem.data_download_idx]] > 1){
										gameSystem.data_download_sub_idx[gameSystem.data_download_tbl[gameSystem.data_download_idx]] = 0;
									}
								}
								// When everything is fetched, the done screen shows and 8 is
								// stored at bytes 33-36; otherwise request 3 fetches the next
								// file.
								if(dl_now >= dl_max){
									app.gamMod = 31;
									this.bdat_set(app,app.sys_save,33,8,4);
									this.data_idx_save(app,app.sys_save,0,0,SYS_KEY_BUTTON_ON);
								}else{
									gameSystem.coroutine_make_flg = 3;
								}
								gameSystem.data_download_end_flg = 0;
							}else{
								// A joined file that fails sets the count to 3, so the ++ below
								// makes it 4 and it goes straight to the error screen with no
								// retries.
								if(gameSystem.sub_download_file_tbl[gameSystem.data_download_tbl[gameSystem.data_download_idx]] > 1 && gameSystem.data_download_sub_idx[gameSystem.data_download_tbl[gameSystem.data_download_idx]] >= gameSystem.data_download_sub_max[gameSystem.data_download_tbl[gameSystem.data_download_idx]]){
									gameSystem.data_download_retry_cnt = 3;
								}
								global::System.Threading.Thread.Sleep(3000);
								gameSystem.data_download_retry_cnt ++;
								if(gameSystem.data_download_retry_cnt > 3){
									app.gamMod = 30;
								}else{
									gameSystem.coroutine_make_flg = 3;
									gameSystem.data_download_end_flg = 0;
								}
							}
						}
						break;
					}
					case 29:
					case 30:
						// Cancel (29) and error (30) share this quit screen; a trigger in 17408
						// closes the plugin and quits the app.
						this.__setColor(app,16777215);
						if(gameSystem.japan){
							if(app.gamMod == 30){
								this.drawStringCenter("エラーが発生しました。",480,100);
								this.drawStringCenter("外部ストレージもしくは本体に充分な空き容量があるか、",480,128);
								this.drawStringCenter("また通信状態が良好であるかご確認ください。",480,156);
							}else{
								this.drawStringCenter("キャンセルしました。アプリを終了します。",480,240);
							}
						}else{
							if(app.gamMod == 30){
								this.drawStringCenter("An error has occurred.",480,100);
								this.drawStringCenter("Please check that you have enough free space on external or",480,128);
								this.drawStringCenter("internal storage, and that you have a good network connection.",480,156);
							}else{
								this.drawStringCenter("Canceled. The app will now quit.",480,240);
							}
						}
						this.__setColor(app,16776960);
						this.setHutiColor(app,0);
						this.draw_win_cur_area(app,138,380,684,80,16448,14);
						if(gameSystem.japan){
							this.drawString_sub(app,"終了",480,408,5);
						}else{
							this.drawString_sub(app,"Quit",480,408,5);
						}
						if((app.joyTrg & 17408) != 0){
							this.snd_req_sub(app,13,1);
							Binding.exe_plugin_end();
							UnityEngine.Application.Quit();
						}
						break;
					case 31:
						this.__setColor(app,16777215);
						if(gameSystem.japan){
							this.drawStringCenter("データのダウンロードが終了しました。",480,240);
						}else{
							this.drawStringCenter("Data download complete.",480,240);
						}
						this.__setColor(app,16776960);
						this.setHutiColor(app,0);
						this.draw_win_cur_area(app,138,380,684,80,16448,14);
						if(gameSystem.japan){
							this.drawString_sub(app,"ゲームを始める",480,408,5);
						}else{
							this.drawString_sub(app,"Start the game",480,408,5);
						}
						// The start button leads through phase 9's fade into the logos.
						if((app.joyTrg & 17408) != 0){
							this.snd_req_sub(app,13,1);
							app.gamPha = 9;
							app.fade_cnt = -1;
							Binding.exe_plugin_end();
						}
						break;
				}
				// Modes that set fade_draw draw the start screen under a black cover with alpha
				// 255 * fade_cnt / 5.
				if(fade_draw != 0){
					this.init_start_draw();
					if(app.fade_cnt > 0){
						this.fillRectRGB(0,0,960,640,0 | (255 * app.fade_cnt / 5 & 255) << 24,0,1);
					}
				}
				break;
			}
			case 9:
			{
				int fade_draw = 1;
				// The font set 128 is loaded on the first fade frame, while fade_cnt is still 0.
				if(app.fade_cnt == 0){
					this.char_font_set(app,128);
				}
				app.fade_cnt ++;
				if(app.fade_cnt >= 5){
					app.gamPha = 2;
					fade_draw = 0;
				}
				if(fade_draw != 0){
					this.init_start_draw();
					if(app.fade_cnt > 0){
						this.fillRectRGB(0,0,960,640,0 | (255 * app.fade_cnt / 5 & 255) << 24,0,1);
					}
				}
				break;
			}
			case 2:
				// -1 makes phase 7 check the quick save again.
				gameSystem.game_q_save_data = -1L;
				this._setSoftLabel(app,0,string.Empty);
				app.sftKeyChg = -1;
				app.sftKeyNum = 0;
				app.logo_idx = 0;
				app.fade_cnt = 0;
				gameSystem.ver_str = "Ver:" + Binding.ver_str_get();
				this.init_start_end();
				goto case 3;
			case 3:
			{
				int[] logo_img = new int[]{
				1
			};
				// logo_img maps logo_idx to the pattern loaded from "set" as image 1.
				this.image_ptn_set_name_png(app,"set",1,null,-1,logo_img[app.logo_idx],KEY_ALL_WORK_IDX);
				app.logo_cnt = gameSystem.logo_cnt_tim[app.logo_idx];
				app.fade_cnt = 5;
				app.gamPha = 4;
				break;
			}
			case 4:
				this.__setColor(app,16777215);
				this._fillRect(0,0,960,640);
				this.clip_enable_flg = false;
				// Image 1 is stretched to 1136 x 640 at x -88, so it overhangs the 960-wide screen
				// by 88 px on each side.
				this.SprReqSubF(this.shared_data.all_img[1],-88,0,-1,-1,-1,-1,0,0,1136f / this.Iget_image_width(1),640f / this.Iget_image_height(1),0,-1,0,100,100);
				this.clip_enable_flg = true;
				this.fillRectRGB(0,0,960,640,0 | (255 * app.fade_cnt / 5 & 255) << 24,0,1);
				this.i3d_flush(app);
				if(app.logo_cnt == 0){
					app.gamPha = gameSystem.logo_pha_chg[app.logo_idx];
					app.logo_idx ++;
					if(app.gamPha == 5){
						// sys_save[37] steps 0, then 2, then 1, then 0 over successive starts and
						// is saved each time; values above 2 are left alone.
						if(app.sys_save[37] <= 2){
							if(app.sys_save[37] == 0){
								app.sys_save[37] = 2;
							}else{
								app.sys_save[37] -= 1;
							}
							this.data_idx_save(app,app.sys_save,0,0,SYS_KEY_BUTTON_ON);
						}
						this.__setColor(app,0);
						this._fillRect(0,0,960,640);
						app.gamPha = 5;
						app.genCnt = 0;
						string text = string.Empty;
						if(this.shared_data.crack_flg != 0){
							text += "a";
						}
						this.analytics_send_idx(app,57,gameSystem.ver_str + text,1L);
					}
				}else{
					// On the logo's first frame, sys_save[43] character models "cha/cha0N" are
					// loaded.
					if(app.logo_cnt == gameSystem.logo_cnt_tim[app.logo_idx]){
						app.def_chr_obj_num = app.sys_save[43];
						for(int j = 0; j < app.sys_save[43]; j ++){
							this.GSYS.fbx_data_read(0 + j,"cha/cha0" + j);
							if(!app.shadow_use_flg && this.GSYS.cobj_data_obj[0 + j] != null){
								this.GSYS.fbx_data_read(61 + j,"cha/S");
								this.GSYS.obj_parent_set(0 + j,61 + j,"shadow");
							}
						}
					}
					this.sys_key_req(14,-this.screen_ofx,-this.screen_ofy,this.screen_width,this.screen_height,1,2);
					// Once the logo has faded in, a tap shortens it to its last 5 frames.
					if(app.fade_cnt == 0 && (app.joyTrg & 17408) != 0){
						app.logo_cnt = 5;
					}
					app.logo_cnt --;
					// During the last 5 frames, the cover darkens to black; before that, it lifts
					// from 5 toward 0.
					if(app.logo_cnt < 5){
						app.fade_cnt ++;
					}else if(app.fade_cnt != 0){
						app.fade_cnt --;
					}
				}
				break;
			case 100:
				this.news_window_release();
				// Phase 100 goes straight to 102, skipping the prompt of 101.
				app.gamPha = 102;
				goto case 102;
			case 101:
			{
				this.clip_enable_flg = false;
				this.SprReqSubF(this.shared_data.all_img[2],-88,-64,-1,-1,-1,-1,0,0,1136f / (float)this.Iget_image_width(2),768f / (float)this.Iget_image_height(2),0,-1,0,100,100);
				this.clip_enable_flg = true;
				int win_w = 700;
				int win_h = 250;
				int win_x = (960 - win_w) / 2;
				int win_y = 640 - win_h - 16;
				this.fillRectRGB(win_x,win_y,win_w,win_h,-2147192900,0,1);
				this.__setColor(app,2434341);
				this._drawRect(win_x,win_y,win_w,win_h);
				this.__setColor(app,13618653);
				this._drawRect(win_x + 1,win_y + 1,win_w - 2,win_h - 2);
				this.__setColor(app,7828625);
				this._drawRect(win_x + 2,win_y + 2,win_w - 4,win_h - 4);
				int msg_y = win_y + 16;
				int msg_pitch = 30;
				this.__setColor(app,16777215);
				this.setHutiColor(app,0);
				if(gameSystem.japan){
					this.drawString_sub(app,"KEMCOのFacebookページを「いいね！」して",480,msg_y,5);
					this.drawString_sub(app,"最新情報やセール情報をゲット！",480,msg_y + msg_pitch,5);
				}else{
					this.drawString_sub(app,"Like the PRIRITEC Facebook page for all the",480,msg_y,5);
					this.drawString_sub(app,"latest info, and news of sales!",480,msg_y + msg_pitch,5);
				}
				int btn_w = 660;
				int btn_h = 80;
				int btn_x = (960 - btn_w) / 2;
				int btn_y = win_y + 76;
				int btn_pitch = 90;
				for(int i = 0; i < 2; i ++){
					int win_flg = 32;
					if(app.selNum == i){
						win_flg = 16448;
					}
					this.draw_win_cur_area(app,btn_x,btn_y + i * btn_pitch,btn_w,btn_h,win_flg,14 + i);
					this.__setColor(app,16777215);
					int str_flg = 1;
					if(app.selNum == i){
						this.__setColor(app,16776960);
						this.setHutiColor(app,0);
						str_flg |= 4;
					}
					if(i == 0){
						if(gameSystem.japan){
							this.drawString_sub(app,"KEMCOのFacebookページへ",480,btn_y + i * btn_pitch + (btn_h - 24) / 2,str_flg);
						}else{
							this.drawString_sub(app,"Go to the PRIRITEC Facebook page.",480,btn_y + i * btn_pitch + (btn_h - 24) / 2,str_flg);
						}
					}else{
						if(gameSystem.japan){
							this.drawString_sub(app,"戻る",480,btn_y + i * btn_pitch + (btn_h - 24) / 2,str_flg);
						}else{
							this.drawString_sub(app,"Return",480,btn_y + i * btn_pitch + (btn_h - 24) / 2,str_flg);
						}
					}
				}
				this.shared_data.key_spr_not_draw = 1;
				this.cock_waku_draw(app,0);
				int decided = 0;
				// A tap on the chosen button decides, and a tap on the other moves the choice. A
				// decision maps choice 0 to 2 (open the page) and any other choice to 3 (back to
				// the title).
				if((app.joyTrg & this.tap_key_get(14,2)) != 0){
					int tap_idx = this.get_tap_key_idx(app.joyTrg,14,2);
					if(tap_idx == app.selNum){
						decided = 1;
						if(app.selNum == 0){
							app.selNum = 2;
						}else{
							app.selNum = 3;
						}
					}else{
						app.selNum = tap_idx;
						this.snd_req_sub(app,12,1);
					}
				}else{
					if((app.joyTrg & _KEY_DIR_SOFT1) != 0){
						decided = 1;
						app.selNum = 3;
					}else{
						if((app.joyTrg & _KEY_DIR_SELECT) != 0){
							decided = 1;
							if(app.selNum == 0){
								app.selNum = 2;
							}else{
								app.selNum = 3;
							}
						}else{
							this.sel_ctrl(app);
						}
					}
				}
				if(decided != 0){
					this.snd_req_sub(app,13,1);
					if(app.selNum == 2){
						app.gamPha = 102;
					}else{
						app.gamPha = 5;
					}
				}
				break;
			}
			case 102:
			{
				// The phase is set to 5 first, so the title is rebuilt on the next frame after the
				// jump is requested.
				app.gamPha = 5;
				this.__setColor(app,0);
				this._fillRect(0,0,960,640);
				if(gameSystem.japan){
					string app_url = "fb://profile/175931119134833";
					string web_url = "http://www.facebook.com/priritec.japan";
					this.jump_web_page2(app_url,web_url);
				}else{
					string app_url = "fb://profile/146054502129871";
					string web_url = "http://www.facebook.com/priritec.global";
					this.jump_web_page2(app_url,web_url);
				}
				break;
			}
			case 106:
				this.news_window_release();
				app.gamPha = 107;
				goto case 107;
			case 107:
				// The contact request is sent and the title loop resumes without set-up;
				// otoiawase_wait hides the button for 8 frames.
				app.gamPha = 7;
				this.otoiawase_wait = 8;
				this.otoiawase_req();
				goto case 7;
			case 5:
				// btl_shouhi_agp_num is added to kakin_hensu entry 0, saved and zeroed before the
				// title reloads; phase 71 commits it the same way.
				if(app.map_op_del_flg){
					if(app.btl_shouhi_agp_num != 0){
						this.sint_add(app,app.kakin_hensu,0,app.btl_shouhi_agp_num);
						this.data_idx_save_short(app,app.kakin_hensu,6,0,app.kakin_hensu.Length);
						this.kakin_point_update(app);
						app.btl_shouhi_agp_num = 0;
					}
					this.image_ptn_set_name_png(app,"set1",39,null,-1,25,KEY_ALL_WORK_IDX);
					this.menu_bup_img_reset(app);
					this.app_image_load();
					app.map_op_del_flg = false;
				}
				gameSystem.game_q_save_data = -1L;
				this.data_idx_load_short(app,app.kakin_hensu,6,app.kakin_hensu.Length * 2);
				this.shared_data.sys_window_flg = 4;
				app.joy_wait = 6L;
				app.joyTrg = 0L;
				app.selOpt = 0;
				app.selOptSta = 0;
				this.snd_stop(app,0);
				this.snd_stop(app,1);
				this.voi_stop(app);
				this.ctl_img_free(app);
				this.btl_chr_img_init(app);
				this.map_chr_img_free(app);
				this.btl_voi_all_release();
				this.GSYS.game_btl_flg = false;
				app.fldNum = -1;
				app.plaNum = -1;
				app.startGameTime = (app.suspendTime = 0L);
				app.cur_col = 0;
				app.clr_save_flg = 0;
				if(this.icade_btn_data_init_chk()){
					this.icade_btn_data_init();
				}
				this.icade_joy_data_work_set();
				// Without check_free_size(307200), err_code 2 is set and the phase runs again on
				// the next frame.
				if(this.check_free_size(app,307200) == 0){
					this.shared_data.err_code = 2;
					return;
				}
				app.keep_data_chk_start = 0;
				this.image_ptn_set_name_png(app,"set",1,gameSystem.title_new_ptn,337,0,KEY_ALL_WORK_IDX);
				this.image_ptn_set_name_png(app,"set",2,null,-1,3,KEY_ALL_WORK_IDX);
				this.image_ptn_set_name_png(app,"set",3,null,-1,10,KEY_ALL_WORK_IDX);
				this.image_ptn_set_name_png(app,"set",10,null,-1,8,KEY_ALL_WORK_IDX);
				app.title_bg_cnt = 0;
				app.title_bg_cnt2 = 0;
				app.title_bg_add = 32767;
				app.title_bg_add_hugo = 1;
				this.draw_title_init(app);
				app.logo_cnt = 0;
				app.fade_cnt = 5;
				for(int j = 1; j < 7; j ++){
					this.layer_zoom[j] = 1f;
				}
				app.bk_layer_zoom = 0f;
				app.game_load_flg = 0;
				app.kakin_shop_flg = 0;
				app.review_flg = 0;
				app.kakin_jump_flg = 0;
				gameSystem.menu_ret_cancel_flg = 0;
				this.chr_draw_scale_half_flg = 0;
				gameSystem.back_enable_flg = 1;
				this.cock_half_wait_init(app);
				global::System.GC.Collect();
				global::System.GC.WaitForPendingFinalizers();
				app.now_loading_type = 0;
				app.menu_pos_add_x = 0;
				app.menu_pos_spd_x = 0;
				app.soft_key_ret_hide = 0;
				app.zukan_jump_flg = 0;
				app.kakin_gatya_flg = 0;
				this.menu_work_init();
				goto case 6;
			case 6:
			{
				this.game_q_save_flg = 1L;
				gameSystem.game_q_save_data = -1L;
				int roll_pos = 0;
				int first_sel = 0;
				app.ttlDsp = 0;
				app.worpWalk = 0;
				app.mini_map_wait = 0;
				app.mini_map_pos = 255;
				int has_save = 0;
				this.save_item_make(app);
				// If any of the three save slots has a non-zero first element, Load is shown and
				// the cursor and roll start at entry 2.
				for(int i = 0; i < 3; i ++){
					if(app.sav_tmp_dat[i][0] != 0){
						has_save = 1;
						break;
					}
				}
				if(has_save != 0){
					app.ttlDsp = 1;
					first_sel = 2;
					roll_pos = 2;
				}
				this.sel_ctrl_init(app,0,first_sel,5);
				// A quick save moves the cursor to Continue (entry 1), overriding Load.
				if(this.quick_save_chk(app) != 0){
					app.selNum = 1;
					roll_pos = 1;
				}
				if(app.sys_save[101] != 0){
					gameSystem.icade_active = true;
				}else{
					gameSystem.icade_active = false;
				}
				this.icade_key_csr_init();
				app.endFlg = 0;
				app.genFlg = 0;
				app.genCnt = 0;
				app.sftKeyChg = 0;
				app.sftKeyChg2 = 0;
				app.taiken_save_flg = 0;
				app.efe_wait_pha = 0;
				app.efe_wait_worp_x = -1;
				app.debComIdx = 0;
				app.bk_bgm = 0;
				app.bk_gamPha = 6;
				app.gamPha = 7;
				app.keep_data_chk_start = 0;
				this.shared_data.sys_window_flg = 16;
				this.shared_data.key_spr_not_draw = 1;
				app.menu_act_time = 0;
				this.gctrl_game_init(app);
				app.review_flg = 0;
				gameSystem.movie_loop_cnt = UnityEngine.Time.realtimeSinceStartup;
				app.mnuFlg = 0;
				app.efe_end_next_pha = 0;
				// With a quick save, all six entries 0-5 roll. Without one, entry 1 (Continue) is
				// left out, so Load's roll position 2 becomes 1. crack_flg drops the last entry.
				if(this.quick_save_chk(app) != 0){
					for(int i = 0; i < 6; i ++){
						app.have_item_list[i] = (short)i;
					}
					app.have_item_list_max = 6;
					if(this.shared_data.crack_flg != 0){
						app.have_item_list_max --;
					}
				}else{
					app.have_item_list[0] = 0;
					app.have_item_list[1] = 2;
					app.have_item_list[2] = 3;
					app.have_item_list[3] = 4;
					app.have_item_list[4] = 5;
					app.have_item_list_max = 5;
					if(roll_pos != 0){
						roll_pos = 1;
					}
					if(this.shared_data.crack_flg != 0){
						app.have_item_list_max --;
					}
				}
				app.itemIdxSta = 0;
				app.itemIdx = 0;
				this.dram_roll_init(0,1,300,262,app.have_item_list,null,null,300,60,app.have_item_list_max,5,roll_pos - 2,2);
				gameSystem.daily_bonus_flg = 0;
				goto case 7;
			}
			case 7:
			{
				// Checked once per title entry, because phases 2, 5 and 6 reset it to -1.
				if(gameSystem.game_q_save_data == -1L){
					gameSystem.game_q_save_data = 0L;
					if(this.quick_save_chk(app) != 0){
						gameSystem.game_q_save_data = 1L;
					}
				}
				this.shared_data.enable_vol = 1;
				app.btl_jump = (app.title_jump = 0);
				app.kakin_jump_flg = 0;
				app.sync_time = 90;
				this.bgm_req(app,0);
				app.selNum = this.icade_key_csr_get(app.selNum);
				this.__setColor(app,786487);
				this.draw_title(app);
				this.i3d_flush(app);
				this.__setColor(app,16776960);
				this.setHutiColor(app,0);
				int logo_wait = 0;
				// logo_cnt -1 means the menu is shown. At 0, as phase 5 leaves it, the title waits
				// for confirm on the full-screen key 10.
				if(app.logo_cnt == -1){
					if(gameSystem.japan){
						if(this.shared_data.crack_flg == 0){
							this.draw_ptn_key(app,"ＨＥＬＰ",39,514,15,4,app.selNum);
							this.draw_ptn_key(app,"ＯＰＴＩＯＮ",359,514,17,3,app.selNum);
							this.draw_ptn_key(app,"ＲＥＶＩＥＷ",679,514,19,5,app.selNum);
						}else{
							this.draw_ptn_key(app,"ＨＥＬＰ",207,515,15,4,app.selNum);
							this.draw_ptn_key(app,"ＯＰＴＩＯＮ",527,515,17,3,app.selNum);
						}
						// Continue and Load take a last flag of 1, which greys them, when there is
						// no quick save or no save respectively.
						this.draw_ptn_key2(app,"ＣＯＮＴＩＮＵＥ",39,395,26,1,app.selNum,(gameSystem.game_q_save_data != 0L) ? 0 : 1);
						this.draw_ptn_key(app,"ＮＥＷ　ＧＡＭＥ",359,395,14,0,app.selNum);
						this.draw_ptn_key2(app,"ＬＯＡＤ　ＧＡＭＥ",679,395,16,2,app.selNum,(app.ttlDsp != 0) ? 0 : 1);
					}else{
						if(this.shared_data.crack_flg == 0){
							this.draw_ptn_key(app,"Help",39,514,15,4,app.selNum);
							this.draw_ptn_key(app,"Options",359,514,17,3,app.selNum);
							this.draw_ptn_key(app,"Review",679,514,19,5,app.selNum);
						}else{
							this.draw_ptn_key(app,"Help",207,515,15,4,app.selNum);
							this.draw_ptn_key(app,"Options",527,515,17,3,app.selNum);
						}
						this.draw_ptn_key2(app,"Continue",39,395,26,1,app.selNum,(gameSystem.game_q_save_data != 0L) ? 0 : 1);
						this.draw_ptn_key(app,"New game",359,395,14,0,app.selNum);
						this.draw_ptn_key2(app,"Load game",679,395,16,2,app.selNum,(app.ttlDsp != 0) ? 0 : 1);
					}
					if(app.fade_cnt == 0){
						this.news_window_ctrl();
					}
					if(this.otoiawase_wait == 0){
						int btn_w = 220;
						int btn_h = 40;
						int btn_x = this.screen_ofx + (960 - (btn_w + 4 + 15));
						int btn_y = 2 - this.screen_ofy;
						int win_flg = 8;
						int win_flg2 = 0;
						this.__setColor(app,16777215);
						this.setShadowColor(app,0);
						// The contact button is highlighted only when selNum is 6 and sys_save[31]
						// is non-zero.
						if(app.selNum == 6 && app.sys_save[31] != 0){
							win_flg = 16392;
							this.__setColor(app,16776960);
						}
						this.sys_key_req_num_tag(6,1);
						this.draw_win_cur_area(app,btn_x,btn_y,btn_w,btn_h,win_flg,win_flg2,100,KEY_LADDER);
						this.setFont(0,18);
						if(gameSystem.japan){
							this.drawString_sub(app,"攻略／お問い合わせ",btn_x + btn_w / 2,btn_y + (btn_h - this.font_size) / 2,9);
						}else{
							this.drawString_sub(app,"Contact",btn_x + btn_w / 2,btn_y + (btn_h - this.font_size) / 2,9);
						}
						this.setFont(0,24);
					}else{
						this.otoiawase_wait --;
						app.joyTrg = 0L;
					}
					int manual_x = 19 - this.screen_ofx;
					int manual_y = 2 - this.screen_ofy;
					this.__setColor(app,16777215);
					this.setShadowColor(app,0);
					int manual_col = 100;
					if(app.selNum == 7 && app.sys_save[31] != 0){
						manual_col = this.icade_col_par_get();
						this.__setColor(app,16776960);
					}
					this.sys_key_req_num_tag(7,1);
					this.draw_win_cur_area(app,manual_x,manual_y,150,KEY_DIR_ANA_ALL,-1,-1,100,KEY_MANUVA);
					this.SprReqSub(this.shared_data.all_img[10],manual_x,manual_y,-1,-1,-1,-1,0,0,100,100,0,-1,0,100,manual_col);
				}else{
					logo_wait = 1;
					this.sys_key_req(10,-this.screen_ofx,-this.screen_ofy,this.screen_width,this.screen_height,1,2);
					if((app.joyTrg & _KEY_DIR_SELECT) != 0){
						app.logo_cnt = -1;
					}
				}
				bool sel_handled = false;
				if(app.menu_act_time == 0){
					// The menu reacts to endFlg, or to a title key trigger (mask 68141056, bits
					// 14-19 and 26) once the menu is shown and fully faded in. A set endFlg with
					// no key acts on the current selNum.
					if(app.endFlg != 0 || ((app.joyTrg & 68141056) != 0 && app.fade_cnt == 0 && logo_wait == 0)){
						if(gameSystem.daily_bonus_flg == 0){
							sel_handled = true;
							int sel_res = 0;
							if((app.joyTrg & _KEY_DIR_0) != 0){
								if(app.selNum != 0){
									app.selNum = 0;
									this.shared_data._selNum = 0;
									sel_res = 1;
								}
							}else{
								if((app.joyTrg & _KEY_DIR_1) != 0){
									if(app.selNum != 4){
										app.selNum = 4;
										this.shared_data._selNum = 4;
										sel_res = 1;
									}
								}else{
									if((app.joyTrg & _KEY_DIR_2) != 0){
										if(app.selNum != 2){
											app.selNum = 2;
											this.shared_data._selNum = 2;
											sel_res = 1;
										}
										if(app.ttlDsp == 0){
											sel_res = 2;
										}
									}else{
										if((app.joyTrg & _KEY_DIR_3) != 0){
											if(app.selNum != 3){
												app.selNum = 3;
												this.shared_data._selNum = 3;
												sel_res = 1;
											}
										}else{
											if((app.joyTrg & _KEY_DIR_5) != 0){
												if(app.selNum != 5){
													app.selNum = 5;
													this.shared_data._selNum = 5;
													sel_res = 1;
												}
											}else{
												if((app.joyTrg & 67108864) != 0){
													if(app.selNum != 1){
														app.selNum = 1;
														this.shared_data._selNum = 1;
														sel_res = 1;
													}
													// Without a quick save, Continue gives sel_res 2,
													// which does nothing.
													if(gameSystem.game_q_save_data == 0L){
														sel_res = 2;
													}
												}
											}
										}
									}
								}
							}
							// sel_res 0 acts on selNum, 1 only moves the cursor (with a sound),
							// and 2 does nothing. touch_mode turns 1 into 0, so a tap on another
							// entry both selects and acts.
							if(this.touch_mode != 0 && sel_res == 1){
								sel_res = 0;
							}
							if(sel_res == 0){
								this.news_window_release();
								this._setSoftLabel(app,1,string.Empty);
								app.sftKeyChg2 = -1;
								app.sftKeyNum2 = 0;
								this._setSoftLabel(app,0,string.Empty);
								app.sftKeyChg = -1;
								app.sftKeyNum = 0;
								app.joy_wait = 2L;
								this.snd_req_sub(app,13,1);
								app.continue_flg = 0;
								app.con_mst_flg = 0;
								app.worpFlg = 0;
								app.efe_draw_flg = 0;
								// Continue frees the title images, loads the quick save with
								// game_load(3) and returns at once.
								if(app.selNum == 1){
									this.bgm_stop(app);
									this.snd_stop(app,0);
									this.image_delete(app,1);
									this.image_delete(app,2);
									this.image_delete(app,9);
									this.image_delete(app,3);
									this.image_delete(app,10);
									this.game_load(app,3);
									app.not_flip_cnt = 2;
									return;
								}
								if(app.selNum == 3){
									app.sftKeyChg = 0;
									app.selOpt = 0;
									app.selOptSta = 0;
									app.gamPha = 17;
									app.selMnu = 8;
									app.title_jump = 1;
									app.selSys = (app.selGrp = 4);
								}else{
									if(app.selNum == 4){
										app.help_idx = (app.help_sub_idx = 0);
										app.help_idx_sta = 0;
										app.sftKeyChg = 0;
										app.selMnu = 8;
										app.gamPha = 14;
										app.title_jump = 1;
										app.selSys = (app.selGrp = 3);
									}else{
										if(app.selNum == 2){
											app.gamPha = 20;
											app.selMnu = 8;
											app.title_jump = 1;
											app.selSys = (app.selGrp = 1);
										}else{
											if(app.selNum == 5){
												app.gamPha = 80;
												app.title_jump = 1;
												this.analytics_send_idx(app,KEY_DIR_ANA_ALL2,1L);
											}else{
												// The remaining entry, 0 (New game), opens the
												// difficulty choice.
												app.gamPha = 57;
												app.sftKeyChg = 3;
												this.icade_key_csr_init();
												this.sel_ctrl_init(app,1,1,2);
											}
										}
									}
								}
							}else{
								if(sel_res == 1){
									this.snd_req_sub(app,12,1);
								}
							}
						}
					}
				}
				if(!sel_handled){
					if(app.fade_cnt == 0){
						if(app.gamPha == 7){
							// Contact opens on bit 1 << 24, or on confirm with the cursor at 6.
							// The manual opens on bit 1 << 25, or on confirm with the cursor at 7.
							// Both are ignored while daily_bonus_flg is set.
							if((app.joyTrg & 16777216) != 0 || (app.selNum == 6 && (app.joyTrg & _KEY_DIR_SELECT) != 0 && gameSystem.daily_bonus_flg == 0)){
								this.snd_req_sub(app,13,1);
								app.gamPha = 106;
							}else if((app.joyTrg & 33554432) != 0 || (app.selNum == 7 && (app.joyTrg & _KEY_DIR_SELECT) != 0 && gameSystem.daily_bonus_flg == 0)){
								this.snd_req_sub(app,13,1);
								app.gamPha = 100;
								this.analytics_send_idx(app,KEY_DIR_ALL,1L);
							}
						}
						this.snd_on_off_chk(app);
					}
					// A positive fade_cnt lifts a black cover (alpha 255 at 5 down to 51 at 1). A
					// negative one darkens it (0 at -5 up to 204 at -1); on reaching 0, the count
					// is set to 9999.
					if(app.fade_cnt != 0){
						if(app.fade_cnt > 0){
							this.str_canvas_flush();
							this.fillRectRGB(0,0,960,640,0 | (255 * app.fade_cnt / 5 & 255) << 24,0,1);
							this.i3d_flush(app);
							app.fade_cnt --;
						}else{
							this.str_canvas_flush();
							this.fillRectRGB(0,0,960,640,0 | (255 * (5 + app.fade_cnt) / 5 & 255) << 24,0,1);
							this.i3d_flush(app);
							app.fade_cnt ++;
							if(app.fade_cnt == 0){
								app.fade_cnt = 9999;
							}
						}
					}
				}
				if(app.menu_act_time != 0){
					this.title_menu_back(app);
					this.title_menu_back_end(app);
				}
				break;
			}
			case 57:
			{
				this.bgm_req(app,0);
				app.selNum = this.icade_key_csr_get(app.selNum);
				this.__setColor(app,786487);
				this.draw_title(app);
				if(gameSystem.japan){
					this.draw_ptn_key_sub(app,"ＥＡＳＹ",30,385,202,72,14,0,app.selNum,0);
					this.draw_ptn_key_sub(app,"ＮＯＲＭＡＬ",255,385,202,72,15,1,app.selNum,0);
					this.draw_ptn_key_sub(app,"ＨＡＲＤ",480,385,202,72,16,2,app.selNum,0);
					this.draw_ptn_key_sub(app,"ＨＥＬＬ",705,385,202,72,17,3,app.selNum,0);
				}else{
					this.draw_ptn_key_sub(app,"Easy",30,385,202,72,14,0,app.selNum,0);
					this.draw_ptn_key_sub(app,"Normal",255,385,202,72,15,1,app.selNum,0);
					this.draw_ptn_key_sub(app,"Hard",480,385,202,72,16,2,app.selNum,0);
					this.draw_ptn_key_sub(app,"Hell",705,385,202,72,17,3,app.selNum,0);
				}
				this.fillRectRGB(-this.screen_ofx,480 + this.screen_ofy,this.screen_width,160,-872415232,-1,1);
				if(gameSystem.japan){
					this.__setColor(app,16774950);
					this.drawStringCenter("難易度を選択してください。",480,490 + this.screen_ofy);
					this.__setColor(app,16777215);
					this.drawStringCenter("ＥＡＳＹ: 初心者向けで、敵が弱めに設定されています。",480,520 + this.screen_ofy);
					this.drawStringCenter("ＮＯＲＭＡＬ: 敵の強さがバランス良く設定されています。",480,550 + this.screen_ofy);
					this.__setColor(app,16746649);
					this.drawStringCenter("ＨＡＲＤ: かなり敵が強く、獲得経験値なども少し高めに設定されています。",480,580 + this.screen_ofy);
					this.__setColor(app,16724804);
					this.drawStringCenter("ＨＥＬＬ: 上級者向けでとても敵が強く、獲得経験値なども高く設定されています。",480,610 + this.screen_ofy);
				}else{
					this.__setColor(app,16774950);
					this.drawStringCenter("Please select the difficulty level.",480,490 + this.screen_ofy);
					this.__setColor(app,16777215);
					this.drawStringCenter("Easy: for beginners. The enemies are weaker than normal.",480,520 + this.screen_ofy);
					this.drawStringCenter("Normal: The enemies\' strength is well-balanced.",480,550 + this.screen_ofy);
					this.__setColor(app,16746649);
					this.drawStringCenter("Hard: The enemies are strong, and experience value gained is a little higher.",480,580 + this.screen_ofy);
					this.__setColor(app,16724804);
					this.drawStringCenter("Hell: The enemies are extremely strong, and experience value gained is much higher.",480,610 + this.screen_ofy);
				}
				// 245760 covers bits 14-17, the keys of the four difficulty buttons.
				if((app.joyTrg & 245760) != 0){
					int sel_res = 0;
					if((app.joyTrg & _KEY_DIR_0) != 0){
						if(app.selNum != 0){
							app.selNum = 0;
							this.shared_data._selNum = 0;
							sel_res = 1;
						}
					}else{
						if((app.joyTrg & _KEY_DIR_1) != 0){
							if(app.selNum != 1){
								app.selNum = 1;
								this.shared_data._selNum = 1;
								sel_res = 1;
							}
						}else{
							if((app.joyTrg & _KEY_DIR_2) != 0){
								if(app.selNum != 2){
									app.selNum = 2;
									this.shared_data._selNum = 2;
									sel_res = 1;
								}
							}else{
								if((app.joyTrg & _KEY_DIR_3) != 0){
									if(app.selNum != 3){
										app.selNum = 3;
										this.shared_data._selNum = 3;
										sel_res = 1;
									}
								}
							}
						}
					}
					if(this.touch_mode != 0 && sel_res == 1){
						sel_res = 0;
					}
					if(sel_res == 0){
						this.snd_req_sub(app,13,1);
						this.snd_stop(app,0);
						this.image_delete(app,1);
						app.sync_time = KEY_DIR_ALL;
						this.image_delete(app,2);
						this.image_delete(app,9);
						this.image_delete(app,3);
						this.image_delete(app,10);
						this.__setColor(app,0);
						this._fillRect(0,0,960,640);
						// game_data_init runs first; the level is then stored in scr_flg[140] and
						// sys_save[25], so the system save keeps the last level chosen.
						this.game_data_init(app);
						app.scr_flg[140] = (sbyte)app.selNum;
						app.sys_save[25] = app.scr_flg[140];
						this.data_idx_save(app,app.sys_save,0,0,SYS_KEY_BUTTON_ON);
						this.analytics_gameLV_change(app,app.selNum,0,0);
						// The map name comes from scr_hensu[260], and the prologue starts at
						// proPha 1 with an empty message history.
						app.map_name_idx = app.scr_hensu[260];
						app.map_name_cancel = 0;
						app.battle_flg = false;
						app.jskl_set_flg = false;
						app.sftKeyChg = 0;
						app.gamPha = 43;
						this.prologue_img_set(app,0);
						app.pro_fill_ht = 320;
						app.proPha = 1;
						app.genCnt = 0;
						app.genFlg = 0;
						app.image_ptn[1] = this.get_ply_ptn(app,app.scr_hensu[269]);
						app.startGameTime = this.currentTimeMillis();
						app.suspendTime = 0L;
						this.msg_rireki_init(app);
					}else{
						if(sel_res == 1){
							this.snd_req_sub(app,12,1);
						}
					}
				}else{
					if((app.joyTrg & _KEY_DIR_SOFT1) != 0){
						this.snd_req_sub(app,14,1);
						app.gamPha = 6;
						app.sftKeyChg = 0;
					}
				}
				this.cock_waku_draw(app,0);
				break;
			}
			case 42:
				app.gamPha = 43;
				app.proPha = 1;
				goto case 43;
			case 43:
			{
				// draw_pos_bai_flg is zeroed while the scroll draws and restored at the end of the
				// phase.
				int bai_flg = this.draw_pos_bai_flg;
				this.draw_pos_bai_flg = 0;
				this.snd_on_off_chk(app);
				this.__setColor(app,788026);
				this._fillRect(0,0,960,640);
				this.sys_key_req(10,-this.screen_ofx,-this.screen_ofy,this.screen_width,this.screen_height,1,2);
				// genCnt advances by 16 while confirm is held (joy or joyPad), otherwise by 1, or
				// by 2 in proPha 6.
				if((app.joy & _KEY_DIR_SELECT) != 0 || (app.joyPad & _KEY_DIR_SELECT) != 0){
					app.genCnt += 16;
				}else{
					app.genCnt ++;
					if(app.proPha == 6){
						app.genCnt ++;
					}
				}
				switch(app.proPha){
					case 1:
						this.bgm_req(app,0);
						app.proPha = 2;
						goto case 2;
					case 2:
						app.genCnt = 0;
						app.pro_str_idx = -9;
						app.proPha = 3;
						goto case 3;
					case 3:
					{
						this.__setColor(app,0);
						this.__setColor(app,16777215);
						if(app.pro_img_pha_idx < gameSystem.prologue_img_tbl[0].Length){
							// When genCnt/2 reaches the next image's start, the current image
							// becomes the old one and the next is shown. An entry whose image is
							// -1 blanks the picture.
							if(app.genCnt / 2 >= gameSystem.prologue_img_tbl[0][app.pro_img_pha_idx][1]){
								app.pro_img_old_idx = app.pro_img_idx;
								if(gameSystem.prologue_img_tbl[0][app.pro_img_pha_idx][0] != -1){
									app.pro_img_idx = app.pro_img_pha_idx;
									app.pro_img_pha_idx ++;
								}else{
									app.pro_img_idx = -1;
									app.pro_img_pha_idx ++;
								}
							}
							if(app.pro_img_old_idx >= 0 && app.pro_img_old_idx < 15){
								// Alpha ramps up as 3 * t over the first 33 units and down over
								// the last 33. With a length of 200 at t 180: 100 - (180 - 167) *
								// 3 = 61.
								int img_tim = app.genCnt / 2 - gameSystem.prologue_img_tbl[0][app.pro_img_old_idx][1];
								if(img_tim < gameSystem.prologue_img_tbl[0][app.pro_img_old_idx][2]){
									int alpha = 100;
									if(img_tim < 33){
										alpha = img_tim * 3;
									}else{
										if(img_tim > gameSystem.prologue_img_tbl[0][app.pro_img_old_idx][2] - 33){
											alpha -= (img_tim - (gameSystem.prologue_img_tbl[0][app.pro_img_old_idx][2] - 33)) * 3;
										}
									}
									if(alpha > 0){
										if(gameSystem.prologue_img_tbl[0][app.pro_img_old_idx][5] == 0){
											// Full-screen images are centred by subtracting 568
											// and 384, half of 1136 x 768.
											int img_x = gameSystem.prologue_img_tbl[0][app.pro_img_old_idx][3] - 568;
											int img_y = gameSystem.prologue_img_tbl[0][app.pro_img_old_idx][4] - 384;
											this.SprReqSubF(this.shared_data.all_img[59 + app.pro_img_old_idx],img_x,img_y,-1,-1,-1,-1,0,0,1136f / this.Iget_image_width(59 + app.pro_img_old_idx),768f / this.Iget_image_height(59 + app.pro_img_old_idx),0,-1,0,alpha,100);
										}else{
											int img_x = gameSystem.prologue_img_tbl[0][app.pro_img_old_idx][3] - this.Iget_image_width(59 + app.pro_img_old_idx) / 2;
											int img_y = gameSystem.prologue_img_tbl[0][app.pro_img_old_idx][4] - this.Iget_image_height(59 + app.pro_img_old_idx) / 2;
											this.SprReqSub(this.shared_data.all_img[59 + app.pro_img_old_idx],img_x,img_y,-1,-1,-1,-1,0,0,100,100,0,-1,0,alpha,100);
										}
									}
								}
							}
							if(app.pro_img_idx >= 0 && app.pro_img_idx < 15){
								int img_tim = app.genCnt / 2 - gameSystem.prologue_img_tbl[0][app.pro_img_idx][1];
								if(img_tim < gameSystem.prologue_img_tbl[0][app.pro_img_idx][2]){
									int alpha = 100;
									if(img_tim < 33){
										alpha = img_tim * 3;
									}else{
										if(img_tim > gameSystem.prologue_img_tbl[0][app.pro_img_idx][2] - 33){
											alpha -= (img_tim - (gameSystem.prologue_img_tbl[0][app.pro_img_idx][2] - 33)) * 3;
										}
									}
									if(alpha > 0){
										if(gameSystem.prologue_img_tbl[0][app.pro_img_idx][5] == 0){
											int img_x = gameSystem.prologue_img_tbl[0][app.pro_img_idx][3] - 568;
											int img_y = gameSystem.prologue_img_tbl[0][app.pro_img_idx][4] - 384;
											this.SprReqSubF(this.shared_data.all_img[59 + app.pro_img_idx],img_x,img_y,-1,-1,-1,-1,0,0,1136f / this.Iget_image_width(59 + app.pro_img_idx),768f / this.Iget_image_height(59 + app.pro_img_idx),0,-1,0,alpha,100);
										}else{
											int img_x = gameSystem.prologue_img_tbl[0][app.pro_img_idx][3] - this.Iget_image_width(59 + app.pro_img_idx) / 2;
											int img_y = gameSystem.prologue_img_tbl[0][app.pro_img_idx][4] - this.Iget_image_height(59 + app.pro_img_idx) / 2;
											this.SprReqSub(this.shared_data.all_img[59 + app.pro_img_idx],img_x,img_y,-1,-1,-1,-1,0,0,100,100,0,-1,0,alpha,100);
										}
									}
								}
							}
						}else{
							if(app.pro_img_old_idx >= 0){
								int img_tim = app.genCnt / 2 - gameSystem.prologue_img_tbl[0][app.pro_img_old_idx][1];
								if(img_tim < gameSystem.prologue_img_tbl[0][app.pro_img_old_idx][2]){
									int alpha = 100;
									if(img_tim < 33){
										alpha = img_tim * 3;
									}else{
										if(img_tim > gameSystem.prologue_img_tbl[0][app.pro_img_old_idx][2] - 33){
											alpha -= (img_tim - (gameSystem.prologue_img_tbl[0][app.pro_img_old_idx][2] - 33)) * 3;
										}
									}
									if(alpha > 0){
										if(gameSystem.prologue_img_tbl[0][app.pro_img_old_idx][5] == 0){
											int img_x = gameSystem.prologue_img_tbl[0][app.pro_img_old_idx][3] - 568;
											int img_y = gameSystem.prologue_img_tbl[0][app.pro_img_old_idx][4] - 384;
											this.SprReqSubF(this.shared_data.all_img[59 + app.pro_img_old_idx],img_x,img_y,-1,-1,-1,-1,0,0,1136f / this.Iget_image_width(59 + app.pro_img_old_idx),768f / this.Iget_image_height(59 + app.pro_img_old_idx),0,-1,0,alpha,100);
										}else{
											int img_x = gameSystem.prologue_img_tbl[0][app.pro_img_old_idx][3] - this.Iget_image_width(59 + app.pro_img_old_idx) / 2;
											int img_y = gameSystem.prologue_img_tbl[0][app.pro_img_old_idx][4] - this.Iget_image_height(59 + app.pro_img_old_idx) / 2;
											this.SprReqSub(this.shared_data.all_img[59 + app.pro_img_old_idx],img_x,img_y,-1,-1,-1,-1,0,0,100,100,0,-1,0,alpha,100);
										}
									}
								}
							}
						}
						this.setClipPush();
						this.setClip(0,115,960,429);
						this.__setColor(app,16777215);
						this.setHutiColor(app,0);
						// Every 26 units of genCnt/2, the text shifts by one line. Within those
						// units, y = (USER_KEY_BUTTON_MAX + line * 26 - genCnt/2 % 26) * 2 moves
						// each line up 2 px per unit. The first shift comes at 26, since (-9 + 10)
						// * 26 = 26.
						if(app.genCnt / 2 >= (app.pro_str_idx + 10) * 26){
							app.pro_str_idx ++;
						}
						if(gameSystem.japan){
							for(int line = 0; line < 9; line ++){
								if(line + app.pro_str_idx >= 0 && line + app.pro_str_idx < gameSystem.prologue_str.Length){
									this.drawString_sub(app,gameSystem.prologue_str[line + app.pro_str_idx],480,(USER_KEY_BUTTON_MAX + line * 26 - app.genCnt / 2 % 26) * 2,1);
								}
							}
						}else{
							for(int line = 0; line < 9; line ++){
								if(line + app.pro_str_idx >= 0 && line + app.pro_str_idx < gameSystem.e_prologue_str.Length){
									this.drawString_sub(app,gameSystem.e_prologue_str[line + app.pro_str_idx],480,(USER_KEY_BUTTON_MAX + line * 26 - app.genCnt / 2 % 26) * 2,1);
								}
							}
						}
						this.setClipPop();
						// The scroll ends once genCnt/2 passes (lines + 8) * 26 + 30; four lines
						// give 342.
						if(gameSystem.japan && app.genCnt / 2 > (gameSystem.prologue_str.Length + 8) * 26 + 30 || !gameSystem.japan && app.genCnt / 2 > (gameSystem.e_prologue_str.Length + 8) * 26 + 30){
							app.proPha = 4;
							this.efe_set(app,14,10,2,0,0);
						}
						break;
					}
					case 4:
						this.disp_efe_ctrl(app);
						// When the effect reports bit 128, the prologue images are cleared and
						// phase 11 loads the first map.
						if((app.efe_draw_flg & 128) != 0){
							this.__setColor(app,0);
							this._fillRect(0,0,960,640);
							this.image_delete(app,1);
							this.prologue_img_clr(app);
							app.gamPha = 11;
							app.efe_draw_flg = 0;
							this.snd_stop(app,0);
							app.sftKeyChg = 0;
							break;
						}
						this.efe_draw(app);
						break;
					// proPha 0 starts the ending with BGM 8 and a fade-in over image 1.
					case 0:
						this.bgm_req(app,8);
						app.proPha = 5;
						app.pro_fill_ht = 40;
						this.efe_set(app,13,10,0,0,0);
						goto case 5;
					case 5:
						this.SprReqSubF(this.shared_data.all_img[1],-88,-64,-1,-1,-1,-1,0,0,1136f / this.Iget_image_width(1),768f / this.Iget_image_height(1),0,-1,0,100,100);
						this.disp_efe_ctrl(app);
						if((app.efe_draw_flg & 128) != 0){
							app.genCnt = 0;
							app.pro_str_idx = -9;
							app.proPha = 6;
						}else{
							this.efe_draw(app);
						}
						break;
					case 6:
						this.SprReqSubF(this.shared_data.all_img[1],-88,-64,-1,-1,-1,-1,0,0,1136f / this.Iget_image_width(1),768f / this.Iget_image_height(1),0,-1,0,100,100);
						this.setClipPush();
						this.setClip(0,115,960,429);
						if(app.genCnt / 2 >= (app.pro_str_idx + 10) * 26){
							app.pro_str_idx ++;
						}
						for(int j = 0; j < 9; j ++){
							// Element 0 is parsed as a col_tbl index every frame, and element 1
							// passes through get_quest_setumei_chg before it is drawn.
							if(j + app.pro_str_idx >= 0 && j + app.pro_str_idx < gameSystem.prologue2_str.Length && j + app.pro_str_idx < gameSystem.e_prologue2_str.Length){
								if(gameSystem.japan){
									int col_idx = int.Parse(gameSystem.prologue2_str[j + app.pro_str_idx][0]);
									this.__setColor(app,gameSystem.col_tbl[col_idx]);
									this.drawString_sub(app,this.get_quest_setumei_chg(app,gameSystem.prologue2_str[j + app.pro_str_idx][1]),480,(USER_KEY_BUTTON_MAX + j * 26 - app.genCnt / 2 % 26) * 2,1);
								}else{
									int col_idx = int.Parse(gameSystem.e_prologue2_str[j + app.pro_str_idx][0]);
									this.__setColor(app,gameSystem.col_tbl[col_idx]);
									this.drawString_sub(app,this.get_quest_setumei_chg(app,gameSystem.e_prologue2_str[j + app.pro_str_idx][1]),480,(USER_KEY_BUTTON_MAX + j * 26 - app.genCnt / 2 % 26) * 2,1);
								}
							}
						}
						this.setClipPop();
						if(gameSystem.japan && app.genCnt / 2 > (gameSystem.prologue2_str.Length + 8) * 26 + 30 || !gameSystem.japan && app.genCnt / 2 > (gameSystem.e_prologue2_str.Length + 8) * 26 + 30){
							app.proPha = 7;
							this.efe_set(app,14,10,0,0,0);
						}
						break;
					case 7:
						this.SprReqSubF(this.shared_data.all_img[1],-88,-64,-1,-1,-1,-1,0,0,1136f / this.Iget_image_width(1),768f / this.Iget_image_height(1),0,-1,0,100,100);
						this.disp_efe_ctrl(app);
						if((app.efe_draw_flg & 128) != 0){
							this.__setColor(app,0);
							this._fillRect(0,0,960,640);
							this.image_delete(app,1);
							// pro_mode 0 leads to the clear-save notice (phase 44); any other
							// value returns to the title and resets pro_mode.
							if(app.pro_mode == 0){
								app.gamPha = 44;
								app.sftKeyChg = 18;
								app.sftKeyChg2 = 0;
							}else{
								app.gamPha = 5;
								app.pro_mode = 0;
							}
							app.efe_draw_flg = 0;
							this.snd_stop(app,0);
							app.sftKeyChg = 0;
							break;
						}
						this.efe_draw(app);
						break;
					// proPha 8 ends the scroll at once and loads the map.
					case 8:
						this.__setColor(app,0);
						this._fillRect(0,0,960,640);
						this.image_delete(app,1);
						app.gamPha = 11;
						app.efe_draw_flg = 0;
						this.snd_stop(app,0);
						app.sftKeyChg = 0;
						break;
				}
				this.draw_pos_bai_flg = bai_flg;
				break;
			}
			case 44:
				this.__setColor(app,0);
				this._fillRect(0,0,960,640);
				this.window_draw(app,0,394,960,246,1,5,100);
				this.setFont(0,32);
				this.__setColor(app,16777215);
				if(gameSystem.japan){
					// A scr_hensu[23] of 194 or more selects the three-line notice; otherwise five
					// lines are drawn, starting 42 px higher.
					if(app.scr_hensu[23] >= 194){
						this.drawStringCenter("クリアデータをセーブすると「◆◆」マークがつきます。",480,459);
						this.drawStringCenter("このセーブデータをロードすると",480,501);
						this.drawStringCenter("ダークセイヴィアとの決戦直前からプレイできます。",480,543);
					}else{
						this.drawStringCenter("クリアデータをセーブすると「◆」マークがつきます。",480,417);
						this.drawStringCenter("クリアデータを作成すると",480,459);
						this.drawStringCenter("オプションにサウンドテストが追加されます。",480,501);
						this.drawStringCenter("このセーブデータをロードすると",480,543);
						this.drawStringCenter("ノーマルエンドの続きがプレイできます。",480,585);
					}
				}else{
					if(app.scr_hensu[23] >= 194){
						this.drawStringCenter("A \'◆◆\' mark will be shown against this completed game data.",480,459);
						this.drawStringCenter("If you load this saved data, you can play from a point",480,501);
						this.drawStringCenter("immediately before the battle with the Dark Savior.",480,543);
					}else{
						this.drawStringCenter("A \'◆\' mark will be shown against this saved completed game data.",480,417);
						this.drawStringCenter("Creating completed game data adds a \'Sound bank\'",480,459);
						this.drawStringCenter("item to the options.",480,501);
						this.drawStringCenter("If you load saved data, you can continue playing",480,543);
						this.drawStringCenter("from after this normal ending.",480,585);
					}
				}
				this.setFont(0,24);
				this.draw_ptn(app,57,913 + this.screen_ofx,456 + this.screen_ofy + 125 - 12 + app.sysTim / 4 % 5);
				this.sys_key_req(10,-this.screen_ofx,-this.screen_ofy,this.screen_width,this.screen_height,1,2);
				// Confirm opens the save screen for a clear save: clear_save_make builds it, and
				// sys_save[19] is set to 1 and saved.
				if((app.joyTrg & _KEY_DIR_SELECT) != 0){
					this.snd_req_sub(app,13,1);
					app.gamPha = 24;
					app.clr_save_flg = 1;
					app.title_jump = 1;
					this.clear_save_make(app);
					app.sys_save[19] = 1;
					this.data_idx_save(app,app.sys_save,0,0,SYS_KEY_BUTTON_ON);
					app.sftKeyChg = 9;
				}
				break;
			case 20:
				this.menu_load_init(app);
				goto case 21;
			case 21:
				this.draw_title(app);
				this.menu_load_ctrl(app);
				// The load menu is drawn only if its control code left the phase unchanged. It
				// keeps drawing while menu_act_time runs or title_menu_end_flg is 0.
				if(app.gamPha == 21){
					this.title_menu_back(app);
					if(app.menu_act_time != 0 || app.title_menu_end_flg == 0){
						this.menu_load_draw(app);
					}
					this.title_menu_back_end(app);
					if(app.title_jump != 0){
						this.cock_waku_draw(app,0);
					}
				}
				break;
			case 24:
				this.menu_save_init(app);
				goto case 25;
			case 25:
				this.__setColor(app,0);
				this._fillRect(0,0,960,640);
				this.menu_save_ctrl(app);
				if(app.gamPha == 25){
					this.title_menu_back(app);
					if(app.menu_act_time != 0 || app.title_menu_end_flg == 0){
						this.menu_save_draw(app);
					}
					this.title_menu_back_end(app);
					if(app.title_jump != 0 || app.clr_save_flg != 0 || app.taiken_save_flg != 0){
						this.cock_waku_draw(app,0);
					}
				}
				break;
			case 11:
				// Prepares a map load: frees battle, map and several images, requests a resource
				// unload, runs the collector before and after waiting for finalizers, and starts
				// loading mode 2 together with request 1.
				this.ctl_img_free(app);
				this.btl_chr_img_init(app);
				this.btl_voi_all_release();
				this.map_chr_img_free(app);
				this.image_delete(app,KEY_DIR_ANA_ALL);
				this.image_delete(app,KEY_DIR_ANA_ALL2);
				this.image_delete(app,57);
				this.image_delete(app,11);
				this.image_delete(app,KEY_DIR_MOVE);
				this.image_delete(app,9);
				// A continue outside scr_flg[60] resets worpWalk and sets efe_wait_pha to 2.
				if(app.continue_flg != 0 && app.scr_flg[60] == 0){
					app.worpWalk = 0;
					app.efe_wait_pha = 2;
				}
				app.get_res_mode = 2;
				app.get_res_mode_idx = 0;
				app.draw_gage_len = 0;
				app.gamPha = 12;
				app.sftKeyChg = 0;
				app.bk_sftKeyChg = (app.bk_sftKeyChg2 = -1);
				app.niku_reset_cancel_flg = 0;
				this.shared_data.key_spr_not_draw = 0;
				app.sub_cock_draw_cancel_flg = 0;
				app.game_load_flg = 0;
				this.layer_zoom[1] = 1f;
				this.GSYS.res_unload_req_flg = 1;
				global::System.GC.Collect();
				global::System.GC.WaitForPendingFinalizers();
				global::System.GC.Collect();
				this.key_buf_clear();
				if(app.scr_flg[101] == 2){
					this.__setColor(app,16777215);
				}else{
					this.__setColor(app,0);
				}
				this._fillRect(0,0,960,640);
				gameSystem.coroutine_make_flg = 1;
				break;
			case 12:
				this.layer_zoom[1] = 1f;
				if(app.scr_flg[101] == 2){
					this.__setColor(app,16777215);
				}else{
					this.__setColor(app,0);
				}
				this._fillRect(0,0,960,640);
				if(app.scr_flg[101] == 0){
					if(app.scr_hensu[2887] == 0 || app.continue_flg != 0){
						this.draw_now_loading(app,app.sysTim,this.icade_col_par_get());
					}
				}
				// The map starts only after the loader has finished and no request is pending.
				if(coroutine_pha == 0 && gameSystem.coroutine_make_flg == 0){
					this.GSYS.route_ctrl_init(1);
					this.zoom_tx = (zoom_ty = -1);
					app.gamPha = 13;
					app.scr_flg[28] = 16;
					app.scr_flg[63] = 0;
					app.now_loading_type = 0;
					// Maps 0..2 use the world table with cel_move_cnt 6, unless scr_flg[37] is 1
					// or 2; every other map uses the base table with 4.
					if(app.scr_hensu[299] <= 2){
						if(app.scr_flg[37] == 2 || app.scr_flg[37] == 1){
							gameSystem.cel_move_cnt = 4;
							this.nuru_chk_tbl = gameSystem.nuru_chk_tbl_base;
						}else{
							gameSystem.cel_move_cnt = 6;
							this.nuru_chk_tbl = gameSystem.nuru_chk_tbl_world;
						}
					}else{
						gameSystem.cel_move_cnt = 4;
						this.nuru_chk_tbl = gameSystem.nuru_chk_tbl_base;
					}
					// BGM is requested only for a fresh entry, not for a continue.
					if(app.continue_flg == 0){
						this.map_bgm_req_set(app,2);
					}
					this.wep_work_err_chk(app);
				}
				this.shared_data.sys_window_flg = 16;
				break;
			case 32:
				this.pha_btl_ini(app);
				this.GSYS.route_ctrl_init(1);
				this.zoom_tx = (zoom_ty = -1);
				this.ply_next_pos_init(app);
				break;
			case 49:
				this.pha_btl_retry_ini(app);
				break;
			case 33:
				this.pha_btl_ini_map(app);
				break;
			case 52:
				this.pha_btl_ini_map2(app);
				break;
			case 75:
				this.GSYS.game_btl_flg = true;
				this.char_font_set(app,16);
				this.__setColor(app,0);
				this._fillRect(0,0,960,640);
				this.draw_now_loading(app,app.sysTim,this.icade_col_par_get());
				app.ply_fbx_load_idx ++;
				// Six frames of the loading screen pass, counted by ply_fbx_load_idx, before phase
				// 76.
				if(app.ply_fbx_load_idx >= 6){
					app.gamPha = 76;
					app.ply_fbx_load_idx = 0;
				}
				break;
			case 76:
				this.pha_btl_ini2(app);
				break;
			case 77:
				this.pha_btl_ini3(app);
				break;
			case 34:
				this.pha_btl(app);
				break;
			case 13:
				gameSystem.player_move_flg = 0;
				this.shared_data.sys_window_flg |= 16;
				this.snd_on_off_chk(app);
				app.sync_time = KEY_DIR_ALL;
				// While rireki_disp_flg is set, the script does not run; only message draw flags
				// change. -521 is ~520, so bits 512 and 8 of cptDrw are cleared during those
				// effects unless mov_next_flg is set.
				if(app.rireki_disp_flg != 0){
					app.cptDrw |= (int)app.msgFlg;
					if((app.efe_draw_flg & 127) == 2 || (app.efe_draw_flg & 127) == 3 || (app.efe_draw_flg & 127) == 1 || (this.shared_data.effect_req_cnt > app.tefe_lock_cnt && app.gamPha != KEY_DIR_MAX)){
						if(!app.mov_next_flg){
							app.cptDrw &= -521;
						}
					}
					// A scr_msg_wait of 2 saves a positive uin_cnt into uin_cnt_copy and zeroes
					// uin_cnt.
					if(app.scr_msg_wait == 2){
						if(app.uin_cnt > 0){
							app.uin_cnt_copy = app.uin_cnt;
						}
						app.uin_cnt = 0;
					}
					if(app.scr_msg_wait == 3 || app.scr_msg_wait == 4){
						this.cptDraw_clr(app,app.bup_not_clr);
					}
				}else{
					// Route walking runs only when the script is unlocked, no message is waiting,
					// no effect is running (or it has finished) and no menu is open; otherwise the
					// route is reset.
					if(!this.Scr_lock_chk(app) && app.scr_msg_wait == 0 && (app.efe_draw_flg == 0 || (app.efe_draw_flg & 128) != 0) && app.mnuFlg == 0){
						this.GSYS.route_ctrl_exec();
						if(app.sys_save[31] == 0){
							app.key_pad_chg_draw = 1;
						}
						if(app.heal_auto_pha != 0){
							this.GSYS.route_ctrl_init(1);
							this.ply_next_pos_init(app);
							this.zoom_tx = (zoom_ty = -1);
						}
					}else{
						this.GSYS.route_ctrl_init(1);
						this.ply_next_pos_init(app);
					}
					this.run_scr(app);
					// A load started by the script ends the frame before paint_scr.
					if(app.game_load_flg != 0){
						app.game_load_flg = 0;
						break;
					}
					// sync_time is 90 with a menu open or any cptDrw bit of 5128 set, and 60 while
					// the script is locked or a message waits. Otherwise the KEY_DIR_ALL set on
					// entry stays.
					if(app.mnuFlg != 0 || (app.cptDrw & 5128) != 0){
						app.sync_time = 90;
					}else{
						if(this.Scr_lock_chk(app) || app.scr_msg_wait != 0){
							app.sync_time = 60;
						}
					}
				}
				this.paint_scr(app);
				this.game_end_chk(app);
				// cock_half_wait counts idle frames up to 40. Any key direction, icade move key or
				// walk target resets it to 0.
				if(gameSystem.player_move_flg == 0 && this.shared_data.key_deg == -1 && !this.icade_move_key_on()){
					if(app.cock_half_wait < 40){
						app.cock_half_wait ++;
					}
				}else{
					if(this.shared_data.key_deg != -1 || this.icade_move_key_on() || app.ply_next_pos_x >= 0 || app.ply_next_pos_y >= 0){
						app.cock_half_wait = 0;
					}
				}
				break;
			case 47:
				this.pha_btl_end_ini(app);
				break;
			case 37:
				this.pha_btl_end(app);
				break;
			case 71:
				// genCnt frames pass before the return to the field.
				if(app.genCnt > 0){
					app.genCnt --;
					break;
				}
				this.map_chr_img_set(app,app.scr_hensu[299]);
				if(app.map_op_del_flg){
					// Maps 0..2 load font set 32; other maps load USER_KEY_BUTTON_MAX.
					if(app.scr_hensu[299] <= 2){
						this.char_font_set(app,32);
					}else{
						this.char_font_set(app,USER_KEY_BUTTON_MAX);
					}
					app.map_op_del_flg = false;
				}
				if(app.scr_hensu[261] == 2){
					app.scr_hensu[261] = 0;
					this.efe_set(app,13,5,0,0,0);
				}
				app.mnuFlg = 0;
				app.selMnu = 0;
				app.map_rewrite_flg = 1;
				app.gamPha = 13;
				app.bk_gamPha = 13;
				this.shared_data.sys_window_flg &= -33;
				this.shared_data.key_spr_not_draw = 0;
				this.__setColor(app,0);
				this._fillRect(0,0,960,640);
				if(app.bk_layer_zoom != 0f){
					this.layer_zoom[1] = app.bk_layer_zoom;
					app.bk_layer_zoom = 0f;
				}
				this.key_buf_clear();
				if(app.btl_shouhi_agp_num != 0){
					this.sint_add(app,app.kakin_hensu,0,app.btl_shouhi_agp_num);
					this.data_idx_save_short(app,app.kakin_hensu,6,0,app.kakin_hensu.Length);
					this.kakin_point_update(app);
					app.btl_shouhi_agp_num = 0;
				}
				// The return depends on scr_hensu[97]: 1 goes to (3180, 2220), 2 to (2220, 2220),
				// 3 to (2700, 780), and any other value to (2700, 3900), facing 3.
				if(app.scr_hensu[299] >= 34 && app.esto_ret_kyoten_flg){
					if(app.scr_hensu[97] == 1){
						app.worpPosX = 3180;
						app.worpPosY = 2220;
					}else{
						if(app.scr_hensu[97] == 2){
							app.worpPosX = 2220;
							app.worpPosY = 2220;
						}else{
							if(app.scr_hensu[97] == 3){
								app.worpPosX = 2700;
								app.worpPosY = 780;
							}else{
								app.worpPosX = 2700;
								app.worpPosY = 3900;
							}
						}
					}
					app.worpMuki = 3;
					// 124 >> 2 is 31, the map number, and scr_hensu[260] also gets 31 as the map
					// name.
					app.worpMap = 124;
					app.scr_hensu[6] = 6;
					app.esto_ret_kyoten_flg = false;
					app.worpFlg = 2;
					app.scr_hensu[260] = 31;
				}
				break;
			case 38:
				app.gamPha = 39;
				app.genCnt = 0;
				app.sftKeyChg = 0;
				app.sftKeyChg2 = 0;
				app.q_active = 0;
				app.q_active2 = 0;
				goto case 39;
			case 39:
				this.shared_data.sys_window_flg = 16;
				this.snd_on_off_chk(app);
				app.genCnt ++;
				// The choices become active after 5 frames, with both cursors at 0.
				if(app.q_active == 0 && app.genCnt > 5){
					app.q_active = 1;
					app.selAsk = 0;
					app.q_selAsk = 0;
				}
				this.__setColor(app,0);
				this._fillRect(0,0,960,640);
				this.req_flush(1);
				this.g2d_req_init(1f);
				this.__setColor(app,16777215);
				this.setFont(0,32);
				if(gameSystem.japan){
					if(app.q_active2 == 0){
						this._drawStringWidthCenter("ゲームオーバー",480,188 + app.fonty);
					}
					// The GSP shown includes btl_shouhi_agp_num, which has not yet been committed.
					this._drawStringWidthCenter("現在の所持ＧＳＰ：" + (this.sint_get(app,app.kakin_hensu,0) + app.btl_shouhi_agp_num),480,428 + app.fonty);
				}else{
					if(app.q_active2 == 0){
						this._drawStringWidthCenter("Game Over",480,188 + app.fonty);
					}
					this._drawStringWidthCenter("Current GSP: " + (this.sint_get(app,app.kakin_hensu,0) + app.btl_shouhi_agp_num),480,428 + app.fonty);
				}
				this.setFont(0,24);
				if(app.q_active == 1){
					// q_select runs while no confirmation is open, or while an effect runs.
					if(app.q_active2 == 0 || app.efe_draw_flg != 0){
						this.q_select(app);
					}
					// q_active2 values 1-3 are the confirmation for what q_select chose. Answer 0
					// starts the closing effect; answer 1 returns to the choices.
					if(app.q_active2 != 0){
						int sel_res = 0;
						this.setFont(0,30);
						if(gameSystem.japan){
							if(app.q_active2 == 1){
								this._drawStringWidthCenter("１００ＧＳＰを消費し、途中から戦闘を再開します。",480,188 + app.fonty);
							}else{
								if(app.q_active2 == 2){
									this._drawStringWidthCenter("この戦闘の始めから再挑戦します。",480,188 + app.fonty);
								}else{
									if(app.q_active2 == 3){
										if(app.scr_hensu[299] >= 34){
											this._drawStringWidthCenter("大広間へ戻ります。",480,188 + app.fonty);
											this.__setColor(app,16711680);
											this._drawStringWidthCenter("※今回の歪められた空間で手に入れた武器は失われます。",480,490 + app.fonty);
											this.__setColor(app,16777215);
										}else{
											this._drawStringWidthCenter("タイトルへ戻ります。",480,188 + app.fonty);
										}
									}
								}
							}
							this._drawStringWidthCenter("よろしいですか？",480,250 + app.fonty);
						}else{
							if(app.q_active2 == 1){
								this._drawStringWidthCenter("For 100 GSP, you can continue from part-way through the battle.",480,188 + app.fonty);
							}else{
								if(app.q_active2 == 2){
									this._drawStringWidthCenter("Replay this battle from the beginning.",480,188 + app.fonty);
								}else{
									if(app.q_active2 == 3){
										if(app.scr_hensu[299] >= 34){
											this._drawStringWidthCenter("Return to the Great Hall.",480,188 + app.fonty);
											this.__setColor(app,16711680);
											this._drawStringWidthCenter("※ Any weapons gained in the Distortion this time will be lost.",480,490 + app.fonty);
											this.__setColor(app,16777215);
										}else{
											this._drawStringWidthCenter("Return to the title",480,188 + app.fonty);
										}
									}
								}
							}
							this._drawStringWidthCenter("Okay?",480,250 + app.fonty);
						}
						for(int j = 0; j < 2; j ++){
							int win_flg = 8;
							int str_flg = 1;
							this.__setColor(app,16777215);
							if(j == app.q_selAsk){
								this.__setColor(app,16776960);
								this.setHutiColor(app,0);
								win_flg |= 16384;
								str_flg |= 4;
							}
							app.sys_key_req_hosei_flg = 0;
							this.window_draw(app,82,312 + j * 62 - 4,800,42,win_flg,0,100);
							this.sys_key_req(14 + j,80,312 + j * 62 - 6,800,KEY_DIR_MENU,1,2);
							app.sys_key_req_hosei_flg = 1;
							if(gameSystem.japan){
								this.drawString_sub(app,gameSystem.ask_str2[j],480,312 + j * 62,str_flg);
							}else{
								this.drawString_sub(app,gameSystem.e_ask_str2[j],480,312 + j * 62,str_flg);
							}
						}
						this.setFont(0,24);
						if((app.joyCnt & 1225L) == 0L && (app.joyTrg & 49152L) != 0L){
							int old_sel = app.q_selAsk;
							app.q_selAsk = (sbyte)this.get_sc_key_idx(app.joyTrg & 49152L);
							if(old_sel == app.q_selAsk){
								sel_res = 1;
							}else{
								this.snd_req_sub(app,12,1);
								sel_res = 2;
							}
						}
						if(sel_res != 2){
							if((app.joyTrg & _KEY_DIR_SELECT) != 0 || sel_res != 0){
								this.snd_req_sub(app,13,1);
								if(app.q_selAsk == 0){
									this.efe_set(app,14,5,0,0,0);
								}else{
									app.q_active2 = 0;
								}
							}else{
								// Bits 0 and 3 of joyCnt toggle the answer: (q + 1) & 1 maps 0 to
								// 1 and 1 to 0.
								if((app.joyCnt & 9L) != 0){
									this.snd_req_sub(app,12,1);
									app.q_selAsk = (sbyte)((app.q_selAsk + 1) & 1);
								}
							}
						}
					}
				}
				this.cock_waku_draw(app,1);
				if(app.efe_draw_flg != 0){
					this.disp_efe_ctrl(app);
					if((app.efe_draw_flg & 128) != 0){
						this.__setColor(app,0);
						this._fillRect(0,0,960,640);
					}else{
						this.efe_draw(app);
					}
				}else{
					// Leaving the phase clears the screen and scr_flg[59].
					if(app.gamPha != 39){
						this.__setColor(app,0);
						this._fillRect(0,0,960,640);
						app.scr_flg[59] = 0;
					}
				}
				break;
			case 40:
				app.gamPha = 41;
				app.sftKeyChg2 = 0;
				app.sftKeyChg = 3;
				app.map_name_pha = 0;
				if(this.all_warp_use_chk(app) == 0){
					app.sftKeyChg2 = 0;
				}
				app.player_max = (sbyte)this.player_num_get(app);
				app.selCurPos = (app.show_chr = 0);
				this.world_map_show_init(app);
				this.shared_data.key_spr_not_draw = 1;
				app.selEqu = 0;
				app.genCnt = 0;
				app.selOpt = 0;
				app.selMnu = 0;
				app.genFlg = 0;
				// selOdr 0 is a town jump (maps 0..2), 1 is an escape (other maps), and -1 is
				// neither. -1 applies on maps 0..2 when scr_hensu[SYS_KEY_BUTTON_ON] is non-zero,
				// and elsewhere when the map name's escape row starts below 0 or scr_hensu[264] is
				// non-zero.
				if(app.scr_hensu[299] <= 2){
					app.selOdr = 0;
				}else{
					app.selOdr = 1;
				}
				if((app.scr_hensu[299] <= 2 && app.scr_hensu[SYS_KEY_BUTTON_ON] != 0) || (app.scr_hensu[299] > 2 && (gameSystem.map_escape_tbl[app.scr_hensu[260]][0] < 0 || app.scr_hensu[264] != 0))){
					app.selOdr = -1;
				}
				break;
			case 41:
			{
				app.sync_time = 90;
				this.snd_on_off_chk(app);
				// Event characters with flag bits set, but without KEY_DIR_SHARP, keep animating
				// behind the map.
				for(int j = 0; j < app.eveChrCnt; j ++){
					if(app.gchr_flg[j] != 0 && (app.gchr_flg[j] & KEY_DIR_SHARP) == 0){
						this.gchr_cnt_ctrl(app,j);
					}
				}
				this.paint_scr(app);
				this.world_map_show(app);
				this.cock_waku_draw(app,0);
				if(app.efe_draw_flg != 0){
					this.disp_efe_ctrl(app);
					// A negative efe_end_next_pha restores the field's soft keys and clears the
					// menu selections.
					if(app.efe_end_next_pha < 0){
						this.image_delete(app,1);
						this.shared_data.key_spr_not_draw = 0;
						app.sftKeyChg = 2;
						app.sftKeyChg2 = 5;
						app.selEqu = 0;
						app.genCnt = 0;
						app.selOpt = 0;
						app.selMnu = 0;
						app.selSys = 0;
						app.selGrp = 0;
					}
					if((app.efe_draw_flg & 128) != 0){
						// Effect 13, the fade-in after a jump, only clears the flag.
						if((app.efe_draw_flg & 127) == 13){
							app.efe_draw_flg = 0;
						}else{
							if(app.selOdr == 0){
								app.mnuFlg = 0;
								this.image_delete(app,1);
								this.image_delete(app,2);
								// A town jump multiplies cells by 60: town 16 lands at (660, 720)
								// on world map get_now_world() << 2, facing 3.
								int town = app.shop_item_list[app.selOpt];
								app.gamPha = 11;
								app.worpPosX = gameSystem.map_jump_pos_tbl[town][0] * 60;
								app.worpPosY = gameSystem.map_jump_pos_tbl[town][1] * 60;
								app.worpMuki = 3;
								app.scr_hensu[260] = (short)this.get_now_world(app);
								app.worpMap = this.get_now_world(app) << 2;
								app.worpFlg = 2;
								app.scr_hensu[6] = 6;
								this.efe_set(app,13,10,0,0,0);
								app.map_effect_mode = 2;
								// A parked ship is moved to its cell times 60, for town 16 to
								// (720, 900). An airship goes to (720, 660) below.
								if(app.scr_flg[KEY_SENSOR_INIT] != 0 || app.scr_flg[37] == 1){
									app.scr_flg[39] = 3;
									app.scr_flg[KEY_SENSOR_INIT] = 1;
									app.scr_hensu[253] = app.gchr_x[1] = app.gchr_x[app.plyIdx] = (short)(gameSystem.ship_jump_pos_tbl[town][0] * 60);
									app.scr_hensu[254] = app.gchr_y[1] = app.gchr_y[app.plyIdx] = (short)(gameSystem.ship_jump_pos_tbl[town][1] * 60);
								}
								if(app.scr_flg[58] != 0 || app.scr_flg[37] == 2 || app.scr_flg[37] == 3 || app.scr_flg[37] == 4){
									app.air_ship_addy = 0;
									app.air_ship_ofy = 0;
									app.scr_flg[40] = 3;
									app.scr_flg[58] = 1;
									app.scr_hensu[93] = app.gchr_x[2] = app.gchr_x[app.plyIdx] = (short)(gameSystem.air_ship_jump_pos_tbl[town][0] * 60);
									app.scr_hensu[94] = app.gchr_y[2] = app.gchr_y[app.plyIdx] = (short)(gameSystem.air_ship_jump_pos_tbl[town][1] * 60);
								}
								app.scr_flg[37] = 0;
								app.scr_flg[65] = 0;
								this.shared_data.key_spr_not_draw = 0;
								app.selEqu = 0;
								app.genCnt = 0;
								app.selOpt = 0;
								app.selMnu = 0;
								app.selSys = 0;
								app.selGrp = 0;
							}else{
								int dest_x = -1;
								int ret_map = -1;
								int muki = app.gchr_muki[app.plyIdx];
								int dest_y;
								int dest_map;
								// A 9999 row points into the ex tables, with element 1 as the
								// first row and element 2 as the count; the loop finds the row
								// that matches scr_hensu[268].
								if(gameSystem.map_escape_tbl[app.scr_hensu[260]][0] == 9999){
									int ex_top = gameSystem.map_escape_tbl[app.scr_hensu[260]][1];
									int ex = 0;
									while(ex < gameSystem.map_escape_tbl[app.scr_hensu[260]][2]){
										if((gameSystem.map_escape_ex_idx_tbl[ex_top + ex] + 1) == app.scr_hensu[268]){
											break;
										}
										ex ++;
									}
									if(ex < gameSystem.map_escape_tbl[app.scr_hensu[260]][2]){
										dest_map = gameSystem.map_escape_ex_tbl[ex_top + ex][0] << 2;
										dest_x = gameSystem.map_escape_ex_tbl[ex_top + ex][1] * 60;
										dest_y = gameSystem.map_escape_ex_tbl[ex_top + ex][2] * 60;
										if(gameSystem.map_escape_ex_tbl[ex_top + ex][3] >= 0){
											ret_map = gameSystem.map_escape_ex_tbl[ex_top + ex][3];
										}
									}else{
										// With no matching row, the destination is the player's
										// own spot on the current map, which is then handled as a
										// same-map move.
										dest_x = app.gchr_x[app.plyIdx];
										dest_y = app.gchr_y[app.plyIdx];
										dest_map = app.scr_hensu[299] << 2;
									}
								}else{
									dest_map = gameSystem.map_escape_tbl[app.scr_hensu[260]][0] << 2;
									// A row {17, 17, 7, 17} gives worpMap 68 (17 << 2), pixel
									// (1020, 420) and map name 17.
									dest_x = gameSystem.map_escape_tbl[app.scr_hensu[260]][1] * 60;
									dest_y = gameSystem.map_escape_tbl[app.scr_hensu[260]][2] * 60;
									if(gameSystem.map_escape_tbl[app.scr_hensu[260]][3] >= 0){
										ret_map = gameSystem.map_escape_tbl[app.scr_hensu[260]][3];
									}
								}
								if(dest_x >= 0){
									app.gamPha = 13;
									this.image_delete(app,1);
									this.shared_data.key_spr_not_draw = 0;
									app.sftKeyChg = 2;
									app.sftKeyChg2 = 5;
									app.selEqu = 0;
									app.genCnt = 0;
									app.selOpt = 0;
									app.selMnu = 0;
									app.selSys = 0;
									app.selGrp = 0;
									// A destination on another map warps with worpFlg 2; one on
									// the same map calls chara_worp and efe_wait_set(3).
									if(dest_map >> 2 != app.scr_hensu[299]){
										app.worpPosX = dest_x;
										app.worpPosY = dest_y;
										app.worpMuki = (sbyte)muki;
										app.worpMap = dest_map;
										app.worpFlg = 2;
										app.scr_hensu[6] = 6;
										// The new map opens with the iris, as after a warp.
										app.efe_wait_pha = 2;
									}else{
										this.chara_worp(app,(short)dest_x,(short)dest_y,(sbyte)muki);
										this.efe_wait_set(app,3);
									}
									if(ret_map >= 0){
										app.scr_hensu[260] = (short)ret_map;
										// A ret_map from 3 to 15 is also stored in
										// scr_hensu[1114].
										if(app.scr_hensu[260] <= 15 && app.scr_hensu[260] > 2){
											app.scr_hensu[1114] = app.scr_hensu[260];
										}
									}
								}
							}
						}
					}else{
						this.efe_draw(app);
					}
				}else{
					int decided = 0;
					// At the top level, soft key 1 closes the map with effect 14 and returns to
					// bk_gamPha. Inside a submenu it leaves the confirmation or the list.
					if((app.joyTrg & _KEY_DIR_SOFT1) != 0){
						if(app.selMnu == 0){
							this.snd_req_sub(app,14,1);
							this.efe_set(app,14,5,0,0,0);
							app.efe_end_next_pha = (short)app.bk_gamPha;
							app.sync_time = KEY_DIR_ALL;
						}else{
							this.snd_req_sub(app,14,1);
							if(app.genFlg == 0){
								app.selMnu = 0;
								app.mnuFlg = 0;
							}else{
								app.genFlg = 0;
							}
						}
					}else{
						if(app.selMnu == 0){
							// Confirm builds the town list, shown as a drum roll.
							if(app.selOdr == 0 && (app.joyTrg & 17408) != 0){
								this.snd_req_sub(app,13,1);
								app.selMnu = 1;
								app.selAsk = 1;
								if(app.selOdr == 0){
									app.mnuFlg = 1048576;
									int world = this.get_now_world(app);
									app.mnuMax = 0;
									for(int town_idx = 0; town_idx < this.mini_map_town_point[world].Length; town_idx ++){
										for(int bit_idx = 0; bit_idx < 2; bit_idx ++){
											// sint_bit_get reads bit number + 1 from the 3 entries
											// starting at scr_hensu[312]. The first set bit adds
											// the town once, named map_str[town + 3].
											if(this.map_bit_tbl[this.mini_map_town_point[world][town_idx]][bit_idx] >= 0 && this.sint_bit_get(app,app.scr_hensu,312,3,this.map_bit_tbl[this.mini_map_town_point[world][town_idx]][bit_idx] + 1) != 0){
												app.shop_item_list[app.mnuMax] = (short)this.mini_map_town_point[world][town_idx];
												if(gameSystem.japan){
													app.menu_one_page_data[app.mnuMax ++] = gameSystem.map_str[this.mini_map_town_point[world][town_idx] + 3];
												}else{
													app.menu_one_page_data[app.mnuMax ++] = gameSystem.e_map_str[this.mini_map_town_point[world][town_idx] + 3];
												}
												break;
											}
										}
									}
									this.dram_roll_init(0,1,300,262,app.shop_item_list,app.menu_one_page_data,null,300,60,app.mnuMax,5,-2,2);
								}
							}
						}else{
							if(app.selMnu == 1){
								if(app.selOdr == 0){
									// The confirmation starts at selAsk 1, which jumps; 0 returns
									// to the list.
									if(app.genFlg != 0){
										if((app.joyCnt & 1225L) == 0L && (app.joyTrg & 49152L) != 0L){
											app.selAsk = this.get_sc_key_idx(app.joyTrg & 49152L);
											decided = 1;
										}
										if((app.joyTrg & _KEY_DIR_SELECT) != 0 || decided != 0){
											this.snd_req_sub(app,13,1);
											if(app.selAsk == 0){
												app.genFlg = 0;
											}else{
												this.efe_set(app,14,10,0,0,0);
												app.sftKeyChg = 0;
											}
										}else{
											// Bits 6 and 7 of joyCnt toggle the answer.
											if((app.joyCnt & 192L) != 0){
												app.selAsk = (app.selAsk + 1) & 1;
												this.snd_req_sub(app,12,1);
											}
										}
									}else{
										app.selOpt = this.dram_item_list_ctrl(app,0,app.joyCnt);
										if((app.joyTrg & _KEY_DIR_SELECT) != 0){
											this.snd_req_sub(app,13,1);
											app.genFlg = 1;
											app.selAsk = 1;
										}
									}
								}else{
									// For an escape, answer 1 calls efe_wait_set(4) and answer 0
									// closes the confirmation.
									if((app.joyCnt & 1225L) == 0L && (app.joyTrg & 49152L) != 0L){
										app.selAsk = this.get_sc_key_idx(app.joyTrg & 49152L);
										decided = 1;
									}
									if((app.joyTrg & _KEY_DIR_SELECT) != 0 || decided != 0){
										this.snd_req_sub(app,13,1);
										if(app.selAsk == 1){
											this.efe_wait_set(app,4);
										}else{
											app.selMnu = 0;
										}
									}else{
										if((app.joyTrg & 192L) != 0){
											app.selAsk = (app.selAsk + 1) & 1;
											this.snd_req_sub(app,12,1);
										}
									}
								}
							}
						}
					}
				}
				this.game_end_chk(app);
				break;
			}
			case 58:
				this.icade_config_init(app);
				app.gamPha = 59;
				goto case 59;
			case 59:
			{
				// draw_pos_bai_flg is zeroed while the icade config runs and is restored
				// afterwards.
				int bai_flg = this.draw_pos_bai_flg;
				this.draw_pos_bai_flg = 0;
				this.icade_config_ctrl(app);
				this.draw_pos_bai_flg = bai_flg;
				break;
			}
			case 14:
				this.menu_help_init(app);
				goto case 18;
			case 18:
				this.draw_title(app);
				this.menu_help_ctrl(app);
				if(app.gamPha == 18){
					this.title_menu_back(app);
					if(app.menu_act_time != 0 || app.title_menu_end_flg == 0){
						this.menu_help_draw(app);
					}
					this.title_menu_back_end(app);
					if(app.title_jump != 0){
						this.cock_waku_draw(app,0);
					}
				}
				break;
			case 17:
				this.menu_option_init(app);
				goto case 19;
			case 19:
				this.draw_title(app);
				// sub_menu_flg 0 runs the options, 1 the settings; any other value runs neither.
				if(app.sub_menu_flg == 0){
					this.menu_option_ctrl(app);
				}else{
					if(app.sub_menu_flg == 1){
						this.menu_setting_ctrl(app);
					}
				}
				if(app.gamPha == 19){
					this.title_menu_back(app);
					if(app.menu_act_time != 0 || app.title_menu_end_flg == 0){
						if(app.sub_menu_flg == 0){
							this.menu_option_draw(app);
						}else{
							if(app.sub_menu_flg == 1){
								this.menu_setting_draw(app);
							}
						}
					}
					this.title_menu_back_end(app);
					if(app.title_jump != 0){
						this.cock_waku_draw(app,0);
					}
				}
				break;
			// Review opens the kakin menu as group 5 with soft key label 4.
			case 80:
				app.selGrp = 5;
				app.selSys = 1;
				app.sftKeyChg = 4;
				app.sftKeyChg2 = 0;
				app.gamPha = 81;
				if(gameSystem.japan){
					app.menu_title = "レビュー";
				}else{
					app.menu_title = "Review";
				}
				goto case 81;
			case 81:
				this.draw_title(app);
				this.kakin_chk_ctrl(app);
				if(app.gamPha == 81){
					this.kakin_menu_draw(app,0);
					this.cock_waku_draw(app,0);
				}
				break;
			// Resets the credit counters, stops the BGM and goes to phase 44.
			case 50:
				app.gamPha = 44;
				app.sftKeyChg = 18;
				app.sftKeyChg2 = 0;
				app.credit_timer = -6;
				app.credit_img_idx = 0;
				app.credit_img_idx2 = 0;
				app.credit_idx = 0;
				this.__setColor(app,0);
				this._fillRect(0,0,960,640);
				this.bgm_stop(app);
				break;
		}
		this.pad_chg_chk(app);
		if(this.back_draw_cnt > 0){
			this.__setColor(app,0);
			this._fillRect(0,0,960,640);
		}
		// efe_end_next_pha holds -1 for only one frame; phase 41 reads it within that frame.
		if(app.efe_end_next_pha == -1){
			app.efe_end_next_pha = 0;
		}
		// soft_all_chg_chk clears both labels to entry 0, which is blank.
		if(this.soft_all_chg_chk(app) != 0){
			if(gameSystem.japan){
				this._setSoftLabel(app,1,sftKeyTbl[0]);
				this._setSoftLabel(app,0,sftKeyTbl[0]);
			}else{
				this._setSoftLabel(app,1,e_sftKeyTbl[0]);
				this._setSoftLabel(app,0,e_sftKeyTbl[0]);
			}
		}
		// A sftKeyChg of -1 means no request. A request equal to the label already shown makes no
		// call, and the request is cleared either way.
		if(app.sftKeyChg != -1){
			if(app.sftKeyNum != app.sftKeyChg){
				if(gameSystem.japan){
					this._setSoftLabel(app,0,sftKeyTbl[app.sftKeyChg]);
				}else{
					this._setSoftLabel(app,0,e_sftKeyTbl[app.sftKeyChg]);
				}
				app.sftKeyNum = app.sftKeyChg;
			}
			app.sftKeyChg = -1;
		}
		if(app.sftKeyChg2 != -1){
			// While btl_tut_flg is set, label 6 on the second key is replaced by label 0.
			if(app.btl_tut_flg != 0 && app.sftKeyChg2 == 6){
				app.sftKeyChg2 = 0;
			}
			if(app.sftKeyNum2 != app.sftKeyChg2){
				if(gameSystem.japan){
					this._setSoftLabel(app,1,sftKeyTbl[app.sftKeyChg2]);
				}else{
					this._setSoftLabel(app,1,e_sftKeyTbl[app.sftKeyChg2]);
				}
				app.sftKeyNum2 = app.sftKeyChg2;
			}
			app.sftKeyChg2 = -1;
		}
		// After the frame, ijyou_soubi_chk runs while keep_data_chk_start is set.
		if(app.keep_data_chk_start != 0){
			this.ijyou_soubi_chk(app);
		}
	}
}
