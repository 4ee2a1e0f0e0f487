/*
 * Keeps lifetime play counters in app.scr_hensu, turns them into trophy tiers in app.scr_flg and
 * reports tier rises as analytics events and achievements. It also stores and decodes hero names,
 * expands name tokens in text, builds per-character skill lists, draws the mini-map and counts
 * status bits and equipment. Update_Counter adds to a counter, stores it or raises a running
 * maximum, caps it, and then calls trophy_data_chk. For each counter that method resets the shared
 * trppy_data_ana_ach_* fields, remembers the tier flag, applies thresholds and runs the exec step,
 * which compares the flag with what was remembered; init, req and exec must run in that order.
 * mini_map_draw works out the scroll window each frame and hands it to mini_map_write, which draws
 * the map image at 3 pixels per cell and overlays markers through mini_map_parts_set.
 */
using System;

using System.Text;



using System.Runtime;

using System.Security.Cryptography;

using UnityEngine;

public partial class gameSystem
{
    /// <summary>
    /// Flag index in app.scr_flg holding the tier for the counter being checked; set by
    /// tropy_data_analytics_achivement_req.
    /// </summary>
    public int trppy_data_ana_ach_fidx;
    /// <summary>
    /// Low byte of that tier flag as it was before the thresholds ran, or -1 after init; the exec
    /// steps act only when the current byte differs from it.
    /// </summary>
    public int trppy_data_ana_ach_fmem;
    /// <summary>
    /// Counter index being checked, or -1 when no case matched, in which case both exec steps do
    /// nothing.
    /// </summary>
    public int trppy_data_ana_ach_hidx;
    // Name characters by code: 0-25, 26-51 and 52-66 take one slot; 67-147 (hiragana) and 148-228
    // (katakana) take two.
    public string[] name_str_tbl = System.Array.ConvertAll(("ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789!?.-&"
        + "ぁあぃいぅうぇえぉおかがきぎくぐけげこごさざしじすずせぜそぞただちぢっつづてでとどなにぬねのはばぱひびぴふぶぷへべぺほぼぽまみむめもゃやゅゆょよらりるれろゎわをん"
        + "ァアィイゥウェエォオカガキギクグケゲコゴサザシジスズセゼソゾタダチヂッツヅテデトドナニヌネノハバパヒビピフブプヘベペホボポマミムメモャヤュユョヨラリルレロヮワヲン").ToCharArray(), c => c.ToString());
    /// <summary>
    /// Updates the lifetime counter named by idx and then passes idx to trophy_data_chk, so its
    /// tier flag and achievements follow the new value. Depending on the counter, data is added,
    /// stored as given, or kept only if it beats the stored maximum, and every result is capped.
    /// </summary>
    private void Update_Counter( GameLib app, int idx, int data) {
        switch(idx) {
        case 1097: // kill count
            // Totals are read and written through sint_add, sint_get and sint_set rather than a
            // single array element; after adding, anything at or above 99999999 is pinned to
            // 99999999. The same pattern repeats for each accumulated counter below.
            sint_add( app, app.scr_hensu, 1097, data );
            if( sint_get( app, app.scr_hensu, 1097 ) >= 99999999 ) {
                sint_set( app, app.scr_hensu, 1097, 99999999 );
            }
            trophy_data_chk( app, idx );
            break;
        case 1099: // dead count
            sint_add( app, app.scr_hensu, 1099, data );
            if( sint_get( app, app.scr_hensu, 1099 ) >= 99999999 ) {
                sint_set( app, app.scr_hensu, 1099, 99999999 );
            }
            trophy_data_chk( app, idx );
            break;         
        case 1073: // miss count
            sint_add( app, app.scr_hensu, 1073, data );
            if( sint_get( app, app.scr_hensu, 1073 ) >= 99999999 ) {
                sint_set( app, app.scr_hensu, 1073, 99999999 );
            }
            trophy_data_chk( app, idx );
            break;
        case 1101: // item get count
            sint_add( app, app.scr_hensu, 1101, data );
            if( sint_get( app, app.scr_hensu, 1101 ) >= 99999999 ) {
                sint_set( app, app.scr_hensu, 1101, 99999999 );
            }
            trophy_data_chk( app, idx );
            break;        
        case 1075: // used item count
            sint_add( app, app.scr_hensu, 1075, data );
            if( sint_get( app, app.scr_hensu, 1075 ) >= 99999999 ) {
                sint_set( app, app.scr_hensu, 1075, 99999999 );
            }
            trophy_data_chk( app, idx );
            break;
        case 1003: // cha level
            // The level is stored as given instead of added, then capped like the totals.
            sint_set( app, app.scr_hensu, 1003, data );
            if( sint_get( app, app.scr_hensu, 1003 ) >= 99999999 ) {
                sint_set( app, app.scr_hensu, 1003, 99999999 );
            }
            trophy_data_chk( app, idx );
            break;
        case 1007: // score
            sint_add( app, app.scr_hensu, 1007, data ); 
            if( sint_get( app, app.scr_hensu, 1007 ) >= 99999999 ) {
                sint_set( app, app.scr_hensu, 1007, 99999999 );
            }
            trophy_data_chk( app, idx );
            break;
        case 1012: // combono
            // Keeps a running maximum in a single short slot: the value is stored only if larger,
            // then capped at 9999, so data 12000 against a stored 500 leaves 9999.
            if( data > app.scr_hensu[1012] ) {
                app.scr_hensu[1012] = (short)data;
                if( app.scr_hensu[1012] >= 9999 ) {
                    app.scr_hensu[1012] = 9999;
                }
            }
            trophy_data_chk( app, idx );
            break;        
        case 1009: // mile
            if( data > app.scr_hensu[1009] ) {
                app.scr_hensu[1009] = (short)data;
                if( app.scr_hensu[1009] >= 9999 ) {
                    app.scr_hensu[1009] = 9999;
                }
            }
            trophy_data_chk( app, idx );
            break;
        case 1085: // boss kill count
            sint_add( app, app.scr_hensu, 1085, data );
            if( sint_get( app, app.scr_hensu, 1085 ) >= 99999999 ) {
                sint_set( app, app.scr_hensu, 1085, 99999999 );
            }
            trophy_data_chk( app, idx );
            break;
        case 1103: // party gold
            // Caps data at 999999 before comparing, so the stored value is the highest capped
            // value seen; data 1200000 is stored as 999999 if that beats the current record.
            if( data > 999999 ) {
                data = 999999;
            }
            if( data > sint_get( app, app.scr_hensu, 1103 ) ) {
                sint_set( app, app.scr_hensu, 1103, data );
            }
            trophy_data_chk( app, idx );
            break;            
        case 1010: // tokuten
            if( data > 999999 ) {
                data = 999999;
            }
            if( data > sint_get( app, app.scr_hensu, 1010 ) ) {
                sint_set( app, app.scr_hensu, 1010, data );
            }
            trophy_data_chk( app, idx );
            break;
        case 1105: // map item count
            // Adds straight into the short slot instead of going through sint_add, then caps the
            // sum at 9999.
            app.scr_hensu[1105] += (short)data;
            if( app.scr_hensu[1105] >= 9999) {
                app.scr_hensu[1105] = 9999;
            }
            trophy_data_chk( app, idx );
            break;
        case 1087: // play count max
            // Another running maximum, this one capped at 500.
            if( data > app.scr_hensu[ 1087 ] ) { 
                app.scr_hensu[ 1087 ] = (short)data;
                if( app.scr_hensu[ 1087 ] > 500 ) { 
                    app.scr_hensu[ 1087 ] = 500;
                }
            }
            trophy_data_chk( app, idx );
            break;
            
        default:
            // Other indices change no counter but still run the trophy check, so counters kept
            // elsewhere, such as 1079, 1005 and 1078, get their tiers evaluated this way; passing
            // -1 rechecks every counter in trophy_data_chk's table.
            trophy_data_chk( app, idx );
            return;
        }
    }

    /*----------------------------------------------------------
            DATA MEMORY CARD
    ----------------------------------------------------------*/

    //トロフィ/アチーブメントAPIへのデータ渡し
    void trophy_data_chk( GameLib app, int idx ) { 
        // idx -1 : check every counter in this table
        int[] chk_hidx_tbl = new int[]{ 1097, 1099, 1101, 1003, 1012, 1009, 1085, 1103, 1010, 1105, 1079, 1005, 1078, 1075 };
        // A single pass checks idx itself; with -1 the loop walks the whole table instead.
        int chk_num = 1;
        if( idx == -1 ) {
            chk_num = chk_hidx_tbl.Length;
        }
        for( int n = 0; n < chk_num; n++ ) {
            int hidx = ( idx == -1 ) ? chk_hidx_tbl[n] : idx;

            // *_ana_ach_hidx : アナリティクスイベント送信対象外の場合は -1が入れられる
            tropy_data_analytics_achivement_init( app );
            // Each case reads its counter and calls req to remember the flag before any change,
            // then may raise app.scr_flg[fidx] to tier 1 or 2. The exec call after the switch
            // compares against that memory, so a tier is reported on the pass that reaches it and
            // not again on later passes.
            switch( hidx ){
                case 1097: // Kill Count
                    {
                        // Example: with flag 160 at 0 and kc at 5000, req remembers 0, the branch
                        // below sets 1, and exec sees 1 against 0 and grants the achievement at
                        // KEY_DIR_4.
                        long kc = sint_get( app, app.scr_hensu, 1097 );
                        // Tier 2 is tested first, so a count past both thresholds lands on 2
                        // directly; the achievement step then also grants the skipped tier 1.
                        tropy_data_analytics_achivement_req( app, hidx, 160);
                        // 5000匹討伐
                        if (kc >= 200000) {
                            app.scr_flg[ 160 ] = 2;
                        }
                        else if (kc >= 5000) {
                            app.scr_flg[ 160 ] = 1;
                        }
                    }
                    break;
                case 1099: // Dead Count
                    {
                        long mu = sint_get( app, app.scr_hensu, 1099 );
                        tropy_data_analytics_achivement_req( app, hidx, 161);
                        // 1000回死亡
                        if (mu >= 5000) {
                            app.scr_flg[ 161 ] = 2;
                        }
                        else if (mu >= 1000) {
                            app.scr_flg[ 161 ] = 1;
                        }
                    }
                    break;
                case 1101: // Item Get Count
                    {
                        long ttd = sint_get( app, app.scr_hensu, 1101 );
                        // No threshold is applied here, so the flag stays equal to its remembered
                        // value and the exec step reports nothing for this counter.
                        tropy_data_analytics_achivement_req( app, hidx, 162);
                    }
                    break;
                case 1003: // Chara Lv Max
                    {
                        long xp = sint_get( app, app.scr_hensu, 1003 );
                        tropy_data_analytics_achivement_req( app, hidx, 171);
                    }
                    break;
                case 1012: // Maximum Combo Count
                    {
                        long m = app.scr_hensu[1012];
                        tropy_data_analytics_achivement_req( app, hidx, 166);
                    }
                    break;
                case 1009: // Maximum Mile
                    {
                        long sm = app.scr_hensu[1009];
                        tropy_data_analytics_achivement_req( app, hidx, 167);
                    }
                    break;
                case 1085: // Boss Kill Count
                    {
                        long bkc = sint_get( app, app.scr_hensu, 1085 );
                        tropy_data_analytics_achivement_req( app, hidx, 163);
                        // 100体討伐
                        if (bkc >= 2000) {
                            app.scr_flg[ 163 ] = 2;
                        }
                        else if (bkc >= 100) {
                            app.scr_flg[ 163 ] = 1;
                        }
                    }
                    break;
                case 1103: // party gold
                    {
                        long tg = sint_get( app, app.scr_hensu, 1103 );
                        tropy_data_analytics_achivement_req( app, hidx, 164);
                        // 10000G以上
                        if (tg >= 100000) {
                            app.scr_flg[ 164 ] = 2;
                        }
                        else if (tg >= 10000) {
                            app.scr_flg[ 164 ] = 1;
                        }
                    }
                    break;
                case 1010: // tokuten
                    {
                        long tg = sint_get( app, app.scr_hensu, 1010 );
                        tropy_data_analytics_achivement_req( app, hidx, 165);
                        // 5000点以上
                        if (tg >= 20000) {
                            app.scr_flg[ 165 ] = 2;
                        }
                        else if (tg >= 5000) {
                            app.scr_flg[ 165 ] = 1;
                        }
                    }
                    break;
                case 1105: // map item count
                    {
                        long t = app.scr_hensu[1105];
                        tropy_data_analytics_achivement_req( app, hidx, 172);
                    }
                    break;
                case 1079: // chu play num
                    {
                        // The play count is put together from three scr_hensu slots by sint_get2.
                        long ct = sint_get2( app, app.scr_hensu, 1079, 1080, 1081 );
                        tropy_data_analytics_achivement_req( app, hidx, 170);
                    }
                    break;
                case 1005: // max
                    {
                        long vl = sint_get( app, app.scr_hensu, 1005 );
                        tropy_data_analytics_achivement_req( app, hidx, 168);
                        // 1000万pt盛
                        if (vl >= 10000000) {
                            app.scr_flg[ 168 ] = 2;
                        }
                        else if (vl >= 500000) {
                            app.scr_flg[ 168 ] = 1;
                        }
                    }
                    break;
                case 1078: // max
                    {
                        long va = app.scr_hensu[1078];
                        // This counter has a single tier: reaching 999 sets flag 169 to 1, and the
                        // achievement table maps it to KEY_DIR_15 alone.
                        tropy_data_analytics_achivement_req( app, hidx, 169);
                        // 最大コンボ数
                        if (va >= 999) {
                            app.scr_flg[ 169 ] = 1;
                        }
                    }
                    break;
                case 1075: // item usage
                    {
                        long it = sint_get( app, app.scr_hensu, 1075 );
                        // Records against flag 162, the same flag the item-get case names, so this
                        // counter's thresholds decide that flag's tier.
                        tropy_data_analytics_achivement_req( app, hidx, 162); 
                        // 宝箱利用回数
                        if (it >= 100) {
                            app.scr_flg[ 162 ] = 2;
                        }
                        else if (it >= 10) {
                            app.scr_flg[ 162 ] = 1;
                        }
                    }
                    break;
            }

            // Runs after the switch on every pass, including passes where no case matched and hidx
            // is still -1 from init.
            tropy_data_analytics_achivement_exec( app );
        }
    }

	/// <summary>
	/// Clears the counter index and the remembered flag, so a pass that matches no case leaves
	/// nothing for the exec steps to act on.
	/// </summary>
	void tropy_data_analytics_achivement_init( GameLib app )
	{
        trppy_data_ana_ach_hidx = -1;
        trppy_data_ana_ach_fmem = -1;
    }

	/// <summary>
	/// Remembers which counter and flag are being checked, along with the flag's low byte before
	/// the caller applies its thresholds; it must be called before the flag changes.
	/// </summary>
	void tropy_data_analytics_achivement_req( GameLib app, int hidx, int fidx )
	{
        trppy_data_ana_ach_hidx = hidx;
		trppy_data_ana_ach_fidx = fidx;
		trppy_data_ana_ach_fmem = ( app.scr_flg[ trppy_data_ana_ach_fidx ] & 0xff );
	}

	/// <summary>
	/// Reports through analytics first and achievements second; both read the fields that req set.
	/// </summary>
	void tropy_data_analytics_achivement_exec( GameLib app )
	{
        tropy_data_analytics_exec( app );
        tropy_data_achivement_exec( app );
	}

	/// <summary>
	/// Looks up the current counter in a table of counter index and base event id. When the tier
	/// byte is nonzero and differs from the remembered one, it sends event base + tier - 1.
	/// </summary>
	void tropy_data_analytics_exec( GameLib app )
	{
        // [対象SCR_HENSU_IDX , 送信イベントID基底値]
        int[][] tbl_chk_hidx_wt_eid = new int[][]{
            new int[]{ -1, -1, }
        };
        
		// The -1 row ends the table, and the hidx != -1 guard keeps that row from matching an
		// unset counter.
		if ( trppy_data_ana_ach_hidx != -1 )
		{
            for( int i = 0; i < (tbl_chk_hidx_wt_eid.Length); i++ )
			{
                if( tbl_chk_hidx_wt_eid[i][0] == trppy_data_ana_ach_hidx )
				{
                    int tro_val_now = ( app.scr_flg[ trppy_data_ana_ach_fidx ] & 0xff );
					if ( trppy_data_ana_ach_fmem != tro_val_now)
					{
						if ( tro_val_now > 0 )
						{
							// Tier 1 maps to the base id and tier 2 to base + 1.
							int ev_idx = tbl_chk_hidx_wt_eid[i][1] + tro_val_now - 1;
							analytics_send_idx( app, ev_idx, 1 );
                            break;
						}
					}
                }
            }
		}
    }

	/// <summary>
	/// Uses the same change test as the analytics step, but each row pairs a counter with the first
	/// of its achievement ids, and tier n grants id base + n - 1.
	/// </summary>
	void tropy_data_achivement_exec( GameLib app )
	{
        int[][] tbl_chk_hidx_wt_eai = new int[][]{
            new int[]{ 1097, KEY_DIR_4 }, // KILL_COUNTER           KEY_DIR_4:ACH_KILL_COUNT1
            new int[]{ 1099, KEY_DIR_6 }, // DEAD_COUNTER_HIRO       ACH_TIMES_DIED1
            new int[]{ 1085, KEY_DIR_8 }, // KILL_TYPHON_ENY_COUNTER ACH_BOSS_ENEMIES_DROWNED1
            new int[]{ 1075, KEY_DIR_12 }, // ITEM_USE_COUNTER        ACH_ITEMS_USED1
            new int[]{ 1103, KEY_DIR_10 }, // TOTAL_GOLD_AMOUNT       ACH_PARTY_GOLD1
            new int[]{ 1078, KEY_DIR_15 }, // MAX_COMBO               ACH_MAX_COMBO
            new int[]{ -1, -1, }
        };

		if ( trppy_data_ana_ach_hidx != -1 )
		{
			for ( int i = 0; i < (tbl_chk_hidx_wt_eai.Length); i++ )
			{
				if ( tbl_chk_hidx_wt_eai[i][0] == trppy_data_ana_ach_hidx )
				{
					int tro_val_now = app.scr_flg[ trppy_data_ana_ach_fidx ] & 0xff;
					if ( trppy_data_ana_ach_fmem != tro_val_now )
					{
						if ( tro_val_now > 0 )
						{
							int ev_idx = tbl_chk_hidx_wt_eai[i][1] + tro_val_now - 1;

							// Before granting the reached tier, grants each lower tier whose bit,
							// read by bit_data_get from game_center_save, is still 0. Example: a
							// kill count reaching 200000 with flag 0 gives tro_val_now 2, grants
							// KEY_DIR_4 if its bit is clear, then grants KEY_DIR_4 + 1.
							for ( int j = 0; j < tro_val_now-1; j++ )
							{
								if ( bit_data_get( game_center_save, tbl_chk_hidx_wt_eai[ i ][ 1 ] + j, KEY_DIR_16 ) == 0 )
								{
									scr_trophy_set( app, 0, tbl_chk_hidx_wt_eai[ i ][ 1 ] + j );
								}
                            }
							scr_trophy_set( app, 0, ev_idx );
                            break;
                        }
                    }
                }
            }
        }
	}

    /// <summary>
    /// Fills app.have_item_list with skill numbers for character chr and sets have_item_list_max to
    /// their count; a negative chr leaves the list empty. Weapon items 115 to 194 in the four slots
    /// give a skill through get_wep_param with KEY_DIR_3, and mode decides which slots and skills
    /// are listed.
    /// </summary>
    void use_skill_list_set(GameLib app, int zoku, int chr, int mode) {
        app.have_item_list_max = 0;
        if( chr >= 0 ) {
            // In this branch, in mode 9 and above, and in the final else, every slot yields an
            // entry, with 9999 standing in for a non-weapon slot, so list position equals slot
            // number.
            if( mode <= 2 ) {
                for (int i = 0; i < 4; i++) {
                    int itm = get_chr_wep_item_no(app, chr, i);
                    int param = get_chr_wep_param_no(app, chr, i);
                    if ((itm >= 115) && (itm < 195)) {
                        app.have_item_list[app.have_item_list_max] = (short)get_wep_param(app, param, KEY_DIR_3); // 17 KEY_DIR_3
                        app.have_item_list_max++;
                    } else {
                        app.have_item_list[app.have_item_list_max] = 9999;
                        app.have_item_list_max++;
                    }
                }
            } else if( mode >= 9 ) {
                for (int i = 0; i < 4; i++) {
                    int itm = get_chr_wep_item_no(app, chr, i);
                    int param = get_chr_wep_param_no( app, chr, i );
                    if ((itm >= 115) && (itm < 195)) {
                        app.have_item_list[app.have_item_list_max] = (short)get_wep_param(app, param, KEY_DIR_3); // 17
                        app.have_item_list_max++;
                    } else {
                        app.have_item_list[app.have_item_list_max] = 9999;
                        app.have_item_list_max++;
                    }
                }
            } else if ((mode == 4) || (mode == 6) || (mode == 7) || (mode == 1)) {
                // Here non-weapon slots are skipped without a placeholder, so positions no longer
                // match slots. Mode 4 lists every weapon skill. Mode 6 keeps skills whose
                // skill_data_tbl row has column 2 equal to 0, column 8 or 9 equal to 118, or
                // column KEY_DIR_SC_UP equal to -9, and mode 7 keeps the rest; both put 9999 for
                // skills they filter out.
                for (int i = 0; i < 4; i++) {
                    int itm = get_chr_wep_item_no(app, chr, i);
                    int param = get_chr_wep_param_no(app, chr, i);
                    if ((itm >= 115) && (itm < 195)) {
                        int prm = get_wep_param(app, param, KEY_DIR_3); // KEY_DIR_3:17
                        if (mode == 4) {
                            app.have_item_list[app.have_item_list_max] = (short)prm;
                            app.have_item_list_max++;
                        } else if (mode == 6) {
                            if (skill_data_tbl[prm][2] == 0 || skill_data_tbl[prm][8] == 118 || skill_data_tbl[prm][9] == 118 ||
                                    skill_data_tbl[prm][KEY_DIR_SC_UP] == -9) {
                                app.have_item_list[app.have_item_list_max] = (short)prm;
                                app.have_item_list_max++;
                            } else {
                                app.have_item_list[app.have_item_list_max] = 9999;
                                app.have_item_list_max++;
                            }
                        } else if (mode == 7) {
                            if (!(skill_data_tbl[prm][2] == 0 || skill_data_tbl[prm][8] == 118 || skill_data_tbl[prm][9] == 118 ||
                                    skill_data_tbl[prm][KEY_DIR_SC_UP] == -9)) {
                                app.have_item_list[app.have_item_list_max] = (short)prm;
                                app.have_item_list_max++;
                            } else {
                                app.have_item_list[app.have_item_list_max] = 9999;
                                app.have_item_list_max++;
                            }
                        }
                    }
                }
            } else if (mode == 5) {
                // Mode 5 scans skills 0 to 79 instead of slots. Skill i is listed when bit i + 1
                // of the 15-slot bit field at scr_hensu 602 + chr * 15 is set and column 2 of its
                // skill_data_tbl row is below 12; for chr 2 the field starts at 632.
                for (int i = 0; i < 80; i++) {
                    if( (sint_bit_get( app, app.scr_hensu, 602 + (chr * 15), 15, i + 1) != 0 ) && 
                                    (skill_data_tbl[i][2] < 12)) {
                        app.have_item_list[app.have_item_list_max] = (short)i;
                        app.have_item_list_max++;
                    }
                }
            } else {
                for (int i = 0; i < 4; i++) {
                    int itm = get_chr_wep_item_no(app, chr, i);
                    int param = get_chr_wep_param_no( app, chr, i );
                    if ((itm >= 115) && (itm < 195)) {  // WEP_MIN 115 WEP_MAX WEP_USED_KAI_SYA_SEKISYA 195
                        app.have_item_list[app.have_item_list_max] = (short)get_wep_param(app, param, KEY_DIR_3); // 17
                        app.have_item_list_max++;
                    } else {
                        app.have_item_list[app.have_item_list_max] = 9999;
                        app.have_item_list_max++;
                    }
                }
            }
        }
    }

    string get_pname_chg(GameLib app, string name) {
        StringBuilder sb = new StringBuilder();
        string ret = string.Empty;
        string s;
        int param = -1;
        if( name != string.Empty ) {
            for( int i = 0, l=name.Length; i < l; i++ ) {
                s = name.Substring(i, 1);
                // The digit is a single character parsed with int.Parse, so a non-digit there
                // throws FormatException. If the number is out of range, s stays "%" and the
                // letter and digit are dropped, so "%P7" yields "%".
                if (s == "%") {
                    i++;
                    switch (name[i]) {
                        case 'P': // hero name
                            i++;
                            param = int.Parse(name.Substring(i, 1));

                            if (param < 4) {
                                s = app.ply_name_tbl[param];
                            }
                            break;

                        case 'I': // hero name
                            i++;
                            param = int.Parse(name.Substring(i, 1));
                            if( param < app.player_max ) {
                                param = app.scr_hensu[269 + param];
                                s = app.ply_name_tbl[param];
                            }
                            break;

                        default:
                            // For any other letter the index steps back, so the '%' is appended as
                            // is and the next character is processed normally; "5%x" stays "5%x".
                            i--;
                            break;
                    }
                }

                sb.Append(s);
            }

            ret = sb.ToString();
        }

        return ret;
    }

    // get char name from character no
    string get_chr_name(GameLib app, int chr_no) {
        if (chr_no < 6) { // PLAYER_CHR_MAX 
            // get hero name from hero name table
            return app.ply_name_tbl[chr_no];
        }

        // get monstar name table
        string ret;
        if (japan) {
            ret = get_pname_chg(app, chr_name_tbl[chr_no]);
        } else {
            ret = get_pname_chg(app, e_chr_name_tbl[chr_no]);
        }

        return ret;
    }

    // set name string
    void name_str_set(GameLib app, int chr_no) {
        int i;
        app.ply_name_tbl[chr_no] = "";
        // Names live in 10 two-byte slots at scr_flg 1112 + chr_no * 20, as written by
        // name_data_set, so hero 1 starts at 1132.
        int adr = 1112 + (chr_no * (10 * 2));
        for (i = 0; i < 10; i++) {
            // Joins the low and high byte into a short. An empty slot holds -1 in both bytes,
            // which gives 0xFFFF, and the cast turns that into -1.
            short val = (short)((app.scr_flg[adr + (i * 2)] & 0xff) | ((app.scr_flg[adr + (i * 2) + 1] & 0xff) << 8));
            if (val != -1) {
                app.ply_name_tbl[chr_no] += name_str_tbl[val];

                // Codes of 67 and above are kana written across two slots, so the next slot is
                // skipped.
                if (val >= 67) {
                    i++;
                }
            }
        }
    }

    // set name data from name strings
    void name_data_set(GameLib app, string name, int chr_no) {
        int i;
        int index;

        // Uses the same 20-byte block that name_str_set reads.
        int name_start_adr = 1112 + (chr_no * (10 * 2));

        // Every slot is first set to -1 so that unused slots read back as empty.
        for (i = 0; i < 10; i++) {
            app.scr_flg[name_start_adr + (i * 2)] = -1; // clear name
            app.scr_flg[name_start_adr + (i * 2) + 1] = -1;
        }

        int name_len = name.Length;

        // Stops at the end of the name or once 10 slots are used; characters not found in
        // name_str_tbl are dropped.
        for (i = 0, index = 0; (i < name_len) && (index < 10); i++) {
            // look up char in name table
            int j = name_str_tbl.IndexOf(name[i].ToString());
            if(j >= 0) {
                // The table index is split into a low and a high byte; with fewer than 256 entries
                // the high byte is 0.
                app.scr_flg[name_start_adr + (index << 1)] = (sbyte)(j & 0xff);
                app.scr_flg[name_start_adr + (index << 1) + 1] = (sbyte)((j >> 8) & 0xff);

                index++;
                // A kana leaves its second slot at -1, so a name holds at most 5 kana or 10
                // one-slot characters. For "アB", the kana goes in slot 0, slot 1 stays -1, and B
                // goes in slot 2, matching the skip in name_str_set.
                if (j >= 67) {
                    index++;
                }
            }
        }
    }

    /// <summary>
    /// Performs the same %P expansion as get_pname_chg but has no %I. A '%' at the very end is
    /// appended as is, because the index is checked against the length first.
    /// </summary>
    string get_quest_setumei_chg(GameLib app, string name) {
        StringBuilder sb = new StringBuilder();
        string ret = string.Empty;
        string s;
        int param=0;
        if ( name != string.Empty ) {
            int l=name.Length;
            for( int i=0; i < l; i++ ) {
                s = name.Substring( i, 1 );
                if( s == "%") {
                     i++;
                    if( i < l ) {
                        switch (name[i]) { 
                            case 'P': // hero name
                                i++;
                                param = int.Parse( name.Substring( i, 1 ) );

                                if ( param < 4 ) { // PLAYER_CHR_MAX
                                    s = app.ply_name_tbl[param];
                                }
                                break;
                            default:
                                i--;
                                break;
                        }
                    }
                }

                sb.Append(s);
            }

            ret = sb.ToString();
        }

        return ret;
    }

    /// <summary>
    /// Replaces &amp;Pn markers with hero name n, but only when title_jump is 0, n is at most
    /// scr_hensu[KEY_DIR_17] and n is below 4; otherwise the marker becomes "？？？" in Japanese or
    /// "???".
    /// </summary>
    string get_tut_pname_chg( GameLib app, string name ){
        StringBuilder sb = new StringBuilder();
        string ret = string.Empty;
        string s;
        int param =0;
        if( name != string.Empty ){
            for( int i=0, l = name.Length; i < l; i++ ){
                s = name.Substring( i, 1 );
                if( s == "&" ){
                    i++;
                    // If the character after '&' is not 'P', it is still consumed, and param keeps
                    // its last value, which is 0 at first.
                    if( name[i] == 'P' ){
                        i++;
                        param = int.Parse( name.Substring( i, 1 ) );
                    }
                    if( app.title_jump == 0 && param <= app.scr_hensu[ KEY_DIR_17 ] ){
                        if( param < 4 ){
                            s = app.ply_name_tbl[param];
                        }
                        else if( japan ) {
                            s = "？？？";
                        }
                        else {
                            s = "???";
                        }
                    }
                    else if( japan ) {
                        s = "？？？";
                    }
                    else {
                        s = "???";
                    }
                }
                sb.Append( s );
            }
            ret = sb.ToString();
        }

        return ret;
	}

    /// <summary>
    /// Each frame, works out the mini-map view from the scroll bounds, counts down mini_map_wait,
    /// and draws through mini_map_write unless sys_save[65] is 0 or efe_draw_flg is set.
    /// </summary>
    void mini_map_draw(GameLib app) {
        int sx;
        int sy;
        int size_x;
        int size_y;
        int px;
        int py;

        sx = app.scr_min_x;
        sy = app.scr_min_y;
        int area_x = app.scr_max_x - sx;
        int area_y = app.scr_max_y - sy;
        // The size is the scroll range divided by 60, so a range of 1200 gives 20.
        size_x = area_x / 60;
        size_y = area_y / 60;

        if( sx < app.scr_min_x ) {
            sx = app.scr_min_x;
        }
        else if( sx > app.scr_max_x - area_x ) {
            if( app.scr_max_x - area_x < 0 ) {
                sx = app.scr_min_x;
            }
            else if( app.scr_max_x - area_x < app.scr_min_x ) {
                sx = app.scr_min_x;
            }
            else {
                sx = app.scr_max_x - area_x;
            }
        }

        if( sy < app.scr_min_y ) {
            sy = app.scr_min_y;
        }
        else if( sy > app.scr_max_y - area_y ) {
            if( app.scr_max_y - area_y < 0 ) {
                sy = app.scr_min_y;
            }
            else if( app.scr_max_y - area_y < app.scr_min_y ) {
                sy = app.scr_min_y;
            }
            else {
                sy = app.scr_max_y - area_y;
            }
        }

        px = py = 0;
        int _x = size_x;
        int _y = size_y;
        // _x and _y become the smaller of that size and the scroll range measured in map cells.
        if((app.scr_max_x - app.scr_min_x)/app.map_cel_size < _x ) {
            _x = (app.scr_max_x - app.scr_min_x)/app.map_cel_size;
        }
        if((app.scr_max_y - app.scr_min_y)/app.map_cel_size < _y ) {
            _y = (app.scr_max_y - app.scr_min_y)/app.map_cel_size;
        }

        // count down mini map wait
        if( app.mini_map_wait > 0 ) {
            app.mini_map_wait--;
        }
        // The wait counter is decremented before this check, so it keeps counting down while the
        // mini-map is hidden.
        if( app.sys_save[ 65] == 0 || app.efe_draw_flg != 0 ) {
            return;
        }

        // The negative screen offsets are passed as map_px and map_py, while ofx and ofy are 0
        // from px and py.
        int _px = -screen_ofx;
        int _py = -screen_ofy;

        mini_map_write( app, app.map_rewrite_flg, sx, sy, _x, _y, _px, _py, px, py );
    }

    /// <summary>
    /// Draws a filled rectangle in color 65280 (0x00FF00) for each active warp and each active
    /// event character of type KEY_DIR_SC_UP that overlaps the window at sx, sy of size size_x by
    /// size_y, all measured in mini-map pixels at 3 per map cell.
    /// </summary>
    void mini_map_parts_set(GameLib app, int sx, int sy,
                            int size_x, int size_y,
                            int map_px, int map_py,
                            int ofx, int ofy) {
        int i;
        int x, y, x_size, y_size, color;
        int dx, dy;
        for (i = 0; i < app.worp_chr_cnt; i++) {
            if (app.worp_flg[i] != 0) {
                // World pixels become mini-map pixels: with a cell size of 60, x 600 is cell 10,
                // which is mini-map pixel 30.
                x = app.worp_x[i] / app.map_cel_size * 3;
                y = app.worp_y[i] / app.map_cel_size * 3;
                x_size = app.worp_atr_size_x[i] / app.map_cel_size * 3;
                y_size = app.worp_atr_size_y[i] / app.map_cel_size * 3;

                // Objects wholly outside the window are skipped; the rest are trimmed at the
                // window edge they cross.
                if (x + x_size >= sx &&
                        x < sx + size_x &&
                        y + y_size >= sy &&
                        y < sy + size_y) {
                    if (x < sx) {
                        dx = sx - x;
                        x += dx;
                        x_size -= dx;
                    } else {
                        if (x + x_size > sx + size_x) {
                            dx = (x + x_size) - (sx + size_x);
                            x_size -= dx;
                        }
                    }
                    if (y < sy) {
                        dy = sy - y;
                        y += dy;
                        y_size -= dy;
                    } else {
                        if (y + y_size > sy + size_y) {
                            dy = (y + y_size) - (sy + size_y);
                            y_size -= dy;
                        }
                    }
                    // Moves from window to screen coordinates by removing the window origin and
                    // adding ofx and ofy.
                    x = x - sx + ofx;
                    y = y - sy + ofy;

                    color = 65280;
                    __setColor( app, color );
                    _fillRect(x, y, x_size, y_size);
                }
            }
        }

        for (i = 0; i < app.eveChrCnt; i++) {
            if ((app.gchr_flg[i] != 0) &&
                    (app.gchr_char_type[i] == KEY_DIR_SC_UP)) {
                x = app.gchr_x[i] / app.map_cel_size * 3;
                y = app.gchr_y[i] / app.map_cel_size * 3;
                x_size = app.gchr_atr_size_x[i] / app.map_cel_size * 3;
                y_size = app.gchr_atr_size_y[i] / app.map_cel_size * 3;

                if (x + x_size >= sx &&
                        x < sx + size_x &&
                        y + y_size >= sy &&
                        y < sy + size_y) {
                    if (x < sx) {
                        dx = sx - x;
                        x += dx;
                        x_size -= dx;
                    } else {
                        if (x + x_size > sx + size_x) {
                            dx = (x + x_size) - (sx + size_x);
                            x_size -= dx;
                        }
                    }
                    if (y < sy) {
                        dy = sy - y;
                        y += dy;
                        y_size -= dy;
                    } else {
                        if (y + y_size > sy + size_y) {
                            dy = (y + y_size) - (sy + size_y);
                            y_size -= dy;
                        }
                    }

                    x = x - sx + ofx;
                    y = y - sy + ofy;

                    color = 65280;
                    __setColor( app, color );
                    _fillRect(x, y, x_size, y_size);
                }
            }
        }
    }

    /// <summary>
    /// Draws the map image all_img[57] at 3 pixels per map cell, overlays markers, and draws a 3 by
    /// 3 mark at the scroll character v2_scr_chr. It returns early when the map has no width or the
    /// image is not loaded.
    /// </summary>
    void mini_map_write(GameLib app, int mode, int sx_base, int sy_base,
                        int sizex, int sizey, int map_px, int map_py,
                        int ofx, int ofy) {


        if (app.map_size_x == 0 || shared_data.all_img[57] == -1) {
            return;
        }

        // sx and sy are the window origin in cells, and fx and fy the pixel remainder inside that
        // cell; the remainder divided by KEY_DIR_6 gives a sub-cell shift in mini-map pixels.
        int sx = sx_base / app.map_cel_size;
        int sy = sy_base / app.map_cel_size;
        int fx = sx_base % app.map_cel_size;
        int fy = sy_base % app.map_cel_size;

        int size_x = (app.scr_max_x - app.scr_min_x)/60;
        int size_y = (app.scr_max_y - app.scr_min_y)/60;

        int conv_sx = size_x;
        int conv_sy = size_y;

        // Mode 2 shows the whole scroll area in place, trimming width and height so the source
        // region does not pass scr_max measured in cells.
        if( app.sys_save[ 65] == 2 ) {
            int offx;
            int offy;
            offx = ( fx / KEY_DIR_6 );
            offy = ( fy / KEY_DIR_6 );

            if( sx + conv_sx > ( app.scr_max_x / app.map_cel_size ) ) {
                conv_sx = ( app.scr_max_x / app.map_cel_size ) - sx;
            }

            if( sy + conv_sy > ( app.scr_max_y / app.map_cel_size ) ) {
                conv_sy = ( app.scr_max_y / app.map_cel_size ) - sy;
            }

            SprReqSub( shared_data.all_img[57],
                       map_px + ( ofx * 3 ),
                       map_py + ( ofy * 3 ),
                       ( sx * 3 ) + offx,
                       ( sy * 3 ) + offy,
                       ( conv_sx * 3 ), ( conv_sy * 3 ),
                       0,0,100,100,0,-1,0,75,100);

            mini_map_parts_set(app, (sx * 3) + offx, (sy * 3) + offy,
                               conv_sx * 3, conv_sy * 3,
                               0, 0,
                               map_px + (ofx * 3), map_py + (ofy * 3));

            // Color value 0xFF0000; the mark's position is the character's offset from the window
            // origin, converted to mini-map pixels in the same way.
            __setColor( app, 0xff * 0x10000 );
            _fillRect( map_px + ofx * 3  +  ( app.gchr_x[ app.v2_scr_chr ] - sx_base ) / app.map_cel_size * 3 + ( ( app.gchr_x[ app.v2_scr_chr ] - sx_base ) % app.map_cel_size / KEY_DIR_6 ),
                       map_py + ofy * 3 + ( app.gchr_y[ app.v2_scr_chr ] - sy_base ) / app.map_cel_size * 3 + ( ( app.gchr_y[ app.v2_scr_chr ] - sy_base ) % app.map_cel_size / KEY_DIR_6 ),
                       3, 3 );
        }
        else {
            // Otherwise a window twice the screen size in cells, rounded up, is shown around the
            // character. A screen_width of 960 gives (960 + 59) / 60 = 16 cells, so 16 * 2 * 3 =
            // 96 pixels.
            conv_sx = (short)((screen_width+59)/60) * 2 * 3;
            conv_sy = (short)((screen_height+59)/60) * 2 * 3;
            // With map_px equal to -screen_ofx and ofx 0 from mini_map_draw, the first terms
            // cancel, and ax starts at the character's mini-map pixel position.
            int ax = map_px + screen_ofx + ofx * 3 + ( app.gchr_x[ app.v2_scr_chr ] - sx_base ) / app.map_cel_size * 3 + ( ( app.gchr_x[ app.v2_scr_chr ] - sx_base ) % app.map_cel_size / KEY_DIR_6 );
            int ay = map_py + screen_ofy + ofy * 3 + ( app.gchr_y[ app.v2_scr_chr ] - sy_base ) / app.map_cel_size * 3 + ( ( app.gchr_y[ app.v2_scr_chr ] - sy_base ) % app.map_cel_size / KEY_DIR_6 );

            // Subtracting half the window puts the character at its centre; in the example above,
            // ax drops by 48.
            ax -= (short)((screen_width+59)/60) * 3;
            ay -= (short)((screen_height+59)/60) * 3;

            // The window is pulled back so its right and bottom edges stay inside the scroll area,
            // then clamped at 0, and its size is limited to the area.
            if( ax + (short)((screen_width+59)/60) * 2 * 3 > ( ( app.scr_max_x - sx_base ) / app.map_cel_size * 3 ) ) {
                ax = ( ( app.scr_max_x - sx_base ) / app.map_cel_size * 3 ) - (short)((screen_width+59)/60) * 2 * 3;
            }

            if( ay + (short)((screen_height+59)/60) * 2 * 3 > ( ( app.scr_max_y - sy_base ) / app.map_cel_size * 3 ) ) {
                ay = ( ( app.scr_max_y - sy_base ) / app.map_cel_size * 3 ) - (short)((screen_height+59)/60) * 2 * 3;
            }

            if( ax < 0 ) {
                ax = 0;
            }

            if( ay < 0 ) {
                ay = 0;
            }

            if( conv_sx > ( ( app.scr_max_x - app.scr_min_x ) / app.map_cel_size * 3 ) ) {
                conv_sx = ( ( app.scr_max_x - app.scr_min_x ) / app.map_cel_size * 3 );
            }

            if( conv_sy > ( ( app.scr_max_y - app.scr_min_y ) / app.map_cel_size * 3 ) ) {
                conv_sy = ( ( app.scr_max_y - app.scr_min_y ) / app.map_cel_size * 3 );
            }

            SprReqSub( shared_data.all_img[57],
                       map_px,
                       map_py,
                       ( sx * 3 ) + ( fx / KEY_DIR_6 ) + ax,
                       ( sy * 3 ) + ( fy / KEY_DIR_6 ) + ay,
                       conv_sx, conv_sy,
                       0,0,100,100,0,-1,0,75,100);

            mini_map_parts_set(app,
                    ( sx * 3 ) + ( fx / KEY_DIR_6 ) + ax,
                    ( sy * 3 ) + ( fy / KEY_DIR_6 ) + ay,
                    conv_sx, conv_sy, 0, 0, map_px, map_py );

            __setColor( app, 0xff * 0x10000 );
            // Subtracting ax places the character mark relative to the cropped window.
            _fillRect( map_px - ax + ( app.gchr_x[ app.v2_scr_chr ] - sx_base ) / app.map_cel_size * 3 + ( ( app.gchr_x[ app.v2_scr_chr ] - sx_base ) % app.map_cel_size / KEY_DIR_6 ),
                       map_py - ay + ( app.gchr_y[ app.v2_scr_chr ] - sy_base ) / app.map_cel_size * 3 + ( ( app.gchr_y[ app.v2_scr_chr ] - sy_base ) % app.map_cel_size / KEY_DIR_6 ),
                       3, 3 );
        }
    }

    void mini_map_point_set(GameLib app, int x, int y,
                            int size_x, int size_y,
                            int mode) {
    }

    /// <summary>
    /// Draws num minus signs leftward from x, ofs pixels apart; mode 0 picks the ASCII sign and
    /// mode 1 the full-width one. With num 3, x 100 and ofs 8, the signs go at 100, 92 and 84.
    /// </summary>
    void minus_draw_str(GameLib app, int x, int y, int num, int mode, int type, int ofs) {
        int i;
        string[] minus_str = new string[] { "-", "－" };

        for (i = 0; i < num; i++) {
            drawString_sub(app, minus_str[mode], x - (i * ofs), y, type);
        }
    }

    // get draw stat num
    int st_icon_draw_num_get(GameLib app, int stat, int mode) {
        // Counts how many status icons stat would show, one for each mask that has any bit set.
        int count = 0;
        if (mode == 0) {
            if ((stat & KEY_DIR_3) != 0) { // KEY_DIR_3 -> ST_P_DOKU 
                count++;
            }
            if ((stat & KEY_DIR_20) != 0) { // KEY_DIR_20 -> ST_P_NEMUR 
                count++;
            }
        } else if (mode == 1) {
            // Each mask counts once however many of its bits are set: stat 68 gives 1, because 68
            // & 136 is 0.
            if ((stat & 68) != 0) {
                count++;
            }
            if ((stat & 136) != 0) {
                count++;
            }
        } else {
            // Other modes count each stat_darw_list entry that overlaps stat.
            for (int i = 0, l=stat_darw_list.Length; i < l; i++) {
                if ((stat & stat_darw_list[i]) != 0) {
                    count++;
                }
            }
        }

        return count;
    }

    void stat_icon_draw(GameLib app, int idx, int stat, int x, int y) {        
    }

    // get have item list idx from itemno
    int have_item_list_idx_get(GameLib app, int item_idx, int mode) {
        // Returns the position of the first entry equal to item_idx among the first
        // have_item_list_max entries of have_item_list, or -1 when none matches.
        int i;
        int ret = -1;
        for (i = 0; i < app.have_item_list_max; i++) {
            if (app.have_item_list[i] == item_idx) {
                ret = i;
                break;
            }
        }

        return ret;
    }

    // get count of item of itemno from hero parameter of have equork
    int all_chr_soubi_chk(GameLib app, int item_no, int mode) {
        // Sums chr_soubi_chk over the characters; mode 0 takes their count from player_num_get,
        // and any other mode uses btl_ply_max.
        int i, l;
        int num=0;
        if (mode == 0) {
            l = player_num_get(app);
        } else {
            l = app.btl_ply_max;
        }
        for (i = 0; i < l; i++) {
            num += chr_soubi_chk(app, i, item_no);
        }
        return num;
    }

    // get count of itemno item having id of player 
    int ace_soubi_chk(GameLib app, int idx, int item_no) {
        int num = 0;
        // Outside battle any idx is checked; in battle, only slots below btl_ply_max. The slot
        // maps to a character number through scr_hensu[269 + idx], as in get_pname_chg, and the
        // scr_hensu entries at 530 and 466 plus that number are each compared, so the result is 0,
        // 1 or 2.
        if (!app.battle_flg || idx < app.btl_ply_max) {
            if (app.scr_hensu[530 + app.scr_hensu[269 + idx]] == item_no) {
                num++;
            }
            if (app.scr_hensu[466 + app.scr_hensu[269 + idx]] == item_no) {
                num++;
            }
        }
        return num;
    }
}
