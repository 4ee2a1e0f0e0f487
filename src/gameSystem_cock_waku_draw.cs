/*
 * Part of the shared game class that handles the menu cursor, allocates the work buffers, applies
 * sound volumes, draws framed windows and the per-frame on-screen control overlay, and turns
 * numbers into digit strings. menu_proc reads the app's joystick trigger and hold masks and the
 * shared menu cursor and scroll fields. app_mem_init allocates the inner rows of the app's jagged
 * arrays once, and those rows must exist before any other code indexes into them. cock_waku_draw
 * runs each frame and keeps its fade level in app.cock_draw_alpha, so the overlay fades over
 * several frames. The number formatters build strings one digit at a time from tables of digit
 * glyphs.
 */
using UnityEngine;
using System;

public partial class gameSystem {
	public static int cock_draw_alpha;
	/// <summary>
	/// Full-width digit glyphs, indexed by digit value 0 to 9. get_str_large_num and
	/// get_str_large_numL use this table.
	/// </summary>
	public string[] num_str_large = { "０", "１", "２", "３", "４", "５", "６", "７", "８", "９" };

	/// <summary>
	/// Handles one frame of menu input and returns the chosen cursor index, or -1 when nothing is
	/// chosen this frame. When bcol is not -1 it first fills the background rectangle. Input is
	/// read only when no dialog is open, max is positive and no scroll is running (menu_pos_spd_x
	/// is 0).
	/// </summary>
	int menu_proc(GameLib app, string[] tbl, int dsp_max, int max, int x, int y, int sizex, int sizey, int bcol, int scol, int ncol, int height, int flg)
	{
		int loop_cnt, csr_max, csr_pos;
		int loop_st = 0, loop_end = 0;
		int ret_ans = -1;
		int decide_flg = 0;

		//描画
		if (bcol != -1)
		{
			__setColor(app, bcol);
			_fillRect(x, y, sizex, sizey);
		}
		if (app.dialogFlg == 0)
		{
			if (max > 0)
			{
				if (app.menu_pos_spd_x == 0)
				{
					// A trigger from this key group selects a row directly, but only when none of
					// the masked held bits are down.
					if (((app.joyCnt & 1225L) == 0) && ((app.joyTrg & 3932160L) != 0))
					{
						// The key index is converted to a row from menu_idx_start. For example,
						// with menu_idx_start 3 and a key index of 5, csr_pos is 3 + 5 - 4 = 4.
						csr_pos = app.menu_idx_start + get_sc_key_idx(app.joyTrg & 3932160L) - 4;

						// The first press on a row only moves the cursor there. Pressing the same
						// row again counts as a decision.
						if (app.menu_csr != csr_pos)
						{
							app.menu_csr = csr_pos;
							snd_req_sub(app, KEY_DIR_SC_UP, 1);
						}
						else
						{
							decide_flg = 1;
						}
					}
					// A decision, by the select key or by a repeated direct press, plays a sound
					// and returns the current cursor at once, before any scroll handling.
					if ((app.joyTrg & _KEY_DIR_SELECT) != 0 || decide_flg != 0)
					{
						snd_req_sub(app, KEY_DIR_SC_DN, 1);

						return app.menu_csr;
					}
					else
					{
						if ((app.joyCnt & 128) != 0 || (app.joyTrg & _KEY_DIR_SC_UP) != 0)
						{
							// At the top row (0) an up input starts a one-line flick scroll
							// instead of a movement step.
							if (app.menu_csr == 0)
							{
								/* １行ずつフリックスクロールセット */
								menu_flick_set(app, 2, app.menu_csr, 1, 1);
							}
							else
							{
								// Setting a nonzero speed starts a movement step and blocks input
								// until some other code clears menu_pos_spd_x again.
								app.menu_pos_add_x = 0;
								app.menu_pos_spd_x = 1;
							}
						}
						else if ((app.joyCnt & 64) != 0 || (app.joyTrg & _KEY_DIR_SC_DN) != 0)
						{
							// Row 2 is the lower limit for down input here. There a one-line flick
							// scroll is set up in the other direction.
							if (app.menu_csr == 2)
							{
								/* １行ずつフリックスクロールセット */
								menu_flick_set(app, 0, app.menu_csr, 1, 1);
							}
							else
							{
								app.menu_pos_add_x = 0;
								app.menu_pos_spd_x = -1;
							}
						}
					}
				}
			}
		}
		return ret_ans;
	}

	/// <summary>
	/// One-time set-up of the application, run once at the end of game_sys_init: the inner arrays of
	/// app's work buffers, the achievement sync state and the analytics option memory.
	/// </summary>
	void appCanvas(GameLib app)
	{
		app_mem_init(app);
		gctrl_mem_init(app);
		game_center_ctrl_init(app);
		analytics_init();
	}

	/// <summary>
	/// Allocates the inner rows of the app's jagged arrays. Each outer array must already hold at
	/// least as many slots as its loop count. Calling this again replaces every row with a new
	/// zero-filled array, which throws away what the rows held.
	/// </summary>
	void app_mem_init(GameLib app)
	{
		int wk, a;
		for (wk = 0; wk < SYS_KEY_BUTTON_ON; wk++)
		{
			app.map_emy_data[wk] = new sbyte[SYS_KEY_BUTTON_ON];
			app.map_ex_data[wk] = new sbyte[SYS_KEY_BUTTON_ON];
			app.map_ex2_data[wk] = new sbyte[SYS_KEY_BUTTON_ON];
			app.map_ex_data_hit[wk] = new short[SYS_KEY_BUTTON_ON];
		}

		for (wk = 0; wk < KEY_DIR_ANA_ALL; wk++)
		{
			app.scr_stop[wk] = new short[4];
		}

		for (wk = 0; wk < 102; wk++)
		{
			app.map_worp[wk] = new sbyte[11];
		}

		for (wk = 0; wk < 3; wk++)
		{
			app.sav_tmp_dat[wk] = new short[120 + 1];
		}
		for (wk = 0; wk < 3; wk++)
		{
			app.sav_tmp_dat_name[wk] = new string[6];
		}
		for (wk = 0; wk < 4; wk++)
		{
			app.map_item_max_keep_tbl[wk] = new sbyte[2];
			app.lvup_cnt[wk] = new sbyte[4];
			app.lvup_ani[wk] = new sbyte[4];
		}

		for (wk = 0; wk < 6; wk++)
		{
			app.map_mon_put_dat[wk] = new short[2];
		}
		for (wk = 0; wk < 3; wk++)
		{
			app.map_mon_pat_tbl[wk] = new short[6];
		}

		for (wk = 0; wk < 6; wk++)
		{
			app.monster_dat_tbl[wk] = new int[KEY_DIR_8];
			app.btl_mon_ev_cnt[wk] = new sbyte[KEY_DIR_6];
			app.steal_end_chk[wk] = new bool[3];
			app.btl_mon_ev_chk[wk] = new bool[KEY_DIR_6];
			app.btl_emy_skill[wk] = new short[5];
		}


		for (wk = 0; wk < 300; wk++)
		{
			app._tex_size[wk] = new short[2];
		}

		for (wk = 0; wk < 4; wk++)
		{
			app.btl_get_skill[wk] = new short[KEY_DIR_16];
		}
		for (wk = 0; wk < 10; wk++)
		{
			app.draw_2d_req_efe_tbl[wk] = new int[4];
		}
		// 900 damage slots, each with 9 shorts of request data and a 6 by 3 grid of sbyte glyph
		// data.
		for (wk = 0; wk < 900; wk++)
		{
			app.req_dam_tbl[wk] = new short[9];
			app.btl_dam_moji[wk] = new sbyte[6][];
			for (int b = 0; b < 6; b++)
			{
				app.btl_dam_moji[wk][b] = new sbyte[3];
			}
		}
		for (wk = 0; wk < KEY_DIR_SC_UP; wk++)
		{
			app.btl_chr_stat_counter[wk] = new sbyte[KEY_DIR_19];
			app.btl_stat_chk_start_cnt[wk] = new sbyte[KEY_DIR_19];
			app.btl_stat_chk_max_cnt[wk] = new sbyte[KEY_DIR_19];
		}
		// Per-mover motion tables: KEY_DIR_2 groups, each with KEY_DIR_6 entries.
		for (wk = 0; wk < KEY_DIR_2; wk++)
		{
			app.move_pos_x[wk] = new short[KEY_DIR_6];
			app.move_pos_y[wk] = new short[KEY_DIR_6];
			app.move_spd[wk] = new short[KEY_DIR_6];
			app.move_wait[wk] = new short[KEY_DIR_6];
			app.move_muki[wk] = new sbyte[KEY_DIR_6];
			app.move_jmp[wk] = new sbyte[KEY_DIR_6];
			app.move_pyon_cnt[wk] = new sbyte[KEY_DIR_6];
			app.move_flg_set[wk] = new int[KEY_DIR_6];
			app.move_flg_clr[wk] = new int[KEY_DIR_6];
			app.move_pyon_rot[wk] = new sbyte[KEY_DIR_6];
			app.move_pru_cnt[wk] = new sbyte[KEY_DIR_6];
			app.move_ptn_num[wk] = new short[KEY_DIR_6];
			app.move_ang[wk] = new sbyte[KEY_DIR_6];
			app.move_ang_cnt[wk] = new sbyte[KEY_DIR_6];
			app.move_alpha[wk] = new sbyte[KEY_DIR_6];
			app.move_alpha_time[wk] = new sbyte[KEY_DIR_6];
			app.move_efe_para[wk] = new sbyte[KEY_DIR_6][];
			app.move_snd_para[wk] = new sbyte[KEY_DIR_6][];
			for (int b = 0; b < KEY_DIR_6; b++)
			{
				app.move_efe_para[wk][b] = new sbyte[7];
				app.move_snd_para[wk][b] = new sbyte[SYS_KEY_BUTTON_ON / 128];
			}

			app.move_fset_para[wk] = new short[KEY_DIR_6][][];
			app.move_hset_para[wk] = new short[KEY_DIR_6][][];
			app.move_cmd_para[wk] = new short[KEY_DIR_6][][];
			for (int b = 0; b < KEY_DIR_6; b++)
			{
				// SYS_KEY_BUTTON_ON divided by itself is 1, so each of these entries holds a
				// single pair of shorts.
				app.move_fset_para[wk][b] = new short[SYS_KEY_BUTTON_ON / SYS_KEY_BUTTON_ON][];
				app.move_hset_para[wk][b] = new short[SYS_KEY_BUTTON_ON / SYS_KEY_BUTTON_ON][];
				app.move_cmd_para[wk][b] = new short[SYS_KEY_BUTTON_ON / SYS_KEY_BUTTON_ON][];
				for (int d = 0; d < SYS_KEY_BUTTON_ON / SYS_KEY_BUTTON_ON; d++)
				{
					app.move_fset_para[wk][b][d] = new short[2];
					app.move_hset_para[wk][b][d] = new short[2];
					app.move_cmd_para[wk][b][d] = new short[2];
				}
			}

			app.move_pyon_rot_frame[wk] = new sbyte[KEY_DIR_6];
			app.move_draw_ofx[wk] = new sbyte[KEY_DIR_6];
			app.move_draw_ofy[wk] = new sbyte[KEY_DIR_6];
			app.move_blend_add[wk] = new sbyte[KEY_DIR_6];
			app.move_blend_add_cnt[wk] = new sbyte[KEY_DIR_6];
			app.move_blend_add_time[wk] = new sbyte[KEY_DIR_6];

			app.move_pos_z[wk] = new int[KEY_DIR_6];
			app.move_zspd[wk] = new int[KEY_DIR_6];
		}

		for (wk = 0; wk < 8; wk++)
		{
			app.time_stop_data[wk] = new short[4];
		}

		for (wk = 0; wk < KEY_DIR_6; wk++)
		{
			app.wk_move_efe_para[wk] = new sbyte[7];
			app.wk_move_snd_para[wk] = new sbyte[2];
			app.wk_move_fset_para[wk] = new short[1][];
			app.wk_move_hset_para[wk] = new short[1][];
			app.wk_move_cmd_para[wk] = new short[1][];
			for (int b = 0; b < 1; b++)
			{
				app.wk_move_fset_para[wk][b] = new short[SYS_KEY_BUTTON_ON / 128];
				app.wk_move_hset_para[wk][b] = new short[SYS_KEY_BUTTON_ON / 128];
				app.wk_move_cmd_para[wk][b] = new short[SYS_KEY_BUTTON_ON / 128];
			}
		}
		for (wk = 0; wk < KEY_ALL_WORK_IDX; wk++)
		{
			app.worp_para[wk] = new int[4];
		}
		for (wk = 0; wk < 4; wk++)
		{
			app.uin_posi[wk] = new short[4];
		}
		for (wk = 0; wk < KEY_DIR_16; wk++)
		{
			app.top_msg_tbl[wk] = new short[8];
		}
		for (wk = 0; wk < 11; wk++)
		{
			// The eleven key display offsets get new KeyOfs objects, because cock_waku_draw reads
			// key_disp_ofs[0] every frame.
			shared_data.key_disp_ofs[wk] = new KeyOfs();
		}

		// Effect work is set up last, after every buffer above exists.
		effect_work_init();



	}

	void app_mem_free(GameLib app)
	{
	}

	/// <summary>
	/// Turns the stored volume percentages into fractions from 0 to 1 and passes all three to the
	/// sound driver. For example, a stored 80 becomes 0.8. The first value is also kept in
	/// shared_data.sound_main_vol.
	/// </summary>
	void snd_vol_chg(GameLib app)
	{
		shared_data.sound_main_vol = (float)app.sys_save[2] / 100;
		Slb.SndDrv.vol_set(shared_data.sound_main_vol, (float)app.sys_save[KEY_DIR_12] / 100, (float)app.sys_save[KEY_DIR_13] / 100);

	}

	/// <summary>
	/// Changes one volume channel (idx 0 to 2) from a percentage. Any other idx throws on the array
	/// write. When the volume reaches 0, channel 0 also stops sound effect 0 and channel 2 stops
	/// the voice.
	/// </summary>
	void snd_vol_chg_idx(int idx, float vol)
	{
		//ダミーパラメータの存在意義がちがくなるのでショートハンドにせずに他をすべて「-1」としておきます
		float[] btnvol = { -1f, -1f, -1f };

		btnvol[idx] = vol / 100;
		Slb.SndDrv.vol_set(btnvol[0], btnvol[1], btnvol[2]);
		if (vol == 0)
		{
			if (idx == 0)
			{
				Slb.SndDrv.se_stop(0);
			}
			else if (idx == 2)
			{
				voi_stop(gameLibWork);
			}
		}
	}

	/// <summary>
	/// Draws a pattern with draw_cut_bai_flg and draw_pos_bai_flg both cleared for this call only.
	/// It saves the two flags first and puts them back afterwards, so the caller's settings are
	/// kept.
	/// </summary>
	void draw_ptn2(GameLib app, int ptn, int x, int y)
	{
		int sp_bai_cut = this.draw_cut_bai_flg;
		int sp_bai_pos = this.draw_pos_bai_flg;
		this.draw_cut_bai_flg = 0;
		this.draw_pos_bai_flg = 0;
		draw_ptn(app, ptn, x, y);
		this.draw_cut_bai_flg = sp_bai_cut;
		this.draw_pos_bai_flg = sp_bai_pos;
	}
	/// <summary>
	/// all_ptn keeps 4 ints per pattern, and the low 16 bits of the third int are used as the
	/// width. x moves left by half of it, so the given x becomes the horizontal centre. For
	/// example, a width of 120 moves x left by 60.
	/// </summary>
	void draw_ptn_center2(GameLib app, int ptn, int x, int y)
	{
		int wk;
		wk = ptn * 4;
		x -= ((app.all_ptn[wk + 2] & 0xffff) / 2);
		draw_ptn2(app, ptn, x, y);
	}
	/// <summary>
	/// Draws a stretched window from a fill pattern and eight border pieces, all chosen by mode
	/// bits. Nothing is drawn unless at least one of bits 5, 6, 11 or 12 is set.
	/// </summary>
	void window_draw3(GameLib app, int x, int y, int wh, int ht, int mode)
	{
		int col_type = 100;
		int ofx = 0;
		float sclx, scly;
		int sx, sy;
		int sclx_per, scly_per;
		int pat = 293;
		if ((mode & (1 << 20)) != 0)
		{
			// With bit 20 set, the colour switches between KEY_DIR_ANA_ALL and twice that value
			// every two frames, so the window blinks.
			col_type = KEY_DIR_ANA_ALL + ((app.sysTim / 2) & 1) * KEY_DIR_ANA_ALL;
		}
		else if ((mode & (1 << 14)) != 0)
		{
			col_type = icade_col_par_get();
		}

		// Bit 15 overrides any colour chosen above.
		if ((mode & (1 << 15)) != 0)
		{
			col_type = KEY_DIR_16;
		}
		if ((mode & (1 << 12 | 1 << 11 | 1 << 6 | 1 << 5)) != 0)
		{
			// The fill pattern is 52 px across and sits 5 px inside each edge, so wh - 10 is
			// stretched from 52 px. For example, wh 114 gives a scale of 2.0, which is 200
			// percent.
			sclx = (wh - 10) / (float)52;
			scly = (ht - 10) / (float)52;
			int px, py;
			int move_pat = 0;
			// The added 0.009 stops a float such as 1.15, stored as slightly less, from truncating
			// to 114 instead of 115.
			sclx_per = (int)((sclx + 0.009) * 100);
			scly_per = (int)((scly + 0.009) * 100);
			// Bit 6 chooses another fill pattern and moves every border pattern number down by 9.
			if ((mode & 1 << 6) != 0)
			{
				move_pat = 9;
				pat = 284;
			}
			else if ((mode & (1 << 14 | 1 << 12)) == (1 << 14 | 1 << 12))//ジャンプしない移動表示
			{
				pat = 284;
			}

			//半分透過color用の黒四角描画
			if ((mode & 1 << 11) == 0)
			{
				draw_ptn_sub2(app, pat, (x + 5), (y + 5), sclx_per, scly_per, 0, 100, col_type, 0, 0, 0, 0, 0, 0);
			}

			if ((mode & 1 << 12) == 0)
			{

				// Edge pieces are 4 px long and are stretched to cover the width left between the
				// corners. Corner pieces are drawn at 100 percent.
				sclx = (wh - KEY_DIR_MAX) / (float)4;
				sclx_per = (int)((sclx + 0.009) * 100);
				draw_ptn_sub2(app, 286 - move_pat, x + KEY_DIR_14, y, sclx_per, 100, 0, 100, col_type, 0, 0, 0, 0, 0, 0);//上
				draw_ptn_sub2(app, 291 - move_pat, x + KEY_DIR_14, y + ht - KEY_DIR_14, sclx_per, 100, 0, 100, col_type, 0, 0, 0, 0, 0, 0);//下

				scly = (ht - KEY_DIR_MAX) / (float)4;
				scly_per = (int)((scly + 0.009) * 100);
				draw_ptn_sub2(app, 288 - move_pat, x, y + KEY_DIR_14, 100, scly_per, 0, 100, col_type, 0, 0, 0, 0, 0, 0);//左
				draw_ptn_sub2(app, 289 - move_pat, x + wh - KEY_DIR_14, y + KEY_DIR_14, 100, scly_per, 0, 100, col_type, 0, 0, 0, 0, 0, 0);//右

				draw_ptn_sub2(app, 285 - move_pat, x, y, 100, 100, 0, 100, col_type, 0, 0, 0, 0, 0, 0);//左上
				draw_ptn_sub2(app, 287 - move_pat, x + wh - KEY_DIR_14, y, 100, 100, 0, 100, col_type, 0, 0, 0, 0, 0, 0);//右上
				draw_ptn_sub2(app, 290 - move_pat, x, y + ht - KEY_DIR_14, 100, 100, 0, 100, col_type, 0, 0, 0, 0, 0, 0);//左下
				draw_ptn_sub2(app, 292 - move_pat, x + wh - KEY_DIR_14, y + ht - KEY_DIR_14, 100, 100, 0, 100, col_type, 0, 0, 0, 0, 0, 0);//右下
			}
		}
	}
	/// <summary>
	/// Each frame, draws the on-screen controls (select button, d-pad, auto-battle and cursor
	/// buttons), the automatic healing prompts and the context buttons for the current menu.
	/// draw_ok hides the buttons. key_ok also hides the whole key overlay and the healing window.
	/// </summary>
	void cock_waku_draw(GameLib app, int mode)
	{
		int x = 0, y = 0, w, h, wx = 0, alpha = 100;
		int draw_ok = 1;
		int key_ok = 1;

		int scl_per = 100;
		int add_x = 0, add_y = 0;
		int pat;
		int dat, wc1, wc2;
		int add_x_size = 0, add_y_size = 0;


		{
			//押ボタン表示制御
			//ダメージ表示中なら表示しない
			if (app.efe_wait_pha != 0 || (app.efe_draw_flg != 0 && (app.efe_draw_flg & 0x7F) == 11 || (app.efe_draw_flg & 0x7F) == KEY_DIR_SC_UP))
			{
				draw_ok = 0;
			}
			//ジャスト回避時には表示しない
			else if (app.gamPha == KEY_DIR_SC_DN && (app.gchr_flg[app.plyIdx] & 1024) != 0)
			{
				draw_ok = key_ok = 0;
			}
		}

		// Outside phase KEY_DIR_SC_DN the overlay is always considered. Inside that phase it is
		// shown only when there is no script lock, message wait or airship movement, or when
		// script variable 3 is 14 or 15, or when an effect wait is running.
		if (app.gamPha != KEY_DIR_SC_DN || (((Scr_lock_chk(app) == false) && app.scr_msg_wait == 0) && app.air_ship_addy == 0 && app.air_ship_obj_x == 0 && app.air_ship_obj_y == 0) || (app.scr_hensu[3] == 14 || app.scr_hensu[3] == 15) || app.efe_wait_pha != 0)
		{
			if (shared_data.key_spr_not_draw == 0)
			{
				if (key_ok != 0)
				{
					if (app.heal_auto_pha == 0)
					{//タイムストップ中とかメッセージでてたら出さない
						if (shared_data.syswindow_key_on_wait > 0 || (shared_data.sys_window_flg & 257/*( 256  | 0 )*/) == 0 && ((shared_data.sys_window_flg & KEY_DIR_18/*(16|0)*/) == 0 && (shared_data.sys_window_flg & KEY_DIR_2/*(0|2)*/) != 0 || (shared_data.sys_window_flg & KEY_DIR_ASTER/*(0|4)*/)==0))
						{
							//--- 画面真っ白防止コード
							if (app.cock_half_wait < KEY_DIR_26)
							{
								if (app.cock_draw_alpha > KEY_DIR_26)
								{
									app.cock_draw_alpha -= 10;
								}
								else
								{
									app.cock_draw_alpha = KEY_DIR_26;
								}
								alpha = app.cock_draw_alpha;
							}
							else
							{
								if (app.cock_draw_alpha != 100)
								{
									if (app.cock_draw_alpha < 100)
									{
										app.cock_draw_alpha += 10;
									}
									else
									{
										app.cock_draw_alpha = 100;
									}
									alpha = app.cock_draw_alpha;
								}
							}
							// The fade level is then scaled by the user's opacity percentage. For
							// example, a fade of 60 with a setting of 50 draws at 30.
							alpha = alpha * app.sys_save[KEY_DIR_30] / 100;

							int kini = select_btn_typ_get(app);

							if (kini != 0)
							{
								x = 746 + disp_size_ofs;
								y = 514 + screen_ofy - 46;
								select_btn_draw(app, kini, x, y, alpha);
							}

							// The virtual d-pad is drawn only when sys_save[KEY_DIR_14] is above 1
							// and sys_save[KEY_DIR_17] is 0. A setting of 3 draws it at the
							// KEY_ALL_WORK_IDX scale instead of 100.
							if (app.sys_save[KEY_DIR_14] > 1 && app.sys_save[KEY_DIR_17] == 0)
							{
								x = KEY_DIR_30 + shared_data.key_disp_ofs[0].ofsX - disp_size_ofs;
								y = 340 + shared_data.key_disp_ofs[0].ofsY + screen_ofy;
								w = 60;
								pat = 100;
								//ボタンのコンフィグがある場合は
								if (app.sys_save[KEY_DIR_14] == 3)
								{
									pat=KEY_ALL_WORK_IDX;
								}
								int lpg = 0;

								if ( shared_data.key_deg != -1 )
								{
									// The current analog flag value is compared for an exact match
									// with eight flag combinations. Each pair of neighbouring
									// entries shares one of the sprites 3 to 6.
									long[] dir_flg_tbl = { 64L, 65L, 1L, 129L, 128L, 136L, 8L, 72L };
									int[] dir_ptn_tbl = { 3, 3, 4, 4, 5, 5, 6, 6 };
									for ( int l = 0; l < 8; l++ )
									{
										if ( shared_data.analog_key_dir_flg == dir_flg_tbl[ l ] )
										{
											//アナログキー可動範囲
											int idx= dir_ptn_tbl[ l ];
											SprReqSub( shared_data.sys_tex_font[ idx ], x, y, -1, -1, -1, -1, 0, 0, pat, pat, 0, -1, 0, alpha, 100 );
											lpg = 1;
											break;
										}

									}
								}
								//十字キーコンフィグ描画
								if ( lpg == 0 )
								{
									SprReqSub( shared_data.sys_tex_font[ 2 ], x, y, -1, -1, -1, -1, 0, 0, pat, pat, 0, -1, 0, alpha, 100 );
								}
								
							}
							if (draw_ok != 0)
							{
								/* 自動戦闘 */
								if( app.scr_flg[KEY_DIR_1] == 0
								&& app.scr_hensu[261] == 0
								&& app.btl_jump == 0
								&& app.sys_save[KEY_DIR_ALL] != 0 )
								{
									menu_ckpt_item_draw( app, 2, 860 + screen_ofx, 10 - screen_ofy, 3, 0, KEY_DIR_2 );
									icase_joy_act_req( 106, 0 );
								}

								/* カーソル */
								if( app.sys_save[KEY_DIR_15] != 0 )
								{
									x = 860 + screen_ofx;
									y = 210 - screen_ofy;
									pat = 100;
									add_x_size = add_y_size = 0;
									// While this key is held, the cursor button is drawn at the
									// KEY_ALL_WORK_IDX scale. Half of the size difference is added
									// to x and y, so the icon shrinks or grows about its centre.
									if( ( app.joy & key_idx_flg_tbl[KEY_DIR_3] ) != 0 )
									{
										pat = KEY_ALL_WORK_IDX;
										//ボタン押下中に大きさが変化する
										wc1 = ( get_ptn_width( app, 10 ) * 70 ) / 100;
										wc2 = ( get_ptn_height( app, 10 ) * 70 ) / 100;
										// Worked example: with pattern 10 100 px wide, wc1 is 70.
										// A pressed scale of 90 would give (70 - 63) / 2 = 3 px of
										// offset.
										add_x_size = ( wc1 - ( ( wc1 * pat ) / 100 ) ) / 2;
										add_y_size = ( wc2 - ( ( wc2 * pat ) / 100 ) ) / 2;
									}
									// The final scale is 70 percent of pat, to match the 70
									// percent base size used for wc1 and wc2.
									pat = ( pat * 70 ) / 100;
									draw_menu_icon_button( app, 260, x + add_x_size, y + add_y_size, pat, KEY_DIR_3, alpha, 100, 0, 0, 0, 0 );

								}

								pad_chg_draw( app, alpha );
							}

						}
					}
					// Automatic healing phases. Phase 1 asks a yes/no question, and phases 2 to 4
					// show the result. Phases 3 and 4 are errors and are drawn in red.
					if( app.heal_auto_pha != 0 )
					{
						__setColor(app,0xffffff);
						if( app.heal_auto_pha == 1 )
						{
							if( japan )
							{
								// (selAsk + 1) & 1 swaps 0 and 1 before the value is passed as the
								// yes/no selection.
								sel_window_draw(app, 0, 205, menu_sel_str_tbl[5], menu_sel_ans_str_tbl[5], 2, ((app.selAsk+1)&1), KEY_DIR_5, 1);
							}
							else
							{
								sel_window_draw(app, 0, 205, e_menu_sel_str_tbl[5], e_menu_sel_ans_str_tbl[5], 2, ((app.selAsk+1)&1), KEY_DIR_5, 1);
							}
						}
						else
						{
							window_draw( app, 0, 205, 960, 230, 1, 5, 100 );
							setShadowColor(app,0);
							setFont( 0, KEY_DIR_18 );
							
							if( japan )
							{
								if( app.heal_auto_pha == 2 )			drawString_sub( app,"ＨＰを回復しました。", 480, 307, 9);
								else if( app.heal_auto_pha == 3 )	{ __setColor(app,0xFF0000);drawString_sub(app,"全員のＨＰはすでに最大値です！",  480, 307, 9);}
								else if( app.heal_auto_pha == 4 )	{ __setColor(app,0xFF0000);drawString_sub(app,"回復魔法を使用できるキャラクターがいません！",  480, 307, 9);}
							}
							else
							{
								if( app.heal_auto_pha == 2 )			drawString_sub( app,"HP restored.", 480, 307, 9);
								else if( app.heal_auto_pha == 3 )	{ __setColor(app,0xFF0000);drawString_sub(app,"All members' HP already at max!",  480, 307, 9);}
								else if( app.heal_auto_pha == 4 )	{ __setColor(app,0xFF0000);drawString_sub(app,"There are no characters who can use recovery magic!",  480, 307, 9);}
							}

							// The arrow pattern moves 0 to 4 px up and down, one step every 4
							// frames.
							draw_ptn( app, 57, 860, 355 + ( app.sysTim / 4 ) % 5 );
							sys_key_req( KEY_DIR_4, -screen_ofx, -screen_ofy, screen_width, screen_height,1, 2 );
						}
					}

				}
			}
		}

		if( draw_ok != 0 )
		{

			// The context buttons are skipped during airship movement. They are also skipped while
			// a script lock or message wait runs with script variable 3 at KEY_DIR_12 or
			// KEY_DIR_13.
			if( app.air_ship_addy == 0 && app.air_ship_obj_x == 0 && app.air_ship_obj_y == 0 )
			{
				if((Scr_lock_chk(app) == false && app.scr_msg_wait == 0) || (app.scr_hensu[3] != KEY_DIR_12 && app.scr_hensu[3] != KEY_DIR_13))
				{

				if( mode != 1 )
				{
					// c_menu_return[0] holds a code that chooses which checkpoint button to draw
					// and where. This layout is used outside phase KEY_DIR_20 or whenever a menu
					// is open. The next branch gives other positions for phase KEY_DIR_20 with no
					// menu open.
					if( app.c_menu_return[0] != 0 && ( app.gamPha != KEY_DIR_20 || app.mnuFlg != 0 ))
					{
						if(app.c_menu_return[0] == 3)menu_ckpt_item_draw( app, 0, 10, 10, 2, 0, 8 );
						else if(app.c_menu_return[0] == 2 && twitter_req_stat == 0)menu_ckpt_item_draw( app, 1, 860 + screen_ofx, 310 - screen_ofy, 2, 0, 8 );
						else if(app.c_menu_return[0] == 4)
						{
							int mofsy=0;
							
							//マンサかマップの管理画面の時は下げて表示する
							if(app.yad_plate_flg != 0 || app.scr_msg_shop_msg_flg != 0)
							{
								mofsy=-screen_ofy;
							}
							menu_ckpt_item_draw( app, 0, 10, 10 + mofsy, 0, 0, 8 );
						}
						else if(app.c_menu_return[0] == 9)menu_ckpt_item_draw( app, 3, 10, 10, 2, 0, 8 );
						else if(app.c_menu_return[0] == KEY_DIR_3)
						{
							//ここで初期化processがまわる
							if(double_touch_chk_flg==false)
							{
								double_touch_init(true);
							}
							__setColor(app, 0xCCCCCC);
							if(japan){
							_drawString("ダブルタップでスキップ",670,6);
							}else{
							_drawString("Double-tap to skip",670,6);
							}
						}

					}
					else if( app.c_menu_return[0] != 0 )
					{
						if(app.c_menu_return[0] == 3)menu_ckpt_item_draw( app, 0, 14 - disp_size_ofs, 6 - screen_ofy, 0, 0, 8 );
						else if(app.c_menu_return[0] == 2)menu_ckpt_item_draw( app, 1, 10 - screen_ofx, 4 - screen_ofy, 0, 0, 8 );
						else if(app.c_menu_return[0] == 4)menu_ckpt_item_draw( app, 0, 14 - disp_size_ofs, 6 - screen_ofy, 0, 0, 8 );
					}
					if( app.c_menu_return[1] != 0 )
					{
						// Code 5 draws its button only when the matching sys_save setting is
						// nonzero, and it also sends action request 105.
						if(app.c_menu_return[1] == 5)
						{
							if(app.sys_save[KEY_DIR_MAX] != 0)
							{
								menu_ckpt_item_draw( app, KEY_DIR_21, 860 + screen_ofx, 110 - screen_ofy, 3, 0, 9 );
								icase_joy_act_req( 105, 0 );
							}
						}
						else if(app.c_menu_return[1] == KEY_DIR_27)menu_ckpt_item_draw( app, 5, 860 + screen_ofx, 10 - screen_ofy, 3, 0, 9 );
						else if(app.c_menu_return[1] == 6)menu_ckpt_item_draw( app, 7, 685, KEY_DIR_4, 3, 0, 9 );
						else if(app.c_menu_return[1] == KEY_DIR_2)menu_ckpt_item_draw( app, 0, 685, KEY_DIR_4, 3, 0, 9 );
					}
				}
				else
				{
					if( app.c_menu_return[0] != 0 && app.c_menu_return[0] == 3 )
					{
						// In mode 1 with code 3 and battle phase KEY_DIR_20, weapon selection help
						// is drawn. With no selection it shows a heading and the equipped count
						// out of the maximum. For selUse 0 it shows the weapon name, or bare hands
						// when the weapon number is -1. Otherwise it shows a skill.
						if( app.btl_pha ==  KEY_DIR_20)
						{
							menu_title_draw( app, 0, 0 - screen_ofy );
							window_draw( app, 0, KEY_SENSOR_INIT - screen_ofy, 960, 136, 1, 3, 100 );
							setFont( 0, KEY_DIR_16 );
							__setColor(app,0xffffff);
							setShadowColor(app,0);
							if( app.selUse == -1 || app.selGrp == -1 )
							{
								if(japan) drawString_sub( app, menu_sel_str_tbl[KEY_DIR_ANA_ALL3][0], 480, 106 - screen_ofy, 9 );
								else drawString_sub( app, e_menu_sel_str_tbl[KEY_DIR_ANA_ALL3][0], 480, 106 - screen_ofy, 9 );
								__setColor(app, 0xffff00);
								if(japan){
								drawString_sub( app, "武器装備状況（" + btl_chr_wep_soubi_max( app, app.scr_hensu[269+app.btl_act_que_tbl[0]] ) + "／" + get_wep_soubi_max( app ) + "）", 600, 144 - screen_ofy, 8 );
								}else{
								drawString_sub( app, "Weapon equip status: (" + btl_chr_wep_soubi_max( app, app.scr_hensu[269+app.btl_act_que_tbl[0]] ) + "/" + get_wep_soubi_max( app ) + ")", 600, 144 - screen_ofy, 8 );
								}
							}
							else if( app.selUse == 0 )
							{
								int a = get_chr_wep_item_no( app, app.scr_hensu[269+app.btl_act_que_tbl[0]], app.selGrp );
								if(japan){
								drawString_sub( app, menu_sel_str_tbl[KEY_SENSOR_INIT][0], 144, 74 - screen_ofy + 31, 8 );
								}else{
								drawString_sub( app, e_menu_sel_str_tbl[KEY_SENSOR_INIT][0], 144, 74 - screen_ofy + 31, 8 );
								}
								__setColor(app, 0xffff00 );
								if(japan){
								if( a == -1 )
									drawString_sub( app, "素　手", 112, 64 - screen_ofy, 8 );
								else
									drawString_sub( app, item_nam_tbl[a], 112, 64 - screen_ofy, 8 );
								}else{
								if( a == -1 )
									drawString_sub( app, "Empty handed", 112, 64 - screen_ofy, 8 );
								else
									drawString_sub( app, e_item_nam_tbl[a], 112, 64 - screen_ofy, 8 );
								}
							}
							else
							{
								int a = get_chr_wep_param_no( app, app.scr_hensu[269+app.btl_act_que_tbl[0]], app.selGrp );
								// The skill descriptions have three lines for each skill, starting
								// at p * 3, and only the first two are drawn.
								int p = get_wep_param( app, a, KEY_DIR_3 );
								int i;
								if(japan == false)setFont( 0, KEY_DIR_8 );
								for( i=0; i<2; i++ )
								{
									if(japan){
									drawString_sub( app, skill_setumei_tbl[p*3+i], 144, 74 - screen_ofy + i*36 + 31, 8 );
									}else{
									drawString_sub( app, e_skill_setumei_tbl[p*3+i], 144, 74 - screen_ofy + i*36 + 31, 8 );
									}
								}

								__setColor(app, 0xffff00 );
								if(japan){
								drawString_sub( app, skill_name_tbl[p], 112, 64 - screen_ofy, 8 );
								}else{
								drawString_sub( app, e_skill_name_tbl[p], 112, 64 - screen_ofy, 8 );
								}
							}
							// The font is reset after the help text, so later drawing does not use
							// the sizes set here.
							setFont( 0, KEY_DIR_10 );
						}
						menu_ckpt_item_draw( app, 0, 14, 6 - screen_ofy, 2, 0, 8 );
					}
				}

				}
			}
		}

	}

	/// <summary>
	/// Builds the digits from the lowest one up, putting each in front of the ones before it. zketa
	/// sets a minimum number of digits filled with leading zeros and does not count the sign. For
	/// example, 7 with zketa 3 gives "007", and -7 gives "-007". A number with more digits than
	/// zketa keeps all of them, so 1234 with zketa 2 is "1234".
	/// </summary>
	string get_str_small_num( GameLib app, int data, int zketa )
	{
		int wk;
		int mnsflg = 0;
		System.Text.StringBuilder buf=new System.Text.StringBuilder();

		if( data < 0 )
		{
			mnsflg = 1;
			data *= -1;
		}

		// The do-while loop always runs at least once, so 0 with zketa 0 gives "0".
		do{
			wk =  data % 10 ;
			data /= 10;
			buf.Insert(0, e_num_str_large[wk]);
			
			if( zketa != 0 ) zketa--;
			
		}while( data != 0 || zketa != 0 );

		// The minus sign goes in front after the padding. Japanese uses the full-width minus and
		// other languages the half-width one.
		if( mnsflg != 0 ){
			if(japan){
				//全角に
				buf.Insert(0, "－");
			}else{
				//半角に
				buf.Insert(0, "-");
			}
		}
		return buf.ToString();
	}
	/// <summary>
	/// The same formatting with full-width digits. Non-Japanese text goes to get_str_small_num
	/// instead.
	/// </summary>
	string get_str_large_num( GameLib app, int data, int zketa )
	{
		if(!japan){
			return get_str_small_num(app, data, zketa);
		}
		int wk;
		int mnsflg = 0;
        System.Text.StringBuilder buf=new System.Text.StringBuilder();
		
		if( data < 0 ){
			mnsflg = 1;
			data *= -1;
		}

		do{
			wk =  data % 10 ;
			data /= 10;

			buf.Insert(0, num_str_large[wk]);
			
			if( zketa != 0 ) zketa--;

		}while( data != 0 || zketa != 0 );

		if( mnsflg != 0 )
		{
			if(japan){
				//全角に
				buf.Insert(0, "－");
			}else{
				//半角に
				buf.Insert(0, "-");
			}
		}
		return buf.ToString();
	}
	/// <summary>
	/// The long-value version of the digit loop. It always uses full-width digits whatever the
	/// language and has no step for a minus sign.
	/// </summary>
	string get_str_large_numL( GameLib app, long data, int zketa )
	{
		long wk;
        System.Text.StringBuilder buf=new System.Text.StringBuilder();
		
		do{
			wk = ( data % 10 );
			data /= 10;

			
			buf.Insert(0, num_str_large[wk]);
			
			if( zketa != 0 ) zketa--;

		}while( data != 0 || zketa != 0 );

		return buf.ToString();
	}
	/// <summary>
	/// Counts the decimal digits by finding the first limit the value does not exceed. Zero and
	/// negative values give 1, and 100 gives 3. The loop stops before the last table entry, so
	/// every value above 99999 gives 6, including 1234567.
	/// </summary>
	int get_num_keta(GameLib app, int data)
	{
		int i;
		int[] tbl ={ 9, 99, 999, 9999, 99999, 999999 };

		for( i = 0; i < tbl.Length-1 ; i++ ){
			if( data <= tbl[i] ){
				break;
			}
		}
		return i+1;
	}
}
