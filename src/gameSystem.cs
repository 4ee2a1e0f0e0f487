/*
 * Builds each character's six stats and keeps them within caps, picks encounter groups and
 * treasure counts, and wraps text, tile, shape and texture drawing. A stat lives in app.scr_hensu
 * as three slots, base, plus and bonus, found through parallel index tables. HP also goes through
 * sint_get2/sint_set2 with a second index and is capped at 99999, while the other stats are capped
 * at 9999. lvup_dat_set fills the base slots from the level tables, and each stat_add_set call in
 * mode 1 folds in the plus slot and runs all_stat_add, which turns equipment and skill percentages
 * into bonus slots and, when hp_mode is 0, lowers current HP and MP to the new totals. The
 * encounter helpers share one rule: scr_flg[37] == 1 with scr_hensu[299] <= 2 swaps the map group
 * for a sea group.
 */
using UnityEngine;


public partial class gameSystem
{
		// Growth percentage by rank (chr_up_rank).
		public int[] lvup_par_tbl = { 100 };
		// The level of each encounter group (map_monster_group_tbl).
		public int[] map_monster_lv_tbl = { 5 };
		/// <summary>
		/// Experience amounts for levels 98 and above, one entry per band of 100 levels counted
		/// from 99; lvup_dat_set clamps its band index into this array's length.
		/// </summary>
		public int[] ply_next_lv2;
		// Per character, a fixed addition to each of the six stats (HP, MP, and stats 2-5).
		public int[][] chr_stat_hosei = {
				new int[] {0, 0, 0, 0, 0, 0}, new int[] {0, 0, 0, 0, 0, 0}, new int[] {0, 0, 0, 0, 0, 0}, new int[] {0, 0, 0, 0, 0, 0},
				new int[] {0, 0, 0, 0, 0, 0}, new int[] {0, 0, 0, 0, 0, 0}, new int[] {0, 0, 0, 0, 0, 0}, new int[] {0, 0, 0, 0, 0, 0} };
		// Per character, the growth rank of each of the six stats (an index of lvup_par_tbl).
		public int[][] chr_up_rank = {
				new int[] {0, 0, 0, 0, 0, 0}, new int[] {0, 0, 0, 0, 0, 0}, new int[] {0, 0, 0, 0, 0, 0}, new int[] {0, 0, 0, 0, 0, 0},
				new int[] {0, 0, 0, 0, 0, 0}, new int[] {0, 0, 0, 0, 0, 0}, new int[] {0, 0, 0, 0, 0, 0}, new int[] {0, 0, 0, 0, 0, 0} };
		// Per weapon from item 115 and per armour from 195 (row 80), what it adds to eight stats: nothing.
		public int[][] equ_up_stat_tbl = { new int[8], new int[8], null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null,
				null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null,
				null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null,
				null, null, null, null, null, null, null, null, null, null, null, null, null, null, new int[8], new int[8] };
		// The six base stats by level (from 0): HP, MP, and stats 2-5.
		public int[][] stat_tbl = { new int[] {60, 12, 10, 8, 8, 8}, new int[] {72, 15, 13, 10, 10, 10}, new int[] {84, 18, 16, 12, 12, 12},
				new int[] {96, 21, 19, 14, 14, 14}, new int[] {108, 24, 22, 16, 16, 16}, new int[] {120, 27, 25, 18, 18, 18} };
		/// <summary>
		/// Copies one square tile from the map sheet: idx is split into column idx % map_cel_line_x
		/// and row idx / map_cel_line_x, each scaled by map_cel_size. With 16 tiles per line and
		/// 16-pixel tiles, idx 37 reads from (80, 32). Indices of 256 or more draw nothing.
		/// </summary>
		private void id_drawImageNum(gameSystem.GameLib app, int idx, int x, int y)
		{
				if (idx >= 256) {
						return;
				}
				int srcX = idx % app.map_cel_line_x * app.map_cel_size;
				int srcY = idx / app.map_cel_line_x * app.map_cel_size;
				drawAtPointMapBuff_Write_id(this.shared_data.map_write_texture, x, y, srcX, srcY, app.map_cel_size, app.map_cel_size, 1);
		}

		/// <summary>
		/// Returns a stat's level value for character idx. It takes the table row for lv, scales it
		/// by the percentage for the character's growth rank in that stat, truncates, and then adds
		/// the fixed correction. get_stat picks the column (0 HP, 1 MP, 2-5 the others).
		/// </summary>
		private int lv_base_data_get(gameSystem.GameLib app, int get_stat, int idx, int lv)
		{
				int value;
				if (lv < 99) {
						// For lv 2, stat 0, rank 0 and no correction: 84 * 100 / 100 + 0 = 84.
						value = this.stat_tbl [lv] [get_stat] * this.lvup_par_tbl [this.chr_up_rank [idx] [get_stat]] / 100 + this.chr_stat_hosei [idx] [get_stat];
				} else {
						// From level 99 the row for 98 is reused and a straight per-level amount
						// is added below, counting lv + 1 - 99 levels, so lv 99 adds one step: 50
						// HP, 7 MP or 2 for any other stat.
						value = this.stat_tbl [98] [get_stat] * this.lvup_par_tbl [this.chr_up_rank [idx] [get_stat]] / 100 + this.chr_stat_hosei [idx] [get_stat];
						if (get_stat == 0) {
								value += (lv + 1 - 99) * 50;
						} else {
								if (get_stat == 1) {
										value += (lv + 1 - 99) * 7;
								} else {
										value += (lv + 1 - 99) * 2;
								}
						}
				}
				return value;
		}

		/// <summary>
		/// Rebuilds character idx from the level at scr_hensu[738 + idx]. It writes each base slot,
		/// refills current HP and MP, resets the experience target and derives two more slots from
		/// the level. exp_flg 0 adds the next target to the slot at 746 + idx * 2 and 2 overwrites
		/// it. Any other value leaves that slot alone unless the level is 998 or more.
		/// </summary>
		private void lvup_dat_set(gameSystem.GameLib app, int idx, int exp_flg)
		{
				// Each base write is followed by stat_add_set in mode 1 with num 0, which adds
				// nothing to the plus slot but reapplies the caps and reruns all_stat_add, so the
				// bonus follows the new base.
				sint_set2(app, app.scr_hensu, 402 + idx, 1123 + idx, this.lv_base_data_get(app, 0, idx, app.scr_hensu [738 + idx]));
				this.stat_add_set(app, idx, 0, 0, 1);
				app.scr_hensu [418 + idx] = (short)this.lv_base_data_get(app, 1, idx, app.scr_hensu [738 + idx]);
				this.stat_add_set(app, idx, 1, 0, 1);
				app.scr_hensu [474 + idx] = (short)this.lv_base_data_get(app, 2, idx, app.scr_hensu [738 + idx]);
				this.stat_add_set(app, idx, 2, 0, 1);
				app.scr_hensu [490 + idx] = (short)this.lv_base_data_get(app, 3, idx, app.scr_hensu [738 + idx]);
				this.stat_add_set(app, idx, 3, 0, 1);
				app.scr_hensu [498 + idx] = (short)this.lv_base_data_get(app, 4, idx, app.scr_hensu [738 + idx]);
				this.stat_add_set(app, idx, 4, 0, 1);
				app.scr_hensu [506 + idx] = (short)this.lv_base_data_get(app, 5, idx, app.scr_hensu [738 + idx]);
				this.stat_add_set(app, idx, 5, 0, 1);
				// After all six stats are rebuilt, slot 394/1115, which stat_add_set keeps no
				// higher than the HP total, is set to chr_para_get(idx, 8), and slot 410 to MP
				// base plus plus plus bonus (418, 554, 730).
				sint_set2(app, app.scr_hensu, 394 + idx, 1115 + idx, this.chr_para_get(app, idx, 8));
				app.scr_hensu [410 + idx] = (short)(app.scr_hensu [418 + idx] + app.scr_hensu [554 + idx] + app.scr_hensu [730 + idx]);
				// Below 98 the next target comes from ply_next_lv by level. From 98 to 997 it
				// comes from ply_next_lv2 by band (level - 99) / 100, which is 0 for level 98
				// because C# integer division truncates toward zero; level 450 gives band 3.
				if (app.scr_hensu [738 + idx] < 98) {
						if (exp_flg == 0) {
								sint_add(app, app.scr_hensu, 746 + idx * 2, this.ply_next_lv [app.scr_hensu [738 + idx]]);
						} else {
								if (exp_flg == 2) {
										sint_set(app, app.scr_hensu, 746 + idx * 2, this.ply_next_lv [app.scr_hensu [738 + idx]]);
								}
						}
				} else {
						if (app.scr_hensu [738 + idx] < 998) {
								int tableIdx = (app.scr_hensu [738 + idx] - 99) / 100;
								if (tableIdx < 0) {
										tableIdx = 0;
								} else {
										if (tableIdx >= this.ply_next_lv2.Length) {
												tableIdx = this.ply_next_lv2.Length - 1;
										}
								}
								if (exp_flg == 0) {
										sint_add(app, app.scr_hensu, 746 + idx * 2, this.ply_next_lv2 [tableIdx]);
								} else {
										if (exp_flg == 2) {
												sint_set(app, app.scr_hensu, 746 + idx * 2, this.ply_next_lv2 [tableIdx]);
										}
								}
						} else {
								// At level 998 and above the target is set to 0 whatever exp_flg
								// is.
								sint_set(app, app.scr_hensu, 746 + idx * 2, 0);
						}
				}
				// Derived from level as ((level + 1) / 2 + 1) * 10, capped at 999 and copied to
				// slot 800: level 9 gives (5 + 1) * 10 = 60, and level 197 would give 1000, so it
				// is held at 999.
				app.scr_hensu [792 + idx] = (short)(((app.scr_hensu [738 + idx] + 1) / 2 + 1) * 10);
				if (app.scr_hensu [792 + idx] > 999) {
						app.scr_hensu [792 + idx] = 999;
				}
				app.scr_hensu [800 + idx] = app.scr_hensu [792 + idx];
		}

		/// <summary>
		/// Recomputes character chr's six bonus slots as percentages of base plus plus, gathered
		/// from equipment and skills, then caps each total. When hp_mode is 0 it also lowers
		/// current HP or MP that is above its new total; any other hp_mode leaves current values
		/// alone.
		/// </summary>
		private void all_stat_add(gameSystem.GameLib app, int chr, int hp_mode)
		{
				int i;
				int value;
				int[] perTbl = new int[8];
				// bonusIdxTbl, plusIdxTbl and baseIdxTbl are parallel by stat index and repeat in
				// stat_add_set and get_stat, so a slot change has to be made in all three methods.
				int[] bonusIdxTbl = new int[] {
						722,
						730,
						936,
						944,
						960,
						952
				};
				int[] plusIdxTbl = new int[] {
						546,
						554,
						562,
						570,
						586,
						578,
						968,
						976
				};
				int[] baseIdxTbl = new int[] {
						402,
						418,
						474,
						490,
						498,
						506
				};
				int slotCount = 4;
				for (i = 0; i < 8; i++) {
						perTbl [i] = 0;
				}
				for (i = 0; i < slotCount; i++) {
						// Entry 0 stands for the four weapon entries read through
						// get_chr_wep_item_no; entries 1-3 read the item directly from scr_hensu
						// at soubi_idx_tbl[i] + chr.
						if (i == 0) {
								for (int j = 0; j < 4; j++) {
										int itemNo = this.get_chr_wep_item_no(app, chr, j);
										// Weapons count only for items 115-194. Each adds its
										// equ_up_stat_tbl row (row = item - 115) and up to two
										// parameter effects.
										if (itemNo >= 115 && itemNo < 195) {
												for (int k = 0; k < 8; k++) {
														perTbl [k] += this.equ_up_stat_tbl [itemNo - 115] [k];
												}
												int paramNo = this.get_chr_wep_param_no(app, chr, j);
												for (int k = 0; k < 2; k++) {
														// Each of the two effects has a type at parameter 10
														// + k and an amount at 2 + k. Types 1-4 raise
														// percentages 2-5, type 5 raises HP's and type 6
														// MP's, and any other type is ignored. A weapon with
														// type 3 and amount 15 adds 15 to perTbl[4].
														switch (this.get_wep_param(app, paramNo, 10 + k)) {
																case 1:
																		value = this.get_wep_param(app, paramNo, 2 + k);
																		perTbl [2] += value;
																		break;
																case 2:
																		value = this.get_wep_param(app, paramNo, 2 + k);
																		perTbl [3] += value;
																		break;
																case 3:
																		value = this.get_wep_param(app, paramNo, 2 + k);
																		perTbl [4] += value;
																		break;
																case 4:
																		value = this.get_wep_param(app, paramNo, 2 + k);
																		perTbl [5] += value;
																		break;
																case 5:
																		value = this.get_wep_param(app, paramNo, 2 + k);
																		perTbl [0] += value;
																		break;
																case 6:
																		value = this.get_wep_param(app, paramNo, 2 + k);
																		perTbl [1] += value;
																		break;
														}
												}
										}
								}
						} else {
								// Other slots accept items 115-294, again using row item - 115.
								if (app.scr_hensu [this.soubi_idx_tbl [i] + chr] >= 115 && app.scr_hensu [this.soubi_idx_tbl [i] + chr] < 295) {
										for (int k = 0; k < 8; k++) {
												perTbl [k] += this.equ_up_stat_tbl [app.scr_hensu [this.soubi_idx_tbl [i] + chr] - 115] [k];
										}
								}
						}
				}
				// Skill bonuses are added into the same percentages after all equipment.
				this.get_skill_per_up(app, chr, perTbl);
				for (i = 0; i < 8; i++) {
						// A percentage is floored at -100, so a bonus is never below minus (base +
						// plus).
						if (perTbl [i] < -100) {
								perTbl [i] = -100;
						}
						if (i < 6) {
								if (i == 0) {
										// Bonus = (base + plus) * percent / 100, truncated toward
										// zero: base 84, plus 6 and 20% give 90 * 20 / 100 = 18,
										// and at -15% they give -13.
										value = sint_get2(app, app.scr_hensu, baseIdxTbl [i] + chr, 1123 + chr) + sint_get2(app, app.scr_hensu, plusIdxTbl [i] + chr, 1131 + chr);
										sint_set2(app, app.scr_hensu, bonusIdxTbl [i] + chr, 1139 + chr, value * perTbl [i] / 100);
								} else {
										value = app.scr_hensu [baseIdxTbl [i] + chr] + app.scr_hensu [plusIdxTbl [i] + chr];
										app.scr_hensu [bonusIdxTbl [i] + chr] = (short)(value * perTbl [i] / 100);
								}
								if (i == 0) {
										// HP cap: when chr_para_get(chr, 8) reaches 99999, the
										// bonus is rewritten as 99999 minus base and plus, so the
										// sum is exactly 99999.
										value = this.chr_para_get(app, chr, 8);
										if (value >= 99999) {
												sint_set2(app, app.scr_hensu, bonusIdxTbl [i] + chr, 1139 + chr, 99999 - (sint_get2(app, app.scr_hensu, baseIdxTbl [i] + chr, 1123 + chr) + sint_get2(app, app.scr_hensu, plusIdxTbl [i] + chr, 1131 + chr)));
										}
										if (hp_mode == 0 && this.chr_para_get(app, chr, 8) < this.chr_para_get(app, chr, 6)) {
												sint_set2(app, app.scr_hensu, 394 + chr, 1115 + chr, this.chr_para_get(app, chr, 8));
										}
								} else {
										if (i == 1) {
												// MP and stats 2-5 are capped at 9999 by shrinking
												// the bonus, not the base: base 9000, plus 500 and
												// bonus 800 leave a bonus of 499.
												value = app.scr_hensu [baseIdxTbl [i] + chr] + app.scr_hensu [plusIdxTbl [i] + chr] + app.scr_hensu [bonusIdxTbl [i] + chr];
												if (value > 9999) {
														app.scr_hensu [bonusIdxTbl [i] + chr] = (short)(9999 - (app.scr_hensu [baseIdxTbl [i] + chr] + app.scr_hensu [plusIdxTbl [i] + chr]));
												}
												// Current MP at slot 410 is lowered to the capped MP
												// total only in hp_mode 0.
												if (hp_mode == 0 && app.scr_hensu [baseIdxTbl [i] + chr] + app.scr_hensu [plusIdxTbl [i] + chr] + app.scr_hensu [bonusIdxTbl [i] + chr] < app.scr_hensu [410 + chr]) {
														app.scr_hensu [410 + chr] = (short)(app.scr_hensu [baseIdxTbl [i] + chr] + app.scr_hensu [plusIdxTbl [i] + chr] + app.scr_hensu [bonusIdxTbl [i] + chr]);
												}
										} else {
												value = app.scr_hensu [baseIdxTbl [i] + chr] + app.scr_hensu [plusIdxTbl [i] + chr] + app.scr_hensu [bonusIdxTbl [i] + chr];
												if (value > 9999) {
														app.scr_hensu [bonusIdxTbl [i] + chr] = (short)(9999 - (app.scr_hensu [baseIdxTbl [i] + chr] + app.scr_hensu [plusIdxTbl [i] + chr]));
												}
										}
								}
						}
				}
		}

		/// <summary>
		/// Changes the plus slot of stat idx for character chr and restores the caps. Mode 0 sets
		/// plus to num without capping or running all_stat_add. Mode 1 adds num, trims base so base
		/// + plus fits the cap, and reruns all_stat_add. Any other mode rebuilds the base from
		/// level for stats 2-5 only. Every mode then caps base + plus + bonus by lowering the base
		/// and lowers current HP (394/1115) or MP (410) to the total. An idx of 6 or more does
		/// nothing.
		/// </summary>
		private void stat_add_set(gameSystem.GameLib app, int chr, int idx, int num, int mode)
		{
				int total;
				int[] bonusIdxTbl = new int[] {
						722,
						730,
						936,
						944,
						960,
						952
				};
				int[] plusIdxTbl = new int[] {
						546,
						554,
						562,
						570,
						586,
						578
				};
				int[] baseIdxTbl = new int[] {
						402,
						418,
						474,
						490,
						498,
						506
				};
				if (idx >= 6) {
						return;
				}
				if (mode == 0) {
						if (idx == 0) {
								sint_set2(app, app.scr_hensu, plusIdxTbl [idx] + chr, 1131 + chr, num);
						} else {
								app.scr_hensu [plusIdxTbl [idx] + chr] = (short)num;
						}
				} else {
						if (mode == 1) {
								if (idx == 0) {
										sint_add2(app, app.scr_hensu, plusIdxTbl [idx] + chr, 1131 + chr, num);
										total = sint_get2(app, app.scr_hensu, baseIdxTbl [idx] + chr, 1123 + chr) + sint_get2(app, app.scr_hensu, plusIdxTbl [idx] + chr, 1131 + chr);
										if (total > 99999) {
												sint_set2(app, app.scr_hensu, baseIdxTbl [idx] + chr, 1123 + chr, 99999 - sint_get2(app, app.scr_hensu, plusIdxTbl [idx] + chr, 1131 + chr));
										}
								} else {
										// Example for stat 2: base 9990, plus 5 and num 10 give
										// plus 15; 10005 exceeds 9999, so base becomes 9984.
										app.scr_hensu [plusIdxTbl [idx] + chr] += (short)num;
										total = app.scr_hensu [baseIdxTbl [idx] + chr] + app.scr_hensu [plusIdxTbl [idx] + chr];
										if (total > 9999) {
												app.scr_hensu [baseIdxTbl [idx] + chr] = (short)(9999 - app.scr_hensu [plusIdxTbl [idx] + chr]);
										}
								}
								// all_stat_add runs after the plus change so the bonus is taken
								// from the new base + plus, and before the final cap below, which
								// then uses that bonus.
								this.all_stat_add(app, chr, 0);
						} else {
								if (idx > 1) {
										app.scr_hensu [baseIdxTbl [idx] + chr] = (short)this.lv_base_data_get(app, idx, chr, app.scr_hensu [738 + chr]);
								}
						}
				}
				// This last cap trims the base, unlike all_stat_add, which trims the bonus; for HP
				// the limit is 99999 through sint_get2 and sint_set2.
				if (idx == 0) {
						total = sint_get2(app, app.scr_hensu, baseIdxTbl [idx] + chr, 1123 + chr) + sint_get2(app, app.scr_hensu, plusIdxTbl [idx] + chr, 1131 + chr) + sint_get2(app, app.scr_hensu, bonusIdxTbl [idx] + chr, 1139 + chr);
						if (total > 99999) {
								sint_set2(app, app.scr_hensu, baseIdxTbl [idx] + chr, 1123 + chr, 99999 - (sint_get2(app, app.scr_hensu, plusIdxTbl [idx] + chr, 1131 + chr) + sint_get2(app, app.scr_hensu, bonusIdxTbl [idx] + chr, 1139 + chr)));
						}
						if (sint_get2(app, app.scr_hensu, baseIdxTbl [idx] + chr, 1123 + chr) + sint_get2(app, app.scr_hensu, plusIdxTbl [idx] + chr, 1131 + chr) + sint_get2(app, app.scr_hensu, bonusIdxTbl [idx] + chr, 1139 + chr) < sint_get2(app, app.scr_hensu, 394 + chr, 1115 + chr)) {
								sint_set2(app, app.scr_hensu, 394 + chr, 1115 + chr, sint_get2(app, app.scr_hensu, baseIdxTbl [idx] + chr, 1123 + chr) + sint_get2(app, app.scr_hensu, plusIdxTbl [idx] + chr, 1131 + chr) + sint_get2(app, app.scr_hensu, bonusIdxTbl [idx] + chr, 1139 + chr));
						}
				} else {
						if (idx == 1) {
								total = app.scr_hensu [baseIdxTbl [idx] + chr] + app.scr_hensu [plusIdxTbl [idx] + chr] + app.scr_hensu [bonusIdxTbl [idx] + chr];
								if (total > 9999) {
										app.scr_hensu [baseIdxTbl [idx] + chr] = (short)(9999 - (app.scr_hensu [plusIdxTbl [idx] + chr] + app.scr_hensu [bonusIdxTbl [idx] + chr]));
								}
								if (app.scr_hensu [baseIdxTbl [idx] + chr] + app.scr_hensu [plusIdxTbl [idx] + chr] + app.scr_hensu [bonusIdxTbl [idx] + chr] < app.scr_hensu [410 + chr]) {
										app.scr_hensu [410 + chr] = (short)(app.scr_hensu [baseIdxTbl [idx] + chr] + app.scr_hensu [plusIdxTbl [idx] + chr] + app.scr_hensu [bonusIdxTbl [idx] + chr]);
								}
						} else {
								total = app.scr_hensu [baseIdxTbl [idx] + chr] + app.scr_hensu [plusIdxTbl [idx] + chr] + app.scr_hensu [bonusIdxTbl [idx] + chr];
								if (total > 9999) {
										app.scr_hensu [baseIdxTbl [idx] + chr] = (short)(9999 - (app.scr_hensu [plusIdxTbl [idx] + chr] + app.scr_hensu [bonusIdxTbl [idx] + chr]));
								}
						}
				}
		}

		/// <summary>
		/// Reads stat idx of character chr. Mode 0 returns base + plus + bonus. Mode 2 returns the
		/// same sum, read between two rounds of item_soubi_sub calls. Any other mode returns the
		/// level value from lv_base_data_get plus the plus slot, ignoring the stored base and the
		/// bonus.
		/// </summary>
		private int get_stat(gameSystem.GameLib app, int chr, int idx, int mode)
		{
				int[] bonusIdxTbl = new int[] {
						722,
						730,
						936,
						944,
						960,
						952
				};
				int[] plusIdxTbl = new int[] {
						546,
						554,
						562,
						570,
						586,
						578
				};
				int[] baseIdxTbl = new int[] {
						402,
						418,
						474,
						490,
						498,
						506
				};
				if (mode == 0) {
						if (idx == 0) {
								return sint_get2(app, app.scr_hensu, baseIdxTbl [idx] + chr, 1123 + chr) + sint_get2(app, app.scr_hensu, plusIdxTbl [idx] + chr, 1131 + chr) + sint_get2(app, app.scr_hensu, bonusIdxTbl [idx] + chr, 1139 + chr);
						}
						return app.scr_hensu [baseIdxTbl [idx] + chr] + app.scr_hensu [plusIdxTbl [idx] + chr] + app.scr_hensu [bonusIdxTbl [idx] + chr];
				} else {
						if (mode == 2) {
								int[] equipTbl = new int[4];
								int slot;
								int firstParam = 0;
								int result;
								int[] wepParamTbl = new int[4];
								int[] wepItemTbl = new int[4];
								// Before 9999 is passed to item_soubi_sub for a slot, that slot's
								// item is saved, along with the parameter at scr_hensu[1694 + chr]
								// for slot 0 and the item and parameter of weapon entries 1-3.
								for (slot = 0; slot < 4; slot++) {
										equipTbl [slot] = app.scr_hensu [this.soubi_idx_tbl [slot] + chr];
										if (slot == 0) {
												firstParam = app.scr_hensu [1694 + chr];
										}
										this.item_soubi_sub(app, slot, 9999, chr, -1, 1, 1);
								}
								for (slot = 1; slot < 4; slot++) {
										wepItemTbl [slot] = app.scr_hensu [gameSystem.chr_wep_hen_idx_tbl [chr, slot]];
										wepParamTbl [slot] = app.scr_hensu [gameSystem.chr_wep_param_hen_idx_tbl [chr, slot]];
										this.item_soubi_sub(app, this.soubi_idx [slot], 9999, chr, -1, 1, 1);
								}
								if (idx == 0) {
										result = sint_get2(app, app.scr_hensu, baseIdxTbl [idx] + chr, 1123 + chr) + sint_get2(app, app.scr_hensu, plusIdxTbl [idx] + chr, 1131 + chr) + sint_get2(app, app.scr_hensu, bonusIdxTbl [idx] + chr, 1139 + chr);
								} else {
										result = app.scr_hensu [baseIdxTbl [idx] + chr] + app.scr_hensu [plusIdxTbl [idx] + chr] + app.scr_hensu [bonusIdxTbl [idx] + chr];
								}
								// The second round restores only entries saved as 0 or more. A
								// positive parameter is packed above the item as (param & 255) <<
								// 16 | (item & 65535), so item 120 with parameter 3 is passed as
								// 196728.
								for (slot = 0; slot < 4; slot++) {
										if (equipTbl [slot] >= 0) {
												if (slot == 0 && firstParam > 0) {
														equipTbl [slot] = (firstParam & 255) << 16 | (equipTbl [slot] & 65535);
												}
												this.item_soubi_sub(app, slot, equipTbl [slot], chr, -1, 1, 1);
										}
								}
								for (slot = 1; slot < 4; slot++) {
										if (wepItemTbl [slot] >= 0) {
												if (wepParamTbl [slot] > 0) {
														wepItemTbl [slot] = (wepParamTbl [slot] & 255) << 16 | (wepItemTbl [slot] & 65535);
												}
												this.item_soubi_sub(app, this.soubi_idx [slot], wepItemTbl [slot], chr, -1, 1, 1);
										}
								}
								return result;
						} else {
								// This path has no bonus and uses the level formula, not the base
								// slot, so a base trimmed by the caps is not reflected.
								if (idx == 0) {
										return this.lv_base_data_get(app, idx, chr, app.scr_hensu [738 + chr]) + sint_get2(app, app.scr_hensu, plusIdxTbl [idx] + chr, 1131 + chr);
								}
								return this.lv_base_data_get(app, idx, chr, app.scr_hensu [738 + chr]) + app.scr_hensu [plusIdxTbl [idx] + chr];
						}
				}
		}

	/// <summary>
	/// Picks how many treasure boxes come from the player's current cell. boxTbl holds two entries
	/// per group: [group * 2] is the starting count and [group * 2 + 1] is stored in
	/// app.emy_takara_num. Returns -1 when there is no group or the pair starts with -1.
	/// </summary>
	private int haichi_kibako_idx(gameSystem.GameLib app)	{
		int result = -1;
		int[] boxTbl = new int[]
		{
			-1,
			1,
			-1,
			1,
			0,
			1,
			0,
			1,
			0,
			1,
			1,
			1,
			1,
			1,
			2,
			1,
			2,
			1,
			3,
			1,
			3,
			1,
			3,
			1,
			5,
			1,
			5,
			1,
			5,
			5,
			-1,
			1,
			5,
			1,
			5,
			1,
			5,
			1,
			5,
			1,
			-1,
			1,
			-1,
			1,
			-1,
			1,
			-1,
			1,
			0,
			1,
			0,
			1,
			0,
			1,
			0,
			1,
			0,
			1,
			0,
			1,
			1,
			1,
			1,
			1,
			1,
			1,
			1,
			1,
			2,
			1,
			2,
			1,
			3,
			1,
			3,
			1,
			3,
			1,
			3,
			1,
			3,
			1,
			3,
			1,
			3,
			1,
			3,
			1,
			4,
			1,
			4,
			1,
			4,
			1,
			4,
			1,
			5,
			1,
			5,
			1,
			5,
			1,
			5,
			1,
			5,
			1,
			5,
			1,
			5,
			1,
			1,
			1,
			3,
			1,
			5,
			1,
			5,
			1
		};
		// The player's pixel position becomes a cell index by dividing by map_cel_size.
		int cellX = app.gchr_x [app.plyIdx] / app.map_cel_size;
		int cellY = app.gchr_y [app.plyIdx] / app.map_cel_size;
		int group = this.monster_group_get(app, cellX, cellY);		
		// At sea (scr_flg[37] == 1 with scr_hensu[299] at most 2) the sea group replaces the map
		// group, even when the map cell has none.
		if (group >= 0 || (app.scr_flg [37] == 1 && app.scr_hensu [299] <= 2)) {
			if (app.scr_flg [37] == 1 && app.scr_hensu [299] <= 2) {
				group = this.sea_monster_group_get(app, cellX, cellY);
			}
			int boxMax = boxTbl [group * 2];
			result = boxMax;
			int count = boxMax;
			app.emy_takara_num = boxTbl [group * 2 + 1];
			// Starting from the maximum, each step keeps the current count with 75% chance and
			// otherwise drops one, never below 0. For a maximum of 3 the odds are 3: 75%, 2:
			// 18.75%, 1: about 4.7% and 0: about 1.6%.
			for (int i = 0; i < count; i++) {
				if (srnd(app) % 100 < 75 || result == 0) {
					break;
				}
				result--;
			}
		}		
		return result;
	}

		/// <summary>
		/// Returns 0 when the party's average level is at least the area's level scaled by
		/// slv_late[scr_flg[140]] percent, otherwise 1. An area below 0 or past map_monster_lv_tbl
		/// also returns 1, and at sea the area argument is replaced by the sea group.
		/// </summary>
		private int monster_lv_chk(gameSystem.GameLib app, int area)
		{
				int result = 1;
				int i = 0;
				int lvSum = 0;
				int memberCount = 0;
				if (app.scr_flg [37] == 1 && app.scr_hensu [299] <= 2) {
						area = this.sea_monster_group_get(app, app.gchr_x [app.plyIdx] / app.map_cel_size, app.gchr_y [app.plyIdx] / app.map_cel_size);
				}
				if (area >= 0) {
						// The party is the six entries at scr_hensu[269..274], negative meaning
						// empty, and each member's stored level counts plus one. Members at stored
						// levels 9 and 11 average (10 + 12) / 2 = 11, which passes against area
						// level 5 at 200% (10).
						for (i = 0; i < 6; i++) {
								if (app.scr_hensu [269 + i] >= 0) {
										lvSum += app.scr_hensu [738 + app.scr_hensu [269 + i]] + 1;
										memberCount++;
								}
						}
						lvSum /= memberCount;
						if (area < this.map_monster_lv_tbl.Length && lvSum >= this.map_monster_lv_tbl [area] * this.slv_late [app.scr_flg [140]] / 100) {
								result = 0;
						}
				}
				return result;
		}

		/// <summary>
		/// Uses the same party average and area rules as monster_lv_chk but returns the average
		/// minus the scaled area level, such as 11 - 10 = 1 in that example, and 0 when the area is
		/// negative or outside the table.
		/// </summary>
		private int monster_lv_chk_sub(gameSystem.GameLib app, int area)
		{
				int result = 0;
				int i = 0;
				int lvSum = 0;
				int memberCount = 0;
				if (app.scr_flg [37] == 1 && app.scr_hensu [299] <= 2) {
						area = this.sea_monster_group_get(app, app.gchr_x [app.plyIdx] / app.map_cel_size, app.gchr_y [app.plyIdx] / app.map_cel_size);
				}
				if (area >= 0) {
						for (i = 0; i < 6; i++) {
								if (app.scr_hensu [269 + i] >= 0) {
										lvSum += app.scr_hensu [738 + app.scr_hensu [269 + i]] + 1;
										memberCount++;
								}
						}
						lvSum /= memberCount;
						if (area < this.map_monster_lv_tbl.Length) {
								result = lvSum - this.map_monster_lv_tbl [area] * this.slv_late [app.scr_flg [140]] / 100;
						}
				}
				return result;
		}

		/// <summary>
		/// Returns the sea encounter group: the three-entry table gives 22 - 1 = 21 for
		/// scr_hensu[299] values 0-2. Cells with x 57-121 and y 32-84, bounds included, use group
		/// 11 instead. Callers reach it only when scr_hensu[299] &lt;= 2, which keeps the upper end
		/// of the table index in range.
		/// </summary>
		private int sea_monster_group_get(gameSystem.GameLib app, int emx, int emy)
		{
				int[] seaGroupTbl = new int[] {
						22,
						22,
						22
				};
				int group = seaGroupTbl [app.scr_hensu [299]] - 1;
				if (emx >= 57 && emx <= 121 && emy >= 32 && emy <= 84) {
						group = 11;
				}
				return group;
		}

		/// <summary>
		/// Returns the encounter group stored for cell (emx, emy) in map_emy_data. Once
		/// scr_hensu[299] is 34 or more, scr_hensu[97] values 1, 2 and 3 override it with groups
		/// 37, 38 and 39; any other value keeps the map's group.
		/// </summary>
		private int monster_group_get(gameSystem.GameLib app, int emx, int emy)
		{
				int group = app.map_emy_data [emx] [emy];
				if (app.scr_hensu [299] >= 34) {
						if (app.scr_hensu [97] == 1) {
								group = 37;
						} else {
								if (app.scr_hensu [97] == 2) {
										group = 38;
								} else {
										if (app.scr_hensu [97] == 3) {
												group = 39;
										}
								}
						}
				}
				return group;
		}

		/// <summary>
		/// Holds for every int except int.MinValue, whose negation overflows and stays negative in
		/// unchecked arithmetic.
		/// </summary>
		private int abs(gameSystem.GameLib app, int num)
		{
				if (num < 0) {
						num *= -1;
				}
				return num;
		}

		/// <summary>
		/// Multiplies two 16.16 fixed-point numbers, forming the product in long before the 16-bit
		/// shift and then truncating to int. 1.5 (98304) times 2.0 (131072) gives 12884901888
		/// &gt;&gt; 16 = 196608, which is 3.0.
		/// </summary>
		private int fixmul(gameSystem.GameLib app, long x, long y)
		{
				return (int)(x * y >> 16);
		}

		/// <summary>
		/// Divides 16.16 fixed-point numbers by shifting x up 16 bits first: 3.0 (196608) over 2.0
		/// (131072) gives 98304, or 1.5. A y of 0 throws DivideByZeroException.
		/// </summary>
		private int fixdiv(gameSystem.GameLib app, long x, long y)
		{
				return (int)((x << 16) / y);
		}

		/// <summary>
		/// Bit 1 of flg selects the centred drawing call; the other bits are ignored.
		/// </summary>
		private void j_drawString(gameSystem.GameLib app, string str, int x, int y, int flg)
		{
				if ((flg & 1) != 0) {
						this._drawStringWidthCenter(str, x, y);
				} else {
						this._drawStringWidth(str, x, y);
				}
		}

		/// <summary>
		/// Draws str with y moved down by app.fonty, in a style chosen from type. Bit 1 centres and
		/// bit 2 draws twice one pixel apart. Bit 4 draws four copies in huti_col at 2-pixel
		/// offsets, then the text in shared_data.now_col. Bit 8 first draws a shadow in shadow_col
		/// one pixel down and right. When several of bits 2, 4 and 8 are set, only the first in
		/// that order applies.
		/// </summary>
		private void drawString_sub(gameSystem.GameLib app, string str, int x, int y, int type)
		{
				int flg = 0;
				if ((type & 1) != 0) {
						flg |= 1;
				}
				if ((type & 2) != 0) {
						this.j_drawString(app, str, x, y + app.fonty, flg);
						this.j_drawString(app, str, x + 1, y + app.fonty, flg);
				} else {
						if ((type & 4) != 0) {
								this._setColor(app.huti_col);
								this.j_drawString(app, str, x - 2, y + app.fonty, flg);
								this.j_drawString(app, str, x, y + app.fonty - 2, flg);
								this.j_drawString(app, str, x + 2, y + app.fonty, flg);
								this.j_drawString(app, str, x, y + app.fonty + 2, flg);
								this.__setColor(app, this.shared_data.now_col);
								this.j_drawString(app, str, x, y + app.fonty, flg);
						} else {
								if ((type & 8) != 0) {
										this._setColor(app.shadow_col);
										this.j_drawString(app, str, x + 1, y + 1 + app.fonty, flg);
										this.__setColor(app, this.shared_data.now_col);
										this.j_drawString(app, str, x, y + app.fonty, flg);
								} else {
										this.j_drawString(app, str, x, y + app.fonty, flg);
								}
						}
				}
		}

		/// <summary>
		/// Draws str one character at a time, advancing x by ofx per character instead of measuring
		/// the font. Bit 1 centres the whole run by moving x left by half of str.Length * ofx, so 4
		/// characters at ofx 12 from x 100 start at 76. The per-character calls are never centred
		/// because flg stays 0.
		/// </summary>
		private void drawString_sub(gameSystem.GameLib app, string str, int x, int y, int type, int ofx)
		{
				int flg = 0;
				int i = 0;
				if ((type & 1) != 0) {
						x -= str.Length * ofx / 2;
				}
				for (i = 0; i < str.Length; i++) {
						if ((type & 2) != 0) {
								this.j_drawString(app, str.Substring(i, 1), x, y + app.fonty, flg);
								this.j_drawString(app, str.Substring(i, 1), x + 1, y + app.fonty, flg);
						} else {
								if ((type & 4) != 0) {
										this._setColor(app.huti_col);
										this.j_drawString(app, str.Substring(i, 1), x - 2, y + app.fonty, flg);
										this.j_drawString(app, str.Substring(i, 1), x, y + app.fonty - 2, flg);
										this.j_drawString(app, str.Substring(i, 1), x + 2, y + app.fonty, flg);
										this.j_drawString(app, str.Substring(i, 1), x, y + app.fonty + 2, flg);
										this.__setColor(app, this.shared_data.now_col);
										this.j_drawString(app, str.Substring(i, 1), x, y + app.fonty, flg);
								} else {
										if ((type & 8) != 0) {
												this._setColor(app.shadow_col);
												this.j_drawString(app, str.Substring(i, 1), x + 1, y + 1 + app.fonty, flg);
												this.__setColor(app, this.shared_data.now_col);
												this.j_drawString(app, str.Substring(i, 1), x, y + app.fonty, flg);
										} else {
												this.j_drawString(app, str.Substring(i, 1), x, y + app.fonty, flg);
										}
								}
						}
						x += ofx;
				}
		}

		/// <summary>
		/// Uses the same tile lookup and 256 limit as id_drawImageNum but writes through
		/// drawAtPointMapBuff_Write.
		/// </summary>
		private void drawImageNum(gameSystem.GameLib app, int idx, int x, int y)
		{
				if (idx >= 256) {
						return;
				}
				int srcX = idx % app.map_cel_line_x * app.map_cel_size;
				int srcY = idx / app.map_cel_line_x * app.map_cel_size;
				drawAtPointMapBuff_Write(this.shared_data.map_write_texture, x, y, srcX, srcY, app.map_cel_size, app.map_cel_size, 1);
		}

		private void _drawImageNum(gameSystem.GameLib app, int idx, int x, int y)
		{
				this.java__drawImageNum(idx, x, y);
		}

		/// <summary>
		/// Fills an ellipse centred on (x, y) with radii rx and ry, drawn as a round rectangle
		/// whose corner arcs span its full width and height.
		/// </summary>
		private void fillCircle(gameSystem.GameLib app, int x, int y, int rx, int ry)
		{
				this.fillRoundRect(x - rx, y - ry, rx * 2, ry * 2, rx * 2, ry * 2);
		}

		/// <summary>
		/// Outline counterpart of fillCircle, with the same bounding box and full-size arcs.
		/// </summary>
		private void drawCircle(gameSystem.GameLib app, int x, int y, int rx, int ry)
		{
				this.drawRoundRect(x - rx, y - ry, rx * 2, ry * 2, rx * 2, ry * 2);
		}

		/// <summary>
		/// Fills sx by sy with a vertical gradient from col at the top toward col2, both packed as
		/// 0xRRGGBB, in bands of sy / dankai rows (at least 1). Each band's colour is interpolated
		/// at its top offset over sy - 1. With sy 100 and dankai 4, the red channel of a 0 to 255
		/// ramp runs 0, 64, 128, 193.
		/// </summary>
		private void fillRectGradationY(gameSystem.GameLib app, int x1, int y1, int sx, int sy, int col, int col2, int dankai)
		{
				int endY;
				int step;
				int r1 = col >> 16 & 255;
				int g1 = col >> 8 & 255;
				int b1 = col & 255;
				int r2 = col2 >> 16 & 255;
				int g2 = col2 >> 8 & 255;
				int b2 = col2 & 255;
				endY = y1 + sy;
				step = sy / dankai;
				if (step < 1) {
						step = 1;
				}
				int offset = 0;
				while (y1 <= endY - step) {
						int r = r1 + (r2 - r1) * offset / (sy - 1);
						int g = g1 + (g2 - g1) * offset / (sy - 1);
						int b = b1 + (b2 - b1) * offset / (sy - 1);
						this.__setColor(app, (r << 16) + (g << 8) + b);
						this._fillRect(x1, y1, sx, step);
						offset += step;
						y1 += step;
				}
		}

		/// <summary>
		/// Chooses the blend flag from shared_data.alpha_mode: mode 0 passes 1, mode 1 passes 2,
		/// and any other mode passes 3 to fillRectPoly. fillRectHalfAng and fillTriangleHalf use
		/// the same mapping.
		/// </summary>
		private void fillRectHalf(gameSystem.GameLib app, int x, int y, int z, int wh, int ht, int color)
		{
				if (this.shared_data.alpha_mode == 0) {
						this.fillRectPoly(x, y, z, wh, ht, color, 1);
						return;
				}
				if (this.shared_data.alpha_mode == 1) {
						this.fillRectPoly(x, y, z, wh, ht, color, 2);
						return;
				}
				this.fillRectPoly(x, y, z, wh, ht, color, 3);
		}

		private void fillRectHalfAng(gameSystem.GameLib app, int x, int y, int z, int wh, int ht, int color, int ang)
		{
				if (this.shared_data.alpha_mode == 0) {
						this.fillRectPolyAng(x, y, z, wh, ht, color, 1, ang);
						return;
				}
				if (this.shared_data.alpha_mode == 1) {
						this.fillRectPolyAng(x, y, z, wh, ht, color, 2, ang);
						return;
				}
				this.fillRectPolyAng(x, y, z, wh, ht, color, 3, ang);
		}

		/// <summary>
		/// Draws a rectangle as a polygon with a one-entry colour table, so every vertex shares
		/// color.
		/// </summary>
		private void fillRectPoly(int x, int y, int z, int wh, int ht, int color, int flg)
		{
				int[] colTbl = new int[] {
						color
				};
				this.drawPoly_col(x, y, wh, ht, 0, colTbl, colTbl.Length, flg);
		}

		private void fillTriangleHalf(gameSystem.GameLib app, int x1, int y1, int x2, int y2, int x3, int y3, int z, int color)
		{
				if (this.shared_data.alpha_mode == 0) {
						this.fillTrianglePoly(x1, y1, x2, y2, x3, y3, z, color, 1);
						return;
				}
				if (this.shared_data.alpha_mode == 1) {
						this.fillTrianglePoly(x1, y1, x2, y2, x3, y3, z, color, 2);
						return;
				}
				this.fillTrianglePoly(x1, y1, x2, y2, x3, y3, z, color, 3);
		}

		/// <summary>
		/// Packs the three corners as x, y pairs and draws them with one colour for all.
		/// </summary>
		private void fillTrianglePoly(int x1, int y1, int x2, int y2, int x3, int y3, int z, int color, int flg)
		{
				int[] colTbl = new int[] {
						color
				};
				int[] point_tbl = new int[] {
						x1,
						y1,
						x2,
						y2,
						x3,
						y3
				};
				this.drawTriangle_col(point_tbl, point_tbl.Length, 0, colTbl, colTbl.Length, flg);
		}

		/// <summary>
		/// Resolves img_idx to its texture through app.all_idx and draws it with no clip rectangle.
		/// </summary>
		private void drawTex3D(gameSystem.GameLib app, int img_idx, int x, int y, int z, int alpha_flg, int size)
		{
				this.drawTex3D_img(app, app.all_idx [img_idx], img_idx, x, y, z, alpha_flg, size);
		}

		private void drawTex3D_img(gameSystem.GameLib app, int tex_idx, int img_idx, int x, int y, int z, int alpha_flg, int size)
		{
				this.drawTex3D_img_sub(app, tex_idx, img_idx, x, y, z, alpha_flg, size, 0, 0, 0, 0);
		}

		/// <summary>
		/// Each image owns four entries in app.all_ptn starting at img_idx * 4, read from their low
		/// 16 bits as cut x, y, width and height. Nothing is drawn for a negative tex_idx or a
		/// texture not marked in texture_load_flg, and a drawn texture is flushed with i3d_flush at
		/// once.
		/// </summary>
		private void drawTex3D_img_sub(gameSystem.GameLib app, int tex_idx, int img_idx, int x, int y, int z, int alpha_flg, int size, int cx, int cy, int cw, int ch)
		{
				int ptnIdx = img_idx * 4;
				if (tex_idx >= 0 && app.texture_load_flg [tex_idx]) {
						this.drawTex_base(app, tex_idx, x, y, z, alpha_flg, app.all_ptn [ptnIdx + 0] & 65535, app.all_ptn [ptnIdx + 1] & 65535, app.all_ptn [ptnIdx + 2] & 65535, app.all_ptn [ptnIdx + 3] & 65535, size);
						i3d_flush(app);
				}
		}

		/// <summary>
		/// Draws the whole texture at its size from _tex_size, scaled by app.draw_tex_scale, and
		/// center_flg makes (x, y) the centre. clip_flg 2 skips the i3d_flush that other values
		/// perform.
		/// </summary>
		private void drawTex(gameSystem.GameLib app, int tex_idx, int x, int y, int alpha_flg, int center_flg, int clip_flg)
		{
				if (tex_idx >= 0 && app.texture_load_flg [tex_idx]) {
						int wh = app._tex_size [tex_idx] [0];
						int ht = app._tex_size [tex_idx] [1];
						if (center_flg != 0) {
								x -= wh / 2;
								y -= ht / 2;
						}
						this.drawTex_base(app,tex_idx, x, y, 0, alpha_flg, 0, 0, wh, ht, app.draw_tex_scale);

						if (clip_flg != 2) {
								i3d_flush(app);
						}
				}
		}

		/// <summary>
		/// Draws the region that cut_tbl gives as x, y, width and height, at size 100. Centring
		/// uses the cut's own width and height, not the texture's.
		/// </summary>
		private void drawTex_cut(gameSystem.GameLib app, int tex_idx, int x, int y, int alpha_flg, int center_flg, int clip_flg, int[] cut_tbl)
		{
				if (tex_idx >= 0 && app.texture_load_flg [tex_idx]) {
						if (center_flg != 0) {
								x -= cut_tbl [2] / 2;
								y -= cut_tbl [3] / 2;
						}
						this.drawTex_base(app,tex_idx, x, y, 0, alpha_flg, cut_tbl [0], cut_tbl [1], cut_tbl [2], cut_tbl [3], 100);
						i3d_flush(app);
				}
		}

		private void drawTex_base(gameSystem.GameLib app, int tex_idx, int x, int y, int z, int alpha_flg, int cut_x, int cut_y, int cut_wh, int cut_ht, int size)
		{
		}
}
