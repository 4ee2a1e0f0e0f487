/*
 * Drives the in-game menu one step per call: it loads queued status portraits, counts down the
 * menu's open and close animation, and routes this call's key bits (joyTrg, joyCnt) to whichever
 * mode the bit field mnuFlg selects. The item and skill target modes apply an effect to scr_hensu,
 * the large short array holding party HP, SP, status bits and map state, then raise a dialog or
 * consume the item. An open submenu is driven through menu_exec, and the top menu opens submenus
 * through a table of init delegates indexed by selMnu. All branches share app's selection fields
 * and finally fold mnuFlg into cptDrw, the redraw bits.
 */
using System;
using UnityEngine;

public partial class gameSystem
{
	/// <summary>
	/// Used both as the item effect code for the branch that sets scr_hensu[1094] and as the base
	/// cell of the genFlg gauges: genFlg 1 writes scr_hensu[39] and genFlg 2 writes scr_hensu[40].
	/// </summary>
	public const int KEY_DIR_25 = 39;
	/// <summary>
	/// Single key bit 34; at the top menu it sets directSel to 2, which takes the twitter_req path
	/// instead of opening a submenu.
	/// </summary>
	public const long _KEY_DIR_20 = 1L << 34;
	/// <summary>
	/// Bits 14 through 23, ten bits in all, the same count as the ten init delegates in the
	/// top-menu table; get_sc_key_idx of the pressed bit becomes the selMnu entry.
	/// </summary>
	public const long _KEY_DIR_NUM = 0xFFC000L;
	/// <summary>
	/// Non-zero makes an open submenu close as if the cancel key were pressed; it is cleared as
	/// soon as that close is accepted.
	/// </summary>
	public int menu_ret_req_flg;
	/// <summary>
	/// When non-zero, the next submenu close skips its cancel sound and resets this flag, so it
	/// suppresses exactly one sound.
	/// </summary>
	public int menu_ret_snd_cancel_flg;
	/// <summary>
	/// Set when the top-menu cursor is pushed from one row with sys_save[74] enabled; while set,
	/// the next joyCnt bit 1 or 8 moves the cursor to entry 7 or 2 and clears it, and a select
	/// calls twitter_req instead of opening a submenu.
	/// </summary>
	public int twitter_button_flg;
	/// <summary>
	/// Two rows indexed by effect - 14: row 0 is the HP added and row 1 the SP added to each target
	/// of the combined HP/SP items.
	/// </summary>
	public static int[][] item_heal_hmp_add_tbl;
	public sbyte menu_stat_img_set_flg;
	// HP healed by heal type 1 (herb) and 2 (potion); SP by type 9 (magic water).
	public static short[] item_heal_hp_add_tbl = { 30, 80 };
	/// <summary>
	/// HP added to each party member by effects 6 to 8, indexed effect - 6; the result is capped at
	/// chr_para_get(..., 8).
	/// </summary>
	public static short[] item_heal_hp_all_add_tbl;
	/// <summary>
	/// Index is effect - 9; the SP total is capped at the sum of scr_hensu cells 418, 554 and 730
	/// for the character.
	/// </summary>
	public static short[] item_heal_mp_add_tbl = { 20 };
	/// <summary>
	/// Gauge amount for effects 66 to 69, indexed effect - 66 (four entries); scr_hensu[800 + chr]
	/// is capped at scr_hensu[792 + chr].
	/// </summary>
	public static short[] item_skill_gage_add_tbl;
	/// <summary>
	/// The if/else chain below picks one mode per call, in priority order: the animation countdown
	/// (menu_act_time), item targeting (mnuFlg bit 128 or 268435456), skill targeting (bit 8192),
	/// an open submenu (KEY_DIR_2), then the top menu's cancel, select and cursor handling. Only
	/// the effect-250 skill returns early; every other path ends by OR-ing mnuFlg into cptDrw.
	/// </summary>
	private void menu_ctrl(gameSystem.GameLib app)
	{
		// directSel records a shortcut key choice: 0 for none, 1 to act now on the chosen target,
		// and 2 or more for the other paths described where they are set.
		int directSel = 0;
		// Soft-key layout 3 applies only when mnuFlg bit 1048576 is clear and kakin_shop_flg is 0
		// or 2; selMnu 8 with effects drawing, or a sliding menu, sets it back to 0, and later
		// branches may override it again in this call.
		if ((app.mnuFlg & 1048576) == 0 && (app.kakin_shop_flg == 0 || app.kakin_shop_flg == 2))
		{
			app.sftKeyChg = 3;
			if (app.selMnu == 8 && app.efe_draw_flg != 0)
			{
				app.sftKeyChg = 0;
			}
			if (app.menu_pos_spd_x != 0)
			{
				app.sftKeyChg = 0;
			}
		}
		// A portrait load is deferred: the bits above bit 4 hold a countdown and the low bits hold
		// the portrait index, each masked with KEY_DIR_1.
		if (this.menu_stat_img_set_flg != 0)
		{
			int waitCount = this.menu_stat_img_set_flg >> 4 & KEY_DIR_1;
			int imgIdx = this.menu_stat_img_set_flg & KEY_DIR_1;
			// The decremented count is tested before anything is written back, so a stored count
			// of 1 loads on this call, while a larger count is repacked one lower and the load
			// waits.
			waitCount--;
			if (waitCount == 0)
			{
				// Each index 0 to 3 loads its own bup pattern from the set1 sheet at a fixed
				// offset (650, 697, 744, 791, each 47 apart); any other index loads nothing but
				// still clears the request.
				switch (imgIdx)
				{
				case 0:
					this.image_ptn_set_name_png(app, "set1", 4, this.bup00_ptn, 650, 0, KEY_ALL_WORK_IDX);
					break;
				case 1:
					this.image_ptn_set_name_png(app, "set1", 4, this.bup01_ptn, 697, 1, KEY_ALL_WORK_IDX);
					break;
				case 2:
					this.image_ptn_set_name_png(app, "set1", 4, this.bup02_ptn, 744, 2, KEY_ALL_WORK_IDX);
					break;
				case 3:
					this.image_ptn_set_name_png(app, "set1", 4, this.bup03_ptn, 791, 3, KEY_ALL_WORK_IDX);
					break;
				}
				this.menu_stat_img_set_flg = 0;
			}
			else
			{
				// Repacks the remaining count above bit 4 with the unchanged index; the sbyte cast
				// keeps the whole request in one byte.
				this.menu_stat_img_set_flg = (sbyte)((waitCount & KEY_DIR_1) << 4 | (imgIdx & KEY_DIR_1));
			}
		}
		// menu_act_time runs the menu animation: a negative value only counts up toward zero,
		// while a positive one counts down and closes the menu when it reaches zero. sftKeyChg
		// stays 0 meanwhile. Cancel at the top menu starts it at 10 (ten calls), and a shortcut
		// save starts it at 1, closing on the next call.
		if (app.menu_act_time != 0)
		{
			app.sftKeyChg = 0;
			if (app.menu_act_time < 0)
			{
				app.menu_act_time += 1;
			}
			else if (app.menu_act_time > 0)
			{
				app.menu_act_time -= 1;
				if (app.menu_act_time == 0)
				{
					// Closing clears all of mnuFlg and requests a map redraw; clearing joyTrg bit
					// 256 keeps code that reads joyTrg later in this call from seeing that key
					// again.
					app.map_rewrite_flg = 1;
					app.mnuFlg = 0;
					shared_data.key_spr_not_draw = 0;
					app.cptDrw &= -33;
					app.scr_hensu[7] = 0;
					app.joyTrg &= -257L;
					app.sftKeyChg = 2;
					// Returning to the field: kill_menu_ret_all runs and ply_next_pos_wait becomes
					// 5; sftKeyChg2 becomes 5 only when world_flg_ride_map_get(app, 0) is non-zero
					// and scr_hensu[299] is below KEY_DIR_17.
					if (app.gamPha == KEY_DIR_SC_DN)
					{
						this.kill_menu_ret_all(app);
						app.sftKeyChg2 = 0;
						if (this.world_flg_ride_map_get(app, 0) != 0 && app.scr_hensu[299] < KEY_DIR_17)
						{
							app.sftKeyChg2 = 5;
						}
						app.ply_next_pos_wait = 5;
					}
					else if (app.btl_jump != 0)
					{
						// A menu closed with btl_jump set hands back to battle: the cursor is
						// re-initialised at selBtlBk, ply_stat_draw_flg ends at 2 with sync_time
						// 80, and the bup sub-images are deleted.
						this.kill_menu_ret_all(app);
						app.btl_jump = 0;
						app.sftKeyChg = 0;
						app.sftKeyChg2 = 0;
						this.sel_ctrl_sub_init(app, 0, app.selBtlBk, 3, 1, 1);
						app.ply_stat_draw_flg = 1;
						app.sync_time = 80;
						app.ply_stat_draw_flg = 2;
						shared_data.key_spr_not_draw = 1;
						shared_data.sys_window_flg |= KEY_DIR_18;
						this.menu_bup_sub_img_del(app);
					}
				}
			}
		}
		else if ((app.mnuFlg & 268435584) != 0)
		{
			// Item targeting, entered when mnuFlg has bit 128 or bit 268435456 (268435584 is their
			// sum). A non-zero use_item_wait_cnt means the last unit of the item was just used: it
			// counts down to KEY_DIR_1, then any key in mask 34048 leaves targeting, with sound 14
			// for _KEY_DIR_SOFT1 and KEY_DIR_SC_DN otherwise.
			if (app.use_item_wait_cnt != 0)
			{
				if (app.use_item_wait_cnt > KEY_DIR_1)
				{
					app.use_item_wait_cnt -= 1;
				}
				if (app.use_item_wait_cnt <= KEY_DIR_1 && (app.joyTrg & 34048L) != 0L)
				{
					if ((app.joyTrg & _KEY_DIR_SOFT1) != 0L)
					{
						this.snd_req_sub(app, 14, 1);
					}
					else
					{
						this.snd_req_sub(app, KEY_DIR_SC_DN, 1);
					}
					app.use_item_wait_cnt = 0;
					app.use_item_num = -1;
					app.use_item_chr = -1;
					app.item_use_mode = 0;
					// Clearing bit 128 (mask -129) leaves the target list; if have_item_list_max
					// is now 0 or less, selSys goes to 0 and the selection cursor is reset at
					// selGrp.
					app.mnuFlg &= -129;
					this.efe_all_reset(0, 0);
					if (app.have_item_list_max <= 0)
					{
						app.selSys = 0;
						this.sel_ctrl_init(app, 1, app.selGrp, 5);
					}
					app.sub_cock_draw_cancel_flg = 0;
					app.sftKeyChg2 = 0;
				}
			}
			else if ((app.mnuFlg & 268435456) != 0 && app.genFlg != 0)
			{
				// genFlg gauge animation: selEqu first counts down as a delay; at 0, genCnt moves
				// one step per call toward selOpt, and once they meet selEqu is parked at 9999,
				// which stops the stepping and enables confirmation.
				if (app.selEqu != 9999 && app.selEqu > 0)
				{
					app.selEqu -= 1;
				}
				if (app.selEqu == 0)
				{
					if (app.genCnt != app.selOpt)
					{
						if (app.selOpt < 0)
						{
							app.genCnt -= 1;
						}
						else if (app.selOpt > 0)
						{
							app.genCnt += 1;
						}
					}
					else
					{
						app.selEqu = 9999;
					}
				}
				else if (app.selEqu == 9999 && app.genCnt == app.selOpt && (app.joyTrg & 34048L) != 0L)
				{
					// On a confirm key the change is added to gauge cell KEY_DIR_25 + genFlg - 1
					// and clamped to 0..100; for example 95 plus a genCnt of 10 gives 105, stored
					// as 100, and 3 plus -5 gives -2, stored as 0.
					this.snd_req_sub(app, KEY_DIR_SC_DN, 1);
					app.scr_hensu[KEY_DIR_25 + app.genFlg - 1] += (short)app.genCnt;
					if (app.scr_hensu[KEY_DIR_25 + app.genFlg - 1] < 0)
					{
						app.scr_hensu[KEY_DIR_25 + app.genFlg - 1] = 0;
					}
					else if (app.scr_hensu[KEY_DIR_25 + app.genFlg - 1] > 100)
					{
						app.scr_hensu[KEY_DIR_25 + app.genFlg - 1] = 100;
					}
					app.genFlg = 0;
					// genFlg is cleared first; targeting is left by clearing bit 268435456 only
					// when no units of use_item_num remain, otherwise the mode stays open for
					// another use.
					if (this.get_have_item_num(app, app.use_item_num, 0) == 0)
					{
						app.use_item_num = -1;
						app.use_item_chr = -1;
						app.item_use_mode = 0;
						app.mnuFlg &= -268435457;
						this.efe_all_reset(0, 0);
						app.sub_cock_draw_cancel_flg = 0;
						if (app.have_item_list_max <= 0)
						{
							app.selSys = 0;
						}
					}
				}
			}
			else
			{
				// Shortcut keys are read only when neither bit 256 nor bit 1024 (mask 1280) was
				// pressed. Mask 4177920 is the union of 3145728 (bits 20 and 21) and 1032192 (bits
				// 14 to 19).
				directSel = 0;
				if ((app.joyTrg & 1280L) == 0L)
				{
					if ((app.joyTrg & 4177920L) != 0L)
					{
						if ((app.joyTrg & 3145728L) != 0L)
						{
							// Bits 20 and 21 store a directSel of 2 plus the key index minus 6;
							// unless that equals 1, the use test below passes only if
							// _KEY_DIR_SELECT is also set, otherwise itemUsed stays 0 and the
							// cancel branch runs.
							directSel = 2 + this.get_sc_key_idx((int)(app.joyTrg & 3145728L)) - 6;
						}
						else
						{
							// A party slot key (bits 14 to 19) picks the target in selUse;
							// choosing a new slot also resets the cursor to it unless
							// item_use_mode is 2, and either way directSel 1 uses the item at
							// once.
							int keyIdx = this.get_sc_key_idx((int)(app.joyTrg & 1032192L));
							if (app.selUse != keyIdx)
							{
								app.selUse = keyIdx;
								if (app.item_use_mode == 2)
								{
									directSel = 1;
								}
								else
								{
									this.sel_ctrl_init(app, 1, app.selUse, app.player_max);
									directSel = 1;
								}
							}
							else
							{
								directSel = 1;
							}
						}
					}
				}
				// From here the item is used or targeting is cancelled. soundPlayed keeps the heal
				// sound to one play per use, and itemUsed stays 0 when no use was attempted, which
				// sends control to the cancel branch.
				if ((app.joyTrg & 1280L) != 0L || directSel != 0)
				{
					int skipRedraw = 0;
					int useCount = 1;
					int soundPlayed = 0;
					int itemUsed = 0;
					// Use needs the select key with max_use_flg other than 2, or a direct slot
					// key, plus an item_use_mode of 1 or 2.
					if (((app.joyTrg & _KEY_DIR_SELECT) != 0L && app.max_use_flg != 2) || directSel == 1)
					{
						if (app.item_use_mode == 1 || app.item_use_mode == 2)
						{
							itemUsed = 1;
							int usable = 1;
							int hitCount = 0;
							int waitSkip = 0;
							int effectDone = 0;
							int useTimes = 0;
							app.joy_wait = 3L;
							// Column 0 of item_dat_tbl holds flag bits: without KEY_DIR_2 a 'Not
							// usable!' dialog is shown, and KEY_DIR_18 with USER_KEY_BUTTON_MAX
							// decides consumption below; column 2 is the effect code that selects
							// a branch.
							sbyte itemFlags = (sbyte)this.item_dat_tbl[app.have_item_list[app.itemIdx]][0];
							if (app.item_use_mode != 4)
							{
								if ((itemFlags & KEY_DIR_2) != 0)
								{
									int effect = this.item_dat_tbl[app.have_item_list[app.itemIdx]][2];
									int maxValue;
									short addValue;
									int targetCount = 1;
									// chr is the character id stored in party slot selUse; the
									// loops below read scr_hensu[269 + slot] per slot and skip any
									// slot holding a negative id.
									int chr = app.scr_hensu[269 + app.selUse];
									// Effects up to 8 heal HP, and 6 and above reach each of the
									// player_max slots instead of only selUse. With useCount at 1
									// each pass loop runs once, so useTimes ends as 0 or 1.
									if (effect <= 8)
									{
										if (effect >= 6)
										{
											targetCount = app.player_max;
										}
										for (int pass = 0; pass < useCount; pass++)
										{
											hitCount = 0;
											for (int member = 0; member < targetCount; member++)
											{
												int slot;
												if (targetCount > 1)
												{
													slot = member;
												}
												else
												{
													slot = app.selUse;
												}
												chr = app.scr_hensu[269 + slot];
												if (chr < 0)
												{
													continue;
												}
												maxValue = this.chr_para_get(app, chr, 8);
												// HP is read with sint_get2 from cells 394 + chr and
												// 1115 + chr. A member already at max, or with HP 0
												// or less, sets usable to 0 and is not healed; the
												// sum is clamped to chr_para_get(..., 8), e.g. 70 of
												// max 90 plus 30 gives 100, set back to 90.
												if (this.sint_get2(app, app.scr_hensu, 394 + chr, 1115 + chr) < maxValue)
												{
													if (this.sint_get2(app, app.scr_hensu, 394 + chr, 1115 + chr) > 0)
													{
														if (effect >= 6)
														{
															addValue = gameSystem.item_heal_hp_all_add_tbl[effect - 6];
														}
														else
														{
															addValue = gameSystem.item_heal_hp_add_tbl[effect - 1];
														}
														this.sint_add2(app, app.scr_hensu, 394 + chr, 1115 + chr, addValue);
														if (this.sint_get2(app, app.scr_hensu, 394 + chr, 1115 + chr) > maxValue)
														{
															this.sint_set2(app, app.scr_hensu, 394 + chr, 1115 + chr, maxValue);
														}
														app.cptDrw |= 2;
														if (soundPlayed == 0)
														{
															this.snd_req_sub(app, KEY_DIR_7, 1);
															soundPlayed = 1;
														}
														effectDone = 1;
														hitCount++;
													}
													else
													{
														usable = 0;
													}
												}
												else
												{
													usable = 0;
												}
											}
											// A pass counts toward useTimes only if it healed
											// someone; when useTimes stays 0 the 'already at
											// maximum' dialog is raised.
											if (hitCount != 0)
											{
												useTimes++;
											}
											else if (useCount > 1)
											{
												break;
											}
										}
										if (useTimes == 0)
										{
											app.dialogFlg = 2;
											if (gameSystem.japan)
											{
												this.dialog(app, "すでに最大値なので使用できません！");
											}
											else
											{
												this.dialog(app, "Not usable: already at maximum value!");
											}
										}
									}
									else if (effect <= KEY_DIR_SC_DN)
									{
										// Effects 9 up to KEY_DIR_SC_DN restore SP of the single
										// target chr, and only when that character's HP is above
										// 0; otherwise a plain 'Not usable!' dialog is shown.
										if (this.sint_get2(app, app.scr_hensu, 394 + chr, 1115 + chr) > 0)
										{
											for (int pass = 0; pass < useCount; pass++)
											{
												hitCount = 0;
												// Max SP is the sum of cells 418, 554 and 730 for
												// chr, cast to short; e.g. 100 + 20 + 5 = 125, so
												// 110 SP plus 20 is set back to 125.
												maxValue = (short)(app.scr_hensu[418 + chr] + app.scr_hensu[554 + chr] + app.scr_hensu[730 + chr]);
												if (app.scr_hensu[410 + chr] < maxValue)
												{
													addValue = gameSystem.item_heal_mp_add_tbl[effect - 9];
													app.scr_hensu[410 + chr] += addValue;
													if (app.scr_hensu[410 + chr] > maxValue)
													{
														app.scr_hensu[410 + chr] = (short)maxValue;
													}
													app.cptDrw |= 2;
													if (soundPlayed == 0)
													{
														this.snd_req_sub(app, KEY_DIR_7, 1);
														soundPlayed = 1;
													}
													effectDone = 1;
													hitCount++;
												}
												else
												{
													usable = 0;
												}
												if (hitCount != 0)
												{
													useTimes++;
												}
												else if (useCount > 1)
												{
													break;
												}
											}
											if (useTimes == 0)
											{
												app.dialogFlg = 2;
												if (gameSystem.japan)
												{
													this.dialog(app, "すでに最大値なので使用できません！");
												}
												else
												{
													this.dialog(app, "Not usable: already at maximum value!");
												}
											}
										}
										else
										{
											usable = 0;
											app.dialogFlg = 2;
											if (gameSystem.japan)
											{
												this.dialog(app, "使用できません！");
											}
											else
											{
												this.dialog(app, "Not usable!");
											}
										}
									}
									else if (effect <= KEY_DIR_6)
									{
										// Combined HP and SP restore, using rows 0 and 1 of
										// item_heal_hmp_add_tbl at effect - 14; KEY_DIR_4 and
										// above reach all party slots.
										if (effect >= KEY_DIR_4)
										{
											targetCount = app.player_max;
										}
										for (int pass = 0; pass < useCount; pass++)
										{
											hitCount = 0;
											for (int member = 0; member < targetCount; member++)
											{
												int slot;
												if (targetCount > 1)
												{
													slot = member;
												}
												else
												{
													slot = app.selUse;
												}
												chr = app.scr_hensu[269 + slot];
												if (chr < 0)
												{
													continue;
												}
												if (this.sint_get2(app, app.scr_hensu, 394 + chr, 1115 + chr) > 0)
												{
													// usable starts at 2 for a member with HP above 0
													// and drops by one for each of HP and SP already
													// full, so it reaches 0 only when both are full; any
													// non-zero result counts the member as a hit and is
													// set back to 1.
													usable = 2;
													maxValue = this.chr_para_get(app, chr, 8);
													if (this.sint_get2(app, app.scr_hensu, 394 + chr, 1115 + chr) < maxValue)
													{
														int healValue = gameSystem.item_heal_hmp_add_tbl[0][effect - 14];
														this.sint_add2(app, app.scr_hensu, 394 + chr, 1115 + chr, healValue);
														if (this.sint_get2(app, app.scr_hensu, 394 + chr, 1115 + chr) > maxValue)
														{
															this.sint_set2(app, app.scr_hensu, 394 + chr, 1115 + chr, maxValue);
														}
													}
													else
													{
														usable--;
													}
													maxValue = (short)(app.scr_hensu[418 + chr] + app.scr_hensu[554 + chr] + app.scr_hensu[730 + chr]);
													if (app.scr_hensu[410 + chr] < maxValue)
													{
														addValue = (short)gameSystem.item_heal_hmp_add_tbl[1][effect - 14];
														app.scr_hensu[410 + chr] += addValue;
														if (app.scr_hensu[410 + chr] > maxValue)
														{
															app.scr_hensu[410 + chr] = (short)maxValue;
														}
													}
													else
													{
														usable--;
													}
													if (usable != 0)
													{
														usable = 1;
														app.cptDrw |= 2;
														if (soundPlayed == 0)
														{
															this.snd_req_sub(app, KEY_DIR_7, 1);
															soundPlayed = 1;
														}
														effectDone = 1;
														hitCount++;
													}
												}
											}
											if (hitCount != 0)
											{
												useTimes++;
											}
											else if (useCount > 1)
											{
												break;
											}
										}
										if (useTimes == 0)
										{
											app.dialogFlg = 2;
											if (gameSystem.japan)
											{
												this.dialog(app, "すでに最大値なので使用できません！");
											}
											else
											{
												this.dialog(app, "Not usable: already at maximum value!");
											}
										}
									}
									else if (effect == KEY_DIR_8)
									{
										// Cure effects test a status bit in scr_hensu[864 + chr]
										// and clear one: here mask -513 clears bit 512, and the
										// KEY_DIR_9 branch below uses -1025 to clear bit 1024.
										// Without the tested bit nothing changes and 'Not usable!'
										// is shown.
										if ((app.scr_hensu[864 + chr] & SYS_KEY_BUTTON_OFF) != 0)
										{
											app.scr_hensu[864 + chr] &= -513;
											app.cptDrw |= 2;
											this.snd_req_sub(app, KEY_DIR_10, 1);
											effectDone = 1;
										}
										else
										{
											usable = 0;
											app.dialogFlg = 2;
											if (gameSystem.japan)
											{
												this.dialog(app, "使用できません！");
											}
											else
											{
												this.dialog(app, "Not usable!");
											}
										}
									}
									else if (effect == KEY_DIR_9)
									{
										if ((app.scr_hensu[864 + chr] & SYS_KEY_BUTTON_MOVE_END) != 0)
										{
											app.scr_hensu[864 + chr] &= -1025;
											app.cptDrw |= 2;
											this.snd_req_sub(app, KEY_DIR_10, 1);
											effectDone = 1;
										}
										else
										{
											usable = 0;
											app.dialogFlg = 2;
											if (gameSystem.japan)
											{
												this.dialog(app, "使用できません！");
											}
											else
											{
												this.dialog(app, "Not usable!");
											}
										}
									}
									else if (effect == KEY_DIR_7)
									{
										// If any bit of mask 40448 is set, AND-ing with 16384
										// keeps only bit 16384 and clears every other status bit,
										// not just those in the mask. When the held count is 1 or
										// less before consumption, a 'used up' line is prepared in
										// diaSubStr.
										if ((app.scr_hensu[864 + chr] & 40448) != 0)
										{
											app.scr_hensu[864 + chr] &= 16384;
											app.cptDrw |= 2;
											this.snd_req_sub(app, KEY_DIR_10, 1);
											effectDone = 1;
											app.dialogFlg = 2;
											if (gameSystem.japan)
											{
												if (this.get_have_item_num(app, app.use_item_num, 0) <= 1)
												{
													app.diaSubStr = string.Format("{0}を使い切りました｡", gameSystem.item_nam_tbl[app.use_item_num]);
												}
												this.dialog(app, "状態異常が回復しました。");
											}
											else
											{
												if (this.get_have_item_num(app, app.use_item_num, 0) <= 1)
												{
													app.diaSubStr = string.Format("{0} used up.", gameSystem.e_item_nam_tbl[app.use_item_num]);
												}
												this.dialog(app, "Abnormal states cleared.");
											}
										}
										else
										{
											usable = 0;
											app.dialogFlg = 2;
											if (gameSystem.japan)
											{
												this.dialog(app, "使用できません！");
											}
											else
											{
												this.dialog(app, "Not usable!");
											}
										}
									}
									else if (effect == KEY_DIR_MAX)
									{
										if ((app.scr_hensu[864 + chr] & 40448) != 0)
										{
											// Same as the KEY_DIR_7 branch, except that AND-ing
											// with 24576 keeps both bit 8192 and bit 16384.
											app.scr_hensu[864 + chr] &= 24576;
											app.cptDrw |= 2;
											this.snd_req_sub(app, KEY_DIR_10, 1);
											effectDone = 1;
											app.dialogFlg = 2;
											if (gameSystem.japan)
											{
												if (this.get_have_item_num(app, app.use_item_num, 0) <= 1)
												{
													app.diaSubStr = string.Format("{0}を使い切りました｡", gameSystem.item_nam_tbl[app.use_item_num]);
												}
												this.dialog(app, "状態異常が回復しました。");
											}
											else
											{
												if (this.get_have_item_num(app, app.use_item_num, 0) <= 1)
												{
													app.diaSubStr = string.Format("{0} used up.", gameSystem.e_item_nam_tbl[app.use_item_num]);
												}
												this.dialog(app, "Abnormal states cleared.");
											}
										}
										else
										{
											usable = 0;
											app.dialogFlg = 2;
											if (gameSystem.japan)
											{
												this.dialog(app, "使用できません！");
											}
											else
											{
												this.dialog(app, "Not usable!");
											}
										}
									}
									else if (effect == 72)
									{
										// Clears only bit 8192 (mask -8193), and only when it is
										// set.
										if ((app.scr_hensu[864 + chr] & 8192) != 0)
										{
											app.scr_hensu[864 + chr] &= -8193;
											app.cptDrw |= 2;
											this.snd_req_sub(app, KEY_DIR_10, 1);
											effectDone = 1;
										}
										else
										{
											usable = 0;
											app.dialogFlg = 2;
											if (gameSystem.japan)
											{
												this.dialog(app, "使用できません！");
											}
											else
											{
												this.dialog(app, "Not usable!");
											}
										}
									}
									else if (effect == 61)
									{
										// Effect 61 toggles bit 16384 for a target with HP above
										// 0, zeroing scr_hensu[1029 + chr] either way: setting it
										// always succeeds, while clearing it needs fly_down_chk to
										// return non-zero for the character's btl_narabi_idx_get
										// index, else 'No effect!' is shown.
										if (this.sint_get2(app, app.scr_hensu, 394 + chr, 1115 + chr) > 0)
										{
											if ((app.scr_hensu[864 + chr] & 16384) == 0)
											{
												app.scr_hensu[864 + chr] |= 16384;
												app.scr_hensu[1029 + chr] = 0;
												app.cptDrw |= 2;
												this.snd_req_sub(app, KEY_DIR_10, 1);
											}
											else if (this.fly_down_chk(app, this.btl_narabi_idx_get(app, chr)) != 0)
											{
												app.scr_hensu[864 + chr] &= -16385;
												app.scr_hensu[1029 + chr] = 0;
												app.cptDrw |= 2;
												this.snd_req_sub(app, KEY_DIR_10, 1);
											}
											else
											{
												usable = 0;
												app.dialogFlg = 2;
												if (gameSystem.japan)
												{
													this.dialog(app, "効果がありませんでした!");
												}
												else
												{
													this.dialog(app, "No effect!");
												}
											}
										}
										else
										{
											usable = 0;
											app.dialogFlg = 2;
											if (gameSystem.japan)
											{
												this.dialog(app, "使用できません!");
											}
											else
											{
												this.dialog(app, "Not usable!");
											}
										}
									}
									else if (effect == KEY_DIR_25)
									{
										// This effect and effect 62 store 200 × cel_move_cnt in a
										// counter cell (1094 here, 1096 for effect 62) with 1095
										// zeroed, set scr_hensu[3] to a code and scr_hensu[0] to
										// 1, and close the whole menu at once without the
										// menu_act_time countdown.
										app.scr_hensu[1095] = 0;
										app.scr_hensu[1094] = 200;
										app.scr_hensu[1094] *= gameSystem.cel_move_cnt;
										this.snd_req_sub(app, KEY_DIR_10, 1);
										effectDone = 1;
										app.scr_hensu[3] = KEY_DIR_23;
										app.scr_hensu[0] = 1;
										app.map_rewrite_flg = 1;
										app.mnuFlg = 0;
										app.scr_hensu[7] = 0;
										app.sftKeyChg = 0;
										app.sftKeyChg2 = 0;
										app.not_flip_cnt = 2;
										app.encount_off_mode = 0;
										this.kill_menu_ret_all(app);
										this.menu_bup_img_delete(app);
										shared_data.key_spr_not_draw = 0;
									}
									else if ((effect >= KEY_DIR_18 && effect < KEY_DIR_25) || effect == 71)
									{
										// Stat raises, effects KEY_DIR_18 up to KEY_DIR_25 plus
										// 71, need HP above 0. maxValue is the cap: 99999 for
										// KEY_DIR_18 and 9999 for every other effect here.
										if (this.sint_get2(app, app.scr_hensu, 394 + chr, 1115 + chr) > 0)
										{
											maxValue = 9999;
											if (effect == KEY_DIR_18)
											{
												maxValue = 99999;
											}
											else if (effect == KEY_DIR_19)
											{
												maxValue = 9999;
											}
											int maxedCount = 0;
											string message;
											// Effect 71 adds 5 to each of stats 2 to 5 under 9999
											// and 10 to stats 0 and 1 under their caps of 99999
											// and 9999. get_stat is read in modes 0 and 2: a stat
											// counts as raisable when both are under the cap, and
											// maxedCount counts stats whose mode 2 value has
											// reached it.
											if (effect == 71)
											{
												int statTotal = 0;
												int hpSpAdd;
												int hpSpTotal = 0;
												int canRaise = 0;
												for (int pass = 0; pass < useCount; pass++)
												{
													hitCount = 0;
													canRaise = 0;
													addValue = 5;
													for (int stat = 0; stat < 4; stat++)
													{
														if (this.get_stat(app, chr, 2 + stat, 0) < maxValue && this.get_stat(app, chr, 2 + stat, 2) < maxValue)
														{
															canRaise = 1;
														}
														else if (this.get_stat(app, chr, 2 + stat, 2) >= maxValue)
														{
															maxedCount++;
														}
													}
													if (canRaise != 0)
													{
														// Once any stat is raisable, every stat whose mode 2
														// value is under the cap gets the bonus through
														// stat_add_set, even if its mode 0 value is already
														// at the cap.
														for (int stat = 0; stat < 4; stat++)
														{
															int currentValue = this.get_stat(app, chr, 2 + stat, 2);
															if (currentValue < maxValue)
															{
																this.stat_add_set(app, chr, 2 + stat, addValue, 1);
																hitCount++;
															}
														}
													}
													hpSpAdd = 10;
													if (this.get_stat(app, chr, 0, 0) < 99999 && this.get_stat(app, chr, 0, 2) < 99999)
													{
														canRaise = 1;
													}
													else if (this.get_stat(app, chr, 0, 2) >= 99999)
													{
														maxedCount++;
													}
													if (this.get_stat(app, chr, 1, 0) < 9999 && this.get_stat(app, chr, 1, 2) < 9999)
													{
														canRaise = 1;
													}
													else if (this.get_stat(app, chr, 1, 2) >= 9999)
													{
														maxedCount++;
													}
													// canRaise is not reset between the stat loop and
													// this check, so HP and SP are raised whenever any
													// of the six stats was raisable.
													if (canRaise != 0)
													{
														if (this.get_stat(app, chr, 0, 2) < 99999)
														{
															this.stat_add_set(app, chr, 0, 10, 1);
															hitCount++;
														}
														if (this.get_stat(app, chr, 1, 2) < 9999)
														{
															this.stat_add_set(app, chr, 1, 10, 1);
															hitCount++;
														}
													}
													if (hitCount != 0)
													{
														useTimes++;
														// Totals for the message: one pass adds 5 to
														// statTotal and 10 to hpSpTotal, so the dialog
														// reports 5 and 10.
														statTotal += addValue;
														hpSpTotal += hpSpAdd;
													}
													else if (useCount > 1)
													{
														break;
													}
												}
												app.dialogFlg = 2;
												if (useTimes == 0)
												{
													usable = 0;
													if (gameSystem.japan)
													{
														// maxedCount of 6 or more means all six stats were
														// at the cap in mode 2, which gets the two-line
														// message naming all base values instead of the
														// general one.
														if (maxedCount >= 6)
														{
															app.diaSubStr = "使用できません！";
															this.dialog(app, "全ステータスの基本値が最大値なので");
														}
														else
														{
															this.dialog(app, "すでに最大値なので使用できません！");
														}
													}
													else if (maxedCount >= 6)
													{
														app.diaSubStr = "Not usable!";
														this.dialog(app, "Basic values for all statuses are at max values.");
													}
													else
													{
														this.dialog(app, "Not usable: already at maximum value!");
													}
												}
												else
												{
													this.snd_req_sub(app, KEY_DIR_10, 1);
													effectDone = 1;
													app.cptDrw |= 2;
													if (gameSystem.japan)
													{
														// dia_sub_str[0] carries the 'used up' notice here,
														// since diaSubStr already holds the HP/SP line.
														message = string.Format("ＳＴＲ、ＶＩＴ、ＩＮＴ、ＳＰＤが{0}増加し", this.get_str_large_num(app, statTotal, 1));
														app.diaSubStr = string.Format("ＨＰ、ＳＰが{0}増加しました。", this.get_str_large_num(app, hpSpTotal, 1));
														if (this.get_have_item_num(app, app.use_item_num, 0) <= 1)
														{
															app.dia_sub_str[0] = string.Format("{0}を使い切りました｡", gameSystem.item_nam_tbl[app.use_item_num]);
														}
													}
													else
													{
														message = string.Format("STR, VIT, INT & SPD increased by {0}.", this.get_str_large_num(app, statTotal, 1));
														app.diaSubStr = string.Format("HP & SP increased by {0}.", this.get_str_large_num(app, hpSpTotal, 1));
														if (this.get_have_item_num(app, app.use_item_num, 0) <= 1)
														{
															app.dia_sub_str[0] = string.Format("{0} used up.", gameSystem.e_item_nam_tbl[app.use_item_num]);
														}
													}
													this.dialog(app, message);
												}
											}
											else
											{
												// Both name tables are indexed by effect -
												// KEY_DIR_18: index 0 is max HP, 1 max SP, then STR,
												// VIT, INT and SPD, the same index passed to
												// get_stat and stat_add_set.
												string[] statNames = new string[]
												{
													"最大ＨＰ",
													"最大ＳＰ",
													"ＳＴＲ",
													"ＶＩＴ",
													"ＩＮＴ",
													"ＳＰＤ"
												};
												string[] statNamesEn = new string[]
												{
													"Max HP",
													"Max SP",
													"STR",
													"VIT",
													"INT",
													"SPD"
												};
												int statGain = 0;
												for (int pass = 0; pass < useCount; pass++)
												{
													hitCount = 0;
													int baseValue = this.get_stat(app, chr, 0 + effect - KEY_DIR_18, 0);
													int currentValue = this.get_stat(app, chr, 0 + effect - KEY_DIR_18, 2);
													if (baseValue < maxValue && currentValue < maxValue)
													{
														// Random gain via srnd: 1 to 3 by default, 10 to 14
														// for KEY_DIR_18 (srnd % 5 + 10) and 5 to 8 for
														// KEY_DIR_19 (srnd % 4 + 5).
														addValue = (short)(this.srnd(app) % 3 + 1);
														if (effect == KEY_DIR_18)
														{
															addValue = (short)(this.srnd(app) % 5 + 10);
														}
														else if (effect == KEY_DIR_19)
														{
															addValue = (short)(this.srnd(app) % 4 + 5);
														}
														this.stat_add_set(app, chr, effect - KEY_DIR_18, addValue, 1);
														app.cptDrw |= 2;
														if (soundPlayed == 0)
														{
															this.snd_req_sub(app, KEY_DIR_10, 1);
															soundPlayed = 1;
														}
														effectDone = 1;
														hitCount++;
														statGain += addValue;
													}
													else
													{
														usable = 0;
														// maxedCount becomes 1 only when the mode 0 value is
														// under the cap but the mode 2 value is not, which
														// selects the message naming that stat's base value;
														// otherwise the generic maximum message is used.
														if (baseValue < maxValue && currentValue >= maxValue)
														{
															maxedCount = 1;
														}
													}
													if (hitCount != 0)
													{
														useTimes++;
													}
													else if (useCount > 1)
													{
														break;
													}
												}
												app.dialogFlg = 2;
												if (useTimes == 0)
												{
													if (gameSystem.japan)
													{
														if (maxedCount == 0)
														{
															this.dialog(app, "すでに最大値なので使用できません！");
														}
														else
														{
															app.diaSubStr = "使用できません！";
															this.dialog(app, string.Format("{0}の基本値が最大値なので", statNames[effect - KEY_DIR_18]));
														}
													}
													else if (maxedCount == 0)
													{
														this.dialog(app, "Not usable: already at maximum value!");
													}
													else
													{
														app.diaSubStr = "Not usable!";
														this.dialog(app, string.Format("Basic value of {0} is at max value.", statNamesEn[effect - KEY_DIR_18]));
													}
												}
												else
												{
													if (gameSystem.japan)
													{
														message = string.Format("{0}が{1}増加しました。", statNames[effect - KEY_DIR_18], this.get_str_large_num(app, statGain, 1));
														// The 'used up' line is decided before consumption
														// from the held count minus useTimes, e.g. holding 1
														// and using it once gives 0.
														if (this.get_have_item_num(app, app.use_item_num, 0) - useTimes <= 0)
														{
															app.diaSubStr = string.Format("{0}を使い切りました｡", gameSystem.item_nam_tbl[app.use_item_num]);
														}
													}
													else
													{
														message = string.Format("{0} increased by {1}.", statNamesEn[effect - KEY_DIR_18], this.get_str_large_num(app, statGain, 1));
														if (this.get_have_item_num(app, app.use_item_num, 0) - useTimes <= 0)
														{
															app.diaSubStr = string.Format("{0} used up.", gameSystem.e_item_nam_tbl[app.use_item_num]);
														}
													}
													this.dialog(app, message);
												}
											}
										}
										else
										{
											usable = 0;
											app.dialogFlg = 2;
											if (gameSystem.japan)
											{
												this.dialog(app, "使用できません！");
											}
											else
											{
												this.dialog(app, "Not usable!");
											}
										}
									}
									else if (effect == KEY_DIR_27)
									{
										// Effect KEY_DIR_27 sets scr_hensu[3] and [0] and closes
										// the menu at once. If map_escape_tbl has a negative first
										// entry for map scr_hensu[260], scr_hensu[264] is forced
										// to 2 when it was 0; the item is consumed only while
										// scr_hensu[264] stays 0, which also resets
										// ply_atr_now_eve and bk_talk_id to -1.
										app.scr_hensu[3] = KEY_DIR_19;
										app.scr_hensu[0] = 1;
										app.map_rewrite_flg = 1;
										app.mnuFlg = 0;
										app.scr_hensu[7] = 0;
										app.sftKeyChg = 0;
										app.sftKeyChg2 = 0;
										app.not_flip_cnt = 2;
										if (gameSystem.map_escape_tbl[app.scr_hensu[260]][0] < 0)
										{
											if (app.scr_hensu[264] == 0)
											{
												app.scr_hensu[264] = 2;
											}
											usable = 0;
										}
										app.item_use_mode = 0;
										if (app.scr_hensu[264] == 0)
										{
											app.ply_atr_now_eve = -1;
											app.bk_talk_id = -1;
										}
										else
										{
											usable = 0;
										}
										this.kill_menu_ret_all(app);
										this.menu_bup_img_delete(app);
										shared_data.key_spr_not_draw = 0;
									}
									else if (effect >= 66 && effect <= 69)
									{
										// Skill gauge items 66 to 69: scr_hensu[800 + chr] is
										// raised by item_skill_gage_add_tbl and capped at
										// scr_hensu[792 + chr], for a target with HP above 0 only.
										if (this.sint_get2(app, app.scr_hensu, 394 + chr, 1115 + chr) > 0)
										{
											for (int pass = 0; pass < useCount; pass++)
											{
												hitCount = 0;
												maxValue = app.scr_hensu[792 + chr];
												if (app.scr_hensu[800 + chr] < maxValue)
												{
													addValue = gameSystem.item_skill_gage_add_tbl[effect - 66];
													app.scr_hensu[800 + chr] += addValue;
													if (app.scr_hensu[800 + chr] > maxValue)
													{
														app.scr_hensu[800 + chr] = (short)maxValue;
													}
													app.cptDrw |= 2;
													if (soundPlayed == 0)
													{
														this.snd_req_sub(app, KEY_DIR_7, 1);
														soundPlayed = 1;
													}
													effectDone = 1;
													hitCount++;
												}
												else
												{
													usable = 0;
												}
												if (hitCount != 0)
												{
													useTimes++;
												}
												else if (useCount > 1)
												{
													break;
												}
											}
											if (useTimes == 0)
											{
												app.dialogFlg = 2;
												if (gameSystem.japan)
												{
													this.dialog(app, "すでに最大値なので使用できません！");
												}
												else
												{
													this.dialog(app, "Not usable: already at maximum value!");
												}
											}
										}
										else
										{
											usable = 0;
											app.dialogFlg = 2;
											if (gameSystem.japan)
											{
												this.dialog(app, "使用できません！");
											}
											else
											{
												this.dialog(app, "Not usable!");
											}
										}
									}
									else if (effect == KEY_DIR_28)
									{
										// Chest counter: map_item_max_get gives the chest total
										// for map scr_hensu[260]; opened ones are counted over the
										// first KEY_DIR_18 entries of tbox_map_idx_tbl that match
										// this map and have their bit set in tbx_bit_data_get's
										// result. Example: 5 chests with 2 bits set leaves 3,
										// stored in code_put_work[0] with result code KEY_DIR_16.
										int openedCount = 0;
										int chestMax = this.map_item_max_get(app, app.scr_hensu[260]);
										if (chestMax == 0)
										{
											app.scr_hensu[1093] = 10;
										}
										else
										{
											int openBits = this.tbx_bit_data_get(app, app.scr_hensu[299]);
											for (int box = 0; box < KEY_DIR_18; box++)
											{
												if (app.tbox_map_idx_tbl[box] == app.scr_hensu[260] && ((long)openBits & (1 << box)) != 0L)
												{
													openedCount++;
												}
											}
											if (chestMax - openedCount > 0)
											{
												app.code_put_work[0] = (sbyte)(chestMax - openedCount);
												app.scr_hensu[1093] = KEY_DIR_16;
											}
											else
											{
												app.scr_hensu[1093] = KEY_DIR_6;
											}
										}
										// scr_hensu[1093] holds the result code: 10 for a map with
										// no chests, KEY_DIR_16 when some remain, KEY_DIR_6 when
										// all are open. KEY_DIR_26 blocks use; otherwise chestMsg
										// 3 or 4 picks the matching line and any other code shows
										// the 'no chests here' line.
										app.dialogFlg = 2;
										int chestMsg = 0;
										if (app.scr_hensu[1093] == KEY_DIR_26)
										{
											usable = 0;
											if (gameSystem.japan)
											{
												this.dialog(app, "ここでは使用できません！");
											}
											else
											{
												this.dialog(app, "Not usable here!");
											}
										}
										else
										{
											if (app.scr_hensu[1093] == KEY_DIR_6)
											{
												chestMsg = 3;
											}
											else if (app.scr_hensu[1093] == KEY_DIR_16)
											{
												chestMsg = 4;
											}
											if (gameSystem.japan)
											{
												if (chestMsg == 0)
												{
													this.dialog(app, "ここには､宝箱はありません･･");
												}
												else if (chestMsg == 3)
												{
													this.dialog(app, "ここの宝箱は全て収集済みです！");
												}
												else if (chestMsg == 4)
												{
													this.dialog(app, string.Format("ここには､開けていない宝箱が{0}個あります！", app.code_put_work[0]));
												}
											}
											else if (chestMsg == 0)
											{
												this.dialog(app, "There are no treasure chests here...");
											}
											else if (chestMsg == 3)
											{
												this.dialog(app, "The treasure chests here have all been opened!");
											}
											else if (chestMsg == 4)
											{
												this.dialog(app, string.Format("There are {0} unopened treasure chest(s) here!", app.code_put_work[0]));
											}
										}
									}
									else if (effect == 62)
									{
										app.scr_hensu[1095] = 0;
										app.scr_hensu[1096] = 200;
										app.scr_hensu[1096] *= gameSystem.cel_move_cnt;
										this.snd_req_sub(app, KEY_DIR_10, 1);
										effectDone = 1;
										app.scr_hensu[3] = KEY_DIR_28;
										app.scr_hensu[0] = 1;
										app.map_rewrite_flg = 1;
										app.mnuFlg = 0;
										app.scr_hensu[7] = 0;
										app.sftKeyChg = 0;
										app.sftKeyChg2 = 0;
										app.not_flip_cnt = 2;
										this.kill_menu_ret_all(app);
										this.menu_bup_img_delete(app);
										shared_data.key_spr_not_draw = 0;
									}
								}
								else
								{
									// Items without the KEY_DIR_2 flag cannot be used from this
									// list.
									usable = 0;
									app.dialogFlg = 2;
									if (gameSystem.japan)
									{
										this.dialog(app, "使用できません！");
									}
									else
									{
										this.dialog(app, "Not usable!");
									}
								}
							}
							else if (app.selUse != 0)
							{
								usable = 0;
							}
							// With no effect applied, sound KEY_DIR_SC_DN is played instead of an
							// effect sound.
							if (effectDone == 0)
							{
								this.snd_req_sub(app, KEY_DIR_SC_DN, 1);
							}
							// An item is consumed only when usable is still non-zero or some hit
							// or pass counted. Items with KEY_DIR_18 set and USER_KEY_BUTTON_MAX
							// clear are not consumed here and show 'Cannot be discarded!' instead.
							if (usable != 0 || hitCount > 0 || useTimes > 0)
							{
								if ((itemFlags & KEY_DIR_18) == 0 || (itemFlags & USER_KEY_BUTTON_MAX) != 0)
								{
									if (useTimes > 0)
									{
										app.item_chk_cnt = (sbyte)useTimes;
									}
									this.item_chk(app, app.have_item_list[app.itemIdx], 0);
									this.item_reset(app, 3, 2, 1);
									// When no units remain, a menu is open and no dialog is
									// pending, use_item_wait_cnt starts at KEY_DIR_6, which the
									// wait branch at the top of item targeting counts down before
									// a key exits the mode.
									if (this.get_have_item_num(app, app.use_item_num, 0) == 0)
									{
										if (waitSkip == 0 && app.mnuFlg != 0 && app.dialogFlg == 0)
										{
											app.use_item_wait_cnt = KEY_DIR_6;
										}
										app.sftKeyChg2 = 0;
									}
								}
								else
								{
									app.dialogFlg = 2;
									if (gameSystem.japan)
									{
										this.dialog(app, "捨てられません！");
									}
									else
									{
										this.dialog(app, "Cannot be discarded!");
									}
								}
							}
							// not_flip_cnt becomes 1 whenever any branch above raised a dialog.
							if (app.dialogFlg != 0)
							{
								app.not_flip_cnt = 1;
							}
						}
					}
					// No use was attempted, so this acts as cancel: in bit 128 mode the cursor is
					// reset at selGrp, while bit 268435456 mode only clears its own bit.
					if (itemUsed == 0)
					{
						this.snd_req_sub(app, 14, 1);
						app.use_item_num = -1;
						app.use_item_chr = -1;
						app.item_use_mode = 0;
						if ((app.mnuFlg & 268435456) == 0)
						{
							app.mnuFlg &= -129;
							app.sftKeyChg2 = 0;
							this.sel_ctrl_init(app, 1, app.selGrp, 5);
						}
						else
						{
							app.mnuFlg &= -268435457;
						}
						this.efe_all_reset(0, 0);
						app.sub_cock_draw_cancel_flg = 0;
					}
					if (skipRedraw == 0)
					{
						app.cptDrw |= 2;
					}
				}
				else
				{
					// Without a key event the cursor moves through sel_ctrl, except while
					// max_use_flg is 2.
					if (app.max_use_flg != 2)
					{
						app.selUse = this.sel_ctrl(app);
					}
				}
			}
		}
		else if ((app.mnuFlg & 8192) != 0)
		{
			// Skill targeting (mnuFlg bit 8192) uses the same wait-then-key exit as items; leaving
			// it restores character selection unless selMnu is 6.
			if (app.use_item_wait_cnt != 0)
			{
				if (app.use_item_wait_cnt > KEY_DIR_1)
				{
					app.use_item_wait_cnt -= 1;
				}
				if (app.use_item_wait_cnt <= KEY_DIR_1 && (app.joyTrg & 34048L) != 0L)
				{
					if ((app.joyTrg & _KEY_DIR_SOFT1) != 0L)
					{
						this.snd_req_sub(app, 14, 1);
					}
					else
					{
						this.snd_req_sub(app, KEY_DIR_SC_DN, 1);
					}
					app.use_item_wait_cnt = 0;
					app.use_item_chr = -1;
					app.use_item_num = -1;
					app.item_use_mode = 0;
					app.mnuFlg &= -8193;
					this.efe_all_reset(0, 0);
					if (app.selMnu != 6)
					{
						app.show_chr_sel = 1;
						app.sub_cock_draw_cancel_flg = 0;
					}
				}
			}
			else
			{
				directSel = 0;
				// Party slot keys (bits 14 to 19) pick the target; in item_use_mode 5 a new slot
				// also re-initialises the sub cursor at it.
				if ((app.joyTrg & 1280L) == 0L && (app.joyTrg & 1032192L) != 0L)
				{
					int keyIdx = this.get_sc_key_idx((int)(app.joyTrg & 1032192L));
					if (app.selUse != keyIdx)
					{
						app.selUse = keyIdx;
						if (app.item_use_mode == 5)
						{
							this.sel_ctrl_sub_init(app, 0, app.selUse, app.player_max, 1, 1);
							directSel = 1;
						}
						else
						{
							directSel = 1;
						}
					}
					else
					{
						directSel = 1;
					}
				}
				if ((app.joyTrg & 1280L) != 0L || directSel != 0)
				{
					if ((app.joyTrg & _KEY_DIR_SELECT) != 0L || directSel != 0)
					{
						// Skills are used in item_use_mode 5 or 6. The SP cost comes from
						// ace_shouhi_sp_get and the heal amount from heel_hp_damage_get, given the
						// sum of cells 498, 586 and 960 for the user use_item_chr.
						if (app.item_use_mode == 5 || app.item_use_mode == 6)
						{
							int spCost = 0;
							int noWait = 0;
							app.joy_wait = 3L;
							int skillId = app.have_item_list[app.itemIdx];
							int skillType = this.skill_data_tbl[skillId][2];
							int effect1 = this.skill_data_tbl[skillId][8];
							int effect2 = this.skill_data_tbl[skillId][9];
							spCost = this.ace_shouhi_sp_get(app, this.btl_narabi_idx_get(app, app.use_item_chr), this.skill_data_tbl[skillId][0], skillId);
							int healValue = this.heel_hp_damage_get(app, app.scr_hensu[498 + app.use_item_chr] + app.scr_hensu[586 + app.use_item_chr] + app.scr_hensu[960 + app.use_item_chr], skillId, this.btl_narabi_idx_get(app, app.use_item_chr));
							int firstIdx;
							int lastIdx;
							// Target range [firstIdx, lastIdx): heal skills (type 10) and effect
							// KEY_DIR_6 hit slot selUse when column 3 of skill_data_tbl is 0, or
							// slots 0 to player_max - 1 otherwise; every other skill runs the loop
							// once with slot 0.
							if (skillType == 10 || effect1 == KEY_DIR_6 || effect2 == KEY_DIR_6)
							{
								if (this.skill_data_tbl[skillId][3] == 0)
								{
									firstIdx = app.selUse;
									lastIdx = firstIdx + 1;
								}
								else
								{
									firstIdx = 0;
									lastIdx = app.player_max;
								}
							}
							else
							{
								firstIdx = 0;
								lastIdx = 1;
							}
							int effectCount = 0;
							int member = 0;
							for (int targetIdx = firstIdx; targetIdx < lastIdx; targetIdx++)
							{
								member = app.scr_hensu[269 + targetIdx];
								// Effect KEY_DIR_6 clears bit 1024 if set, else bit 512, one per
								// member; KEY_DIR_5 keeps only bit 16384 when any bit of 40448 is
								// set, as the KEY_DIR_7 item does.
								if (effect1 == KEY_DIR_6 || effect2 == KEY_DIR_6)
								{
									if ((app.scr_hensu[864 + member] & SYS_KEY_BUTTON_MOVE_END) != 0)
									{
										app.scr_hensu[864 + member] &= -1025;
										effectCount++;
									}
									else if ((app.scr_hensu[864 + member] & SYS_KEY_BUTTON_OFF) != 0)
									{
										app.scr_hensu[864 + member] &= -513;
										effectCount++;
									}
								}
								else if (effect1 == KEY_DIR_5 || effect2 == KEY_DIR_5)
								{
									if ((app.scr_hensu[864 + member] & 40448) != 0)
									{
										app.scr_hensu[864 + member] &= 16384;
										effectCount++;
									}
								}
								else
								{
									// Effect 250 does what item effect KEY_DIR_25 does, but sets
									// encount_off_mode to 1, charges SP from the character in slot
									// show_chr, bumps counter 1085 and returns at once, skipping
									// the draw flags at the end.
									if (effect1 == 250 || effect2 == 250)
									{
										app.scr_hensu[1095] = 0;
										app.scr_hensu[1094] = 200;
										app.scr_hensu[1094] *= gameSystem.cel_move_cnt;
										this.snd_req_sub(app, KEY_DIR_10, 1);
										app.scr_hensu[3] = KEY_DIR_23;
										app.scr_hensu[0] = 1;
										app.map_rewrite_flg = 1;
										app.mnuFlg = 0;
										app.scr_hensu[7] = 0;
										app.sftKeyChg = 0;
										app.sftKeyChg2 = 0;
										app.not_flip_cnt = 2;
										app.encount_off_mode = 1;
										app.scr_hensu[410 + app.scr_hensu[269 + app.show_chr]] -= (short)spCost;
										this.Update_Counter(app, 1085, 1);
										this.kill_menu_ret_all(app);
										this.menu_bup_img_delete(app);
										shared_data.key_spr_not_draw = 0;
										return;
									}
									// Effect 68 repeats the chest counter of the KEY_DIR_28 item;
									// a shown result sets effectCount to 1 so the SP is charged,
									// while KEY_DIR_26 shows 'Not usable here!' and charges
									// nothing.
									if (effect1 == 68 || effect2 == 68)
									{
										int openedCount = 0;
										int chestMax = this.map_item_max_get(app, app.scr_hensu[260]);
										if (chestMax == 0)
										{
											app.scr_hensu[1093] = 10;
										}
										else
										{
											int openBits = this.tbx_bit_data_get(app, app.scr_hensu[299]);
											for (int box = 0; box < KEY_DIR_18; box++)
											{
												if (app.tbox_map_idx_tbl[box] == app.scr_hensu[260] && ((long)openBits & (1 << box)) != 0L)
												{
													openedCount++;
												}
											}
											if (chestMax - openedCount > 0)
											{
												app.code_put_work[0] = (sbyte)(chestMax - openedCount);
												app.scr_hensu[1093] = KEY_DIR_16;
											}
											else
											{
												app.scr_hensu[1093] = KEY_DIR_6;
											}
										}
										app.dialogFlg = 2;
										targetIdx = 0;
										int chestMsg = 0;
										if (app.scr_hensu[1093] == KEY_DIR_26)
										{
											if (gameSystem.japan)
											{
												this.dialog(app, "ここでは使えません！");
											}
											else
											{
												this.dialog(app, "Not usable here!");
											}
										}
										else
										{
											effectCount = 1;
											if (app.scr_hensu[1093] == KEY_DIR_6)
											{
												chestMsg = 3;
											}
											else if (app.scr_hensu[1093] == KEY_DIR_16)
											{
												chestMsg = 4;
											}
											if (gameSystem.japan)
											{
												if (chestMsg == 0)
												{
													this.dialog(app, "ここには､宝箱はありません･･");
												}
												else if (chestMsg == 3)
												{
													this.dialog(app, "ここの宝箱は全て収集済みです！");
												}
												else if (chestMsg == 4)
												{
													this.dialog(app, string.Format("ここには､開けていない宝箱が{0}個あります！", app.code_put_work[0]));
												}
											}
											else if (chestMsg == 0)
											{
												this.dialog(app, "There are no treasure chests here...");
											}
											else if (chestMsg == 3)
											{
												this.dialog(app, "The treasure chests here have all been opened!");
											}
											else if (chestMsg == 4)
											{
												this.dialog(app, string.Format("There are {0} unopened treasure chest(s) here!", app.code_put_work[0]));
											}
										}
									}
								}
								// Heal skills restore HP only to members with HP above 0 and below
								// max, the max capped at 99999. Effect 59 in column 8 replaces the
								// amount with a percentage from column 7: max 5000 at 30 gives
								// 1500.
								if (skillType == 10 && healValue > 0 && this.sint_get2(app, app.scr_hensu, 394 + member, 1115 + member) > 0)
								{
									int maxHp = this.chr_para_get(app, member, 8);
									if (maxHp > 99999)
									{
										maxHp = 99999;
									}
									if (this.skill_data_tbl[skillId][8] == 59)
									{
										healValue = maxHp * this.skill_data_tbl[skillId][7] / 100;
									}
									if (this.sint_get2(app, app.scr_hensu, 394 + member, 1115 + member) < maxHp)
									{
										this.sint_add2(app, app.scr_hensu, 394 + member, 1115 + member, healValue);
										if (this.sint_get2(app, app.scr_hensu, 394 + member, 1115 + member) > maxHp)
										{
											this.sint_set2(app, app.scr_hensu, 394 + member, 1115 + member, maxHp);
										}
										effectCount++;
									}
								}
							}
							app.cptDrw |= 2;
							// Nothing changed: a skill with effect1 133, KEY_DIR_5 or KEY_DIR_6
							// and healValue 0 shows 'Not usable!', others except chest effect 68
							// show the maximum message, and no SP is spent.
							if (effectCount == 0)
							{
								if ((effect1 == 133 || effect1 == KEY_DIR_5 || effect1 == KEY_DIR_6) && healValue == 0)
								{
									app.dialogFlg = 2;
									if (gameSystem.japan)
									{
										this.dialog(app, "使用できません！");
									}
									else
									{
										this.dialog(app, "Not usable!");
									}
								}
								else if (effect1 != 68 && effect2 != 68)
								{
									app.dialogFlg = 2;
									if (gameSystem.japan)
									{
										this.dialog(app, "すでに最大値なので使用できません！");
									}
									else
									{
										this.dialog(app, "Not usable: already at maximum value!");
									}
								}
								this.snd_req_sub(app, KEY_DIR_SC_DN, 1);
							}
							else
							{
								// On success the skill sound plays, counter 1085 is bumped and the
								// cost is taken from the SP of the character in slot show_chr. If
								// what is left is below one more cast, the wait-then-key exit
								// starts as it does for used-up items.
								this.snd_req_sub(app, KEY_DIR_7, 1);
								this.Update_Counter(app, 1085, 1);
								app.use_item_wait_cnt = 0;
								app.scr_hensu[410 + app.scr_hensu[269 + app.show_chr]] -= (short)spCost;
								if (app.scr_hensu[410 + app.scr_hensu[269 + app.show_chr]] < spCost && noWait == 0 && app.mnuFlg != 0 && app.dialogFlg == 0)
								{
									app.use_item_wait_cnt = KEY_DIR_6;
								}
							}
							if (app.dialogFlg != 0)
							{
								app.not_flip_cnt = 1;
							}
						}
					}
					// A _KEY_DIR_SOFT1 bit in this call's trigger leaves skill targeting after any
					// use above has run.
					if ((app.joyTrg & _KEY_DIR_SOFT1) != 0L)
					{
						this.snd_req_sub(app, 14, 1);
						app.mnuFlg &= -8193;
						app.item_use_mode = 0;
						this.efe_all_reset(0, 0);
						if (app.selMnu != 6)
						{
							app.show_chr_sel = 1;
							app.sub_cock_draw_cancel_flg = 0;
						}
					}
					app.cptDrw |= 2;
				}
				else
				{
					app.selUse = this.sel_ctrl(app);
				}
			}
		}
		else if ((app.mnuFlg & KEY_DIR_2) != 0)
		{
			// An open submenu forces redraw bit 2 on every call.
			app.cptDrw |= 2;
			// Closing is allowed on cancel or menu_ret_req_flg, unless the static
			// menu_ret_cancel_flg is set or the menu is still sliding (menu_pos_spd_x non-zero).
			if (((app.joyTrg & _KEY_DIR_SOFT1) != 0L || this.menu_ret_req_flg != 0) && gameSystem.menu_ret_cancel_flg == 0 && app.menu_pos_spd_x == 0)
			{
				this.menu_ret_req_flg = 0;
				// With USER_KEY_BUTTON_MAX set in mnuFlg, cancel only clears bit 64 (mask -65)
				// and, in phase KEY_DIR_20, sets battle_flg; the submenu stays open.
				if ((app.mnuFlg & USER_KEY_BUTTON_MAX) != 0)
				{
					this.snd_req_sub(app, 14, 1);
					app.mnuFlg &= -65;
					if (app.gamPha == KEY_DIR_20)
					{
						app.battle_flg = true;
					}
				}
				else
				{
					if (app.gamPha == 10)
					{
						app.cptDrw |= 8;
					}
					// menu_exec gets 2 here and 0 when no close is requested; the follow-up below
					// runs only when delegate_idx is 0 afterwards.
					this.menu_exec(app, 2);
					if (this.menu_ret_snd_cancel_flg == 0)
					{
						this.snd_req_sub(app, 14, 1);
					}
					else
					{
						this.menu_ret_snd_cancel_flg = 0;
					}
					// Where the close leads: phase KEY_DIR_20 hands back to battle like the
					// btl_jump close; kakin_jump_flg or review_flg restores selSys, selGrp and
					// selAsk from selEqu, selUse and selSubMnu and re-inits the kakin cursor;
					// scut_save_flg sets menu_act_time to 1 so the next call closes the whole
					// menu; otherwise only mnuFlg bit 16 is cleared and the map redrawn.
					if (gameSystem.delegate_idx == 0)
					{
						if (app.gamPha == KEY_DIR_20)
						{
							app.mnuFlg = 0;
							app.map_rewrite_flg = 1;
							app.scr_hensu[7] = 0;
							app.joyTrg &= -257L;
							app.not_flip_cnt = 2;
							app.btl_jump = 0;
							app.sftKeyChg = 0;
							app.sftKeyChg2 = 0;
							this.sel_ctrl_sub_init(app, 0, app.selBtlBk, 3, 1, 1);
							app.ply_stat_draw_flg = 1;
							app.sync_time = 80;
							app.ply_stat_draw_flg = 2;
							this.menu_bup_sub_img_del(app);
						}
						else if (app.kakin_jump_flg != 0 || app.review_flg != 0)
						{
							app.sftKeyChg = 3;
							app.sftKeyChg2 = 0;
							app.review_flg = 0;
							app.kakin_jump_flg = 0;
							app.map_rewrite_flg = 1;
							app.mnuFlg = 0;
							app.cptDrw &= -33;
							app.scr_hensu[7] = 0;
							app.joyTrg &= -257L;
							app.selSys = app.selEqu;
							app.selGrp = app.selUse;
							app.selAsk = app.selSubMnu;
							this.kakin_sel_ctrl_init(app, app.selGrp);
						}
						else if (app.scut_save_flg != 0)
						{
							app.scut_save_flg = 0;
							app.menu_act_time = 1;
							app.not_flip_cnt = 1;
						}
						else
						{
							app.mnuFlg &= -17;
							app.map_rewrite_flg = 1;
							app.sftKeyChg2 = 0;
						}
					}
				}
			}
			else
			{
				this.menu_exec(app, 0);
			}
		}
		else if ((app.joyTrg & _KEY_DIR_SOFT1) != 0L)
		{
			// Cancel at the top menu leaves character selection if it is active and resets the
			// title; otherwise it starts the ten-call close countdown.
			this.snd_req_sub(app, 14, 1);
			if (app.show_chr_sel != 0)
			{
				app.show_chr_sel = 0;
				this.sel_ctrl_sub_init(app, 2, app.selMnu, 10, 5, 1);
				app.sftKeyChg2 = 0;
				if (gameSystem.japan)
				{
					app.menu_title = "メニュー";
				}
				else
				{
					app.menu_title = "Menu";
				}
			}
			else
			{
				app.menu_act_time = 10;
				// Per-entry delays for the close animation: entries 0 to 4 get 1, 3, 5, 3, 1 and
				// entries 5 to 9 the same, peaking at the middle entry of each five.
				for (int k = 0; k <= 2; k++)
				{
					app.menu_move_time[k] = (sbyte)(5 - (2 - k) * 2);
				}
				for (int k = 4; k > 2; k--)
				{
					app.menu_move_time[k] = (sbyte)(5 - (k - 2) * 2);
				}
				for (int k = 5; k <= 7; k++)
				{
					app.menu_move_time[k] = (sbyte)(5 - (7 - k) * 2);
				}
				for (int k = 9; k > 7; k--)
				{
					app.menu_move_time[k] = (sbyte)(5 - (k - 7) * 2);
				}
			}
		}
		else if ((app.joyTrg & _KEY_DIR_SELECT) != 0L || ((app.joyTrg & 18253594624L) != 0L && app.menu_act_time == 0))
		{
			// This branch runs on select, or on any bit of 18253594624 (bit 34 plus bits 14 to 29)
			// while no animation runs. blocked stops entry 9 from opening when
			// shared_data.crack_flg is set.
			int blocked = 0;
			if (app.show_chr_sel == 0 && (app.joyTrg & _KEY_DIR_SELECT) == 0L)
			{
				// Without character selection, bit 34 (_KEY_DIR_20) gives directSel 2; a
				// _KEY_DIR_NUM key moves the cursor to that entry, and since directSel stays 0 the
				// entry is opened below in the same call.
				if ((app.joyTrg & _KEY_DIR_20) != 0L)
				{
					directSel = 2;
				}
				else
				{
					int keyIdx = this.get_sc_key_idx((int)(app.joyTrg & _KEY_DIR_NUM));
					this.twitter_button_flg = 0;
					if (app.selMnu != keyIdx)
					{
						app.selMnu = (sbyte)keyIdx;
						this.sel_ctrl_sub_init(app, 2, app.selMnu, 10, 5, 1);
					}
				}
			}
			else if (app.show_chr_sel != 0 && (app.joyTrg & _KEY_DIR_SELECT) == 0L)
			{
				// In character selection, slot keys (bits 14 to 19) only move show_chr. A menu key
				// from mask 1072693248 (bits 20 to 29), index minus 6, switches entries and leaves
				// character selection; with touch_mode 0 the resulting directSel 1 means nothing
				// opens this call and only the cursor sound plays.
				if ((app.joyTrg & 1032192L) != 0L)
				{
					int keyIdx = this.get_sc_key_idx((int)(app.joyTrg & 1032192L));
					if (app.show_chr != keyIdx)
					{
						app.show_chr = (sbyte)keyIdx;
					}
				}
				else if ((app.joyTrg & 1072693248L) != 0L)
				{
					int keyIdx = this.get_sc_key_idx((int)(app.joyTrg & 1072693248L)) - 6;
					if (app.selMnu != keyIdx)
					{
						app.selMnu = (sbyte)keyIdx;
						this.sel_ctrl_sub_init(app, 2, app.selMnu, 10, 5, 1);
						app.show_chr_sel = 0;
						if (this.touch_mode == 0)
						{
							directSel = 1;
							this.snd_req_sub(app, KEY_DIR_SC_UP, 1);
						}
					}
					else
					{
						directSel = 1;
					}
				}
			}
			if (directSel == 0 || directSel == 2)
			{
				// The init delegates are indexed by selMnu 0 to 9, so their order must match the
				// menu entries.
				gameSystem.Delegate[] initTable = new gameSystem.Delegate[]
				{
					new gameSystem.Delegate(menu_item_init),
					new gameSystem.Delegate(menu_skill_init),
					new gameSystem.Delegate(menu_custom_init),
					new gameSystem.Delegate(menu_memo_init),
					new gameSystem.Delegate(menu_help_init),
					new gameSystem.Delegate(menu_soubi_init),
					new gameSystem.Delegate(menu_stat_init),
					new gameSystem.Delegate(menu_senryaku_init),
					new gameSystem.Delegate(menu_sys_init),
					new gameSystem.Delegate(menu_kakin_init)
				};
				if (app.show_chr_sel == 0 && app.menu_act_time == 0)
				{
					// A pending twitter button or directSel 2 calls twitter_req and
					// analytics_send_idx(app, 98, 1) instead of opening a submenu.
					if ((this.twitter_button_flg != 0 && directSel == 0) || directSel == 2)
					{
						this.snd_req_sub(app, KEY_DIR_SC_DN, 1);
						this.twitter_req(app, 0);
						this.analytics_send_idx(app, 98, 1L);
					}
					else
					{
						if (app.selMnu == 9 && shared_data.crack_flg != 0)
						{
							blocked = 1;
						}
						if (blocked == 0)
						{
							// Opening a submenu sets KEY_DIR_2 in mnuFlg, clears cptDrw bit 8, and
							// resets every list, cursor and item-use field before the entry's init
							// runs, so each submenu starts from its first item.
							this.snd_req_sub(app, KEY_DIR_SC_DN, 1);
							app.cptDrw &= -9;
							app.mnuFlg |= KEY_DIR_2;
							app.itemIdxSta = 0;
							app.itemIdx = 0;
							app.show_stat_sel = 0;
							app.show_chr = 0;
							app.selGrp = 0;
							app.selSys = 0;
							app.selCurPos = -1;
							app.selCurSubPos = -1;
							app.item_use_mode = 0;
							app.use_item_num = -1;
							app.use_item_chr = -1;
							app.selEqu = 0;
							app.selUse = 0;
							app.selSubMnu = 0;
							app.sftKeyChg2 = 0;
							if (app.gamPha == 10)
							{
								app.cptDrw |= 2;
							}
							initTable[app.selMnu](app);
						}
					}
				}
				else if (app.show_chr_sel != 0)
				{
					// From character selection the chosen entry opens without resetting those
					// fields, keeping show_chr as the selected character.
					this.snd_req_sub(app, KEY_DIR_SC_DN, 1);
					app.mnuFlg |= KEY_DIR_2;
					initTable[app.selMnu](app);
				}
			}
		}
		else if (app.show_chr_sel == 0 && app.menu_act_time == 0)
		{
			// A pending twitter button takes the next joyCnt bit 1 or 8, moving the cursor to
			// entry 7 or entry 2.
			if (this.twitter_button_flg != 0)
			{
				if ((app.joyCnt & 1L) != 0L)
				{
					this.snd_req_sub(app, KEY_DIR_SC_UP, 1);
					app.selMnu = 7;
					this.sel_ctrl_sub_init(app, 2, app.selMnu, 10, 5, 1);
					this.twitter_button_flg = 0;
				}
				else if ((app.joyCnt & 8L) != 0L)
				{
					this.snd_req_sub(app, KEY_DIR_SC_UP, 1);
					app.selMnu = 2;
					this.sel_ctrl_sub_init(app, 2, app.selMnu, 10, 5, 1);
					this.twitter_button_flg = 0;
				}
			}
			else
			{
				// The cursor position before sel_ctrl decides the row: 0 to 4 is the first and 5
				// to 9 the second. Holding bit 1 from the first row or bit 8 from the second, with
				// sys_save[74] set, arms the twitter button.
				int selMnu = app.selMnu;
				app.selMnu = this.sel_ctrl(app);
				if (app.sys_save[74] != 0 && ((selMnu / 5 == 0 && (app.joyCnt & 1L) != 0L) || (selMnu / 5 == 1 && (app.joyCnt & 8L) != 0L)))
				{
					this.twitter_button_flg = 1;
				}
			}
		}
		else if (app.show_chr_sel != 0 && (app.joyCnt & 9L) != 0L)
		{
			// In character selection, joyCnt bits 1 or 8 (mask 9) move show_chr through sel_ctrl.
			app.show_chr = (sbyte)this.sel_ctrl(app);
		}
		// In phase 10 with mnuFlg exactly KEY_DIR_18, draw bit 1 is added.
		if (app.gamPha == 10 && app.mnuFlg == KEY_DIR_18)
		{
			app.cptDrw |= 1;
		}
		// mnuFlg is OR-ed into cptDrw on every call that reaches here, so the draw pass sees the
		// same mode bits.
		app.cptDrw |= app.mnuFlg;
	}
}
