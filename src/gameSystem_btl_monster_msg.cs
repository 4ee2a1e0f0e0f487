/*
 * Builds a battle's enemy line-up, loads each enemy's stats, keeps the two-line battle log, forms
 * enemy names, resolves steal skills and stages normal attacks. now_monster_set rolls ids from a
 * monster_group_tbl row into app.now_monster_group_tbl. monster_set then reads set1_022 into
 * app.any_buff and fills one app.monster_dat_tbl row per non-negative id, so it needs
 * now_monster_set to have run first. The log methods share the btl_msg_log_* fields: the set
 * methods write them, btl_msg_log_ctrl counts their times down and btl_msg_log_draw shows what is
 * left. nor_atk_tag_set picks targets, rolls a hit for each one, starts the attack animation and,
 * for a close attack on an enemy, queues a move to the target and back.
 */
using System;

public partial class gameSystem
{
	// Frames each of the eight characters stays at its target before stepping back after an attack.
	public int[] atk_ret_wait = { 20, 20, 20, 20, 20, 20, 20, 20 };
	/// <summary>
	/// Read by emy_name_get_sub: the entry chosen by scr_hensu[97], plus scr_hensu[89] plus 1, is
	/// the level shown before an enemy's name.
	/// </summary>
	public int[] est_fast_lv_tbl;
	// Each monster (ordinary ones from 30): {model (+ colour << 8), size type, size percent, level, 0,
	// place in the monster book (-1 none)}. set1_022 holds the rest (columns 6-21): LE16 monster count,
	// LE16 16, then 16 LE32 a monster: HP, SP, strength, defence, magic, magic defence, speed, element,
	// experience, gold, drop, rare drop, super rare drop (-1 none), thinking, skill table (from 1, 0
	// none), flags. 30 goblin, 31 giant bat (drains), 32 ogre.
	public short[][] monster_dat_tbl2 = {
		null, null, null, null, null, null, null, null, null, null, null, null, null, null, null,
		null, null, null, null, null, null, null, null, null, null, null, null, null, null, null,
		new short[] { 0, 0, 125, 1, 0, -1 }, new short[] { 1, 0, 100, 1, 0, -1 }, new short[] { 256, 0, 150, 5, 0, -1 } };
	// Each monster group: four monsters picked 40/26/24/10 percent of the time, the least and most of
	// them, a monster limited to the count after it (-1 none). 0 the east forest's one goblin or bat, 1 the ogre
	// a script sets on, 2 the hunter's one goblin.
	public short[][] monster_group_tbl = {
		new short[] { 30, 30, 31, 31, 1, 1, -1, -1 },
		new short[] { 32, 32, 32, 32, 1, 1, -1, -1 },
		new short[] { 30, 30, 30, 30, 1, 1, -1, -1 } };
	/// <summary>
	/// Names shown instead of btl_mon_name for enemy numbers 999 to 1004 until takara_op_end is
	/// set. The index is the number minus 999, so six entries are read.
	/// </summary>
	public string[] hako_name_tbl;
	/// <summary>
	/// Fills up to six enemy slots from group row tbl_idx. Rows below 60 are rolled: a count
	/// between columns 4 and 5, then one pick per slot. Rows from 60 up are copied as they stand.
	/// mst_no_keep_tbl ends up listing each distinct id that was placed, once each.
	/// </summary>
	private void now_monster_set(GameLib app , int tbl_idx)
	{
		int		i, mon_cnt, ret, j, scen_no2;
		sbyte    mon_no_keep_idx = 0;
		sbyte    mon_no_keep_max = 10;
		int      mon_keep = 0;
		int		mon_no2 = 0;
		int		same_mon_max = 4;

		// 0 marks an empty entry in mst_no_keep_tbl; new ids are appended in order at
		// mon_no_keep_idx.
		for ( i = 0 ; i < 6 ;i++ ) {
			app.mst_no_keep_tbl[ i ] = 0;
		}
		// -1 marks an empty slot; monster_set skips negative ids.
		for ( i = 0 ; i < 6 ;i++ ) {
			app.now_monster_group_tbl[ i ] = -1;
			app.mon_set_area_tbl[ i ] = -1;
		}
	
		j = 0;

		// Count example: least 1 and most 3 gives srnd % 3 + 1, so 1 to 3. Every current row has 1
		// and 1, so one monster is placed.
		if ( tbl_idx < 60 ) {
			if ( monster_group_tbl[ tbl_idx ][ 5 ] == monster_group_tbl[ tbl_idx ][ 4 ] ) {
				mon_cnt = monster_group_tbl[ tbl_idx ][ 5 ];
			}
			else {
				mon_cnt = srnd( app ) % ( monster_group_tbl[ tbl_idx ][ 5 ] - monster_group_tbl[ tbl_idx ][ 4 ] + 1 ) + monster_group_tbl[ tbl_idx ][ 4 ];
			}

			// Column 6 is the id whose count is capped by column 7; mon_no2 counts how many of it
			// have been placed so far.
			scen_no2 = monster_group_tbl[ tbl_idx ][ 6 ];
			mon_no2 = 0;
			same_mon_max = 0;
		
			for ( i = 0; i < mon_cnt ; ) {
				// A roll of 0-39 takes column 0, 40-65 column 1, 66-89 column 2 and 90-99 column
				// 3. In group 0, rolls under 66 give id 30 and the rest give id 31.
				ret = srnd( app ) % 100;
				if ( ret < 40 ) {
					app.now_monster_group_tbl[ i + j ] = monster_group_tbl[ tbl_idx ][ 0 ];
				}
				else if ( ret < 66 ) {
					app.now_monster_group_tbl[ i + j ] = monster_group_tbl[ tbl_idx ][ 1 ];
				}
				else if ( ret < 90 ) {
					app.now_monster_group_tbl[ i + j ] = monster_group_tbl[ tbl_idx ][ 2 ];
				}
				else {
					app.now_monster_group_tbl[ i + j ] = monster_group_tbl[ tbl_idx ][ 3 ];
				}
			
				// A -1 pick does not advance i, so the same slot is rolled again on the next pass.
				if ( app.now_monster_group_tbl[ i + j ] != -1 ) {
					// Once the capped id has reached its limit, i is not advanced either. The slot
					// is re-rolled until some other column comes up.
					if ( scen_no2 != -1 && monster_group_tbl[ tbl_idx ][ 7 ] != -1 && scen_no2 ==app.now_monster_group_tbl[ i + j ] ) {
						if ( mon_no2 < monster_group_tbl[ tbl_idx ][ 7 ] ) {
							// Looks for the id in mst_no_keep_tbl. Reaching 6 means it was not
							// found, so it is appended and the index moves on only for a new id.
							for ( ret = 0; ret < 6 ; ret++ ) {
								if ( app.mst_no_keep_tbl[ ret ] == app.now_monster_group_tbl[ i + j ] ) {
									break;
								}
							}
				
							if ( ret == 6 ) {
								app.mst_no_keep_tbl[ mon_no_keep_idx++ ] = app.now_monster_group_tbl[ i + j ];
							}
						
							mon_no2++;
							i++;
						}
					}
					else {
						for ( ret = 0; ret < 6 ; ret++ ) {
							if ( app.mst_no_keep_tbl[ ret ] == app.now_monster_group_tbl[ i + j ] ) {
								break;
							}
						}
			
						if ( ret == 6 ) {
							app.mst_no_keep_tbl[ mon_no_keep_idx++ ] = app.now_monster_group_tbl[ i + j ];
						}
			
						i++;
					}
				}
				// Every pass counts, rejected ones included. This bounds the loop for a row whose
				// columns are all -1 or all the capped id.
				mon_keep++;

				// After 201 passes, slot j gets KEY_DIR_16 and rolling stops. The slots already
				// filled keep their ids.
				if ( mon_keep > 200 ) {
					app.now_monster_group_tbl[ 0 + j ] = KEY_DIR_16;
					i++;
					break;
				}
			}
		}
		else {
			// Each entry of the row goes to the slot with the same index; monster_set reads only
			// the first six slots.
			int cnt = monster_group_tbl[ tbl_idx ].Length ;
			for(i = 0 ; i < cnt ; i++) {
				app.now_monster_group_tbl[ i + j ] = monster_group_tbl[ tbl_idx ][i] ;
			}
		}
	}

	/// <summary>
	/// Loads a single monster's full record into app.monster_dat_tbl_uni. It uses the same layout
	/// that monster_set builds for each enemy row: columns 0-5 come from monster_dat_tbl2, and
	/// columns from 6 up come from set1_022.
	/// </summary>
	private void shoukan_mon_set(GameLib app , int mon_no)
	{
		string fname ;
		int  i, j;
		int	 pos ;
		
		fname = String.Format("set1_{0:D3}" , 22);
		pos = file_read( fname , app.any_buff, 0, 524288);

		int val2, val3 ;
		// The file header is two LE16 values. The first is the monster count, which is not used
		// here. The second is the number of LE32 values per monster, and it sets the record
		// stride.
		val2 = ((app.any_buff[1]&0xff) << 8) | (app.any_buff[0]&0xff) ;
		val3 = ((app.any_buff[3]&0xff) << 8) | (app.any_buff[2]&0xff) ;
		
		i = mon_no;
		for ( j = 0 ; j <= 5 ; j++ ) {
			app.monster_dat_tbl_uni[ j ] = monster_dat_tbl2[ i ][ j ];
		}
						
		for ( j = 0 ; j < val3 ; j++ ) {
			// Record offset: a 4-byte header, then val3 four-byte values per monster. Monster 31,
			// value 2, with val3 16 gives 4 + (31*16 + 2)*4 = 1996.
			pos = 4 + ((i * val3) + j) * 4 ;
				
			// Little-endian: the byte at pos is lowest. Masking with 0xff keeps each byte to 0-255
			// before shifting. The top byte lands in the sign bit, so FF FF FF FF reads back as
			// -1, the "none" value the steal code tests for.
			app.monster_dat_tbl_uni[ 6 + j ] 
			= ((app.any_buff[ pos + 3]&0xff) << 24) 
			| ((app.any_buff[ pos + 2]&0xff) << 16) 
			| ((app.any_buff[ pos + 1]&0xff) << 8) 
			| (app.any_buff[ pos ]&0xff) ;
		}
	}
	
	/// <summary>
	/// Reads set1_022 once. Each slot with a non-negative id becomes the next row of
	/// app.monster_dat_tbl, so the rows are packed: slots {30, -1, 31} fill rows 0 and 1. Row k is
	/// the k-th enemy, and other code reaches it as idx - btl_ply_max.
	/// </summary>
	private void monster_set( GameLib app , int tbl_idx)
	{
		int		i, dat_max, j, pos, val2, val3 ;
		int	 mon_lv ;
		string fname ;
		
		fname = String.Format("set1_{0:D3}" , 22);
		// Reads up to 524288 bytes into app.any_buff. The byte count returned is not kept, because
		// pos is reused for offsets.
		pos = file_read( fname , app.any_buff, 0, 524288);
		val2 = ((app.any_buff[1]&0xff) << 8) | (app.any_buff[0]&0xff) ;
		val3 = ((app.any_buff[3]&0xff) << 8) | (app.any_buff[2]&0xff) ;
		
		dat_max = 0 ;
		
		for( i = 0 ; i < 6 ;i++) {
			int id = app.now_monster_group_tbl[i];
			if ( id >= 0 ) {
				for ( j = 0 ; j <= 5 ; j++ ) {
					app.monster_dat_tbl[ dat_max ][ j ] = monster_dat_tbl2[ id ][ j ];
				}
				// Column 3, the monster's level, is also kept in btl_emy_lv. skill_steal_set
				// passes it to btl_wep_get.
				app.btl_emy_lv[dat_max] = monster_dat_tbl2[id][3];
				
				for ( j = 0 ; j < val3 ; j++ ) {
					pos = 4 + (id * val3 + j) * 4 ;
					
					app.monster_dat_tbl[ dat_max ][ 6 + j ] 
						= ((app.any_buff[ pos + 3]&0xff) << 24) 
							| ((app.any_buff[ pos + 2]&0xff) << 16) 
								| ((app.any_buff[ pos + 1]&0xff) << 8) 
									| (app.any_buff[ pos ]&0xff) ;
				}

				dat_max++;
			}
		}
	}

	private void btl_msg_set( GameLib app , int sp_idx , int time)
	{
		string []sp_msg_tbl = new string[]{"" } ;
		btl_msg_log_set(app, "", sp_msg_tbl[ sp_idx ], time);
	}

	/// <summary>
	/// The battle log has two lines, each with its own time in frames. This sets line 1 to str
	/// followed by str2 (a name and what it did, or one text and ""). A time of -1 keeps the line
	/// until btl_msg_log_clear.
	/// </summary>
	private void btl_msg_log_set( GameLib app , string str , string str2 , int time )
	{
		// Name and text are joined with no separator, so str2 must carry any spacing it needs.
		app.btl_msg_log_str = str + str2;
		app.btl_msg_log_time = time;
	}

	/// <summary>
	/// Sets line 2, which is shown below line 1 and keeps its own time.
	/// </summary>
	private void btl_msg_log_set2( GameLib app , string str , int time )
	{
		app.btl_msg_log_str2 = str;
		app.btl_msg_log_time2 = time;
	}

	/// <summary>
	/// Setting both times to 0 hides both lines in btl_msg_log_draw and stops btl_msg_log_ctrl from
	/// counting.
	/// </summary>
	private void btl_msg_log_clear( GameLib app )
	{
		app.btl_msg_log_str = "";
		app.btl_msg_log_str2 = "";
		app.btl_msg_log_time = 0;
		app.btl_msg_log_time2 = 0;
	}

	/// <summary>
	/// Draws the shown lines at the top of the screen, one KEY_DIR_14 row each, on the same
	/// half-dark band as skill_target_name_draw. A line whose time is 0 takes no row, so line 2
	/// moves up once line 1 is gone. The caller sets the font.
	/// </summary>
	private void btl_msg_log_draw( GameLib app )
	{
		int		i;
		// Starting at -screen_ofy makes the rows move with the screen offset.
		int		y = 0 - screen_ofy;
		int[]	time = { app.btl_msg_log_time , app.btl_msg_log_time2 };
		string[]	str = { app.btl_msg_log_str , app.btl_msg_log_str2 };
		// req_col2 is read once and written back after each band. Text colour is then set from the
		// same value the method started with, whatever the fill calls left behind.
		UnityEngine.Color	req = this.req_col2;

		for( i = 0 ; i < 2 ; i++ ){
			if( time[ i ] == 0 ){
				continue;
			}
			setColor( 0 );
			// A solid 400-wide half-dark block runs from x 280 to 680. Two 140-wide gradations
			// flank it, starting at x 140 and 680, with their two middle values in mirror order.
			// The whole band spans x 140 to 820, centred on 480, where the text is drawn.
			fillRect_half( 280 , y , 400 , KEY_DIR_14 , 70 );
			fillRectGradationRGB( 140 , y , 140 , KEY_DIR_14 , 0 , 0 , 0 , 70 , 1 );
			fillRectGradationRGB( 680 , y , 140 , KEY_DIR_14 , 0 , 0 , 70 , 0 , 1 );
			this.req_col2 = req;
			__setColor( app , 0xFFFFFF );
			drawString_sub( app , str[ i ] , 480 , y + 2 , 1 );
			y += KEY_DIR_14;
		}
	}

	/// <summary>
	/// Counts each line's time down by one a frame; the line goes at 0. A negative time is not
	/// counted, so such a line stays until btl_data_ini clears the log at the next turn.
	/// </summary>
	private void btl_msg_log_ctrl( GameLib app )
	{
		if( app.btl_msg_log_time > 0 ){
			app.btl_msg_log_time--;
		}
		if( app.btl_msg_log_time2 > 0 ){
			app.btl_msg_log_time2--;
		}
	}

	/// <summary>
	/// Returns 1 only when target idx has bit 0x2000 in btl_chr_flg and btl_com_dat is 2. It
	/// returns 0 at once when btl_com_dat is 2 and skill column 8 is KEY_DIR_27 or 135, and also
	/// whenever skillIdxSta is between 0 and 79, whatever btl_com_dat is.
	/// </summary>
	private int	reflect_chk( GameLib app , int idx )
	{
		int		ret=0 ;
		if( (  app.btl_com_dat == 2 && (( skill_data_tbl[ app.skillIdxSta ][ 8 ]==KEY_DIR_27 )||( skill_data_tbl[ app.skillIdxSta ][ 8 ]==135 )) ) || ( app.skillIdxSta >= 0 && app.skillIdxSta < 80 ) ) {
			return ret;
		}
		if ( ( app.btl_chr_flg[ idx ] & 0x00002000 ) != 0 ) {
			ret = 1;
			if (  app.btl_com_dat != 2 ) {
				ret = 0;
			}
		}
		return ret;
		
	}
	/// <summary>
	/// Requests the 3D draw of enemy idx, then runs its animation unless the test below holds it
	/// still. trans_mode is left at 0 on the way out.
	/// </summary>
	private void emy_draw_ptn_sub( GameLib app , int idx , int ptn , int ptn2 , int x , int y  , int flg , int kage_flg )
	{
		int i, ret, flg2 ,y_org, rate;
		int cnt = 1;
		
		cnt += app.emy_draw_add_cnt;
		
		flg2 = flg;
		
		rate = emy_draw_rate_get( app , idx );
	
		y_org = y;
		int ptn2_org=ptn2 ;
		
		flg = flg2;

		if ( flg == 0 ) {
			if(( app.btl_chr_flg2[ idx ] & SYS_KEY_BUTTON_MOVE_END ) != 0) {
				flg = 1;
			}
		}
		
		// Enemy models start at object 8. With btl_ply_max 4, idx 5 uses object 9 and
		// monster_dat_tbl row 1.
		g3d_req( GSYS.cobj_data_obj[ 8 + idx - app.btl_ply_max ] );
			
		// Animation is skipped only when all three hold: the KEY_DIR_7 column has the
		// SYS_KEY_BUTTON_ON bit, the enemy number is 999 or above, and takara_op_end is false.
		if ( ( ( app.monster_dat_tbl[ idx-app.btl_ply_max ][ KEY_DIR_7 ] & SYS_KEY_BUTTON_ON ) == 0 ) || app.btl_emy_no[ idx-app.btl_ply_max ] < 999 || app.takara_op_end ) {
			btl_emy_ani_ctrl( app , idx-app.btl_ply_max , -1);
		}

		flg = flg2;
		app.trans_mode = 0;
	}
	
	/// <summary>
	/// Returns 100 for every enemy.
	/// </summary>
	private int emy_draw_rate_get( GameLib app , int idx )
	{
		int		ret = 100;

		return ret;
	}
	
	private string emy_name_get( GameLib app , int idx )
	{
		return emy_name_get_sub( app , idx , 1 );
	}
	
	/// <summary>
	/// Returns "" for a player idx. Mode 2 leaves out the level and size prefixes, and mode 3
	/// leaves out the base name. With btl_esc_flg set, the prefixes are a level once scr_hensu[299]
	/// is at least 34, then one of two size words, then a metal word. Example in English: a table
	/// entry of 10 and scr_hensu[89] of 2 with bits 0x00400000 and 0x08000000 give "Lv. 13
	/// DecaMetal" followed by the name.
	/// </summary>
	private string emy_name_get_sub( GameLib app , int idx , int mode )
	{
		string		name = "" ;

		if ( idx >= app.btl_ply_max ) {
			if ( app.btl_esc_flg && mode != 2) {
				if ( japan ) {
					if ( app.scr_hensu[ 299 ] >= 34 ) {
						name = "ＬＶ" + (est_fast_lv_tbl[ app.scr_hensu[ 97 ] ] + app.scr_hensu [ 89 ] + 1);
					}
				
					// Bit 0x00400000 wins over 0x01000000 because of the else. Bit 0x08000000 is
					// checked on its own and can follow either.
					if ( ( app.btl_chr_flg2[ idx ] & 0x00400000 ) != 0) {
						name += "デカ";
					}
					else if ( ( app.btl_chr_flg2[ idx ] & 0x01000000 ) != 0) {
						name += "ミニ";
					}
					if ( ( app.btl_chr_flg2[ idx ] & 0x08000000 ) != 0) {
						name += "メタル";
					}
				}
				else {
					if ( app.scr_hensu[ 299 ] >= 34 ) {
						name = "Lv. " + (est_fast_lv_tbl[ app.scr_hensu[ 97 ] ] + app.scr_hensu [ 89 ] + 1) + " ";
					}
				
					if ( ( app.btl_chr_flg2[ idx ] & 0x00400000 ) != 0) {
						name += "Deca";
					}
					else if ( ( app.btl_chr_flg2[ idx ] & 0x01000000) != 0) {
						name += "Mini";
					}
					if ( ( app.btl_chr_flg2[ idx ] & 0x08000000 ) != 0) {
						name += "Metal";
					}
				}
			}
			if ( mode != 3 ) {
				// Enemy numbers 999 to 1004 take hako_name_tbl entries 0 to 5 until takara_op_end
				// is set; after that they use btl_mon_name like any other enemy.
				if ( app.btl_emy_no[ idx-app.btl_ply_max ] >= 999 && app.btl_emy_no[ idx-app.btl_ply_max ] < 1005 && ( ! app.takara_op_end ) ) {
					name += hako_name_tbl[ app.btl_emy_no[ idx-app.btl_ply_max ] - 999 ];
				}
				else {
					name += app.btl_mon_name[ idx-app.btl_ply_max ]; 
				}
			}
		}
		return name;
	}
	
	/// <summary>
	/// Returns 100 when character idx has equipment 267 and no combo is running (bcombo_ply_flg
	/// false and bcombo_num_idx 0); otherwise it returns 0.
	/// </summary>
	private int	datk_rand_get( GameLib app , int idx )
	{
		int	ret = 0 ;
		if( chr_soubi_chk( app , idx, 267 ) != 0 && ! app.bcombo_ply_flg && app.bcombo_num_idx == 0) {
			ret = 100 ;
		}
		return ret ;
	}

	/// <summary>
	/// Returns 1 when the acting character, btl_act_que_tbl[0], may target tag with a normal
	/// attack. A player target qualifies when it has none of the bits 0x010a0000. Any target
	/// qualifies when any of these holds: btl_chr_pos is 0, equipment gives range result 1 or 2,
	/// the monster's size type is 2, or the weapon's item type is 1 or 2. Otherwise the area rules
	/// below decide.
	/// </summary>
	private int btl_atk_chk( GameLib app , int tag , int wep_grp)
	{
		int		ret = 0;
		int soubiChkRet = atk_hani_chg_soubi_chk( app , app.btl_act_que_tbl[ 0 ] , -1);

		int wepNo = 0;
		

		// The equipment range result counts only for btl_com_dat 1.
		if( app.btl_com_dat != 1) {
			soubiChkRet = 0;
		}
		
		// The weapon is looked up from the actor's scr_hensu[269 + actor] in group wep_grp. The
		// wepNo >= 0 guard keeps -1 from indexing item_dat_tbl.
		wepNo = get_chr_wep_item_no(app, app.scr_hensu[ 269 + app.btl_act_que_tbl[0] ], wep_grp);

		if ( tag < app.btl_ply_max && ( app.btl_chr_flg[ tag ] & 0x010a0000 ) == 0 ) {
			ret = 1;
		}
		else if ( app.btl_chr_pos[ tag ] == 0 || soubiChkRet == 1 || soubiChkRet == 2 || ( tag >= app.btl_ply_max && app.monster_dat_tbl[ tag - app.btl_ply_max ][ 1 ] == 2 ) || (wepNo >= 0 && (item_dat_tbl[wepNo][1] == 1 || item_dat_tbl[wepNo][1] == 2))) {
			ret = 1;
		}
		else {
			// Areas below 7 give 0. An area of 7 or more needs area_chr_chk to return 0 for the
			// area 3 lower, and from area 10 also for the area 6 lower. Area 11 checks areas 8 and
			// 5; area 8 checks only area 5.
			if ( app.btl_chr_area[ tag ] >= 7 ) {
				if ( area_chr_chk( app , app.btl_chr_area[ tag ] - 3 ,0 ) == 0 ) {
					if ( app.btl_chr_area[ tag ] >= 10 ) {
						if ( area_chr_chk( app , app.btl_chr_area[ tag ] - 6 , 0 ) == 0 ) {
							ret = 1;
						}
					}
					else {
						ret = 1;
					}
				}
			}
		}
		
		return ret;
	}
	
	/// <summary>
	/// Returns get_item_cnt plus one when the count is above 0, and 0 otherwise; for example, 3
	/// items give 4 rows.
	/// </summary>
	private int get_item_draw_height( GameLib app )
	{
		int i, j;
		int ret = 0;
		
		for ( i = 0 ; i < app.get_item_cnt ; i++ ) {
			for ( j = i - 1 ; j >= 0 ; j-- ) {
			}
		
			// After the inner loop, j is -1 for every i, so each item adds one row.
			if ( j < 0 ) {
				ret++;
			}		
		}
		
		if ( app.get_item_cnt > 0 ){
			ret++;
		}
		return ret;
	}
	
	/// <summary>
	/// Makes one steal attempt on battle slot idx and writes the result text to
	/// steal_msg[steal_msg_idx]. The attempt succeeds 80 percent of the time, or always when the
	/// skill's KEY_DIR_SC_DN column is 99. steal_end_chk holds three flags per enemy, one for each
	/// item column KEY_DIR_2, KEY_DIR_3 and KEY_DIR_4, and a taken item sets its flag so it cannot
	/// be taken twice. If the chosen tier is already taken or -1, nothing is stolen; the code does
	/// not fall back to another tier. Skill column 8 equal to 204 switches every message to
	/// "dropped" wording.
	/// </summary>
	private void skill_steal_set( GameLib app , int idx )
	{
		int 	rnd, rate;
		int 	i , cnt;
		int 	flg;

		rate = 80;
		
		cnt  = 1;
		int	ndata = 95;
		flg = 0;
		
		if ( skill_data_tbl[ app.skillIdxSta ][ KEY_DIR_SC_DN ] == 99) {
			rate = 100;
		}
		
		for ( i = 0 ; i < cnt ; i++ ) {
			if ( idx >= app.btl_ply_max ) {
				// When the third item column is -1, its flag is set back to false, so the
				// all-taken test below never treats that flag as spent.
				if ( app.monster_dat_tbl[ idx - app.btl_ply_max ][ KEY_DIR_4 ] == -1) {
					app.steal_end_chk[ idx - app.btl_ply_max ] [ 2 ] = false;
				}
				// When all three flags are set, the attempt goes straight to the "no stealable
				// items" messages.
				if ( ! app.steal_end_chk[ idx - app.btl_ply_max ][ 0 ] || ! app.steal_end_chk[ idx - app.btl_ply_max ][ 1 ] || ! app.steal_end_chk[ idx - app.btl_ply_max ][ 2 ] ) {

					if ( skill_data_tbl[ app.skillIdxSta ][ KEY_DIR_SC_UP ] == 2 ) {
						ndata = 91 ;
					}
					if ( srnd( app  ) % 100 < rate ) {
						rnd = srnd( app ) % 100;
						// Reset to -1 before the tier is chosen, so the check after the tiers can
						// tell whether anything was taken.
						app.steal_item_no[ app.steal_msg_idx ] = -1;
						// Tier choice by KEY_DIR_SC_UP. With 0, tier 0 is always chosen. With 1, a
						// roll under 80 gives tier 0, under 95 tier 1, and the rest tier 2. With
						// 2, ndata is 91, so a roll under 91 gives tier 1 and the rest tier 2.
						// With 3, tier 1 is always chosen.
						if( ( rnd < 80 || skill_data_tbl[ app.skillIdxSta ][ KEY_DIR_SC_UP ] == 0 ) && skill_data_tbl[ app.skillIdxSta ][ KEY_DIR_SC_UP ] < 2 ) {
							if ( ! app.steal_end_chk[ idx - app.btl_ply_max ][ 0 ] && app.monster_dat_tbl[ idx - app.btl_ply_max ][ KEY_DIR_2 ] != -1 ) {
								app.steal_item_no[ app.steal_msg_idx ] = (short)app.monster_dat_tbl[ idx - app.btl_ply_max ][ KEY_DIR_2 ];
								app.steal_end_chk[ idx - app.btl_ply_max ][ 0 ] = true;
								flg = 0;
								// efe_pos_set runs only when an item is actually taken.
								efe_pos_set( app , idx , 0 );
							}
						}
						else if( rnd < ndata || skill_data_tbl[ app.skillIdxSta ][ KEY_DIR_SC_UP ] == 3 ) {
							if ( ! app.steal_end_chk[ idx - app.btl_ply_max ][ 1 ] && app.monster_dat_tbl[ idx - app.btl_ply_max ][ KEY_DIR_3 ] != -1 ) {
								app.steal_item_no[ app.steal_msg_idx ] = (short)app.monster_dat_tbl[ idx - app.btl_ply_max ][ KEY_DIR_3 ];
								app.steal_end_chk[ idx - app.btl_ply_max ][ 1 ] = true;
								flg = 1;
								efe_pos_set( app , idx , 0 );
							}
						}
						else {
							if ( ! app.steal_end_chk[ idx - app.btl_ply_max ][ 2 ] && app.monster_dat_tbl[ idx - app.btl_ply_max ][ KEY_DIR_4 ] != -1 ) {
								app.steal_item_no[ app.steal_msg_idx ] = (short)app.monster_dat_tbl[ idx - app.btl_ply_max ][ KEY_DIR_4 ];
								app.steal_end_chk[ idx - app.btl_ply_max ][ 2 ] = true;
								flg = 2;
								efe_pos_set( app , idx , 0 );
							}
					
						}
					
						if ( app.steal_item_no[ app.steal_msg_idx ] != -1 ) {
							// Item numbers 115 to 194 are weapons. btl_wep_get builds one from the
							// enemy's level and the tier in flg, and its result index supplies the
							// name in the message.
							if ( app.steal_item_no[ app.steal_msg_idx ] >= 115 && app.steal_item_no[ app.steal_msg_idx ] < 195 ) {
								// When the weapon bag is full, the weapon is only named and not
								// kept. Counter 1073 is raised only when a weapon is kept.
								if ( get_have_wep_num( app ) < get_now_wep_have_max( app ) ) {
									app.steal_wep_set_idx[ app.steal_msg_idx ] = (short)btl_wep_get( app, app.steal_item_no[ app.steal_msg_idx ] , app.btl_emy_lv[ idx - app.btl_ply_max ],flg);
									if ( japan ) {
										app.steal_msg[ app.steal_msg_idx ] = String.Format("{0}を盗んだ" , get_have_wep_name_code( app , app.steal_wep_set_idx[ app.steal_msg_idx ] ,0 ));
									}
									else {
										app.steal_msg[ app.steal_msg_idx ] = String.Format("{0} stolen." , get_have_wep_name_code( app , app.steal_wep_set_idx[ app.steal_msg_idx ] ,0 ));
									}
									Update_Counter( app , 1073 , 1 );
								}
								else {
									if ( japan ) {
										app.steal_msg[ app.steal_msg_idx ] = String.Format("{0}を盗んだが持ちきれない" , item_nam_tbl[ app.steal_item_no[ app.steal_msg_idx ] ]);
									}
									else {
										app.steal_msg[ app.steal_msg_idx ] = String.Format("{0} stolen, but not carriable." , e_item_nam_tbl[ app.steal_item_no[ app.steal_msg_idx ] ]);
									}
								}
							}
							else {
								// Other items are added only while fewer than 99 are held; at 99
								// the message says the item could not be carried.
								if ( get_have_item_num( app , app.steal_item_no[ app.steal_msg_idx ] , 0 ) < 99 ) {
									item_chk( app , app.steal_item_no[ app.steal_msg_idx ] , 1 );
								
									if ( japan ) {
										if ( skill_data_tbl[ app.skillIdxSta ][ 8 ] == 204 ) {
											app.steal_msg[ app.steal_msg_idx ] = String.Format("{0}を落とした" , item_nam_tbl[ app.steal_item_no[ app.steal_msg_idx ] ]);
										}else{
											app.steal_msg[ app.steal_msg_idx ] = String.Format("{0}を盗んだ" , item_nam_tbl[ app.steal_item_no[ app.steal_msg_idx ] ]);
										}
									}
									else {
										if ( skill_data_tbl[ app.skillIdxSta ][ 8 ] == 204 ) {
											app.steal_msg[ app.steal_msg_idx ] = String.Format("{0} dropped." , e_item_nam_tbl[ app.steal_item_no[ app.steal_msg_idx ] ]);
										}else{
											app.steal_msg[ app.steal_msg_idx ] = String.Format("{0} stolen." , e_item_nam_tbl[ app.steal_item_no[ app.steal_msg_idx ] ]);
										}
									}
								}
								else {
									if ( japan ) {
										if ( skill_data_tbl[ app.skillIdxSta ][ 8 ] == 204 ) {
											app.steal_msg[ app.steal_msg_idx ] = String.Format("{0}を落としたが持ちきれない" , item_nam_tbl[ app.steal_item_no[ app.steal_msg_idx ] ]);
										}else{
											app.steal_msg[ app.steal_msg_idx ] = String.Format("{0}を盗んだが持ちきれない" , item_nam_tbl[ app.steal_item_no[ app.steal_msg_idx ] ]);
										}
									}
									else {
										if ( skill_data_tbl[ app.skillIdxSta ][ 8 ] == 204 ) {
											app.steal_msg[ app.steal_msg_idx ] = String.Format("{0}: dropped, but not carriable." , e_item_nam_tbl[ app.steal_item_no[ app.steal_msg_idx ] ]);
										}else{
											app.steal_msg[ app.steal_msg_idx ] = String.Format("{0}: stolen, but not carriable." , e_item_nam_tbl[ app.steal_item_no[ app.steal_msg_idx ] ]);
										}
									}
								}
							}
						}
						else {
							// An empty result here means the chosen tier was spent or empty. The
							// message says the steal failed when any column still holds an item,
							// and "nothing to steal" when none do.
							if ( app.monster_dat_tbl[ idx - app.btl_ply_max ][ KEY_DIR_2 ] != -1 || app.monster_dat_tbl[ idx - app.btl_ply_max ][ KEY_DIR_3 ] != -1 || app.monster_dat_tbl[ idx - app.btl_ply_max ][ KEY_DIR_4 ] != -1 ) {
								if ( japan ) {
									if ( skill_data_tbl[ app.skillIdxSta ][ 8 ] == 204 ) {
										app.steal_msg[ app.steal_msg_idx ] = String.Format("{0}は落とさなかった" , emy_name_get( app , idx ));
									}
									else {
										app.steal_msg[ app.steal_msg_idx ] = String.Format("{0}から盗めなかった" , emy_name_get( app , idx ));
									}
								}
								else {
									if ( skill_data_tbl[ app.skillIdxSta ][ 8 ] == 204 ) {
										app.steal_msg[ app.steal_msg_idx ] = String.Format("{0}: nothing dropped." , emy_name_get( app , idx ));
									}
									else {
										app.steal_msg[ app.steal_msg_idx ] = String.Format("Couldn't steal from {0}." , emy_name_get( app , idx ));
									}
								}
							}
							else {
								if ( japan ) {
									if ( skill_data_tbl[ app.skillIdxSta ][ 8 ] == 204 ) {
										app.steal_msg[ app.steal_msg_idx ] = String.Format("{0}は落とす物がない" , emy_name_get( app , idx ));
									}
									else {
										app.steal_msg[ app.steal_msg_idx ] = String.Format("{0}は盗める物がない" , emy_name_get( app , idx ));
									}
								}
								else {
									if ( skill_data_tbl[ app.skillIdxSta ][ 8 ] == 204 ) {
										app.steal_msg[ app.steal_msg_idx ] = String.Format("{0}: no drop items." , emy_name_get( app , idx ));
									}
									else {
										app.steal_msg[ app.steal_msg_idx ] = String.Format("{0}: no stealable items." , emy_name_get( app , idx ));
									}
								}
							}
						}
					}
					else {
						// On a failed roll against an enemy whose three columns are all -1, all
						// three flags are set, so later attempts go straight to the "no stealable
						// items" branch.
						if ( app.monster_dat_tbl[ idx - app.btl_ply_max ][ KEY_DIR_2 ] == -1 && app.monster_dat_tbl[ idx - app.btl_ply_max ][ KEY_DIR_3 ] == -1 && app.monster_dat_tbl[ idx - app.btl_ply_max ][ KEY_DIR_4 ] == -1 ) {
							app.steal_end_chk[ idx - app.btl_ply_max ][ 0 ] = true;
							app.steal_end_chk[ idx - app.btl_ply_max ][ 1 ] = true;
							app.steal_end_chk[ idx - app.btl_ply_max ][ 2 ] = true;
							if ( japan ) {
								if ( skill_data_tbl[ app.skillIdxSta ][ 8 ] == 204 ) {
									app.steal_msg[ app.steal_msg_idx ] = String.Format("{0}は落とす物がない" , emy_name_get( app , idx ));
								}
								else {
									app.steal_msg[ app.steal_msg_idx ] = String.Format("{0}は盗める物がない" , emy_name_get( app , idx ));
								}
							}
							else {
								if ( skill_data_tbl[ app.skillIdxSta ][ 8 ] == 204 ) {
									app.steal_msg[ app.steal_msg_idx ] = String.Format("{0}: no drop items." , emy_name_get( app , idx ));
								}
								else {
									app.steal_msg[ app.steal_msg_idx ] = String.Format("{0}: no stealable items." , emy_name_get( app , idx ));
								}
							}
						}
						else {
							if ( japan ) {
								if ( skill_data_tbl[ app.skillIdxSta ][ 8 ] == 204 ) {
									app.steal_msg[ app.steal_msg_idx ] = String.Format("{0}は落とさなかった" , emy_name_get( app , idx ));
								}
								else {
									app.steal_msg[ app.steal_msg_idx ] = String.Format("{0}から盗めなかった" , emy_name_get( app , idx ));
								}
							}
							else {
								if ( skill_data_tbl[ app.skillIdxSta ][ 8 ] == 204 ) {
									app.steal_msg[ app.steal_msg_idx ] = String.Format("{0} not dropped." , emy_name_get( app , idx ));
								}
								else {
									app.steal_msg[ app.steal_msg_idx ] = String.Format("Couldn't steal from {0}." , emy_name_get( app , idx ));
								}
							}
						}
					}
				}
				else {
					if ( japan ) {
						if ( skill_data_tbl[ app.skillIdxSta ][ 8 ] == 204 ) {
							app.steal_msg[ app.steal_msg_idx ] = String.Format("{0}は落とす物がない" , emy_name_get( app , idx ));
						}
						else {
							app.steal_msg[ app.steal_msg_idx ] = String.Format("{0}は盗める物がない" , emy_name_get( app , idx ));
						}
					}
					else {
						if ( skill_data_tbl[ app.skillIdxSta ][ 8 ] == 204 ) {
							app.steal_msg[ app.steal_msg_idx ] = String.Format("{0}: no drop items." , emy_name_get( app , idx ));
						}
						else {
							app.steal_msg[ app.steal_msg_idx ] = String.Format("{0}: no stealable items." , emy_name_get( app , idx ));
						}
					}
				}
			}
			else {
				// A player-side target gets a fixed rebuke and nothing is taken.
				if ( japan ) {
					app.steal_msg[ app.steal_msg_idx ] = "仲間から盗むなんてとんでもない！";
				}
				else {
					app.steal_msg[ app.steal_msg_idx ] = "What are you thinking, trying to steal from allies!";
				}
			}
			// steal_msg_idx advances once per call, whatever the outcome, so each call uses its
			// own entry in steal_msg and steal_item_no.
			app.steal_msg_idx ++ ;
		}
	}

	
	/// <summary>
	/// Clears the hit and critical flags for all 12 battle slots; nor_atk_tag_set fills in the hit
	/// flags for each target.
	/// </summary>
	private void nor_atk_flg_reset( GameLib app )
	{
		int i ;
		
		for ( i = 0 ; i < 12 ; i++ ) {
			app.nor_atk_hit_flg[ i ] = false;	
			app.nor_atk_cri_flg[ i ] = false;	
		}
	}
	
	/// <summary>
	/// Starts the normal-attack animation for idx. A player uses animation 13 plus the weapon's
	/// item type, or 17 with no weapon. An enemy uses emy_anime_name_tbl entry 2. Speed is 2, and 4
	/// in auto battle.
	/// </summary>
	private void nor_atk_act_set( GameLib app , int idx , int wait)
	{
		int     i , item_no;
		int		ani_no = 13;
		UnityEngine.AnimationState astate ;
		float	speed = 2;
		
		if( idx < app.btl_ply_max ) {
			item_no = get_chr_wep_item_no( app , app.scr_hensu[ 269 + idx ] , app.use_wep_idx );
			if ( item_no != -1 ) {
				ani_no = 13 + item_dat_tbl[ item_no ][ 1 ];
			}
			else {
				ani_no = 17;
			}
				
			if ( (UnityEngine.Object)GSYS.cobj_data_obj[ 0 + app.scr_hensu[ 269 + idx ] ] != (UnityEngine.Object)null ) {
				astate = GSYS.cobj_data_obj[ 0 + app.scr_hensu[ 269 + idx ] ].animation[ anime_name_tbl[ ani_no ] ];
				astate.speed = 2;
	
				// In auto battle with a loaded model, wait is divided by 4, so 20 becomes 5 and 6
				// becomes 1. Without a model it is divided by 2, so 20 becomes 10.
				if( app.btl_auto_flg ) {
					astate.speed = 4;
					speed = 4;
					wait /= 4;
				}
			}
			else {
				if( app.btl_auto_flg ) {
					speed = 4;
					wait /= 2;
				}
			}
			
			// speed stays 2 only outside auto battle. Only then does an attack with no
			// range-changing equipment get the 0.1 blend and flag 1. wait 0 starts the animation
			// at once, and any other wait goes through btl_animation_req2.
			if( speed == 2 ) {
				if( atk_hani_chg_soubi_chk( app , idx, -1) == 0 )  {
					if( wait == 0 ) {
						btl_animation_req( app.scr_hensu[ 269 + idx ] , ani_no , 0.1f , 1 );
					}
					else {
						btl_animation_req2( app , app.scr_hensu[ 269 + idx ] , ani_no , 0.1f , 1 , wait);
					}
				}
				else {
					if( wait == 0 ) {
						btl_animation_req( app.scr_hensu[ 269 + idx ] , ani_no , 0.0f , 0 );
					}
					else {
						btl_animation_req2( app , app.scr_hensu[ 269 + idx ] , ani_no , 0.0f , 0 , wait );
					}
				}
			}
			else {
				if( wait == 0 ) {
					btl_animation_req( app.scr_hensu[ 269 + idx ] , ani_no , 0.0f , 0 );
				}
				else {
					btl_animation_req2( app , app.scr_hensu[ 269 + idx ] , ani_no , 0.0f , 0 , wait );
				}
			} 				
		}
		else
		{
			if ( (UnityEngine.Object)GSYS.cobj_data_obj[ 8 + idx - app.btl_ply_max ] != (UnityEngine.Object)null ) {
				astate = GSYS.cobj_data_obj[ 8 + idx - app.btl_ply_max ].animation[ emy_anime_name_tbl[ 2 ] ];
				astate.speed = 2;
				
				// For an enemy with a model, btlaniTime is 4 and atk_btl_wait is 5, or 2 and 0 in
				// auto battle. Without a model outside auto battle, atk_btl_wait keeps its
				// previous value.
				app.btlaniTime = 4;
				app.atk_btl_wait = 5;
				
				if( app.btl_auto_flg ) {
					app.atk_btl_wait = 0;
					app.btlaniTime = 2;
					astate.speed = 4;
					speed = 4;
					wait /= 4;
				}
			}
			else {
				app.btlaniTime = 4;
				if( app.btl_auto_flg ) {
					app.atk_btl_wait = 0;
					app.btlaniTime = 2;
					speed = 4;
					wait /= 4;
				}
			}
			
			if( speed == 2 ) {
				btl_emy_animation_req( idx - app.btl_ply_max , 2 , 0.1f , 1 );
			}
			else {
				btl_emy_animation_req( idx - app.btl_ply_max , 2 , 0.0f , 0 );
			}
		} // 相手キャラ ---------------------------//
	}	

	/// <summary>
	/// Clears the targets, then picks a target range from equipment: the first nonzero result of
	/// modes 1, 0 and 2 gives 12, 7 or 10, and none gives 0. skl_target_set fills btl_tag_set_tbl.
	/// Each filled entry gets a hit check, its hit flag and an effect. The animation starts with no
	/// wait, and tag_idx is returned unchanged.
	/// </summary>
	private int	nor_atk_tag_set( GameLib app , int act_chr_idx , int tag_idx )
	{
		int 		i;
		int		org_tag_idx = tag_idx;
	
		btl_target_reset( app );

		int tag_r = 0;
		
		if( atk_hani_chg_soubi_chk( app , app.btl_act_que_tbl[ 0 ] , 1) != 0 ) {
			tag_r = 12;
		}
		else if( atk_hani_chg_soubi_chk( app , app.btl_act_que_tbl[ 0 ] , 0) != 0 ) {
			tag_r = 7;
		}
		else if( atk_hani_chg_soubi_chk( app , app.btl_act_que_tbl[ 0 ] , 2) != 0 ) {
			tag_r = 10;
		}
		
		skl_target_set( app , tag_idx ,tag_r) ;
	
		for ( i = 0 ; i < app.tag_set_idx_max ; i++ ) {
			if ( app.btl_tag_set_tbl[ i ] != -1 ) {
				atk_hit_chk( app , act_chr_idx , app.btl_tag_set_tbl[ i ] , 0 );
				app.nor_atk_hit_flg[ app.btl_tag_set_tbl[ i ] ] = app.attack_hit_flg;
				app.battle_efe_idx = (short) btl_nor_atk_efe_set(app , act_chr_idx ,app.btl_tag_set_tbl[ i ] + 1 , 0) ;
				if ( srnd( app ) % 100 < 33 ) {
				}
			}
		}
	
		nor_atk_act_set( app , act_chr_idx , 0);

		// The move to the target is queued only when all of these hold: the first target is an
		// enemy, the actor lacks bit 0x8000 in btl_chr_flg3, auto battle is off, there is no
		// range-changing equipment, both models exist, and the weapon's item type is not 1 or 2.
		if ( app.btl_tag_set_tbl[ 0 ] >= app.btl_ply_max ) {
			if( ( app.btl_chr_flg3[ app.btl_act_que_tbl[ 0 ] ] & 0x8000 ) == 0 ) {
				if( ! app.btl_auto_flg ) {

					if( atk_hani_chg_soubi_chk( app , app.btl_act_que_tbl[ 0 ] , -1) == 0 ) {
						
						UnityEngine.Vector3 	team_pos , org_team_pos;
						UnityEngine.Quaternion org_team_rot;
						
						int scr = app.scr_hensu[ 269 + app.btl_act_que_tbl[ 0 ] ];
						
						if( (UnityEngine.Object)GSYS.cobj_data_obj[ 0 + scr ] != (UnityEngine.Object)null &&
							(UnityEngine.Object)GSYS.cobj_data_obj[ 8 + app.btl_tag_set_tbl[ 0 ] - app.btl_ply_max ] != (UnityEngine.Object)null ) {
								
							int soubiChkRet = get_chr_wep_item_no(app, scr, app.use_wep_idx);
							if( soubiChkRet == -1 || (item_dat_tbl[soubiChkRet][1] != 1 && item_dat_tbl[soubiChkRet][1] != 2) ) {
								org_team_rot = GSYS.cobj_data_obj[ 0 + scr ].transform.rotation;
								team_pos = GSYS.cobj_data_obj[ 8 + app.btl_tag_set_tbl[ 0 ] - app.btl_ply_max ].transform.position;
								org_team_pos = GSYS.cobj_data_obj[ 0 + scr ].transform.position;
									
								// Both y values are zeroed so the character moves along the ground
								// plane.
								team_pos.y = org_team_pos.y = 0;
									
								// The actor faces 180 degrees around Y for the dash. The rotation
								// request below turns it back to org_team_rot.
								GSYS.cobj_data_obj[ 0 + scr ].transform.rotation = UnityEngine.Quaternion.Euler( new UnityEngine.Vector3( 0 , 180 , 0 ) );
									
								// The actor stops in front of the target by a third of their
								// summed depths; depths 1.2 and 1.8 add 1.0 to z. A size-type-2
								// target with bit 0x00400000 moves the stop 1.5 closer still.
								team_pos.z += ( app.btl_chr_obj_size[ app.btl_act_que_tbl[ 0 ] ].z + app.btl_chr_obj_size[ app.btl_tag_set_tbl[ 0 ] ].z ) / 3.0f;
								if( app.monster_dat_tbl[ app.btl_tag_set_tbl[ 0 ] - app.btl_ply_max ][ 1 ] == 2 && ( app.btl_chr_flg2[ app.btl_tag_set_tbl[ 0 ] ] & 0x00400000 ) != 0) {
									team_pos.z -= 1.5f;
								}
								// The move out waits atk_btl_wait. The move back and the turn back
								// use 12 and atk_ret_wait for this character plus 4, which is 24
								// with the default 20.
								btl_chr_trans_req_set( app , app.btl_act_que_tbl[ 0 ] , team_pos , field_of_view , app.atk_btl_wait , 4 );
								btl_chr_trans_req_set( app , app.btl_act_que_tbl[ 0 ] , org_team_pos , field_of_view , 12 , atk_ret_wait[ scr ] + 4  );
								btl_chr_rotate_req_set2( app , app.btl_act_que_tbl[ 0 ] , org_team_rot , 12 , atk_ret_wait[ scr ] + 4 );
							}
						}
					}
				}
			}
		}
		return tag_idx ;
	}
	
	/// <summary>
	/// Chooses the target range and calls skl_target_set exactly as nor_atk_tag_set does, but adds
	/// no hit checks, effects, animation or movement.
	/// </summary>
	private void fever_atk_tag_set( GameLib app , int act_chr_idx , int tag_idx )
	{
		int 		i;
		int		org_tag_idx = tag_idx;
	
		btl_target_reset( app );
		
		int tag_r = 0;

		int soubiChkRet = atk_hani_chg_soubi_chk( app , app.btl_act_que_tbl[ 0 ] , 1);
		if( soubiChkRet != 0) {
			tag_r = 12;
		}
		else if( atk_hani_chg_soubi_chk( app , app.btl_act_que_tbl[ 0 ] , 0) != 0 ) {
			tag_r = 7;
		}
		else if( atk_hani_chg_soubi_chk( app , app.btl_act_que_tbl[ 0 ] , 2) != 0 ) {
			tag_r = 10;
		}
		skl_target_set( app , tag_idx ,tag_r) ;
	}

	/// <summary>
	/// Zeros the reaction delay of all 12 slots. tag_req_wait_set then fills in the delays for the
	/// current targets.
	/// </summary>
	private void tag_req_wait_reset( GameLib app )
	{
		int 		i;
	
		for ( i = 0 ; i < 12 ; i++ ) {
			app.btl_req_wait_time[ i ] = 0;
		}
	}
	
	/// <summary>
	/// Staggers the reaction delays of the current targets. It runs only when auto battle is off,
	/// no auto-battle change is pending and sys_save[KEY_DIR_8] is 1; otherwise earlier values
	/// stay. Areas are walked in order, areas 4 to 9 for an enemy tag and areas 0 to btl_ply_max -
	/// 1 otherwise. Each target found gets 0, then 6, then 12 and so on; targets in areas 4, 6 and
	/// 7 get 0, 6 and 12.
	/// </summary>
	private void tag_req_wait_set( GameLib app , int tag )
	{
		int 		i , j , from , to , ret;
		int		wait = 0;
	
		if ( ! app.btl_auto_flg_chg_chk_flg && app.sys_save[ KEY_DIR_8 ] == 1 && !app.btl_auto_flg ) {
			for ( i = 0 ; i < 12 ; i++ ) {
				app.btl_req_wait_time_chk[ i ] = false;
			}
		
			from = 0;
			to	 = 0 + app.btl_ply_max;
		
			if ( tag >= app.btl_ply_max ) {
				from = 4;
				to   = 4 + 6;
			}
			for ( j = from ; j < to ; j++ ) {
				ret = area_emy_idx_get( app , j );
				if ( ret != -1 ) {
					for ( i = 0 ; i < app.tag_set_idx_max ; i++ ) {
						// The chk flag stops a slot met again from taking a second delay.
						if ( app.btl_tag_set_tbl[ i ] == ret && !app.btl_req_wait_time_chk[ ret ] ) {
							app.btl_req_wait_time[ ret ] = (sbyte)wait;
							app.btl_req_wait_time_chk[ ret ] = true;
							wait += 6;
							break;
						}
					}
				}
			}
		}
	}
}
