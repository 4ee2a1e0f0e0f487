/*** gameSystem/dam_draw.c ***/

public partial class gameSystem
{
	// How high a damage number hops on each of its 15 frames, where the numbers of seven hits in a
	// row sit (x, y), and how high a status mark rises on each of its 11 frames.
	public int[] dam_move = { 0, 4, 8, 12, 14, 12, 8, 4, 0, 2, 3, 2, 0, 0, 0 };
	public int[] multi_dam_pos = { 0, 0, 40, -20, -40, -20, 40, 20, -40, 20, 0, -40, 0, 40 };
	/// <summary>
	/// Indexed by 10 minus a mark's frame counter, so the counter must stay between 0 and 10:
	/// counter 10 gives no lift and counter 0 gives 20 pixels, a steady 2 pixels per frame.
	/// </summary>
	public int[] up_move = { 0, 2, 4, 6, 8, 10, 12, 14, 16, 18, 20 };
/*===========================================================================*/
/*
 *	触Ε驍[ゑ
 */
/*===========================================================================*/
void dam_draw(GameLib app)
{
	int a, b = 0, c, d;
	int x, y = 0;
	int wrk = 0;
	int wrk2 = 0;
	int wrk4, gcam_wrk;
	bool fly_chk;

	int x2,y2;

	x = 0;
	y = 0;
	wrk4 = 0;
	gcam_wrk = 0;
	// This shift is applied only to the rising marks of kinds 11 to 14, lifting them 200 pixels
	// when the camera type equals KEY_DIR_17.
	if( app.btl_gcam_type == KEY_DIR_17 ) gcam_wrk -= 200;

	// Cleared on each call and set again by any row still in play, so that when no rows remain the
	// pass at the end clears the status change flags.
	app.draw_dam_num_chk = false;
	// Each row is one pending popup: field 0 is the target character, field 3 a frame countdown
	// with -1 meaning idle, field 4 a delay before the first frame, field 5 a slot into
	// multi_dam_pos, and field 7 the number of frames already drawn.
	for(c=0;c<app.dam_req_idx_max;c++)
	{
		if(app.req_dam_tbl[c][0] != -1 && app.req_dam_tbl[c][3] != -1)
		{
			app.draw_dam_num_chk = true;
			// A row whose target has no HP left is stopped at once without being drawn (see the
			// else branch at the end of the loop).
			if(app.btl_chr_hp[app.req_dam_tbl[c][0]] > 0)
			{
				// While field 4 is above zero the row only counts it down once per call; drawing
				// starts on the call after it reaches zero.
				if(app.req_dam_tbl[c][4] == 0)
				{
					// Kind 9 draws nothing: it sets SYS_KEY_BUTTON_OFF and frees the row by
					// setting its target to -1, which makes the row fail the check at the top of
					// the loop on later calls.
					if(app.req_dam_tbl[c][2] == 9)
					{
						app.other_flg |= SYS_KEY_BUTTON_OFF;
						app.req_dam_tbl[c][0] = -1;
						app.req_dam_tbl_num[c] = 0;
						app.req_dam_tbl[c][2] = 0;
					}
					else
					{
						x = pos_x_get(app,app.req_dam_tbl[c][0],app.btl_chr_cen_x[app.req_dam_tbl[c][0]]) + shared_data.btl_scr_ofs_x - screen_ofx;
						// The anchor is the character's centre x and a point half its scaled
						// height above its feet, which is roughly mid-body.
						y = pos_y_get(app,app.req_dam_tbl[c][0],app.btl_chr_down_y[app.req_dam_tbl[c][0]]) - ((int)(app.btl_chr_height[app.req_dam_tbl[c][0]] * app.btl_chr_scale[app.req_dam_tbl[c][0],1]) >> 1);
						// With this flag bit set the unscaled height is used, so the anchor
						// ignores the vertical scale.
						if((app.btl_chr_flg2[app.req_dam_tbl[c][0]] & 0x02000000) != 0)
						{
							y = pos_y_get(app,app.req_dam_tbl[c][0],app.btl_chr_down_y[app.req_dam_tbl[c][0]]) - (app.btl_chr_height[app.req_dam_tbl[c][0]] >> 1);
						}

						fly_chk = false;
						// Indices from btl_ply_max upward are enemies, and monster_dat_tbl is
						// indexed from zero for them. Enemies of type 4 or 6 with the flag set
						// move the anchor down by a full height and skip the raise below.
						if(app.req_dam_tbl[c][0] >= app.btl_ply_max)
						{
							if(app.monster_dat_tbl[app.req_dam_tbl[c][0] - app.btl_ply_max][1]==4 || app.monster_dat_tbl[app.req_dam_tbl[c][0] - app.btl_ply_max][1]==6)
							{
								if((app.btl_chr_flg2[app.req_dam_tbl[c][0]] & 0x00400000) != 0) 
								{
									y += app.btl_chr_height[app.req_dam_tbl[c][0]];
									fly_chk = true;
								}
							}
			    				
						}
						

						///GDUg A-F オ隔土末
						if(fly_chk == false)
						{
							// For these values of scr_hensu[317] every enemy's popup is raised by
							// a full height; otherwise enemies are raised only while
							// bcombo_ply_flg is set.
							if((app.scr_hensu[317] == 76 || app.scr_hensu[317] == 78 || app.scr_hensu[317] == 79 || app.scr_hensu[317] == 80 || app.scr_hensu[317] == 81))
							{
	    						if(app.req_dam_tbl[c][0] >= app.btl_ply_max)
	    						{
	    						    y -= app.btl_chr_height[app.req_dam_tbl[c][0]];
	    						}
							}
							else
							{
	    						if(app.bcombo_ply_flg == true && app.req_dam_tbl[c][0] >= app.btl_ply_max)
	    						{
	    							y -= app.btl_chr_height[app.req_dam_tbl[c][0]];
	    						}
							}
						}

						// a is the size of the change. A negative amount is a loss (HP, SP or BP),
						// a positive one a gain, and zero draws a mark instead of a number.
						a = app.req_dam_tbl_num[c];
						if(a < 0) a *= -1;
						if(app.req_dam_tbl_num[c] < 0)
						{
							{
								// Losses on enemies, other than kind KEY_DIR_11, mark the enemy's
								// bar for drawing, feed counter 1103 and keep the largest single
								// hit in btl_damage_max.
								if(app.req_dam_tbl[c][2] != KEY_DIR_11 && app.req_dam_tbl[c][0] >= app.btl_ply_max)
								{
									app.dam_bar_write_flg[app.req_dam_tbl[c][0] - app.btl_ply_max] = true;
									Update_Counter(app,1103,a);

									if(app.btl_damage_max < a)
									{
										app.btl_damage_max = a;
									}
								}
							}

							b = kazu_keta_get(app,a);
							
							// The slot's x offset grows with the digit count: slot 1 (40, -20)
							// with a 3 digit number gives x + 30 and y - 20.
							wrk4 = (multi_dam_pos[app.req_dam_tbl[c][5] << 1] / 4) * b;
							wrk2 = multi_dam_pos[(app.req_dam_tbl[c][5] << 1) + 1];
							///GDUg デbgパ＜ 痛
							wrk = 0;
							if(app.req_dam_tbl[c][2] == 6)
							{
								wrk = 1;
							}
							
							if(app.req_dam_tbl[c][2] != KEY_DIR_11)
							{
								// Numbers under four digits, or any number in auto battle, hop
								// along dam_move. The counter is clamped to 14 so the index 14
								// minus counter stays in range; counter 14 gives 0 and counter 10
								// the peak of 14 pixels. Longer numbers are animated per row by
								// btl_kazu_ani_draw.
								if(b < 4 || app.btl_auto_flg == true || app.btl_auto_flg_chg_chk_flg == true)
								{
										if(app.req_dam_tbl[c][3] > 14)
										{
											app.req_dam_tbl[c][3] = 14;
											app.req_dam_tbl[c][6] = app.req_dam_tbl[c][3];
										}
									
									draw_btl_kazu_img(app,a,1,x + wrk4,y - KEY_DIR_16 - dam_move[14 - app.req_dam_tbl[c][3]] + wrk2,wrk,0,0);
								}
								else
								{
									x2 = x + wrk4;
									y2 = y + 5 + wrk2;
									btl_kazu_ani_draw(app,c,x2,y2,b,wrk,0);
								}
							}
							
							// In auto battle a counter of 2 jumps to 0, and the decrement after
							// this block takes it to -1, so the row ends two frames early.
							if(app.btl_auto_flg == true)
							{
								if(app.req_dam_tbl[c][3] == 2)
								{
									app.req_dam_tbl[c][3] = 0;
								}
							}
							
							
							// Field 7 is zero only on a row's first drawn frame, so counters,
							// animations, voices and the HP, SP and BP changes below happen once
							// per row and not once per frame.
							if(app.req_dam_tbl[c][7] == 0)
							{
								if(app.req_dam_tbl[c][0] < app.btl_ply_max)
								{
									if(app.req_dam_tbl[c][2] != KEY_DIR_11)
									{
										Update_Counter(app,1010,a);
									}

									if(app.req_dam_tbl[c][2] != KEY_DIR_10)
									{
										btl_animation_req(app.scr_hensu[269 + app.req_dam_tbl[c][0]],8,0.05f,1);
									}
									
									{
										int chrno;
										int wrk6 = app.req_dam_tbl_num[c] * 100 / app.btl_chr_hp_max[app.req_dam_tbl[c][0]];
										
										chrno = app.scr_hensu[269 + app.req_dam_tbl[c][0]];

										// The voice is the start entry from row 6 of
										// btl_voi_start_tbl for this character plus a random
										// offset below that entry's count.
										voice_req(KEY_DIR_MAX + btl_voi_start_tbl[6,chr_voi_idx_get(app,chrno)*2] + srnd(app)%btl_voi_start_tbl[6,chr_voi_idx_get(app,chrno)*2+1]);
									}
								}
								else
								{
									
									btl_emy_animation_req(app.req_dam_tbl[c][0] - app.btl_ply_max,5,0.05f,1);
									
									{
										////////////////////////////////////////////////////////////////////////////////////
										//
										// a荫nCx眷nbgDaBossのねB
										//		footstepB時
										//		初について、タイトルコールで代
										//
										////////////////////////////////////////////////////////////////////////////////////
															app.btl_voi_boss_idx = (sbyte)boss_voi_tbl_idx_get(app.btl_emy_no[app.req_dam_tbl[c][0] - app.btl_ply_max]);
															// A boss voice plays only when the enemy maps to a
															// boss entry (not -1) whose count in row 6 is
															// non-zero.
															if(app.btl_voi_boss_idx != -1 &&
																app.btl_voi_boss_idx != -1 &&
																btl_voi_start_tbl[6,app.btl_voi_boss_idx*2+1] != 0)
															{
																voice_req(KEY_DIR_MAX + btl_voi_start_tbl[6,app.btl_voi_boss_idx*2] + srnd(app)%btl_voi_start_tbl[6,app.btl_voi_boss_idx*2+1]);
															}
									}
								}
								
								// Except for kinds KEY_DIR_10, 8 and KEY_DIR_6, each hit adds to
								// the combo count, which is capped at 999. The best combo is
								// recorded only while the character at the head of the action
								// queue is a player.
								if(app.req_dam_tbl[c][2] != KEY_DIR_10 && app.req_dam_tbl[c][2] != 8 && app.req_dam_tbl[c][2] != KEY_DIR_6)
								{
									app.skl_combo_draw_num_sub++;
									if(app.skl_combo_draw_num_sub > 999)
									{
										app.skl_combo_draw_num_sub = 999;
									}
									app.skl_combo_num_flg = true;
									app.dam_draw_num++;
									if(app.btl_act_que_tbl[0] < app.btl_ply_max)
									{
										if(app.skl_combo_draw_num_max < app.skl_combo_draw_num_sub)
										{
											app.skl_combo_draw_num_max = app.skl_combo_draw_num_sub;
											Update_Counter(app,1012,app.skl_combo_draw_num_max);
										}
									}
								}

								// For HP losses the written HP drops by the amount. If it would
								// reach zero, kind 8 or a non_death_chk result keeps it at 1: 50
								// HP hit by -80 ends at 1. Otherwise, if the actor of an active
								// combo is knocked out, bcombo_num_idx jumps to bcombo_num_max.
								if(app.req_dam_tbl[c][2] != 1 && app.req_dam_tbl[c][2] != KEY_DIR_13 && app.req_dam_tbl[c][2] != KEY_DIR_6 && app.req_dam_tbl[c][2] != 10)	///HPﾌｸｨBPﾌｸ
								{
									if(app.btl_chr_hp_write[app.req_dam_tbl[c][0]] > 0)
									{
										app.btl_chr_hp_write[app.req_dam_tbl[c][0]] += app.req_dam_tbl_num[c];
										if(app.btl_chr_hp_write[app.req_dam_tbl[c][0]] <= 0)	///bP酥
										{
											if(app.req_dam_tbl[c][2] == 8 || non_death_chk(app,app.req_dam_tbl[c][0]) != 0)
											{
												app.btl_chr_hp_write[app.req_dam_tbl[c][0]] = 1;
											}
											else
											{
												///ｪｪﾕ佶裳ｲｱｻｻｻｨ
												if(app.req_dam_tbl[c][0] == app.btl_act_que_tbl[0] && app.bcombo_ply_flg == true)
												{
													app.bcombo_num_idx = app.bcombo_num_max;
												}
											}
										}
									}

									///GDUg
									if(app.req_dam_tbl[c][0] >= app.btl_ply_max && app.scr_hensu[317] == 999)
									{
										///qｹｶｭｪｷﾍ滊
										app.btl_total_dam += (app.req_dam_tbl_num[c] * -1);
										// When scr_hensu[317] is 999, enemy damage adds to a
										// running total that is stored at 1079 as a long whenever
										// it beats the stored value. Flag 203 is set from
										// 100,000,000 up and flag 204 on any new record. The
										// enemy's HP is then refilled to its maximum.
										if(slong_get(app,app.scr_hensu,1079) < app.btl_total_dam)
										{
											slong_set(app,app.scr_hensu,1079,app.btl_total_dam);
											if(app.btl_total_dam >= 100000000)
											{
												app.scr_flg[203] = 1;
											}
											app.scr_flg[204] = 1;
											trophy_data_chk(app,1079);
										}
										app.btl_chr_hp_write[app.req_dam_tbl[c][0]] = app.btl_chr_hp_max[app.req_dam_tbl[c][0]];	///最大HPﾍｸﾂﾔﾇ
									}
									
									if(app.req_dam_tbl[c][2] != 8)
									{
										// The second total counts every HP loss except kind 8 and
										// is capped at 999,999,999.
										app.btl_total_dam2 += (app.req_dam_tbl_num[c] * -1);
										if(app.btl_total_dam2 > 999999999)
										{
											app.btl_total_dam2 = 999999999;
										}
									}
								}
								else
								if(app.req_dam_tbl[c][2] == 1 || app.req_dam_tbl[c][2] == KEY_DIR_6)
								{
									// SP and BP losses stop at zero instead of going negative.
									app.btl_chr_sp_write[app.req_dam_tbl[c][0]] += app.req_dam_tbl_num[c];
									if(app.btl_chr_sp_write[app.req_dam_tbl[c][0]] < 0)	///sp
									{
										app.btl_chr_sp_write[app.req_dam_tbl[c][0]] = 0;
									}
								}
								else
								if(app.req_dam_tbl[c][2] == KEY_DIR_13)	///BP
								{
									app.btl_chr_bp_write[app.req_dam_tbl[c][0]] += app.req_dam_tbl_num[c];
									if(app.btl_chr_bp_write[app.req_dam_tbl[c][0]] < 0)	///bP戤
									{
										app.btl_chr_bp_write[app.req_dam_tbl[c][0]] = 0;
									}
								}
							}
						}
						else
						{
							if(app.req_dam_tbl_num[c] > 0)
							{
								
								///damage
								if(app.req_dam_tbl[c][2] == KEY_DIR_13)	///BP
								{
									// Gain numbers rise 2 pixels per frame: counter 10 gives no
									// lift and counter 0 gives 20. The style argument is 4 for BP,
									// 3 for SP and 2 for HP.
									draw_btl_kazu_img(app,a,1,x,y - ((10 - app.req_dam_tbl[c][3]) << 1),4,0,0);
									if(app.req_dam_tbl[c][7] == 0)
									{
										bpw_gauge_add(app,app.req_dam_tbl[c][0],app.req_dam_tbl_num[c]);
									}
								}
								else
								if(app.req_dam_tbl[c][2] == 1 || app.req_dam_tbl[c][2] == 10)
								{
									draw_btl_kazu_img(app,a,1,x,y - ((10 - app.req_dam_tbl[c][3]) << 1),3,0,0);
									if(app.req_dam_tbl[c][7] == 0)
									{
										app.btl_chr_sp_write[app.req_dam_tbl[c][0]] += app.req_dam_tbl_num[c];
										// SP gains are capped at the character's maximum SP.
										if(app.btl_chr_sp_write[app.req_dam_tbl[c][0]] > app.btl_chr_sp_max[app.req_dam_tbl[c][0]])	///最大SP
										{
											app.btl_chr_sp_write[app.req_dam_tbl[c][0]] = app.btl_chr_sp_max[app.req_dam_tbl[c][0]];
										}
									}
								}
								else
								{
									if(app.req_dam_tbl[c][2] != KEY_DIR_11)
									{
										draw_btl_kazu_img(app,a,1,x,y - ((10 - app.req_dam_tbl[c][3]) << 1),2,0,0);
									}

									if(app.req_dam_tbl[c][0] >= app.btl_ply_max && app.btl_chr_hp_write[app.req_dam_tbl[c][0]] > 0)
									{
										app.dam_bar_write_flg[app.req_dam_tbl[c][0] - app.btl_ply_max] = true;
									}

									// HP gains apply only while the written HP is above zero, so a
									// character at zero is not brought back by a gain.
									if(app.req_dam_tbl[c][7] == 0 && app.req_dam_tbl[c][2] != 1  && app.req_dam_tbl[c][2] != 10)
									{
										if(app.btl_chr_hp_write[app.req_dam_tbl[c][0]] > 0)
										{
											app.btl_chr_hp_write[app.req_dam_tbl[c][0]] += app.req_dam_tbl_num[c];
										}
									}
								}
							}
							else
							{
								///guard
								if(app.req_dam_tbl[c][2] == 3)
								{

									// The guard mark sinks 4 pixels per frame from its slot
									// position. Its last frame sets SYS_KEY_BUTTON_OFF while
									// skill_act_flg is set.
									draw_ptn_sub(app,325,x - 110 + multi_dam_pos[app.req_dam_tbl[c][5] << 1],(y + 8) - ((10 - app.req_dam_tbl[c][3]) * 4) + multi_dam_pos[(app.req_dam_tbl[c][5] << 1) + 1],100,100,0);
									if(app.req_dam_tbl[c][3] == 0 && app.skill_act_flg == true)	///哈法ｷ荠bﾀ鴪キｫｪﾋﾄ+ｩﾐ
									{
										app.other_flg |= SYS_KEY_BUTTON_OFF;
									}
								}
								else
								if(app.req_dam_tbl[c][2] == KEY_DIR_1)
								{
									// Each of these kinds draws two patterns side by side,
									// KEY_DIR_18 apart, sinking 3 pixels per frame; kinds 11 to 14
									// instead rise through up_move.
									draw_ptn_sub(app,251,x,y - KEY_DIR_16 + ((10 - app.req_dam_tbl[c][3]) * 3),100,100,0);	///write_draw_pat1に臰ﾄ｣靈黷｡
									draw_ptn_sub(app,178,x - KEY_DIR_18,y - KEY_DIR_16 + ((10 - app.req_dam_tbl[c][3]) * 3),100,100,0);
								}
								else
								if(app.req_dam_tbl[c][2] == 11)
								{
									draw_ptn_sub(app,250,x,y - up_move[(10 - app.req_dam_tbl[c][3])] + gcam_wrk,100,100,0);	///write_draw_pat1に臰ﾄ｣靈黷｡
									draw_ptn_sub(app,178,x - KEY_DIR_18,y - up_move[(10 - app.req_dam_tbl[c][3])] + gcam_wrk,100,100,0);
								}
								else
								if(app.req_dam_tbl[c][2] == 12)
								{
									draw_ptn_sub(app,250,x,y - up_move[(10 - app.req_dam_tbl[c][3])] + gcam_wrk,100,100,0);	///write_draw_pat1に臰ﾄ｣靈黷｡
									draw_ptn_sub(app,248,x - KEY_DIR_18,y - up_move[(10 - app.req_dam_tbl[c][3])] + gcam_wrk,100,100,0);
								}
								else
								if(app.req_dam_tbl[c][2] == 13)
								{
									draw_ptn_sub(app,250,x,y - up_move[(10 - app.req_dam_tbl[c][3])] + gcam_wrk,100,100,0);	///write_draw_pat1に臰ﾄ｣靈黷｡
									draw_ptn_sub(app,249,x - KEY_DIR_18,y - up_move[(10 - app.req_dam_tbl[c][3])] + gcam_wrk,100,100,0);
								}
								else
								if(app.req_dam_tbl[c][2] == 14)
								{
									draw_ptn_sub(app,250,x,y - up_move[(10 - app.req_dam_tbl[c][3])] + gcam_wrk,100,100,0);	///write_draw_pat1に臰ﾄ｣靈黷｡
									draw_ptn_sub(app,177,x - KEY_DIR_18,y - up_move[(10 - app.req_dam_tbl[c][3])] + gcam_wrk,100,100,0);
								}
								else
								if(app.req_dam_tbl[c][2] == KEY_DIR_2)
								{
									draw_ptn_sub(app,251,x,y - KEY_DIR_16 + ((10 - app.req_dam_tbl[c][3]) * 3),100,100,0);	///write_draw_pat1に臰ﾄ｣靈黷｡
									draw_ptn_sub(app,248,x - KEY_DIR_18,y - KEY_DIR_16 + ((10 - app.req_dam_tbl[c][3]) * 3),100,100,0);
								}
								else
								if(app.req_dam_tbl[c][2] == KEY_DIR_3)
								{
									draw_ptn_sub(app,251,x,y - KEY_DIR_16 + ((10 - app.req_dam_tbl[c][3]) * 3),100,100,0);	///write_draw_pat1に臰ﾄ｣靈黷｡
									draw_ptn_sub(app,249,x - KEY_DIR_18,y - KEY_DIR_16 + ((10 - app.req_dam_tbl[c][3]) * 3),100,100,0);
								}
								else
								if(app.req_dam_tbl[c][2] == KEY_DIR_4)
								{
									draw_ptn_sub(app,251,x,y - KEY_DIR_16 + ((10 - app.req_dam_tbl[c][3]) * 3),100,100,0);	///write_draw_pat1に臰ﾄ｣靈黷｡
									draw_ptn_sub(app,177,x - KEY_DIR_18,y - KEY_DIR_16 + ((10 - app.req_dam_tbl[c][3]) * 3),100,100,0);
								}
								else
								if(app.req_dam_tbl[c][2] == KEY_DIR_7)
								{
									draw_ptn_sub(app,326,x - 85 + multi_dam_pos[app.req_dam_tbl[c][5] * 2],(y + 8) - ((10 - app.req_dam_tbl[c][3]) * 3) + multi_dam_pos[(app.req_dam_tbl[c][5] << 1) + 1],100,100,0);
									
									// On the mark's last frame the acting player gains SP equal to
									// its maximum divided by KEY_DIR_6, capped at the maximum.
									// Only the part that fits is added to btl_chr_sp: 90 of 100 SP
									// with a gain of 20 caps at 100 and adds 10. That value is
									// then copied into scr_hensu at 410 plus the character's
									// number.
									if(app.req_dam_tbl[c][3] == 0)
									{
										if(app.btl_act_que_tbl[0] < app.btl_ply_max)
										{
											wrk = app.btl_chr_sp_write[app.btl_act_que_tbl[0]];
											app.btl_chr_sp_write[app.btl_act_que_tbl[0]] += app.btl_chr_sp_max[app.btl_act_que_tbl[0]] / KEY_DIR_6;
											if(app.btl_chr_sp_write[app.btl_act_que_tbl[0]] > app.btl_chr_sp_max[app.btl_act_que_tbl[0]])	///最大SP
											{
												app.btl_chr_sp_write[app.btl_act_que_tbl[0]] = app.btl_chr_sp_max[app.btl_act_que_tbl[0]];
											}
											app.btl_chr_sp[app.btl_act_que_tbl[0]] += app.btl_chr_sp_write[app.btl_act_que_tbl[0]] - wrk;
											app.scr_hensu[410 + app.scr_hensu[269 + app.btl_act_que_tbl[0]]] = (short)app.btl_chr_sp[app.btl_act_que_tbl[0]];
										}
									}
								}
								else
								if(app.req_dam_tbl[c][2] != 4 && app.req_dam_tbl[c][2] != 5)
								{
									draw_ptn_sub(app,324,x - 90 + multi_dam_pos[app.req_dam_tbl[c][5] * 2],y - ((10 - app.req_dam_tbl[c][3]) * 2) + multi_dam_pos[(app.req_dam_tbl[c][5] << 1) + 1],100,100,0);
								}
							}
						}

						// After each drawn frame the written HP is kept between 0 (or 1 when
						// non_death_chk is non-zero) and the character's maximum HP.
						if(app.btl_chr_hp_write[app.req_dam_tbl[c][0]] <= 0)
						{
							app.btl_chr_hp_write[app.req_dam_tbl[c][0]] = 0;
							if(non_death_chk(app,app.req_dam_tbl[c][0]) != 0)
							{
								app.btl_chr_hp_write[app.req_dam_tbl[c][0]] = 1;
							}
						}
						
						if(app.btl_chr_hp_write[app.req_dam_tbl[c][0]] > app.btl_chr_hp_max[app.req_dam_tbl[c][0]])
						{
							app.btl_chr_hp_write[app.req_dam_tbl[c][0]] = app.btl_chr_hp_max[app.req_dam_tbl[c][0]];
						}
					}
					
					// Each active frame runs the countdown down and the drawn-frame count up; kind
					// 9 rows pass through here as well.
					app.req_dam_tbl[c][3]--;
					app.req_dam_tbl[c][7]++;
					
					///触Ε岍rﾎﾗ鉬
					if(app.req_dam_tbl[c][3] < 0)
					{
						// Once the countdown passes zero the row goes idle and its six
						// btl_dam_moji entries are cleared. The target in field 0 stays set, but
						// the -1 countdown keeps the row out of the loop.
						app.req_dam_tbl[c][3] = -1;
						app.req_dam_tbl[c][7] = 0;
						app.req_dam_tbl[c][4] = 0;
						for(d=0;d<6;d++)
						{
							app.btl_dam_moji[c][d][0] = -1;
							app.btl_dam_moji[c][d][1] = -1;
							app.btl_dam_moji[c][d][2] = 0;
						}
					}
				}
				else
				{
					app.req_dam_tbl[c][4]--;
				}
			}
			else
			{
				{
					// With the target at zero HP the row goes idle without its end-of-life
					// clearing of btl_dam_moji.
					app.req_dam_tbl[c][3] = -1;
					app.req_dam_tbl[c][6] = -1;
					app.req_dam_tbl[c][4] = 0;
				}
			}
		}
	}
	
	///触ΕpぷCヒ
	if(app.draw_dam_num_chk == false)
	{
		// Status change flags are cleared only for living characters, so a character at zero HP
		// keeps its flag.
		for(c=0;c<app.btl_chr_max;c++)
		{
			if(app.btl_chr_hp_write[c] > 0 && app.btl_chr_stat_chg_flg[c] != 0)
			{
				app.btl_chr_stat_chg_flg[c] = 0;
			}
		}
	}

	return;
}


/*---------------------------------------------------------------------------*/
/*
 *	goが<を戤っらどぎ＜
 *		
 */
/*---------------------------------------------------------------------------*/
int atk_hani_chg_soubi_chk(GameLib app,int idx,int mode)
{
	int ret = 0;
	return ret;
}
}
