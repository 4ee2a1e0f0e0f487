/*
 * Decides, for one auto-controlled party member per call, which battle action to take, and
 * prepares the chosen attack, skill, item or other action, together with the helper queries that
 * decision leans on. auto_brain_set draws an action code from the character's row of
 * job_brain_tbl, weighted by tactic multipliers from sakusen_num_chg_get. It then tries to carry
 * that action out; heal skills and items each run a ladder of checks built from hp_down_chr_get,
 * sp_down_chr_get, stat_abnormal_chr_get and the best_heel_* pickers. A failed attempt sets the
 * action back to -1 and the loop picks a fallback, and results are written into shared GameLib
 * state (Attack_Target, selUse, skillIdxSta, itemIdx and the candidate lists) rather than
 * returned. The per-character counters brain_action_time and auto_brain_hosei_chk persist between
 * calls and steer later turns.
 */
using UnityEngine;


public partial class gameSystem
{
	/// <summary>
	/// Staged damage values; skl_pw_data_get sums every entry as the power of a skill whose effect
	/// code (column 8) is 114.
	/// </summary>
	public int[] dam_dankai_tbl;
	// What the party's thinking (auto battle) reaches for, weakest first: the ailments (status bits)
	// and the items curing each (none in the content yet), the items healing HP (herb, potion) and
	// SP (magic water), and the skills healing one member (Heal) or the whole party (none).
	public int[] heel_item_tbl = { };
	/// <summary>
	/// best_heel_item_get walks this table in order, so an earlier entry is preferred whenever it
	/// covers the missing HP; hp_heel_item_tbl_num plays the same role for heal skill numbers in
	/// best_heel_skill_get.
	/// </summary>
	public int[] hp_heel_item_tbl = { 0, 1 };
	public int[] hp_heel_item_tbl_num = { 7 };
	public int[] ijyou_tbl = { };
	public int[] sp_heel_item_tbl = { 2 };
	public int[] zen_hp_heel_item_tbl = { };
	#region ＣＯＭ動作時各思考情報（AI）

	/// <summary>
	/// koukou_v_num, the character kind, selects the row of job_brain_tbl and, through
	/// scr_hensu[1013 + kind], the tactic value that is tested in pairs (0/6, 3/9, 4/10). The outer
	/// loop ends only once an action code survives its case in the switch. Every failing case sets
	/// koudou back to -1 and lets a fallback be chosen. In combo play the skill cases pick a skill
	/// but skip writing its use data.
	/// </summary>
	private void auto_brain_set( gameSystem.GameLib app, int chr_idx )
	{
		int k; short i; short kk; int kou_turn_max; int mask;
		
		int skl_max_num;
		int koudou;
		int koukou_v_num;
		int koukou_v_num2;

		int fc = 4;
		
		int tx;
		int bcnt;
		short jj=0;
		
		koukou_v_num = app.scr_hensu[ 0 + 269 + chr_idx ];		//キャラ種別Ｂ取得..2014.02.25

		app.skillIdxSta = (int)( 0 );
		app.k_skl_idx = 0;
		koudou = -1;
		
		
		btl_target_reset(app);
		
		
		
		bcnt = 4;
		jj = -1;
		
		skl_max_num = 0;
		
		// Builds a bit set from use_zoku_tbl: each entry, masked with KEY_DIR_17, sets one bit.
		// For example, entries that mask to 1 and 3 give binary 1010 = 10. Case 1 passes this set
		// to use_skill_list_set.
		use_zoku_set(app, koukou_v_num, 0);
		for(k = 0; k < app.use_zoku_max; k++)
		{
			skl_max_num = ((int)(skl_max_num | (1 << (app.use_zoku_tbl[k] & gameSystem.KEY_DIR_17))));
		}
		
		{
			// Finds a default enemy target by querying area_emy_idx_get from slot 4 upward until a
			// result other than -1 comes back. Once bcnt passes 10, i falls back to btl_ply_max,
			// the first index past the party members, which case 0 treats as enemy 0.
			do
			{
				i = ((short)((int)(area_emy_idx_get(app, bcnt))));
				bcnt++;
				if(bcnt > 10)
				{
					bcnt = 4;
					i = app.btl_ply_max;

					break;
				}
			}
			while((i == -1));
		}

		// i keeps this default target for the whole decision. The heal and item ladders overwrite
		// Attack_Target while searching, so each failed case resets it from i.
		app.Attack_Target = ((short)((int)(kk = ((short)((int)(target_reset(app, i, 0)))))));
		i = ((short)((int)(kk)));
		while(true)
		{
			bool hosei_flg = false;
			
			// Forced pick: outside combo play under tactic 0 or 6, a pending auto_brain_hosei_chk
			// makes the character take the first job_brain_tbl pair's action. The same vetoes as
			// the random draw apply, except that a vetoed action becomes a plain attack (0)
			// instead of a redraw.
			if(!(app.bcombo_ply_flg || app.scr_hensu[ 0 + 1013 + koukou_v_num ] != 0 && app.scr_hensu[ 0 + 1013 + koukou_v_num ] != 6))
			{
				if((int)(app.auto_brain_hosei_chk[chr_idx]) > 0)
				{
					koudou = ((int)(app.job_brain_tbl[koukou_v_num, 1]));
					app.auto_brain_hosei_chk[chr_idx] = ((sbyte)((int)(0)));
					if(!app.bcombo_ply_flg && koudou == 3 && (int)((((int)(app.btl_chr_flg2[chr_idx])) & (((int)(33554432))))) != 0)
					{
						koudou = 0;
					}
					else if(!app.bcombo_ply_flg)
					{
						if(koudou == 1 || koudou == 2)
						{
							if(app.scr_flg[ 0 + 142 ] != 0 && (((int)(app.scr_hensu[gameSystem.KEY_DIR_4])) * 3 + ((int)(app.scr_hensu[gameSystem.KEY_DIR_5]))) == 7)
							{
								koudou = 0;
							}
						}
					}
					hosei_flg = true;
				}
			}
			
			if(!hosei_flg)
			{
				// Random draw over the seven (chance, action) pairs of the row, taken in order.
				// The first pair whose scaled chance beats the roll wins, and the pass restarts
				// from the first pair until some action sticks.
				while((koudou == -1))
				{
					k = 0;
					while((int)(k) < 7)
					{
						tx = ((int)(app.job_brain_tbl[koukou_v_num, k * 2]));
						jj = ((short)((int)(app.job_brain_tbl[koukou_v_num, k * 2 + 1])));
						// The multiplier is 1 by default. Under tactics other than 0 and 6 it
						// becomes 10 for actions 2 and 5 when a party member is at or below
						// KEY_DIR_6 percent HP, and 2 for action 6 when the acting member is. For
						// example, a chance of 5 for action 2 becomes 50.
						tx = ((int)(tx * sakusen_num_chg_get(app, (int)(jj), 4, chr_idx)));
						// The roll must be strictly below tx. If srnd % 100 spans 0..99, a chance
						// of 20 wins on rolls 1..19, so 19 times in 100.
						if(((int)(srnd(app) % 100 + 1)) < tx)
						{
							koudou = ((int)(jj));
							// Action 3 is ruled out while that btl_chr_flg2 bit is set. Actions 1
							// and 2 are ruled out while scr_flg[142] is on and the first scr_hensu
							// value × 3 plus the second equals 7.
							if(!app.bcombo_ply_flg && koudou == 3 && (int)((((int)(app.btl_chr_flg2[chr_idx])) & (((int)(33554432))))) != 0)
							{
								koudou = -1;
							}
							else if(!app.bcombo_ply_flg)
							{
								if(koudou == 1 || koudou == 2)
								{
									if(app.scr_flg[ 0 + 142 ] != 0 && (((int)(app.scr_hensu[gameSystem.KEY_DIR_4])) * 3 + ((int)(app.scr_hensu[gameSystem.KEY_DIR_5]))) == 7)
									{
										koudou = -1;
									}
								}
							}
							
							// In combo play only actions 1, 2 and 3 are accepted; any other pick
							// is cleared and the next pair is tried. Outside combo play the loop
							// stops here even after a veto, and the enclosing while then redraws
							// from the first pair.
							if((((!app.bcombo_ply_flg || koudou == 3) || koudou == 1) || koudou == 2))
							{
								break;
							}
							else
							{
								koudou = -1;
							}
						}
						k++;
					}
				}
			}
			
			// Under tactic 4 or 10 a plain attack becomes action 6, on later passes of the outer
			// loop too.
			if(app.scr_hensu[ 0 + 1013 + koukou_v_num ] == 4 || app.scr_hensu[ 0 + 1013 + koukou_v_num ] == 10)
			{
				if((int)(koudou) == 0)
				{
					koudou = ((int)(6));
				}
			}
			
			if(koudou != -1)
			{
				app.itemIdxSta = ((int)(0));
				app.itemIdx = ((int)(0));
				app.have_item_list_max = ((short)((int)(0)));
				
				
				short mkk=0;
				
				mkk = ((short)((int)(0)));
				
				
				switch(((int)(koudou)))
				{
					case (0):
						
						// Plain attack: fills attack data, aims at enemy selUse (offset past the
						// party by btl_ply_max), and lets nor_atk_tag_set adjust the target for
						// the acting member. koudou stays 0, so the decision ends after the
						// switch.
						btl_attack_dat_set(app);
						btl_target_reset(app);
						fast_tag_set(app, 1);
						
						app.selGrp = ((int)(0));
						btl_wep_model_chg(app, 0);
						
						app.Attack_Target = ((short)((int)(target_reset(app, (int)(app.selUse + app.btl_ply_max), 0))));
						app.Attack_Target = ((short)((int)(nor_atk_tag_set(app, (int)(app.btl_act_que_tbl[0]), (int)(app.Attack_Target)))));
						
						break;

					case (6):
						app.btl_chr_flg[chr_idx] |= ( 1 );
						btl_animation_req(koukou_v_num, 1, 0.05f, 1);
						btl_animation_req(koukou_v_num, 2, 0.0f, 0);

						// The closing motion is 6 when any bit of the 40704 status mask is set or
						// HP is below a fifth of max. For example, 99 of 500 HP qualifies, since
						// 500 / 5 = 100.
						if((int)((((int)(app.btl_chr_stat[chr_idx])) & (((int)(40704))))) != 0 || ((int)(app.btl_chr_hp[chr_idx])) < ((int)(app.btl_chr_hp_max[chr_idx])) / 5)
						{
							obj_ani_end_set(app, 6, 0 + koukou_v_num, 5);
						}
						else
						{
							obj_ani_end_set(app, (int)(motion_chg_chk(app, chr_idx, 0)), 0 + koukou_v_num, 5);
						}
						app.btl_pha = ((int)(5));
						break;

					case (2):
						
						app.have_item_list_max = ((short)((int)(0)));
						// Heal skills: only types 10 to 11 are kept. The while(true) below is a
						// ladder that runs once, and each rung breaks out on the first usable
						// skill and target.
						use_skill_list_set(app, skl_max_num, koukou_v_num, 4);
						
						if((((int)(app.have_item_list_max)) != 0))
						{
							have_skill_list_data_get(app, 10, 11);

							if(((int)(app.bh_item_list_max)) != 0)
							{
								app.skillIdxSta = ((int)((int)(-1)));
								app.k_skl_idx = ((int)((int)(-1)));
								koukou_v_num2 = ((int)((int)(-1)));
								
								while(true)
								{
									// Rung 1 takes the lowest-HP member at or below KEY_DIR_16
									// percent. When two or more members are at or below the mode 3
									// threshold (KEY_DIR_26, or 60 under tactic 3/9), a party-wide
									// heal is tried before a single-target one.
									tx = ((int)(hp_down_chr_get(app, gameSystem.KEY_DIR_16, -1)));
									if(tx != -1)
									{
										kou_turn_max = ((int)(sakusen_num_chg_get(app, 0, 3, chr_idx)));
										
										if((((int)(hp_down_chr_get(app, (int)(kou_turn_max), 0))) >= 2))
										{
											koukou_v_num2 = ((int)(best_heel_skill_get(app, (int)(tx), 1, (int)(chr_idx))));
										}
										if((int)(koukou_v_num2) == -1)
										{
											koukou_v_num2 = -1;
											koukou_v_num2 = ((int)(best_heel_skill_get(app, (int)(tx), 0, (int)(chr_idx))));
										}
										if(((int)(koukou_v_num2)) != -1)
										{
											app.Attack_Target = ((short)((int)(tx)));
											i = ((short)((int)(tx)));
											
											break;
										}
									}
									
									// Rung 2 looks at members at 0 HP, since percent 0 makes the
									// limit 0. With more than one such member, 110 is looked up
									// first; otherwise, or if 110 is not found, KEY_DIR_ANA_ALL4
									// is used.
									tx = ((int)(hp_down_chr_get(app, 0, -1)));
									if(((int)(tx)) != -1)
									{
										if(((int)(hp_down_chr_get(app, 0, 0))) > 1)
										{
											koukou_v_num2 = ((int)((int)(have_item_list_idx_get(app, 110, 0))));

											if(((int)(koukou_v_num2)) != -1)
											{
												app.Attack_Target = ((short)((int)(tx)));
												i = ((short)((int)(tx)));
												
												break;
											}
										}
										if((int)(koukou_v_num2) == -1)
										{
											koukou_v_num2 = ((int)((int)(have_item_list_idx_get(app, gameSystem.KEY_DIR_ANA_ALL4, 0))));

											if(((int)(koukou_v_num2)) != -1)
											{
												app.Attack_Target = ((short)((int)(tx)));
												i = ((short)((int)(tx)));
												
												break;
											}
										}
									}
									
									// stat_abnormal_chr_get sets Attack_Target and itemIdx itself
									// when it reports a member, so the list position is read from
									// itemIdx.
									if((int)(stat_abnormal_chr_get(app, 1)) != -1)
									{
										koukou_v_num2 = ((int)(app.itemIdx));
										break;
									}
									
									tx = ((int)(hp_down_chr_get(app, (int)(sakusen_num_chg_get(app, 0, 1, chr_idx)), -1)));
									if((int)(tx) != -1)
									{
										koukou_v_num2 = ((int)(best_heel_skill_get(app, (int)(tx), 0, (int)(chr_idx))));
										if(((int)(koukou_v_num2)) != -1)
										{
											app.Attack_Target = ((short)((int)(tx)));
											i = ((short)((int)(tx)));
											
											break;
										}
									}

									// If no rung broke early, koukou_v_num2 is still -1 at the
									// final break.
									tx = ((int)(skill_all_up_kouka_tag_chk(app, 0)));
									if(((int)(tx)) != -1)
									{
										app.Attack_Target = ((short)((int)(tx)));
										i = ((short)((int)(tx)));
										koukou_v_num2 = ((int)(app.itemIdx));
										break;
									}
									
									break;
								}

								// koukou_v_num2 is a have_item_list position. The skill number
								// stored there goes into both k_skl_idx and skillIdxSta, because
								// koudou_ply_chk reads the SP cost from the first and the effect
								// columns from the second.
								if(((int)(koukou_v_num2)) != -1)
								{
									app.k_skl_idx = app.have_item_list[((int)(koukou_v_num2))];
									app.skillIdxSta = app.have_item_list[((int)(koukou_v_num2))];
									
									app.selGrp = ((int)(koukou_v_num2));
									btl_wep_model_chg(app, 0);
									// On a pass, the break leaves the switch with koudou still 2,
									// which ends the decision. A failed check drops through to the
									// reset below.
									if((int)(koudou_ply_chk(app, (int)(koudou), app.Attack_Target, (int)(chr_idx))) != 0)
									{
										if(!app.bcombo_ply_flg)
										{
											app.selUse = ((int)(app.Attack_Target));
											btl_target_set(app, (int)(app.Attack_Target));
											
											btl_skill_use_dat_set(app, (int)(koukou_v_num2), app.Attack_Target);
										}
										break;
									}
								}
							}
						}
						
						app.k_skl_idx = ((int)(0));
						app.skillIdxSta = ((int)(0));
						koudou = ((int)(-1));
						break;


					case (1):
					case (3):
						
						if(koudou == 1)
						{
							app.have_item_list_max = ((short)((int)(0)));
							use_skill_list_set(app, skl_max_num, koukou_v_num, 6);
						}
						else
						{
							app.have_item_list_max = ((short)((int)(0)));
							use_skill_list_set(app, -1, koukou_v_num, 7);
						}
						
						
						if((((int)(app.have_item_list_max)) != 0))
						{
							tx = ((int)(6));
							kou_turn_max = ((int)(0));
							
							
							// Outside combo play and when not escaping, on the first turn or once
							// brain_action_time reaches 6, a 60% roll restricts the list to type
							// 11 skills, resets the counter and marks a self-targeted use.
							// Otherwise types 0 to 8 are used, sorted strongest first.
							if(!app.bcombo_ply_flg && (((int)(app.brain_action_time[chr_idx])) >= tx || app.btl_chr_turn[chr_idx] == 1) && !app.btl_esc_flg && ((int)(srnd(app) % 100)) < 60)
							{
								have_skill_list_data_get_sub(app, (int)(koudou), 0, (int)(chr_idx));
								app.brain_action_time[chr_idx] = ((sbyte)((int)(0)));
								kou_turn_max = ((int)(1));
							}
							else
							{
								have_skill_list_data_get_sub(app, (int)(koudou), 1, (int)(chr_idx));
							}

							if(((int)(app.bh_item_list_max)) != 0)
							{
								
								app.k_skl_idx = ((int)((int)(-1)));
								app.skillIdxSta = ((int)((int)(-1)));
								// Only the first mask candidates are tried: up to 4, or all of
								// them under tactic 0/6. Each wins its roll with the mode 0
								// chance, and the last list entry is taken without a roll only
								// when mask reaches it. For example, six candidates under tactic 3
								// give mask 4, so the fifth and sixth are never tried.
								mask = ((int)(sakusen_num_chg_get(app, 0, 2, chr_idx)));
								tx = 0;
								
								while(tx < mask)
								{
									koukou_v_num2 = ((int)(sakusen_num_chg_get(app, tx, 0, chr_idx)));
									
									if(((int)(srnd(app) % 100)) < koukou_v_num2 || tx == app.bh_item_list_max - 1)
									{
										app.k_skl_idx = app.have_item_list[((int)(app.bh_item_list[tx]))];
										app.skillIdxSta = app.have_item_list[((int)(app.bh_item_list[tx]))];
										
										// A candidate is kept only when the target is valid,
										// koudou_ply_chk passes, and column 8 is neither KEY_DIR_8
										// nor 92. Otherwise both indices go back to -1 and the
										// next candidate is rolled.
										if((app.Attack_Target != -1 && (int)(koudou_ply_chk(app, (int)(koudou), app.Attack_Target, (int)(chr_idx))) != 0 && skill_data_tbl[app.skillIdxSta][8] != gameSystem.KEY_DIR_8 && skill_data_tbl[app.skillIdxSta][8] != 92))
										{
											if(!app.bcombo_ply_flg)
											{
												
												if(kou_turn_max == 0)
												{
													// selUse is relative to the enemies: target 5 with 4
													// party members gives 1.
													app.selUse = ((int)(app.Attack_Target - app.btl_ply_max));
												}
												else
												{
													app.selUse = ((int)(app.Attack_Target = ((short)((int)(chr_idx)))));
												}
												
												//行動時PHA↓
												btl_skill_use_dat_set(app, (int)(app.bh_item_list[tx]), (int)(app.Attack_Target));
												
												app.selGrp = ((int)(app.bh_item_list[tx]));
												btl_wep_model_chg(app, 0);
											}
											break;
										}
										app.k_skl_idx = ((int)((int)(-1)));
										app.skillIdxSta = ((int)((int)(-1)));
									}
									tx++;
								}
								
							
								if((int)(app.skillIdxSta) != -1)
								{
									break;
								}
							}
							else
							{
								// mkk forces the fallback after the switch to a plain attack
								// instead of a random roll.
								if(app.scr_hensu[ 0 + 1013 + koukou_v_num ] != 3 && app.scr_hensu[ 0 + 1013 + koukou_v_num ] != 9)
								{
									mkk = ((short)((int)(1)));
								}
							}
						}
						else
						{
							if(app.scr_hensu[ 0 + 1013 + koukou_v_num ] != 3 && app.scr_hensu[ 0 + 1013 + koukou_v_num ] != 9)
							{
								mkk = ((short)((int)(1)));
							}
						}
						
						app.k_skl_idx = ((int)((int)(0)));
						app.skillIdxSta = ((int)((int)(0)));
						koudou = ((int)((int)(-1)));
						break;
					
					
					case (5):

						app.have_item_list_max = ((short)((int)(0)));
						// Items: the while(true) is again a ladder that runs once. Its rungs are:
						// low HP below KEY_DIR_16 percent, an ailment, SP at or below
						// KEY_DIR_ANA_ALL percent, HP at or below the tactic threshold, HP at 0,
						// and finally a support item.
						btl_item_list_set(app, 115, (int)(1), gameSystem.KEY_DIR_14);
						
						app.itemIdx = ((int)((int)(-1)));
						
						if((((int)(app.have_item_list_max)) != 0))
						{
							while(true)
							{
								tx = ((int)(hp_down_chr_get(app, gameSystem.KEY_DIR_16, -1)));
								if(tx != -1)
								{
									app.itemIdx = ((int)(best_heel_item_get(app, (int)(tx), 0)));
									
									if(((int)(app.itemIdx)) != -1)
									{
										app.Attack_Target = ((short)((int)(tx)));
										i = ((short)((int)(tx)));
										
										break;
									}
								}
								
								// When it returns -1 it has still cleared Attack_Target, which
								// later rungs overwrite.
								if((int)(stat_abnormal_chr_get(app, 0)) != -1)
								{
									break;
								}
								
								tx = ((int)(sp_down_chr_get(app, gameSystem.KEY_DIR_ANA_ALL, -1)));
								if((int)(tx) != -1)
								{
									app.itemIdx = ((int)(best_heel_item_get(app, (int)(tx), 1)));
									if(((int)(app.itemIdx)) != -1)
									{
										app.Attack_Target = ((short)((int)(tx)));
										i = ((short)((int)(tx)));
										
										break;
									}
								}
								
								tx = ((int)(hp_down_chr_get(app, (int)(sakusen_num_chg_get(app, 0, 1, chr_idx)), -1)));
								if((int)(tx) != -1)
								{
									app.itemIdx = ((int)(best_heel_item_get(app, (int)(tx), 0)));
									if(((int)(app.itemIdx)) != -1)
									{
										app.Attack_Target = ((short)((int)(tx)));
										i = ((short)((int)(tx)));
										
										break;
									}
								}
								
								tx = ((int)(hp_down_chr_get(app, 0, -1)));
								if(((int)(tx)) != -1)
								{
									app.itemIdx = ((int)(have_item_list_idx_get(app, gameSystem.KEY_DIR_3, 1)));
									if((int)(app.itemIdx) == -1)
									{
										app.itemIdx = ((int)(have_item_list_idx_get(app, gameSystem.KEY_DIR_4, 1)));
									}
									if(((int)(app.itemIdx)) != -1)
									{
										app.Attack_Target = ((short)((int)(tx)));
										i = ((short)((int)(tx)));

										break;
									}
								}
								
								// The support rung opens once brain_action_time reaches 2, or 4
								// while btl_esc_flg is set.
								fc = ((int)(4));
								if(!app.btl_esc_flg)
								{
									fc = ((int)(2));
								}

								if(((int)(app.brain_action_time[chr_idx])) >= fc)
								{
									app.itemIdx = ((int)(support_item_tag_set(app)));
									if(((int)(app.itemIdx)) != -1)
									{
										i = app.Attack_Target;
										break;
									}
								}
								
								if((int)(app.itemIdx) == -1)
								{

									break;
								}
								
							}
							
							if(((int)(app.itemIdx)) != -1)
							{
								app.selUse = ((int)(app.Attack_Target));
								btl_target_set(app, (int)(app.Attack_Target));
								
								btl_item_use_dat_set(app, (int)(app.itemIdx), 1, (int)(app.Attack_Target));
								
								// Voice row 8 is used when the actor uses, on itself, an item
								// whose item_effect_no_tbl column 1 is 0; otherwise row 2 is used.
								// Columns 2v and 2v+1 hold a base and a count for voice index v.
								// With base 12 and count 3, the request is KEY_DIR_MAX + 12, 13 or
								// 14.
								if((int)(app.Attack_Target) == (int)(app.btl_act_que_tbl[0]) && (int)(item_effect_no_tbl[(int)(app.have_item_list[app.itemIdx])][1]) == 0)
								{
									voice_req(gameSystem.KEY_DIR_MAX + ((int)(btl_voi_start_tbl[8, chr_voi_idx_get(app, ((int)(app.scr_hensu[0 + 269 + app.btl_act_que_tbl[0]]))) * 2])) + ((int)(srnd(app) % btl_voi_start_tbl[8, chr_voi_idx_get(app, ((int)(app.scr_hensu[0 + 269 + app.btl_act_que_tbl[0]]))) * 2 + 1])));
								}
								else
								{
									voice_req(gameSystem.KEY_DIR_MAX + ((int)(btl_voi_start_tbl[2, chr_voi_idx_get(app, ((int)(app.scr_hensu[0 + 269 + app.btl_act_que_tbl[0]]))) * 2])) + ((int)(srnd(app) % btl_voi_start_tbl[2, chr_voi_idx_get(app, ((int)(app.scr_hensu[0 + 269 + app.btl_act_que_tbl[0]]))) * 2 + 1])));
								}
								app.itemIdxKeep = ((int)(app.itemIdx));

								break;
							}
						}
						
						koudou = ((int)(-1));
						
						break;


				}
				
				if(((int)(koudou)) != -1)
				{
					i = app.Attack_Target;
					break;
				}
				else
				{
					// Fallback: restore the default target. Outside combo play, pick a plain
					// attack on 90 of 100 rolls or whenever mkk is set; otherwise pick action 6 on
					// two low rolls (below 5, then below KEY_DIR_ANA_ALL). If neither happens,
					// koudou stays -1 and the loop draws again.
					app.Attack_Target = ((short)((int)(i)));
					
					if(!app.bcombo_ply_flg)
					{
						if(((int)(srnd(app) % 100)) < 90 || (int)(mkk) != 0)
						{
							koudou = ((int)(0));
						}
						else if(((int)(srnd(app) % 100)) < 5 && ((int)(srnd(app) % 100)) < gameSystem.KEY_DIR_ANA_ALL)
						{
							koudou = ((int)(6));
						}
						
						
						// Mode 4 returns 2 here only when the acting member is at or below
						// KEY_DIR_6 percent HP under a tactic other than 0/6. In that case action
						// 6 overrides the fallback with the mode 5 chance.
						if(sakusen_num_chg_get(app, (int)(6), 4, (int)(chr_idx)) == 2)
						{
							tx = ((int)(sakusen_num_chg_get(app, 0, 5, chr_idx)));
							if(((int)(srnd(app) % 100)) < tx)
							{
								koudou = ((int)(6));
							}
						}
					}
				}
			}
		}

		if(!app.bcombo_ply_flg)
		{
			
			// Counts actions other than 0 and 6. The counter gates the self-targeted skill pick
			// and the support item rung.
			if(((int)(koudou)) != 0 && ((int)(koudou)) != 6)
			{
				app.brain_action_time[chr_idx]++;
			}
			

			// Ending on an action other than the first pair's arms auto_brain_hosei_chk, so the
			// next call forces that action.
			if(app.scr_hensu[ 0 + 1013 + koukou_v_num ] == 0 || app.scr_hensu[ 0 + 1013 + koukou_v_num ] == 6)
			{
				if((int)(koudou) != ((int)(app.job_brain_tbl[koukou_v_num, 1])))
				{
					app.auto_brain_hosei_chk[chr_idx]++;
				}
			}
		}
	}

	/// <summary>
	/// Strength estimate: column 7 times a hit count from skl_atk_num_get for the listed column 2/3
	/// values (1 otherwise), adjusted by the effect code in column 8. The extras for codes 112 and
	/// 143 apply only in mode 2; bh_item_list_sort uses mode 0.
	/// </summary>
	private int skl_pw_data_get( gameSystem.GameLib app, int skl_no, int chr_idx, int mode )
	{
		int a;
		
		
		int _power;
		
		int i;
		
		
		a = 1;
		if(skill_data_tbl[skl_no][2] == 2 || skill_data_tbl[skl_no][3] == gameSystem.KEY_DIR_SC_DN || skill_data_tbl[skl_no][3] == 11 || skill_data_tbl[skl_no][3] == 8 || skill_data_tbl[skl_no][3] == 6 || skill_data_tbl[skl_no][2] == 1)
		{
			a = skl_atk_num_get(app, skl_no, app.btl_chr_hp_write[chr_idx], app.btl_chr_sp_write[chr_idx], mode);
		}
		
		_power = 0;
		
		if(skill_data_tbl[skl_no][8] == 114)
		{
			for(i = 0; i < dam_dankai_tbl.Length; i++)
			{
				_power += dam_dankai_tbl[i];
			}
		}
		else
		{
			_power = skill_data_tbl[skl_no][7] * a;
			if(skill_data_tbl[skl_no][8] == 112)
			{
				if(mode == 2)
				{
					_power = _power + skill_data_tbl[skl_no][13];
				}
			}
			else if(skill_data_tbl[skl_no][8] == 143)
			{
				if(mode == 2)
				{
					_power = skill_data_tbl[skl_no][11];
				}
			}
			else if(skill_data_tbl[skl_no][8] == 40)
			{
				// Code 40 scales the power by current over max HP. The product goes through a long
				// so it cannot overflow an int first: 300 power at 250 of 1000 HP gives 75.
				long lon;
				
				lon = _power;
				lon = lon * app.btl_chr_hp_write[chr_idx];
				lon /= app.btl_chr_hp_max[chr_idx];
				_power = ((int)(lon));
			}
			else if(skill_data_tbl[skl_no][8] == 247)
			{
				// Code 247 doubles the power at even current HP, so 120 at 58 HP becomes 240.
				if(app.btl_chr_hp_write[chr_idx] % 2 == 0)
				{
					_power *= 2;
				}
			}
		}
		return _power;
	}

	/// <summary>
	/// Sorts bh_item_list by skl_pw_data_get, strongest first. Slot i swaps in every later entry
	/// that beats its current holder, so powers 30, 50, 40 become 50, 30, 40 and then 50, 40, 30.
	/// Equal powers never swap.
	/// </summary>
	private void bh_item_list_sort( gameSystem.GameLib app, int chr_idx )
	{
		int i;
		int k;

		int skl_pw1;
		int skl_pw2;

		for(i = 0; i < app.bh_item_list_max - 1; i++)
		{
			skl_pw1 = skl_pw_data_get(app, app.have_item_list[app.bh_item_list[i]], chr_idx, 0);

			for(k = i + 1; k < app.bh_item_list_max; k++)
			{
				skl_pw2 = skl_pw_data_get(app, app.have_item_list[app.bh_item_list[k]], chr_idx, 0);
				if(skl_pw1 < skl_pw2)
				{
					int cvt;

					cvt = app.bh_item_list[i];
					app.bh_item_list[i] = app.bh_item_list[k];
					app.bh_item_list[k] = (short)cvt;
					skl_pw1 = skl_pw2;
				}
			}
		}
	}
	
	/// <summary>
	/// Mode 0 keeps type 11 skills in list order; mode 1 keeps types 0 to 8, sorted by power for
	/// chr_idx.
	/// </summary>
	private void have_skill_list_data_get_sub( gameSystem.GameLib app, int koudou, int mode, int chr_idx )
	{
		if(mode == 0)
		{
			have_skill_list_data_get(app, 11, 11);
		}
		else if(mode == 1)
		{
			
			have_skill_list_data_get(app, 0, 8);
			bh_item_list_sort(app, chr_idx);
		}
	}

	/// <summary>
	/// Rebuilds bh_item_list with have_item_list positions, not skill numbers, for skills whose
	/// column 2 lies in type_min..type_max, skipping 9999 entries. The scan runs backward, so
	/// matching positions 0, 2 and 5 are stored as 5, 2, 0.
	/// </summary>
	private void have_skill_list_data_get( gameSystem.GameLib app, int type_min, int type_max )
	{
		int k;
		app.bh_item_list_max = 0;
		
		for(k = app.have_item_list_max - 1; k >= 0; k--)
		{
			if(app.have_item_list[k] != 9999 && skill_data_tbl[app.have_item_list[k]][2] >= type_min && skill_data_tbl[app.have_item_list[k]][2] <= type_max)
			{
				app.bh_item_list[app.bh_item_list_max++] = (short)k;
			}
		}
	}

	private int btl_skl_sp_get( gameSystem.GameLib app, int skl_no )
	{
		return skill_data_tbl[skl_no][0];
	}

	/// <summary>
	/// Returns 1 if the action may proceed, else 0. Only actions 1 to 3 are checked, against the
	/// skill in k_skl_idx/skillIdxSta, which the caller must set first. Such a skill fails when the
	/// actor lacks SP (outside combo play), when skill_kouka_tag_chk objects to tag, when an
	/// excluded column 8 or column 3 value is present, or when its cost is -1.
	/// </summary>
	private int koudou_ply_chk( gameSystem.GameLib app, int koudou, int tag, int chr_idx )
	{
		int err;
		
		err = 1;
		if(koudou == -1)
		{
			return(0);
		}
		if(koudou == 1 || koudou == 2 || koudou == 3)
		{
			
			int btl_skl_sp;
			
			btl_skl_sp = btl_skl_sp_get(app, app.k_skl_idx);
			if(app.btl_chr_sp_write[app.btl_act_que_tbl[0]] < btl_skl_sp && !app.bcombo_ply_flg)
			{
				err = 0;
			}
			if(skill_kouka_tag_chk(app, app.skillIdxSta, tag, chr_idx) != 0)
			{
				err = 0;
			}


			if(skill_data_tbl[app.skillIdxSta][8] == 224 || skill_data_tbl[app.skillIdxSta][8] == 36 || skill_data_tbl[app.skillIdxSta][8] == 166 || skill_data_tbl[app.skillIdxSta][8] == 33 || skill_data_tbl[app.skillIdxSta][8] == 94 || skill_data_tbl[app.skillIdxSta][8] == 177 || skill_data_tbl[app.skillIdxSta][8] == 202 || skill_data_tbl[app.skillIdxSta][8] == 83 || skill_data_tbl[app.skillIdxSta][8] == 99 || skill_data_tbl[app.skillIdxSta][8] == 117 || skill_data_tbl[app.skillIdxSta][8] == 159 || skill_data_tbl[app.skillIdxSta][8] == 38 || skill_data_tbl[app.skillIdxSta][8] == 84 || skill_data_tbl[app.skillIdxSta][8] == 37 || skill_data_tbl[app.skillIdxSta][8] == 149 || skill_data_tbl[app.skillIdxSta][8] == 95 || skill_data_tbl[app.skillIdxSta][8] == 231 || skill_data_tbl[app.skillIdxSta][8] == 66 || skill_data_tbl[app.skillIdxSta][3] == 14 || skill_data_tbl[app.skillIdxSta][3] == 15 || skill_data_tbl[app.skillIdxSta][3] == 146 || skill_data_tbl[app.skillIdxSta][0] == -1)
			{
				err = 0;
			}
		}

		return(err);
	}

	/// <summary>
	/// Counts members sharing idx's btl_chr_pos, idx included, whose HP is at or below percent of
	/// their max. Members at 0 HP count only when percent is 0.
	/// </summary>
	private int hp_down_chr_tate_get( gameSystem.GameLib app, int percent, int idx )
	{
		int spc_num;
		int i;

		spc_num = 0;
		for(i = 0; i < app.btl_ply_max; i++)
		{
			if(app.btl_chr_pos[idx] == app.btl_chr_pos[i])
			{
				int limit;

				limit = app.btl_chr_hp_max[i] * percent / 100;
				if(limit >= app.btl_chr_hp_write[i])
				{
					if(app.btl_chr_hp_write[i] != 0 || percent == 0)
					{
						spc_num++;
					}
				}
			}
		}
		return(spc_num);
	}

	/// <summary>
	/// limit = max * percent / 100, truncated, so 400 max at 50 percent lets 200 HP qualify but not
	/// 201. Members at 0 HP qualify only when percent is 0. dat 0 returns the count, dat -1 the
	/// lowest-percentage index, and any other dat checks member dat - 1.
	/// </summary>
	private int hp_down_chr_get( gameSystem.GameLib app, int percent, int dat )
	{
		int i;
		int limit;
		int hp_per=100;
		int hp_per_chg;
		int dwn_chr;
		dwn_chr = -1;
		if(dat == 0)
		{
			dwn_chr = 0;
			for(i = 0; i < app.btl_ply_max; i++)
			{
				limit = app.btl_chr_hp_max[i] * percent / 100;
				if(limit >= app.btl_chr_hp_write[i])
				{
					if(app.btl_chr_hp_write[i] != 0 || percent == 0)
					{
						dwn_chr++;
					}
				}
			}
		}
		else if(dat == -1)
		{
			for(i = 0; i < app.btl_ply_max; i++)
			{
				limit = app.btl_chr_hp_max[i] * percent / 100;
				// The percentage must be strictly below the best so far, which starts at 100. A
				// member at full HP is therefore never picked, and on a tie the earlier index
				// wins.
				hp_per_chg = app.btl_chr_hp_write[i] * 100 / app.btl_chr_hp_max[i];
				if(limit >= app.btl_chr_hp_write[i] && hp_per_chg < hp_per)
				{
					if(app.btl_chr_hp_write[i] != 0 || percent == 0)
					{
						dwn_chr = i;
						hp_per = hp_per_chg;
					}
				}
			}
		}
		else
		{
			limit = app.btl_chr_hp_max[dat - 1] * percent / 100;
			if(limit >= app.btl_chr_hp_write[dat - 1])
			{
				if(app.btl_chr_hp_write[dat - 1] != 0 || percent == 0)
				{
					dwn_chr = dat - 1;
				}
			}
		}
		return(dwn_chr);
	}

	/// <summary>
	/// Same dat modes as hp_down_chr_get, but with no zero-value exclusion, so a member at 0 SP
	/// passes the limit for any non-negative percent.
	/// </summary>
	private int sp_down_chr_get( gameSystem.GameLib app, int percent, int dat )
	{
		int i;
		int limit;
		int sp_per=100;
		int sp_per_chg;
		int dwn_chr;
		dwn_chr = -1;
		if(dat == 0)
		{
			dwn_chr = 0;
			for(i = 0; i < app.btl_ply_max; i++)
			{
				limit = app.btl_chr_sp_max[i] * percent / 100;
				if(limit >= app.btl_chr_sp_write[i])
				{
					dwn_chr++;
				}
			}
		}
		else if(dat == -1)
		{
			for(i = 0; i < app.btl_ply_max; i++)
			{
				limit = app.btl_chr_sp_max[i] * percent / 100;
				sp_per_chg = app.btl_chr_sp_write[i] * 100 / app.btl_chr_sp_max[i];
				if(limit >= app.btl_chr_sp_write[i] && sp_per_chg < sp_per)
				{
					dwn_chr = i;
					sp_per = sp_per_chg;
				}
			}
		}
		else
		{
			limit = app.btl_chr_sp_max[dat - 1] * percent / 100;
			if(limit >= app.btl_chr_sp_write[dat - 1])
			{
				dwn_chr = dat - 1;
			}
		}
		
		return(dwn_chr);
	}

	/// <summary>
	/// Clears Attack_Target first. In mode 0, when 19 is found, the first member with that
	/// btl_chr_flg2 bit is targeted and -1 is returned. Otherwise each ijyou_tbl bit is tried in
	/// order, and 1 is returned with Attack_Target and itemIdx set. If the member also has a later
	/// listed ailment and 19 (mode 0) or 20 (mode 1) is found, that item is used instead.
	/// </summary>
	private int stat_abnormal_chr_get( gameSystem.GameLib app, int mode )
	{
		int ison;
		int ijyou_no;
		int i;
		int j;
		int ijyou_num;
		ison = -1;
		app.Attack_Target = -1;
		ijyou_no = -1;
		ijyou_num = ijyou_tbl.Length;
		if(mode == 0)
		{
			ijyou_no = have_item_list_idx_get(app, 19, 1);
		}
		if(ijyou_no != -1)
		{
			for(i = 0; i < app.btl_ply_max; i++)
			{
				if((app.btl_chr_flg2[i] & 33554432) != 0)
				{
					app.Attack_Target = (short)i;
					break;
				}
			}
		}
		if(app.Attack_Target == -1)
		{
			for(j = 0; j < ijyou_num; j++)
			{
				if(mode == 0)
				{
					ijyou_no = have_item_list_idx_get(app, heel_item_tbl[j], 1);
					if(ijyou_no != -1)
					{
						for(i = 0; i < app.btl_ply_max; i++)
						{
							if((app.btl_chr_stat[i] & ijyou_tbl[j]) != 0)
							{
								app.Attack_Target = (short)i;
								break;
							}
						}
					}
				}
				if(app.Attack_Target != -1)
				{
					ison = 1;
					app.itemIdx = ijyou_no;
					if(mode == 0)
					{
						ijyou_no = have_item_list_idx_get(app, 19, 1);
					}
					else
					{
						ijyou_no = have_item_list_idx_get(app, 20, 0);
					}
					if(ijyou_no != -1)
					{
						int idx2;
						
						for(idx2 = j + 1; idx2 < ijyou_num; idx2++)
						{
							if((app.btl_chr_stat[app.Attack_Target] & ijyou_tbl[idx2]) != 0)
							{
								app.itemIdx = ijyou_no;
								break;
							}
						}
					}
					break;
				}
			}
		}
		return(ison);
	}

	/// <summary>
	/// Maps the current tactic to the value a caller needs, chosen by mode: 0 gives candidate dat's
	/// roll chance, 1 and 3 give an HP percent threshold, 2 gives the candidate count, 4 gives a
	/// draw multiplier for action dat, and 5 gives the action 6 chance.
	/// </summary>
	private int sakusen_num_chg_get( gameSystem.GameLib app, int dat, int mode, int chr_idx )
	{
		int _chg;

		_chg = 0;
		if(mode == 0)
		{
			
			_chg = 100;
			// Skills whose column 4 is 10 keep a chance of 100 in every situation; others get 0 on
			// the first turn or KEY_DIR_ANA_ALL under tactics other than 0/6.
			if(skill_data_tbl[app.have_item_list[app.bh_item_list[dat]]][4] != 10)
			{
				if(!app.bcombo_ply_flg && app.btl_chr_turn[chr_idx] == 1)
				{
					_chg = 0;
				}
				else if(app.scr_hensu[1013 + app.scr_hensu[269 + chr_idx]] != 0 && app.scr_hensu[1013 + app.scr_hensu[269 + chr_idx]] != 6)
				{
					_chg = gameSystem.KEY_DIR_ANA_ALL;
				}
			}
		}
		else if(mode == 1)
		{
			
			_chg = gameSystem.KEY_DIR_26;


			if(app.scr_hensu[1013 + app.scr_hensu[269 + chr_idx]] == 3 || app.scr_hensu[1013 + app.scr_hensu[269 + chr_idx]] == 9)
			{
				_chg = 60;
			}
		}
		else if(mode == 2)
		{
			
			_chg = 4;


			// Seven candidates give 7 under tactic 0/6 and 4 elsewhere; three give 3 under either.
			if(app.scr_hensu[1013 + app.scr_hensu[269 + chr_idx]] == 0 || app.scr_hensu[1013 + app.scr_hensu[269 + chr_idx]] == 6)
			{
				_chg = app.bh_item_list_max;
			}
			if(_chg > app.bh_item_list_max)
			{
				_chg = app.bh_item_list_max;
			}
		}
		else if(mode == 3)
		{
			_chg = gameSystem.KEY_DIR_26;
			
			if(app.scr_hensu[1013 + app.scr_hensu[269 + chr_idx]] == 3 || app.scr_hensu[1013 + app.scr_hensu[269 + chr_idx]] == 9)
			{
				_chg = 60;
			}
		}
		if(mode == 4)
		{
			_chg = 1;
			if(dat == 2 || dat == 5 || dat == 6)
			{
				
				if(app.scr_hensu[1013 + app.scr_hensu[269 + chr_idx]] != 0 && app.scr_hensu[1013 + app.scr_hensu[269 + chr_idx]] != 6)
				{
					if(dat == 6)
					{
						if(hp_down_chr_get(app, gameSystem.KEY_DIR_6, app.btl_act_que_tbl[0] + 1) != -1)
						{
							_chg = 2;
						}
					}
					else if(hp_down_chr_get(app, gameSystem.KEY_DIR_6, 0) > 0)
					{
						_chg = 10;
					}
				}
			}
		}
		else if(mode == 5)
		{
			_chg = gameSystem.KEY_DIR_6;
			
			if(app.scr_hensu[1013 + app.scr_hensu[269 + chr_idx]] == 3 || app.scr_hensu[1013 + app.scr_hensu[269 + chr_idx]] == 9)
			{
				_chg = gameSystem.KEY_DIR_26;
			}
		}

		return(_chg);
	}

	/// <summary>
	/// Returns a have_item_list position or -1. Mode 0 weighs missing HP against hp_heel_item_tbl;
	/// other modes weigh missing SP against sp_heel_item_tbl. The first held item that covers the
	/// shortfall wins, and ids of 10 or more also need the other stat at or below KEY_DIR_ANA_ALL
	/// percent. With no match, the result is the last table entry if held, else the last held entry
	/// found.
	/// </summary>
	private int best_heel_item_get( gameSystem.GameLib app, int chr_idx, int mode )
	{
		int i;

		int item_use_tag;
		int item_use_tag2;

		int nai;

		int heel_item_num;

		item_use_tag = -1;
		item_use_tag2 = -1;
		if(mode == 0)
		{
			heel_item_num = hp_heel_item_tbl.Length;
			nai = app.btl_chr_hp_max[chr_idx] - app.btl_chr_hp[chr_idx];
			
			
			for(i = 0; i < heel_item_num; i++)
			{
				item_use_tag = have_item_list_idx_get(app, hp_heel_item_tbl[i], 1);
				if(item_use_tag != -1)
				{
					item_use_tag2 = item_use_tag;

					if(nai <= item_effect_no_tbl[hp_heel_item_tbl[i]][3] && (hp_heel_item_tbl[i] < 10 || sp_down_chr_get(app, gameSystem.KEY_DIR_ANA_ALL, chr_idx + 1) != -1))
					{
						break;
					}
				}
			}
		}
		else
		{
			heel_item_num = sp_heel_item_tbl.Length;
			nai = app.btl_chr_sp_max[chr_idx] - app.btl_chr_sp_write[chr_idx];
			for(i = 0; i < heel_item_num; i++)
			{
				item_use_tag = have_item_list_idx_get(app, sp_heel_item_tbl[i], 1);
				if(item_use_tag != -1)
				{
					item_use_tag2 = item_use_tag;
					
					if(sp_heel_item_tbl[i] < 10)
					{
						if(nai <= item_effect_no_tbl[sp_heel_item_tbl[i]][3])
						{
							break;
						}
					}
					else if(nai <= item_heal_hmp_add_tbl[1][sp_heel_item_tbl[i]-10] && hp_down_chr_get(app, gameSystem.KEY_DIR_ANA_ALL, chr_idx + 1) != -1)
					{
						break;
					}
				}
			}
		}
		if(item_use_tag == -1 && item_use_tag2 != -1)
		{
			item_use_tag = item_use_tag2;
		}
		return(item_use_tag);
	}

	/// <summary>
	/// Mind value for heals: mnd plus mnd2, raised when that flag bit is set by 10%, 5%, 30% or 20%
	/// for types 0 to 3 (truncated), then shifted by the add values in percent, with
	/// btl_chr_add_mnd counted twice when the sum is positive. For example, 200 with type 2 gives
	/// 260, and add values 5 and 3 give 260 + 33 = 293.
	/// </summary>
	private int btl_chr_int_get( gameSystem.GameLib app, int chr_idx )
	{
		int lv;
		
		lv = app.btl_chr_mnd[chr_idx] + app.btl_chr_mnd2[chr_idx];
		if((app.btl_chr_flg3[chr_idx] & 65536) != 0)
		{
			int type_no;
			
			type_no = get_rev_type_no(app, app.scr_hensu[269 + chr_idx], app.now_rev_idx[chr_idx]);
			if(type_no == 0)
			{
				lv += lv / 10;
			}
			else if(type_no == 2)
			{
				lv += lv * 3 / 10;
			}
			else if(type_no == 1)
			{
				lv += lv / 20;
			}
			else if(type_no == 3)
			{
				lv += lv / 5;
			}
		}
		if(app.btl_chr_add_mnd[chr_idx] + app.btl_chr_add_mnd2[chr_idx] != 0)
		{
			if(app.btl_chr_add_mnd[chr_idx] + app.btl_chr_add_mnd2[chr_idx] > 0)
			{
				lv += lv * ((app.btl_chr_add_mnd[chr_idx] << 1) + app.btl_chr_add_mnd2[chr_idx]) / 100;
			}
			else
			{
				lv += lv * (app.btl_chr_add_mnd[chr_idx] + app.btl_chr_add_mnd2[chr_idx]) / 100;
			}
		}
		return(lv);
	}

	/// <summary>
	/// Heal skill cast by chr_idx2 on chr_idx. Mode 1 walks zen_hp_heel_item_tbl, other modes
	/// hp_heel_item_tbl_num, and skills the caster cannot pay for outside combo play are skipped.
	/// The first skill whose heel_hp_damage_get amount covers the missing HP wins; otherwise the
	/// result is the last entry if usable, else the last usable one found.
	/// </summary>
	private int best_heel_skill_get( gameSystem.GameLib app, int chr_idx, int mode, int chr_idx2 )
	{
		int skill_use_tag;
		int skill_use_tag2;
		int nai;
		
		int i;
		
		int item_use_tag;
		int heel_item_num;
		
		item_use_tag = -1;
		skill_use_tag = -1;
		skill_use_tag2 = -1;
		
		heel_item_num = hp_heel_item_tbl_num.Length;
		if(mode == 1)
		{
			heel_item_num = zen_hp_heel_item_tbl.Length;
		}
		
		nai = app.btl_chr_hp_max[chr_idx] - app.btl_chr_hp[chr_idx];
		
		
		
		for(i = 0; i < heel_item_num; i++)
		{
			
			int eff_num;
			
			if(mode == 1)
			{
				item_use_tag = have_item_list_idx_get(app, zen_hp_heel_item_tbl[i], 1);
				eff_num = zen_hp_heel_item_tbl[i];
			}
			else
			{
				item_use_tag = have_item_list_idx_get(app, hp_heel_item_tbl_num[i], 1);
				eff_num = hp_heel_item_tbl_num[i];
			}
			
			if(item_use_tag != -1 && app.btl_chr_sp_write[chr_idx2] < btl_skl_sp_get(app, app.have_item_list[item_use_tag]) && !app.bcombo_ply_flg)
			{
				item_use_tag = -1;
			}
			if(item_use_tag != -1)
			{
				int heal_num;
				
				skill_use_tag2 = item_use_tag;
				
				heal_num = heel_hp_damage_get(app, btl_chr_int_get(app, chr_idx2), eff_num, chr_idx2);
				if(nai <= heal_num)
				{
					break;
				}
			}
		}
		if(item_use_tag == -1 && skill_use_tag2 != -1)
		{
			item_use_tag = skill_use_tag2;
		}
		return(item_use_tag);
	}

	#endregion
}
