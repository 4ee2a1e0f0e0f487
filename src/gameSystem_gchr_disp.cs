//----------------------------------------------------
// gameSystem.cs -> ゲームシステム
//----------------------------------------------------
public partial class gameSystem {
	/// <summary>
	/// Set to 1 just before some draw calls in this file and cleared to 0 right after them, so it
	/// only carries a mode into the next drawing call. Every path of gchr_disp leaves it at 0.
	/// </summary>
	public int chr_draw_scale_half_flg;
	// {pattern, image} of each character image; 1 is the player, 58/59 a closed/opened chest (0x8000 | a
	// fixed chr_ptn pattern), the rest unused.
	public short[][] chr_ptn_idx_tbl = { new short[] { 0, 0 }, new short[] { 67, 0 },
		new short[] { 0, 0 }, new short[] { 0, 0 }, new short[] { 0, 0 }, new short[] { 0, 0 }, new short[] { 0, 0 }, new short[] { 0, 0 }, new short[] { 0, 0 }, new short[] { 0, 0 },
		new short[] { 0, 0 }, new short[] { 0, 0 }, new short[] { 0, 0 }, new short[] { 0, 0 }, new short[] { 0, 0 }, new short[] { 0, 0 }, new short[] { 0, 0 }, new short[] { 0, 0 },
		new short[] { 0, 0 }, new short[] { 0, 0 }, new short[] { 0, 0 }, new short[] { 0, 0 }, new short[] { 0, 0 }, new short[] { 0, 0 }, new short[] { 0, 0 }, new short[] { 0, 0 },
		new short[] { 0, 0 }, new short[] { 0, 0 }, new short[] { 0, 0 }, new short[] { 0, 0 }, new short[] { 0, 0 }, new short[] { 0, 0 }, new short[] { 0, 0 }, new short[] { 0, 0 },
		new short[] { 0, 0 }, new short[] { 0, 0 }, new short[] { 0, 0 }, new short[] { 0, 0 }, new short[] { 0, 0 }, new short[] { 0, 0 }, new short[] { 0, 0 }, new short[] { 0, 0 },
		new short[] { 0, 0 }, new short[] { 0, 0 }, new short[] { 0, 0 }, new short[] { 0, 0 }, new short[] { 0, 0 }, new short[] { 0, 0 }, new short[] { 0, 0 }, new short[] { 0, 0 },
		new short[] { 0, 0 }, new short[] { 0, 0 }, new short[] { 0, 0 }, new short[] { 0, 0 }, new short[] { 0, 0 }, new short[] { 0, 0 }, new short[] { 0, 0 }, new short[] { 0, 0 },
		new short[] { unchecked((short)0x8001), 0 }, new short[] { unchecked((short)0x8002), 0 } };

	//----------------------------------------------------
	// gchr_disp()
	//----------------------------------------------------
	void gchr_disp( GameLib app,int num ){
		int idx,draw_mode,i,j,l,m,x,y,wpara2,h,wpara1,up_flg;
		int pat,muki,image_num,fire_mode;

		up_flg = 0;

		// A character is skipped when its KEY_DIR_18 flag bit is set or its image number is 0.
		if( (app.gchr_flg[num] & KEY_DIR_18) != 0 || app.gchr_image_num[num] == 0 ){	//非表示
			return;
		}
		// A character placed at exactly (0,0) in world coordinates is never drawn.
		if( app.gchr_x[num] == 0 && app.gchr_y[num] == 0 ) {
			return;
		}

		// 攻撃時表示しない
		if( (app.gchr_flg[num] & SYS_KEY_BUTTON_ON) != 0 && (app.sysTim & 1) == 0 ) return;

		// Only the low byte of gchr_alpha is used as the draw mode.
		draw_mode = app.gchr_alpha[num] & 255;
		wpara1 = 100;

		// World to screen conversion. gchr_z holds height in fixed point at 4096 per pixel, so z =
		// 8192 lifts the sprite 2 pixels.
		x = app.gchr_x[num] - app.scr_x + app.map_write_ofx + app.map_stop_err_ofx - screen_ofx;
		y = app.gchr_y[num] - app.scr_y + app.map_write_ofy - screen_ofy;
		y -= (int)((float)app.gchr_z[num] / 4096.0f);

		x += app.gchr_ofs_x[num];
		y += app.gchr_ofs_y[num];
		// The same height in pixels is kept in h so that ground-level parts can be pushed back
		// down by it.
		h = (int)((float)app.gchr_z[num] / 4096.0f);
		wpara2 = 0;
		// gchr_add_pru shifts x only while gchr_add_pru_cnt is nonzero.
		if( app.gchr_add_pru_cnt[num] != 0 ){
			x += app.gchr_add_pru[num];
		}

		//上層 奥のキャラ移動中かどうか
		if(  (app.gchr_flg[num] & 0x400000) != 0 ){
			draw_mode = 10;
			if( layer_zoom[1] >= 1.05f ){
				draw_mode += (int)((layer_zoom[1]-1.0f)*200.0f);
				if( draw_mode > 100 )draw_mode = 100;
			}
		}
		
		// 通常チップ描画
		if( app.gchr_image_num[num] >= 58 ){
			idx = chr_ptn_idx_tbl[ app.gchr_image_num[num] ][1];
			pat = chr_pat_get( app, app.gchr_image_num[num], app.gchr_muki[num], app.gchr_ptn_cnt[num] );
			// Only an image number equal to KEY_DIR_MENU tiles the pattern over the attribute size
			// in steps of 0x3c. For example, a size of 120 by 60 draws at (x,y) and (x+60,y).
			if( app.gchr_image_num[num] >= KEY_DIR_MENU && app.gchr_image_num[num] <= KEY_DIR_MENU ){
				for( i=0 ; i<app.gchr_atr_size_x[num] ; i+=0x3c ){
					for( j=0 ; j<app.gchr_atr_size_y[num] ; j+=0x3c ){
						gchr_draw_chr( app, idx, x+i, y+j, (short)pat,draw_mode,wpara1, 0, 0, 0 );
					}
				}
			}else{
				// trans_mode is shared state on app. It is set from the angle here and cleared
				// after drawing so later characters start from 0.
				app.trans_mode = 0;
				if( app.gchr_ang[num] != 0 ){
					app.trans_mode = app.gchr_ang[num];
				}

				// 障害物：炎と音符
                if ((app.gchr_image_num[num] >= 0x42) && (app.gchr_image_num[num] <= 0x43))
                {
                    // The animation frame only chooses wpara1: 100 normally, 70 at pattern 0x7e
                    // and 0x28 at 0x7f. The drawn pattern is then replaced by the fixed 0xcd or
                    // 0xcc.
                    wpara1 = 100;
                    if (pat == 0x7e)
                    {
                        wpara1 = 70;
                    }
                    else if (pat == 0x7f)
                    {
                        wpara1 = 0x28;
                    }

                    // 炎穴
                    if (app.gchr_image_num[num] == 0x43)
                    {
                        pat = 0xcd;
                    }

                    // 音符
                    else if (app.gchr_image_num[num] == 0x42)
                    {
                        pat = 0xcc;
                    }
                }

                // 飛んでいる
                else if (app.gchr_image_num[num] == KEY_DIR_16)
                {
                    // The extra pattern is 0x90 and steps to 0x91 once the height exceeds 36
                    // pixels, which is z above 147456.
                    int ptn = 0x90;

                    if ((float)app.gchr_z[num] / 4096f > 36.0f)
                    {
                        ptn++;
                    }

                    // Direction 0 adds 4 to trans_mode, on top of any angle.
                    if (app.gchr_muki[num] == 0)
                    {
                        app.trans_mode = 4;
                        if (app.gchr_ang[num] != 0)
                        {
                            app.trans_mode += app.gchr_ang[num];
                        }
                    }

                    // When the character stands on its object position, the still pattern is taken
                    // from image_ptn + KEY_DIR_2. Image 1 does this only while mini_map_wait is 0.
                    if (app.gchr_x[num] == app.gchr_object_x[num] && app.gchr_y[num] == app.gchr_object_y[num])
                    {
                        if (app.gchr_image_num[num] != 1 || app.mini_map_wait == 0)
                        {
                            pat = chr_pat_get_sub(app, app.image_ptn[app.gchr_image_num[num]] + KEY_DIR_2, app.gchr_muki[num], app.gchr_ptn_cnt[num]);
                        }
                    }


                    // 宙に浮いている
                    // 飛んでいる（飛空挺）
                    if (app.scr_hensu[0x12b] <= 2 && airship_top_chk(app, num))
                    {
                        top_draw_chr_req(app, 0x35, x, ((y + 0x24) + h), (short) ptn, 70, 100, 0, 1);
                        top_draw_chr_req(app, idx, x, y, (short) pat, 100, 100, 0, 0);
                        up_flg = 1;
                    }
                    else
                    {
                        // y + h puts this back at ground level, since h was subtracted from y
                        // earlier, and 0x24 is added below that.
                        draw_ptn_sub2(app, ptn, x, y + 0x24 + h, 100, 100, 0, 70, 100, 0, 0, 0, 0, 0, 0);
                    }

                    chr_draw_scale_half_flg = 1;
                }

                // 手前
                else if (app.gchr_image_num[num] == KEY_DIR_21 || app.gchr_image_num[num] == 0x160)
                {
                    if (app.gchr_muki[num] == 0)
                    {
                        app.trans_mode = 4;
                        if (app.gchr_ang[num] != 0)
                        {
                            app.trans_mode += app.gchr_ang[num];
                        }
                    }
                }

                // 中から銃
                else if ((app.gchr_image_num[num] >= 0x44) && (app.gchr_image_num[num] <= 0x47))
                {
                    if (app.gchr_muki[num] == 0)
                    {
                        app.trans_mode = 4;
                        if (app.gchr_ang[num] != 0)
                        {
                            app.trans_mode += app.gchr_ang[num];
                        }
                    }
                }

                // 雲
                else if (app.gchr_image_num[num] == 0x4d || app.gchr_image_num[num] == 0x5e)
                {
                    // Images 0x4d and 0x5e are only queued with layer argument 2 and bypass the
                    // normal draw.
                    top_draw_chr_req(app, idx, x, y, (short) pat, 100, 100, 0, 2);
                    up_flg = 1;
                }

				if( up_flg == 0 ){
					gchr_draw_chr( app, idx, x,y ,(short)pat, draw_mode, wpara1, 0, 0, 0 );
					chr_draw_scale_half_flg = 0;
				}
				// Both shared values are reset whichever branch ran.
				app.trans_mode = 0;
				chr_draw_scale_half_flg = 0;
			}

			// Additive passes: alpha_mode is 1 while the chip is drawn gchr_blend_add_cnt more
			// times. Each pass uses gchr_blend_add_num * draw_mode / 100 in integer math, so 50
			// and 100 give 50. trans_mode is rebuilt from the angle alone, so the direction-0
			// offset of 4 is not applied to these passes.
			if( app.gchr_blend_add_cnt[num] != 0 ){
				shared_data.alpha_mode = 1;
				app.trans_mode = 0;
				if( app.gchr_ang[num] != 0 ){
					app.trans_mode = app.gchr_ang[num];
				}
				for( l=0 ; l<app.gchr_blend_add_cnt[num] ; l++ ){
					gchr_draw_chr( app, idx, x,y ,(short)pat, app.gchr_blend_add_num[num]*draw_mode/100, wpara1, 0, 0, 0 );
				}
				app.trans_mode = 0;
				shared_data.alpha_mode = 0;
			}
		}

		// セクレットアイテムチップ描画
		else if( app.gchr_image_num[num] >= KEY_SENSOR_INIT ){
			i = app.gchr_image_num[num] - KEY_SENSOR_INIT;
			// A first column of 9999 marks an empty entry, and nothing is drawn for it.
			if( app.map_mon_put_dat[i][0] != 9999 ){
                int ptn,flg;
				int aura;
                ptn = app.map_mon_put_dat[i][0];

				// The second column packs the draw flag in bits 0–7 and the aura bits in bits
				// 8–15.
				flg = app.map_mon_put_dat[i][1] & 255;
				aura = app.map_mon_put_dat[i][1] & 65280;
				pat = -1;

				if ( pat < 0 ){
                	// map_mon_pat_tbl rows start at pattern 14, so ptn 14 reads row 0.
                	short[]	pat_add = app.map_mon_pat_tbl[ptn-14];

                	if ( flg == 0 ){// 通常
                		draw_chr_tbl( app, ptn, x, y, pat_add );
                	}else{
						if ( aura == 0 ){
                			draw_chr_trans( app, ptn, x, y, pat_add, 8, 0 );
						}else{ // オーラアニメ
                			draw_chr_trans( app, ptn, x, y, pat_add, 8, 1 );
						}
					}
				}else{
					pat = chr_pat_get( app, app.image_ptn[KEY_SENSOR_INIT] + pat, app.gchr_muki[num], app.gchr_ptn_cnt[num] );
					gchr_draw_chr( app, ptn, x, y, (short)pat,draw_mode,wpara1,0,0,0 );
				}
            }
		}

		// 仕掛チップ描画
		else {
			idx = chr_ptn_idx_tbl[ app.gchr_image_num[num] ][1];
			muki = app.gchr_muki[num];
			fire_mode = 0;
			// A gchr_talk_flg other than -1 replaces the facing direction for choosing the
			// pattern.
			if( app.gchr_talk_flg[num] != -1 ){
				muki = app.gchr_talk_flg[num];
			}
			pat = chr_pat_get( app, app.gchr_image_num[num], muki, app.gchr_ptn_cnt[num] );

			// 残像
			if( num == app.plyIdx && app.scr_flg[KEY_DIR_23] != 0 ){
				app.trans_mode = 0;
				if( muki == 0 ){
					app.trans_mode = 4;
				}
				if( app.scr_flg[KEY_DIR_23] == 1 ){	// 飛空挺
					image_num = KEY_DIR_21;
					idx = KEY_DIR_SC_UP;
	                chr_draw_scale_half_flg = 1;
    	            pat = chr_pat_get( app, image_num, muki, app.gchr_ptn_cnt[num] );
					// This path calls draw_chr directly, without draw mode or wpara1.
					draw_chr( app, idx ,x,y ,(short)pat,0,0,0 );
        	        chr_draw_scale_half_flg = 0;
				}else if( app.scr_flg[KEY_DIR_23] == 2 ){	// 海底
					int ux=0;
					int uy=0;
					int uw = 144;
					// When air_ship_ofy is above 0x24, the ground pattern becomes 145 and is drawn
					// 4 pixels lower. Otherwise pattern 144 is drawn with no offset.
					if( app.air_ship_ofy > 0x24 ){
						uw = 145;
						ux = 0;
						uy = 4;
					}else{
						ux = 0;
						uy = 0;
					}

					image_num = KEY_DIR_16;
					idx = KEY_DIR_SC_DN;
	                chr_draw_scale_half_flg = 1;
    	            pat = chr_pat_get( app, image_num, muki, app.gchr_ptn_cnt[num] );

					// 宙に浮いている
					if( airship_top_chk( app, num ) ){
						top_draw_chr_req( app, KEY_DIR_ANA_ALL4, x+ux, y+uy+KEY_DIR_22-8, (short)uw, 70, 100, 0, 1 );
						// The character is raised by air_ship_ofy while the ground pattern stays
						// at y + KEY_DIR_22 - 8.
						top_draw_chr_req( app, idx ,x,y-app.air_ship_ofy ,(short)pat,draw_mode,100,0, (chr_draw_scale_half_flg==0) ? 2 : 0  );
					}else{
						draw_ptn_sub2( app, uw, x+ux, y+uy+KEY_DIR_22-8, 100, 100, 0, 70, 100, 0, 0, 0, 0, 0, 0 );
						gchr_draw_chr( app, idx ,x,y-app.air_ship_ofy ,(short)pat,draw_mode,wpara1,0,0,0 );
					}

					chr_draw_scale_half_flg = 0;
				}
				app.trans_mode = 0;
			}else{
				image_num = app.gchr_image_num[num];
				// メモリの顔
				if( image_num == KEY_DIR_MENU ){
					// The variant comes from scr_hensu[137 + scr_hensu[0xb23] + (num -
					// scr_hensu[0xb21])]. For example, with scr_hensu[0xb23] = 0 and num equal to
					// scr_hensu[0xb21], scr_hensu[137] is read. A value of 2 or 3 gives
					// KEY_DIR_20, 4 gives KEY_DIR_18, and anything else gives KEY_DIR_19.
					m = app.scr_hensu[137+app.scr_hensu[0xb23] + (num-app.scr_hensu[0xb21])];
					if( m == 2 ){
						image_num = KEY_DIR_20;
					} else if( m == 3 ){
						image_num = KEY_DIR_20;
					} else if( m == 4 ){
						image_num = KEY_DIR_18;
					} else {
						image_num = KEY_DIR_19;
					}
					idx = chr_ptn_idx_tbl[ image_num ][1];
					pat = chr_pat_get( app, image_num, muki, app.gchr_ptn_cnt[num] );
				}
				app.trans_mode = 0;
				if( app.gchr_ang[num] != 0 ){
					app.trans_mode = app.gchr_ang[num];
				}
				
				// The direction-0 offset applies only to images 1 through KEY_DIR_17.
				if( muki == 0 && image_num >= 1 && image_num <= KEY_DIR_17 ){
					app.trans_mode = 4;
					if( app.gchr_ang[num] != 0 ){
						app.trans_mode += app.gchr_ang[num];
					}
				}

				// A character standing on its object position uses the still pattern. KEY_DIR_15
				// reads the fixed KEY_DIR_23 table instead of its own image_ptn.
				if( image_num <= KEY_DIR_17 ){
					if( app.gchr_x[num] == app.gchr_object_x[num] && app.gchr_y[num] == app.gchr_object_y[num] ){
						if( app.gchr_image_num[num] != 1 || app.mini_map_wait == 0 ){
							if( image_num == KEY_DIR_15 ){
								pat = chr_pat_get_sub( app, KEY_DIR_23, muki, app.gchr_ptn_cnt[num] );
							}else{
								pat = chr_pat_get_sub( app, app.image_ptn[image_num] + KEY_DIR_2, muki, app.gchr_ptn_cnt[num] );
							}
						}
					}
				}


				// 炎
				if( image_num >= 1 && image_num <= KEY_DIR_28 && image_num != KEY_DIR_21 && (app.gchr_flg[num] & 0x40000000) == 0 ){
					if( image_num == KEY_DIR_15 ){
						fire_mode = 2;
						wpara2 = KEY_DIR_1;
					}else{
						fire_mode = 1;
					}
				}
                // Half scale is on for every image here except KEY_DIR_ASTER.
                chr_draw_scale_half_flg = 1;	

				if( image_num == KEY_DIR_ASTER ){
					chr_draw_scale_half_flg = 0;
				}
				gchr_draw_chr( app, idx ,x,y ,(short)pat,draw_mode,wpara1,fire_mode,wpara2,h );

				// Unlike the chip branch, trans_mode is left as set above, so these passes keep
				// the direction offset.
				if( app.gchr_blend_add_cnt[num] != 0 ){
					shared_data.alpha_mode = 1;
					for( l=0 ; l<app.gchr_blend_add_cnt[num] ; l++ ){
						gchr_draw_chr( app, idx ,x,y ,(short)pat, app.gchr_blend_add_num[num]*draw_mode/100, wpara1, 0, 0, 0 );
					}
					shared_data.alpha_mode = 0;
				}
				app.trans_mode = 0;
                chr_draw_scale_half_flg = 0;
			}
		}
	}

	//----------------------------------------------------
	// gchr_cnt_ctrl()
	//----------------------------------------------------
	void gchr_cnt_ctrl( GameLib app, int num ){
		// The animation counter does not advance while the KEY_DIR_18 flag bit is set.
		if( (app.gchr_flg[num] & KEY_DIR_18) == 0 ){
			gchr_ptn_add( app, num, 1 );
		}
	}

	void gchr_ptn_add( GameLib app, int num, int add ){
		// Images whose image_ptn has bit 0x8000 set, or characters with the USER_KEY_BUTTON_MAX
		// flag, are not animated. Flag 0x1000000 doubles the step.
		int image_ptn = app.image_ptn[app.gchr_image_num[num]];
		if( (image_ptn & 0x8000) == 0 && (app.gchr_flg[num] & USER_KEY_BUTTON_MAX) == 0 ){
			if( (app.gchr_flg[num] & 0x1000000) != 0 ){
				add *= 2;
			}
			// The counter wraps modulo KEY_DIR_10. Each table row holds 4 frames per direction,
			// and each frame is held for 6 counts, so direction 1 with a count of 13 reads column
			// 4 + 2 = 6. A -1 entry ends the cycle early and resets the count to 0.
			app.gchr_ptn_cnt[num] = (sbyte)( (app.gchr_ptn_cnt[num]+add) % KEY_DIR_10 );
			if( chr_ptn_tbl[app.image_ptn[app.gchr_image_num[num]]][app.gchr_muki[num]*4+app.gchr_ptn_cnt[num]/2/3] == -1 ){
				app.gchr_ptn_cnt[num] = 0;
			}
		}
	}

	//----------------------------------------------------
	// fukidasi_ctrl()
	//----------------------------------------------------
	void fukidasi_ctrl( GameLib app, int mode ){
		// There are 200 balloon slots. A mode of -1 clears every slot, and any other mode clears
		// the slots tagged with it. A slot tagged 100 is therefore cleared by mode 100 before the
		// countdown below is reached.
		for( int i=0 ; i<200 ; i++ ){
			if( app.gchr_fuk_mode[i] == (sbyte)mode || mode == -1 ){
				app.gchr_fuk[i] = -1;
				app.gchr_fuk_move_cnt[i] = 0;
			}else if( mode == 100 && app.gchr_fuk[i] != -1 && app.gchr_fuk_mode[i] < 100 ){
				// For mode 100, a slot's mode below 100 counts down as a timer and removes the
				// balloon once it goes below 0. Low bytes 254 and 253 are held without counting.
				if( (short)(app.gchr_fuk_mode[i]&255) != 254 && (short)(app.gchr_fuk_mode[i]&255) != 253 ){
					app.gchr_fuk_mode[i]--;
					if( app.gchr_fuk_mode[i] < 0 ){
						app.gchr_fuk_mode[i] = -1;
						app.gchr_fuk[i] = -1;
					}
				}
				if( app.gchr_fuk_move_cnt[i] > 0 ){
					app.gchr_fuk_move_cnt[i]--;
				}
			}
		}
	}

	//----------------------------------------------------
	// fukidasi_draw()
	//----------------------------------------------------
	void fukidasi_draw( GameLib app ){
		int i,j,l,idx,x,y;
		int[] f_tbl = { 0, 1, 2, 3 };
		int[][] adj_tbl = { new int[]{0,0}, new int[]{0,0}, new int[]{0,4}, new int[]{0,0}, new int[]{0,0} };
		int[] icon_tbl = { 3, 4, 3, 2 };

		// Event characters are visited from the last down to 0. Each must be alive, inside the
		// screen area and not flagged KEY_DIR_18.
		for( i=app.eveChrCnt-1 ; i>=0 ; i-- ){
			if( gchr_chk_life( app, i ) && chk_scr_area( app, i, app.gchr_x[i], app.gchr_y[i], 0 ) && (app.gchr_flg[i] & KEY_DIR_18) == 0 ){
				if( app.gchr_image_num[i] != 0 ){
					l = check_up_ptn( app, i );
					if( l != -1 ){
						x = app.gchr_x[i] - app.scr_x + 6 + app.map_write_ofx + app.map_stop_err_ofx - screen_ofx;
						y = app.gchr_y[i] - app.scr_y + app.map_write_ofy - screen_ofy;
						y -= (int)((float)app.gchr_z[i] / 4096.0f);
						j = 0;

						if( app.gchr_fuk_move_cnt[i] > 0 ){
							// While gchr_fuk_move_cnt is positive, the opening frame is 3 -
							// cnt/4%4, so counts 12 down to 1 show frames 0 through 3. After that,
							// the frame alternates between 3 and 4 every 4 sysTim ticks. Only
							// frame 2 gets the 4-pixel y adjustment.
							idx = f_tbl[3-app.gchr_fuk_move_cnt[i]/4%4];
							draw_ptn( app, 86+idx, x-adj_tbl[idx][0], y-60-j-adj_tbl[idx][1] );
						}else{
							idx = icon_tbl[app.sysTim/4%2];
							draw_ptn( app, 86+idx, x-adj_tbl[idx][0], y-60-j-adj_tbl[idx][1] );
						}
						// The content icon appears once the frame reaches 3 or no opening is
						// running. Its pattern is 91 + l - 1. Icon 4 alternates between 94 and 95,
						// and icons above 4 shift by one, so l = 5 gives 96.
						if( idx >= 3 || app.gchr_fuk_move_cnt[i] == 0 ){
							idx = 91+l-1;

							if( l == 4 ){
								idx += app.sysTim/4%2;
							}else if( l > 4 ){
								idx++;
							}

							draw_ptn( app, idx, x, y-60-j );
						}
					}
				}
				// With flag 0x200000, a bubble opens when the player is within KEY_ALL_WORK_IDX.
				// Its count starts at KEY_DIR_SC_UP and runs down, then parks at -1 so it does not
				// restart while the player stays near. Leaving the range resets it to 0 so it
				// replays on the next approach. This shares gchr_fuk_move_cnt with the balloon
				// drawn above.
				if( (app.gchr_flg[i] & 0x200000) != 0 ){
					if( get_distance( app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], app.gchr_x[i], app.gchr_y[i] ) < KEY_ALL_WORK_IDX ){
						if( app.gchr_fuk_move_cnt[i] == 0 ){
							app.gchr_fuk_move_cnt[i] = KEY_DIR_SC_UP;
						}else if( app.gchr_fuk_move_cnt[i] > 0 ){
							app.gchr_fuk_move_cnt[i]--;
							if( app.gchr_fuk_move_cnt[i] == 0 ){
								app.gchr_fuk_move_cnt[i] = -1;
							}
						}

						x = app.gchr_x[i] - app.scr_x + 6 + app.map_write_ofx + app.map_stop_err_ofx - screen_ofx;
						y = app.gchr_y[i] - app.scr_y + app.map_write_ofy - screen_ofy;
						y -= (int)((float)app.gchr_z[i] / 4096.0f);

						if( app.gchr_fuk_move_cnt[i] > 0 ){
							idx = f_tbl[3-app.gchr_fuk_move_cnt[i]/4%4];
							draw_ptn( app, 86+idx, x-adj_tbl[idx][0], y-60-adj_tbl[idx][1] );
						}else{
							idx = icon_tbl[app.sysTim/4%2];
							draw_ptn( app, 86+idx, x-adj_tbl[idx][0], y-60-adj_tbl[idx][1] );
						}
						if( idx >= 3 || app.gchr_fuk_move_cnt[i] <= 0 ){
							draw_ptn( app, 92, x, y-60 );
						}
					}else{
						app.gchr_fuk_move_cnt[i] = 0;
					}
				}
			}
		}
	}

	//----------------------------------------------------	
	// check_up_ptn()
	//----------------------------------------------------
	int check_up_ptn(  GameLib app, int chr_num ){
		// Returns -1 when nothing is shown.
		int ret = -1;
		int[] adj_tbl = { 64, 65, 66, 67, 68, 69, 70, 71, 72, 73,
						  74, 75, 76, 77, 78, 50, 51, 52, 53, 54 };

		if( chr_num >= 0 ){
			if( app.gchr_eve[chr_num] != 0 ){
				// gchr_eve values 1 to 20 map through adj_tbl to a scr_hensu slot, so 16 reads
				// scr_hensu[50]. A stored 0 means no icon.
				ret = app.scr_hensu[adj_tbl[app.gchr_eve[chr_num]-1]];
				if( ret == 0 ){
					ret = -1;
				}
			}
			// An active gchr_fuk balloon overrides the event icon.
			if( app.gchr_fuk[chr_num] != -1 ){
				ret = app.gchr_fuk[chr_num];
			}
		}
		return ret;
	}
}
