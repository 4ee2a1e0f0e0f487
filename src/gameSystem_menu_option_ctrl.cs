/*
 * Runs the options menu for one call. It first picks the row table by whether the game is cleared
 * and works out the four-row page being shown. It then handles, in order, page touches and flicks,
 * key and touch input for the option rows, the three volume bars, the sound test list, the reset
 * prompts, and finally leaving the menu back to the title. Each row maps through optIdxTbl to an
 * option number, which indexes opt_idx_cnt for its value count and sys_sav_tbl for its byte in
 * app.sys_save; changed values are written there and the first 256 bytes are stored with
 * data_idx_save. Cursor, page, sub-menu and hold-speed state all live on app, and page scrolls and
 * the title exit only start here and complete on later calls.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public partial class gameSystem
{
	// The number of values of each option, and the system save byte holding it (-1: none).
	public int[] opt_idx_cnt = { 101, 101, 101, 4, 2, 1, 2, 2, 2, 2, 4, 1, 2, 2, 2, 2, 1, 1, 2, 2, 1, 2 };
	public int[] sys_sav_tbl = { 2, 26, 27, 25, 6, -1, 65, 70, 46, 71, 28, -1, 55, 29, 22, 3, -1, -1, 61, 48, -1, 74 };
	// The rows once the game is cleared (sys_save[19]): the same options.
	public sbyte[] opt_dat_idx_clr = { 4, 3, 18, 5, 6, 7, 8, 9, 10, 11, 20, 21, 12, 13, 14, 15, 0, 1, 2, 16, 19, 32, 32, 32, 17 };
	// The tunes of the sound test, by their BGM numbers.
	public short[] sound_test_num_tbl = { 0, 1, 2, 3, 4, 5, 6, 7, 8 };
	public string[] e_sound_test_str_tbl;
	/// <summary>
	/// Nine labels, matching the nine tune numbers above and the list size of 9 set when the sound
	/// test opens.
	/// </summary>
	public string[] sound_test_str_tbl = { "ＢＧＭ　０１", "ＢＧＭ　０２", "ＢＧＭ　０３", "ＢＧＭ　０４", "ＢＧＭ　０５", "ＢＧＭ　０６", "ＢＧＭ　０７", "ＢＧＭ　０８", "ＢＧＭ　０９" };
	private void menu_option_ctrl(GameLib app)
	{
		// Set when this call already selected or dragged a volume bar, so the drag loop below
		// skips that bar; touchDecided is set to 1 when a touch confirms, and is then handled like
		// the decide key.
		int analogTouched = 0;
		int touchDecided = 0;
		// One mask per volume bar j = 0, 1, 2, tested against app.joy for a held bar and
		// app.joyTrg for a new touch.
		long analogKey0 = 2251799813685248L;
		long analogKey1 = 4503599627370496L;
		long analogKey2 = 9007199254740992L;
		sbyte[] optIdxTbl;
		if (app.sys_save[19] == 0)
		{
			optIdxTbl = this.opt_dat_idx_nor;
		}
		else
		{
			optIdxTbl = this.opt_dat_idx_clr;
		}
		// Row count of the current page. With the 25-entry cleared table, lastPageSta is 24;
		// because 25 is not a multiple of 4, a page starting at 24 has 25 % 4 = 1 row.
		int selOptEndNo = 4;
		int pageItemCount = 25;
		int optCount = optIdxTbl.Length;
		int lastPageSta = optCount / 4 * 4;
		// When the count divides evenly, for example 24 rows, 24 would start an empty page, so the
		// last page starts at 20.
		if (lastPageSta == optCount)
		{
			lastPageSta -= 4;
		}
		else if (app.selOptSta >= lastPageSta)
		{
			selOptEndNo = optCount % 4;
		}
		// Entries of 32 are blank rows and don't count. For the cleared table, the page at 20
		// holds 19, 32, 32, 32, so only 1 row can take the cursor.
		for (int i = 0; i < 4; i++)
		{
			if (app.selOptSta + i >= optCount)
			{
				break;
			}
			if (optIdxTbl[app.selOptSta + i] == 32)
			{
				selOptEndNo--;
			}
		}
		// Input is read only while no menu animation, title exit or vibration is running.
		if (app.menu_act_time == 0 && app.title_menu_end_flg == 0 && (app.selGrp != 0 || app.title_jump != 0) && app.vib_time_cnt == 0)
		{
			int j;
			// j stays below 3 only when the selected volume row's bar is being held; paging by
			// touch is then skipped so the drag isn't taken as a flick.
			for (j = 0; j < 3; j++)
			{
				if (app.selOpt == 16 + j)
				{
					if ((app.joy & ((j == 0) ? analogKey0 : ((j == 1) ? analogKey1 : analogKey2))) != 0L)
					{
						break;
					}
				}
			}
			int touchResult = 0;
			if (j >= 3 && app.selSubMnu == 0 && app.selItm == 0)
			{
				touchResult = this.menu_flick_chk(app, app.selOptSta, lastPageSta);
				if (touchResult == 0)
				{
					// (25 + 3) / 4 gives 7 pages. A positive result is the touched page plus one;
					// touching the page already shown just resets the page window.
					touchResult = this.page_window_touch_ctrl(app, 480, 195, 28, 36, (pageItemCount + 4 - 1) / 4, app.selOptSta / 4);
					if (touchResult > 0)
					{
						if (touchResult - 1 != app.selOptSta / 4)
						{
							this.snd_req_sub(app, 13, 1);
							this.menu_flick_set(app, touchResult - 1, app.selOptSta, 4, 0);
						}
						else
						{
							this.page_window_touch_init(app);
						}
					}
				}
				else if (touchResult == 2)
				{
					this.menu_flick_set(app, 0, app.selOptSta, 4, 1);
				}
				else if (touchResult == 3)
				{
					this.menu_flick_set(app, lastPageSta / 4, app.selOptSta, 4, 1);
				}
			}
			// Any nonzero touch result means this call was a paging gesture, so row input is
			// skipped.
			if (touchResult == 0)
			{
				// 1225 combines the 1024, 128, 64 and 9 masks tested below; touches count only
				// while none of those keys is held.
				if ((app.joyCnt & 1225L) == 0L)
				{
					if (app.selItm != 0)
					{
						if ((app.joyTrg & 49152L) != 0L)
						{
							// The touch index is doubled, so the two keys land on selPos 0 (stop)
							// or 2 (play) used below.
							app.selPos = (short)(this.get_sc_key_idx(app.joyTrg & 49152L) * 2);
							touchDecided = 1;
						}
					}
					else if (app.selSubMnu == 0)
					{
						int tapOpt = app.selOpt;
						for (j = 0; j < 3; j++)
						{
							if ((app.joyTrg & ((j == 0) ? analogKey0 : ((j == 1) ? analogKey1 : analogKey2))) != 0L)
							{
								if (app.selOpt != 16 + j)
								{
									analogTouched = 1;
									app.selOpt = 16 + j;
									this.snd_req_sub(app, 12, 1);
								}
								break;
							}
						}
						if (j >= 3 && (app.joyTrg & 8323072L) != 0L)
						{
							// Row keys are offset by 2 from the page start; tapping the row
							// already selected confirms it, and any other tap only moves the
							// cursor.
							tapOpt = app.selOptSta + this.get_sc_key_idx(app.joyTrg & 8323072L) - 2;
							if (app.selOpt == tapOpt)
							{
								touchDecided = 1;
							}
							else
							{
								app.selOpt = tapOpt;
								this.snd_req_sub(app, 12, 1);
							}
						}
					}
					else if (app.selSubMnu == 1)
					{
						if ((app.joyTrg & 49152L) != 0L)
						{
							app.selAsk = this.get_sc_key_idx(app.joyTrg & 49152L);
							touchDecided = 1;
						}
					}
					else if ((app.joyTrg & 1048576L) != 0L)
					{
						touchDecided = 1;
					}
				}
				if (app.selItm != 0)
				{
					int selectHeld = (((app.joyTrg & 1024L) != 0L) ? 1 : 0);
					// The list receives held keys only while the middle position (1) is selected.
					app.itemIdx = this.dram_item_list_ctrl(app, 2, (app.selPos == 1) ? app.joyCnt : 0L);
					if ((app.joyTrg & 1024L) != 0L || touchDecided != 0)
					{
						this.snd_req_sub(app, 13, 1);
						int playDirect = 0;
						if (selectHeld == 0 && (app.joyTrg & 1024L) != 0L)
						{
							playDirect = 1;
						}
						// Decide on position 2 plays the chosen tune and records it in bk_bgm; on
						// position 0 it stops the music and sets bk_bgm to -1.
						if (app.selPos == 2 || playDirect != 0)
						{
							app.bk_bgm = app.have_item_list[app.itemIdx];
							this.bgm_req(app, app.bk_bgm);
						}
						else if (app.selPos == 0)
						{
							app.bk_bgm = -1;
							this.bgm_stop(app);
						}
					}
					else
					{
						int oldSelPos = app.selPos;
						// Left and right cycle selPos through 0, 1, 2 and wrap, so left from 0
						// gives 2.
						if ((app.joyTrg & 128L) != 0L)
						{
							app.selPos -= 1;
							if (app.selPos < 0)
							{
								app.selPos = 2;
							}
						}
						else if ((app.joyTrg & 64L) != 0L)
						{
							app.selPos += 1;
							if (app.selPos > 2)
							{
								app.selPos = 0;
							}
						}
						if (oldSelPos != app.selPos)
						{
							this.snd_req_sub(app, 12, 1);
						}
					}
				}
				else if (app.selSubMnu == 0)
				{
					if ((app.joyTrg & 33554432L) != 0L)
					{
						this.snd_req_sub(app, 13, 1);
						// Adding 1 and masking with 1 toggles selEqu between 0 and 1.
						app.selEqu = (app.selEqu + 1 & 1);
					}
					else if ((app.joyCnt & 9L) != 0L)
					{
						this.opt_csr_ctrl(app, 4, selOptEndNo);
						app.genCnt = 0;
					}
					else if (app.selOpt >= 16 && app.selOpt <= 18 && (app.joyCnt & 192L) != 0L)
					{
						int optDatIdx = optIdxTbl[app.selOpt];
						// Holding left or right speeds up by one step per call, up to 20. A value
						// of 5 with genCnt 7 gives -2, which clamps to 0. The sum stays within
						// sbyte range, since at most 100 + 20 = 120.
						app.genCnt++;
						if (app.genCnt >= 20)
						{
							app.genCnt = 20;
						}
						if ((app.joyCnt & 128L) != 0L)
						{
							// Left at 0 wraps to 100, and right at 100 wraps to 0.
							if (app.sys_save[this.sys_sav_tbl[optDatIdx]] == 0)
							{
								app.sys_save[this.sys_sav_tbl[optDatIdx]] = 100;
							}
							else
							{
								app.sys_save[this.sys_sav_tbl[optDatIdx]] -= (sbyte)app.genCnt;
								if (app.sys_save[this.sys_sav_tbl[optDatIdx]] < 0)
								{
									app.sys_save[this.sys_sav_tbl[optDatIdx]] = 0;
								}
							}
						}
						else if (app.sys_save[this.sys_sav_tbl[optDatIdx]] == 100)
						{
							app.sys_save[this.sys_sav_tbl[optDatIdx]] = 0;
						}
						else
						{
							app.sys_save[this.sys_sav_tbl[optDatIdx]] += (sbyte)app.genCnt;
							if (app.sys_save[this.sys_sav_tbl[optDatIdx]] > 100)
							{
								app.sys_save[this.sys_sav_tbl[optDatIdx]] = 100;
							}
						}
						this.snd_vol_chg_idx(optDatIdx, app.sys_save[this.sys_sav_tbl[optDatIdx]]);
					}
					else if ((app.joyCnt & 128L) != 0L || touchDecided == 2 || (app.joyTrg & 4096L) != 0L)
					{
						// Paging left on the first page wraps to the last page, and paging right
						// on the last page wraps to page 0 through menu_flick_set.
						if (app.selOptSta > 0)
						{
							this.snd_req_sub(app, 12, 1);
							app.menu_pos_add_x = 0;
							app.menu_pos_spd_x = 1;
						}
						else
						{
							this.snd_req_sub(app, 12, 1);
							this.menu_flick_set(app, lastPageSta / 4, app.selOptSta, 4, 1);
						}
					}
					else if ((app.joyCnt & 64L) != 0L || touchDecided == 3 || (app.joyTrg & 8192L) != 0L)
					{
						if (app.selOptSta < lastPageSta)
						{
							this.snd_req_sub(app, 12, 1);
							app.menu_pos_add_x = 0;
							app.menu_pos_spd_x = -1;
						}
						else
						{
							this.snd_req_sub(app, 12, 1);
							this.menu_flick_set(app, 0, app.selOptSta, 4, 1);
						}
					}
					else
					{
						// Releasing left and right resets the hold speed, so the next press starts
						// with steps of 1.
						if (app.selOpt >= 16 && app.selOpt <= 18 && (app.joy & 192L) == 0L)
						{
							app.genCnt = 0;
						}
						for (j = 0; j < 3; j++)
						{
							if (analogTouched == 0 && app.selOpt == 16 + j)
							{
								if ((app.joy & ((j == 0) ? analogKey0 : ((j == 1) ? analogKey1 : analogKey2))) != 0L)
								{
									int barPos = this.get_analog_item_bar_cur_pos(app, 359, 504, 1, j + 1);
									// Scales the bar position to 0 to 100: 504 gives 100, and 252
									// gives 32767 * 100 / 65535 = 49.
									int volume = barPos * 65535 / 504 * 100 / 65535;
									int oldVolume = app.sys_save[this.sys_sav_tbl[optIdxTbl[16 + j]]];
									app.sys_save[this.sys_sav_tbl[optIdxTbl[16 + j]]] = (sbyte)volume;
									if (oldVolume != app.sys_save[this.sys_sav_tbl[optIdxTbl[16 + j]]])
									{
										this.snd_vol_chg_idx(j, volume);
										app.opt_sound_chg_flg[j] = 1;
									}
									analogTouched = 1;
								}
								else if (app.opt_sound_chg_flg[j] != 0)
								{
									if (j == 1)
									{
										this.snd_req_sub(app, 12, 1);
									}
									else if (j == 2)
									{
										this.voice_req_trans("voi", 1);
									}
									app.opt_sound_chg_flg[j] = 0;
								}
							}
						}
						if (app.selOpt < 16 || app.selOpt > 18)
						{
							if ((app.joyTrg & 1024L) != 0L || touchDecided != 0)
							{
								// Row 1 does nothing while btl_jump or title_jump is set, and no
								// confirm sound plays for it then.
								if (app.selOpt != 1 || (app.btl_jump == 0 && app.title_jump == 0))
								{
									this.snd_req_sub(app, 13, 1);
								}
								if (app.selOpt == 9)
								{
									this.menu_setting_init(app);
								}
								else if (app.selOpt == 19 || app.selOpt == 24)
								{
									// Rows 19 and 24 open the yes/no prompt with the first answer
									// selected.
									app.selSubMnu = 1;
									app.selAsk = 0;
								}
								else if (app.selOpt == 10)
								{
									// The controller's button settings open from the title only;
									// leaving them comes back to these options (phase 17).
									if (app.title_jump != 0)
									{
										app.gamPha = 58;
									}
								}
								else if (app.selOpt == 3)
								{
									app.selItm = 1;
									app.have_item_list_max = 9;
									// Fills the list from sound_test_num_tbl, then opens it with
									// the label table that matches the language.
									for (int k = 0; k < app.have_item_list_max; k++)
									{
										app.have_item_list[k] = this.sound_test_num_tbl[k];
									}
									app.itemIdxSta = 0;
									app.itemIdx = 0;
									if (gameSystem.japan)
									{
										this.dram_roll_init(2, 1, 300, 262, app.have_item_list, this.sound_test_str_tbl, null, 300, 60, app.have_item_list_max, 5, -2, 2);
									}
									else
									{
										this.dram_roll_init(2, 1, 300, 262, app.have_item_list, this.e_sound_test_str_tbl, null, 300, 60, app.have_item_list_max, 5, -2, 2);
									}
								}
								else if (app.selOpt != 1 || (app.btl_jump == 0 && app.title_jump == 0))
								{
									int optDatIdx = optIdxTbl[app.selOpt];
									if (app.selOpt == 99 && app.sys_save[20] != 0)
									{
										app.sys_save[20] = 0;
										app.sys_save[this.sys_sav_tbl[optDatIdx]] = 0;
										app.sys_save[1] = 1;
										this.shared_data._soundFlg = 1;
									}
									// Cycles through the option's values: with a count of 4, a
									// value of 3 wraps to 0. Row 15 is stored at once and starts a
									// vibration of length 3, or 99 when it wraps to 0.
									int optValue = app.sys_save[this.sys_sav_tbl[optDatIdx]];
									if (optValue < this.opt_idx_cnt[optDatIdx] - 1)
									{
										optValue++;
										if (app.selOpt == 15)
										{
											app.sys_save[this.sys_sav_tbl[optDatIdx]] = (sbyte)optValue;
											this.vib_time_set(app, 3);
										}
									}
									else
									{
										optValue = 0;
										if (app.selOpt == 15)
										{
											app.sys_save[this.sys_sav_tbl[optDatIdx]] = (sbyte)optValue;
											this.vib_time_set(app, 99);
										}
									}
									if (app.selOpt == 8)
									{
										this.ply_next_pos_init(app);
										// For value 3, the key image is sized at 120% of its
										// system image size. If it would reach past x 470 or y
										// 610, key_pos_chg is called for that one axis, with 9999
										// given for the other. The result is then saved.
										if (optValue == 3)
										{
											int imageWidth = get_sys_image_size(2, 0);
											int imageHeight = get_sys_image_size(2, 1);
											int keyWidth = imageWidth * 120 / 100;
											int keyHeight = imageHeight * 120 / 100;
											if (shared_data.key_disp_ofs[0].ofsX + 44 + keyWidth > 470)
											{
												this.key_pos_chg(426 - keyWidth, 9999);
											}
											if (shared_data.key_disp_ofs[0].ofsY + 340 + keyHeight > 610)
											{
												this.key_pos_chg(9999, 270 - keyHeight);
											}
											this.key_pos_save(app, shared_data.key_disp_ofs[0].ofsX, shared_data.key_disp_ofs[0].ofsY);
										}
										// Values 2 and 3 are also written to sys_save[42] as 0 and
										// 1; values 0 and 1 go to sys_save[62].
										if (optValue > 1)
										{
											app.sys_save[42] = (sbyte)(optValue - 2);
										}
										else
										{
											app.sys_save[62] = (sbyte)optValue;
										}
									}
									else if (app.selOpt == 99)
									{
										app.selSubMnu = 2;
									}
									else if (app.selOpt == 99)
									{
										if (optValue >= this.opt_idx_cnt[optDatIdx] - 1)
										{
											optValue = 1;
										}
									}
									else if (app.selOpt == 7 && app.shadow_taiou_flg)
									{
										if (optValue == 0)
										{
											app.shadow_use_flg = false;
										}
										else
										{
											app.shadow_use_flg = true;
										}
										// With shadows off, each character slot with an object
										// gets a "cha/S" model loaded into slot 61 + l under its
										// "shadow" parent. With shadows on, those models are
										// deleted and the light casts hard shadows again.
										if (!app.shadow_use_flg)
										{
											app.d_light.shadows = LightShadows.None;
											for (int l = 0; l < app.sys_save[43]; l++)
											{
												if (GSYS.cobj_data_obj[0 + l] != null)
												{
													GSYS.fbx_data_read(61 + l, "cha/S");
													GSYS.obj_parent_set(0 + l, 61 + l, "shadow");
													this.obj_shadow_stat_set(app, GSYS.cobj_data_obj[0 + l]);
												}
											}
										}
										else
										{
											app.d_light.shadows = LightShadows.Hard;
											for (int m = 0; m < app.sys_save[43]; m++)
											{
												if (GSYS.cobj_data_obj[61 + m] != null)
												{
													this.deleteGameObjectRec(61 + m);
												}
												this.obj_shadow_stat_set(app, GSYS.cobj_data_obj[0 + m]);
											}
										}
									}
									// Every cycled row is saved straight away.
									app.sys_save[this.sys_sav_tbl[optDatIdx]] = (sbyte)optValue;
									this.data_idx_save(app, app.sys_save, 0, 0, 256);
								}
							}
						}
					}
				}
				else if (app.selSubMnu == 1)
				{
					if ((app.joyTrg & 1024L) != 0L || touchDecided != 0)
					{
						this.snd_req_sub(app, 13, 1);
						app.selSubMnu = 0;
						// Answer 0 resets the three volumes to 40, 60 and 80 and applies them. Row
						// 24 also resets the other listed settings, clears bytes 200 to 243 and
						// calls key_pos_chg(0, 0).
						if (app.selAsk == 0)
						{
							app.sys_save[2] = 40;
							app.sys_save[26] = 60;
							app.sys_save[27] = 80;
							for (j = 0; j < 3; j++)
							{
								this.snd_vol_chg_idx(j, app.sys_save[this.sys_sav_tbl[optIdxTbl[16 + j]]]);
							}
							if (app.selOpt == 24)
							{
								app.sys_save[3] = 1;
								app.sys_save[18] = 0;
								app.sys_save[28] = 0;
								app.sys_save[30] = 0;
								app.sys_save[45] = 0;
								app.sys_save[22] = 1;
								app.sys_save[44] = 100;
								app.sys_save[46] = 1;
								app.sys_save[42] = 0;
								app.sys_save[29] = 1;
								app.sys_save[51] = 0;
								app.sys_save[53] = 0;
								app.sys_save[54] = 2;
								app.sys_save[55] = 1;
								app.sys_save[56] = 1;
								app.sys_save[61] = 1;
								app.sys_save[62] = 0;
								app.sys_save[63] = 0;
								app.sys_save[64] = 0;
								app.sys_save[65] = 1;
								app.sys_save[67] = 0;
								app.sys_save[70] = 0;
								app.sys_save[71] = 1;
								for (int n = 200; n < 244; n++)
								{
									app.sys_save[n] = 0;
								}
								this.key_pos_chg(0, 0);
							}
							this.data_idx_save(app, app.sys_save, 0, 0, 256);
						}
					}
					else if ((app.joyCnt & 192L) != 0L)
					{
						this.snd_req_sub(app, 12, 1);
						// Left or right switches the answer between 0 and 1.
						app.selAsk = (app.selAsk + 1 & 1);
					}
				}
				else if ((app.joyTrg & 1024L) != 0L || touchDecided != 0)
				{
					this.snd_req_sub(app, 13, 1);
					app.selSubMnu = 0;
				}
			}
			else
			{
				// Runs only on calls taken up by a paging gesture; curTim is sysTim modulo 3.
				app.sysTim--;
				app.curTim = app.sysTim % 3;
			}
				// Advances any running page scroll. When it reports a change, the cursor moves to
				// the requested jump row, or otherwise to the first row of the new page, and the
				// hold speed resets.
				int flickResult = this.menu_flick_ctrl(app, ref app.selOptSta, 4);
				if (flickResult != 0)
				{
					if (app.menu_flick_jump_idx >= 0)
					{
						app.selOpt = (app.selOptSta = app.menu_flick_jump_idx);
						app.menu_flick_jump_idx = -1;
					}
					else
					{
						app.selOpt = app.selOptSta;
					}
					app.genCnt = 0;
				}
		}
		// Back-key handling and leaving apply only when the menu was opened from the title.
		if (app.title_jump != 0 && app.menu_act_time == 0)
		{
			// Set by the back key on an earlier call. Restores the saved phase and music,
			// reapplies vibration, text speed and scr_flg[140], clears title_jump, saves the
			// settings and reports them through analytics_setting and
			// analytics_option_change_chk_exec.
			if (app.title_menu_end_flg != 0)
			{
				app.gamPha = app.bk_gamPha;
				this.bgm_req(app, app.bk_bgm);
				app.sftKeyChg = 3;
				app.sftKeyChg2 = 0;
				if (app.title_jump != 0)
				{
					app.sftKeyChg2 = 0;
					app.sftKeyChg2 = 7;
				}
				this.sel_ctrl_sub_init(app, 1, app.selSys, 5, 1, 1);
				this.vib_time_set(app, 99);
				this.txt_spd_chg(app);
				app.scr_flg[140] = app.sys_save[25];
				app.title_jump = 0;
				this.data_idx_save(app, app.sys_save, 0, 0, 256);
				this.analytics_setting(app);
				this.analytics_option_change_chk_exec(app);
				app.title_menu_end_flg = 0;
			}
			else if (app.selItm != 0 && (app.joyTrg & 256L) != 0L)
			{
				this.snd_req_sub(app, 14, 1);
				app.selItm = 0;
				app.bk_bgm = app.bk_bgm2;
			}
			else if (app.selSubMnu == 0 && (app.joyTrg & 256L) != 0L)
			{
				this.snd_req_sub(app, 14, 1);
				// Only flags the exit; the restore above runs on a later call once menu_act_time
				// is 0, because the input block is skipped while this flag is set.
				app.title_menu_end_flg = 1;
				app.sftKeyChg = 0;
			}
			else if (app.selSubMnu != 0 && (app.joyTrg & 256L) != 0L)
			{
				this.snd_req_sub(app, 14, 1);
				app.selSubMnu = 0;
			}
		}
	}
}
