/*
 * Party-menu drawing and equipment helpers for the gameSystem partial class, working mostly on
 * shared state held in GameLib and its scr_hensu array. top_msg_draw runs once per frame: it
 * counts down and fades timed header messages, then moves expired ones into the message history.
 * Small helpers translate battle-order slots (scr_hensu[269] onward) into character numbers, which
 * key the per-character semi-auto and skill-cursor data. chr_skill_draw draws the skill list and
 * the selected skill's description. soubi_para_draw previews an item's stat changes by equipping
 * it through item_soubi_sub, comparing before and after values, and then equipping the previous
 * item again. saikyou_soubi_set equips the highest-rated owned item in each slot.
 */
using UnityEngine;
public partial class gameSystem
{
    /// <summary>
    /// Slot numbers passed to item_soubi_sub for each weapon slot, indexed by the weapon slot
    /// counter in soubi_para_draw.
    /// </summary>
    public int[] soubi_idx;
    // The scr_hensu base of each equipment slot (mode): weapon, armour, accessory, 466, weapons 2-4.
    public int[] soubi_idx_tbl = { 514, 522, 530, 466, 2700, 2708, 2716 };
    /// <summary>
    /// Slot types passed to item_soubi by saikyou_soubi_set for its non-weapon pass, indexed by
    /// that pass number (1).
    /// </summary>
    public int[] soubi_type_tbl2;
    /// <summary>
    /// Packed colors for top messages, indexed by column 3 of a top_msg_tbl entry; top_msg_draw
    /// splits each into three 8-bit components when it fades them.
    /// </summary>
    public int[] top_msg_col_tbl;
    /// <summary>
    /// English counterpart of skill_setumei_tbl, read with the same
    /// skill-number-times-three-plus-line index whenever japan is false.
    /// </summary>
    public static string[] e_skill_setumei_tbl;
    // Three lines describing each skill.
    public static string[] skill_setumei_tbl = {
        "敵ひとりを斬りつける。", "", "", "敵ひとりに体当たりする。", "", "", "敵ひとりのHPを吸い取る。", "", "",
        "", "", "", "", "", "", "", "", "", "敵ひとりを炎で焼く。", "", "", "味方ひとりのHPを回復する。", "", "" };
    /// <summary>
    /// Draws and ages every active header message once per frame. Entry columns used: 0 is the x
    /// position (9999 marks a free entry), 1 is y, 2 the text index into top_msg, 3 the color
    /// index, 4 alignment flags, 5 a start delay, 6 the frames left, and 7 the starting count that
    /// 6 is compared against for the fade.
    /// </summary>
    private void top_msg_draw(GameLib app)
    {
        // These counters are reset on every call, even when no entry is active; an entry that
        // expires below raises not_key_zero_cnt_time to 300 for this frame.
        app.not_key_zero_cnt_time = 3;
        app.key_zero_cnt_time = 0;
        app.scr_msg_draw_cnt_old = app.scr_msg_draw_cnt = 0;
        // Walks the first KEY_DIR_16 entries; free entries are skipped, not compacted, so an
        // active entry may sit after a free one.
        for (int i = 0; i < KEY_DIR_16; i++)
        {
            if (app.top_msg_tbl[i][0] != 9999)
            {
                // While the delay in column 5 is positive the entry is neither drawn nor aged,
                // apart from the delay itself counting down.
                if (app.top_msg_tbl[i][5] > 0)
                {
                    // Both timers stop while the history view is open (rireki_disp_flg non-zero),
                    // so messages neither start nor expire behind it.
                    if (app.rireki_disp_flg == 0)
                    {
                        app.top_msg_tbl[i][5]--;
                    }
                }
                else
                {
                    if (app.top_msg_tbl[i][6] > 0)
                    {
                        // The anchor passed to drawString_sub starts at 4; flag bit 2 clears it to
                        // 0 and flag bit 1 sets its low bit, giving 4, 5, 0 or 1. Example: flags 3
                        // give 0 and then 1.
                        short pos = 4;
                        setHutiColor(app, 0);
                        if ((app.top_msg_tbl[i][4] & 2) != 0)
                        {
                            pos = 0;
                        }
                        if ((app.top_msg_tbl[i][4] & 1) == 1)
                        {
                            pos |= 1;
                            setHutiColor(app, 0);
                        }
                        int d = 96;
                        // Fade steps use elapsed frames (column 7 minus column 6) in groups of
                        // three. Example with column 7 = 60: at 59 left, elapsed 1 gives 1/3 = 0,
                        // the dimmest step; at 5 left, elapsed 55 gives 18, but 5 <= 6 selects the
                        // middle step at 66%.
                        if ((app.top_msg_tbl[i][7] - app.top_msg_tbl[i][6]) / 3 == 0 || app.top_msg_tbl[i][6] <= 3)
                        {
                            int r = 0;
                            int g = 0;
                            int b = 0;
                            int rgb = 0;
                            // Each component is pulled out of the packed color, scaled by
                            // KEY_DIR_19 percent with integer division rounding down, and packed
                            // again at the same bit positions.
                            r = (top_msg_col_tbl[app.top_msg_tbl[i][3]] >> KEY_DIR_2) & 255;
                            r *= KEY_DIR_19;
                            r /= 100;
                            g = (top_msg_col_tbl[app.top_msg_tbl[i][3]] >> 8) & 255;
                            g *= KEY_DIR_19;
                            g /= 100;
                            b = top_msg_col_tbl[app.top_msg_tbl[i][3]] & 255;
                            b *= KEY_DIR_19;
                            b /= 100;
                            rgb = (r << KEY_DIR_2) | (g << 8) | b;
                            __setColor(app, rgb);
                            d = KEY_DIR_17;
                        }
                        else
                        {
                            // Second step: 66% of each component, and a band value of 63.
                            if ((app.top_msg_tbl[i][7] - app.top_msg_tbl[i][6]) / 3 == 1 || app.top_msg_tbl[i][6] <= 6)
                            {
                                int r = 0;
                                int g = 0;
                                int b = 0;
                                int rgb = 0;
                                r = (top_msg_col_tbl[app.top_msg_tbl[i][3]] >> KEY_DIR_2) & 255;
                                r *= 66;
                                r /= 100;
                                g = (top_msg_col_tbl[app.top_msg_tbl[i][3]] >> 8) & 255;
                                g *= 66;
                                g /= 100;
                                b = top_msg_col_tbl[app.top_msg_tbl[i][3]] & 255;
                                b *= 66;
                                b /= 100;
                                rgb = (r << KEY_DIR_2) | (g << 8) | b;
                                __setColor(app, rgb);
                                d = 63;
                            }
                            else
                            {
                                // From the seventh elapsed frame until six frames are left, the
                                // unscaled color is used and d stays at 96.
                                __setColor(app, top_msg_col_tbl[app.top_msg_tbl[i][3]]);
                            }
                        }
                        // With script flag 179 set, a band is filled behind the text; d, which
                        // follows the fade step, goes into its color argument.
                        if (app.scr_flg[179] == 1)
                        {
                            int osx = 0;
                            int w = 960;
                            // The band normally spans x 0 to 960; when the screen is offset it
                            // starts at -screen_ofx and spans screen_width, so it covers the
                            // visible area.
                            if (screen_ofx != 0)
                            {
                                osx = -screen_ofx;
                                w = screen_width;
                            }
                            // The band starts 4 pixels above the message's y and is KEY_DIR_30
                            // high.
                            fillRectRGB(osx, app.top_msg_tbl[i][1] - 4, w, KEY_DIR_30, 0 | ((d & 255) << KEY_DIR_10), 0, 1);
                        }
                        // The font is switched for the message and set back to KEY_DIR_10
                        // afterwards, so later drawing in the frame gets the usual size.
                        setFont(0, KEY_DIR_18);
                        // Player-name substitution is applied to the text before drawing.
                        drawString_sub(app, get_pname_chg(app, app.top_msg[app.top_msg_tbl[i][2]]), app.top_msg_tbl[i][0], app.top_msg_tbl[i][1], pos);
                        setFont(0, KEY_DIR_10);
                        // Frames left decrease by one per drawn frame, so column 6 is a lifetime
                        // in frames.
                        if (app.rireki_disp_flg == 0)
                        {
                            app.top_msg_tbl[i][6]--;
                        }
                    }
                    // Also reached in the same frame that column 6 reaches zero, so an entry is
                    // retired right after its last drawn frame.
                    if (app.top_msg_tbl[i][6] == 0)
                    {
                        app.keep_scr_name = string.Empty;
                        app.save_now_scr_msg[0] = string.Empty;
                        app.save_now_scr_msg[1] = get_pname_chg(app, app.top_msg[i]);
                        for (int j = 2; j < 5; j++)
                        {
                            app.save_now_scr_msg[j] = string.Empty;
                        }
                        msg_rireki_set(app);
                        app.not_key_zero_cnt_time = 300;
                        app.key_zero_cnt_time = 0;
                        // Freeing the entry means x = 9999, an empty text and one fewer in
                        // top_msg_tbl_cnt; a new message has to find a free entry by this x
                        // marker.
                        app.top_msg_tbl[i][0] = 9999;
                        app.top_msg[i] = string.Empty;
                        app.top_msg_tbl_cnt--;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Returns the battle-order position (0 to 3) whose slot in scr_hensu[269..272] holds character
    /// chr; the first match wins.
    /// </summary>
    private int btl_narabi_idx_get(GameLib app, int chr)
    {
        int i;
        int chr_idx = 0;
        for (i = 0; i < 4; i++)
        {
            if (app.scr_hensu[269 + i] == chr)
            {
                chr_idx = i;
                break;
            }
        }
        // A character not found also yields 0, the same as the first position; btl_narabi_idx_get2
        // is the variant that can tell the two apart.
        return chr_idx;
    }

    /// <summary>
    /// Same search as btl_narabi_idx_get, but returns -1 when chr is in none of the four positions.
    /// </summary>
    private int btl_narabi_idx_get2(GameLib app, int chr)
    {
        int i;
        int chr_idx = -1;
        for (i = 0; i < 4; i++)
        {
            if (app.scr_hensu[269 + i] == chr)
            {
                chr_idx = i;
                break;
            }
        }
        return chr_idx;
    }

    /// <summary>
    /// Stores an action and its data for the character in battle-order position idx; both arrays
    /// are keyed by character number, so the data follows the character if the order changes.
    /// </summary>
    private void semi_auto_dat_set(GameLib app, int idx, int koudou, int dat)
    {
        // Nothing is stored while time_stop_flg is non-zero.
        if (app.time_stop_flg == 0)
        {
            // Values are cast to short, so values outside the short range wrap.
            app.scr_hensu[984 + app.scr_hensu[269 + idx]] = (short)koudou;
            app.scr_hensu[992 + app.scr_hensu[269 + idx]] = (short)dat;
        }
    }

    /// <summary>
    /// Saves the skill-list cursor for the character in position idx, keyed by character number at
    /// SYS_KEY_BUTTON_MOVE + character.
    /// </summary>
    private void skl_pos_dat_set(GameLib app, int idx, int itemidx)
    {
        app.scr_hensu[SYS_KEY_BUTTON_MOVE + app.scr_hensu[269 + idx]] = (short)itemidx;
    }

    /// <summary>
    /// Takes a character number, not a battle-order position, unlike the set and get helpers beside
    /// it.
    /// </summary>
    private void chr_skl_pos_dat_reset(GameLib app, int chr)
    {
        app.scr_hensu[SYS_KEY_BUTTON_MOVE + chr] = 0;
    }

    /// <summary>
    /// Reads the cursor saved by skl_pos_dat_set for whoever is now in position idx.
    /// </summary>
    private int skl_pos_dat_get(GameLib app, int idx)
    {
        return app.scr_hensu[SYS_KEY_BUTTON_MOVE + app.scr_hensu[269 + idx]];
    }

    /// <summary>
    /// Returns the first index of the eight-entry page that holds app.itemIdx; mode is not read.
    /// </summary>
    private int bitem_idx_start_get(GameLib app, int mode )
    {
        int itemIdxSta = 0;
        int chr_bitem = 8;
        if (app.itemIdx >= chr_bitem)
        {
            // Integer division rounds down to a multiple of 8. Example: itemIdx 13 gives 13 / 8 *
            // 8 = 8, and itemIdx 7 gives 0.
            itemIdxSta = app.itemIdx / chr_bitem * chr_bitem;
        }
        return itemIdxSta;
    }

    /// <summary>
    /// Heal amount from the user's mnd stat: skill column 7 is a percentage, and column 11 times
    /// ten is the upper limit.
    /// </summary>
    private int heel_hp_damage_get(GameLib app, int use_chr_mnd, int skl_no, int idx)
    {
		int keisu = skill_data_tbl[skl_no][7];
        int max_dmg = skill_data_tbl[skl_no][11] * 10;
        int min_dmg = 0;
        // Example: column 7 = 150 and mnd 80 give 150 * 80 / 100 = 120; with column 11 = 10 the
        // limit is 100, so 100 is returned.
        int dmg = keisu * use_chr_mnd / 100;
        // No clamping when column 11 is -1 or column KEY_DIR_SC_DN is 99, so the raw product is
        // returned and may be negative.
        if (skill_data_tbl[skl_no][11] != -1 && skill_data_tbl[skl_no][KEY_DIR_SC_DN] != 99)
        {
            if (dmg < min_dmg)
            {
                dmg = min_dmg;
            }
            if (dmg > max_dmg)
            {
                dmg = max_dmg;
            }
        }

        return dmg;
    }

    /// <summary>
    /// Draws the skill screen: a window, the selected skill's description (plus a portrait outside
    /// battle), and the skill-name list through item_list_draw2. m_mode sets where the list's
    /// selection frame sits. The world map and effects are drawn afterwards when menu flag 1048576
    /// is set.
    /// </summary>
    private void chr_skill_draw(GameLib app, int m_mode)
    {
        int i;
        int chr;
        int cnt;
        int xx;
        int yy;
        int yy_ofs = 0;
        int draw_num = 4;
        int skill_name_pos_x;
        int skill_kaku_pos_x = 0;
        int skill_kaku_pos_x_ofs = 1;
        int up_flg = 0;
        int skl_no;
        int[] rgb = new int[3];
        // Everything down to the list draw is skipped while menu flag 8192 is set.
        if ((app.mnuFlg & 8192) == 0)
        {
            chr = app.scr_hensu[269 + app.show_chr];
            xx = app.show_chr;
            cnt = app.itemIdxSta;
            i = 0;
            // Modes 0 and 1 set frame position 1 with offset 2, and mode 1 also sets up_flg; mode
            // 4 sets offset 3; any other mode keeps frame position 0 and offset 1.
            if (m_mode == 0 || m_mode == 1)
            {
                skill_kaku_pos_x = 1;
                if (m_mode == 0)
                {
                    skill_kaku_pos_x_ofs = 2;
                    if ((app.mnuFlg & 8192) != 0)
                    {
                        skill_kaku_pos_x = 0;
                    }
                }
                else if (m_mode == 1)
                {
                    up_flg = 1;
                    skill_kaku_pos_x_ofs = 2;
                }
            }
            else if (m_mode == 4)
            {
                draw_num = 4;
                skill_kaku_pos_x_ofs = 3;
                skill_kaku_pos_x = 1;
                if ((app.mnuFlg & 8192) != 0)
                {
                    skill_kaku_pos_x = 0;
                }
            }
            // The window is 108 high in battle and 136 outside it.
            if (app.battle_flg)
            {
                window_draw(app, 0, KEY_SENSOR_INIT, 960, 108, 1, 3, 100);
            }
            else
            {
                window_draw(app, 0, KEY_SENSOR_INIT, 960, 136, 1, 3, 100);
            }
            drag_area_set(0, -screen_ofx, -screen_ofy, screen_width, screen_height, 0, 0, 0, 0, 0, 0, 0, 0);
            // The description is drawn only when the list has entries and the menu is not sliding
            // sideways (menu_pos_spd_x is 0).
            if (app.have_item_list_max > 0 && app.menu_pos_spd_x == 0)
            {
                __setColor(app, 16777215);
                setShadowColor(app, 0);
                // An entry of 9999 is an empty list slot and gets no description.
                if (app.have_item_list[app.itemIdx] != 9999)
                {
                    int y;
                    int skl_no2 = 0;
                    chr = app.scr_hensu[269 + app.show_chr];
                    skl_no2 = chr;
                    // Outside battle, the portrait of the character in the shown position is drawn
                    // and the description starts at y 97; in battle there is no portrait and it
                    // starts at y 68.
                    if (!app.battle_flg)
                    {
                        menu_bup_draw_sub(app, 70, 59, skl_no2, 8, 0, 0, 0, -1);
                        if (japan)
                        {
                            for (y = 0; y < 3; y++)
                            {
                                drawString_sub(app, skill_setumei_tbl[app.have_item_list[app.itemIdx] * 3
                                    + y], 220, 97 + y * KEY_DIR_14, 8);
                            }
                        }
                        else
                        {
                            for (y = 0; y < 3; y++)
                            {
                                drawString_sub(app, e_skill_setumei_tbl[app.have_item_list[app.itemIdx] * 3
                                    + y], 220, 97 + y * KEY_DIR_14, 8);
                            }
                        }
                    }
                    else
                    {
                        for (y = 0; y < 3; y++)
                        {
                            // In battle, a skill whose column 8 is 231 has its third line replaced
                            // by a computed amount.
                            if (skill_data_tbl[app.have_item_list[app.itemIdx]][8]
                                == 231 && y == 2)
                            {
                                if (japan)
                                {
                                    // The amount is the value sint_get reads at scr_hensu index
                                    // 308, times skill column 11, divided by 100. Example: 5000
                                    // with column 11 = 10 shows 500.
                                    drawString_sub(app, "現在の消費額："
                                        + get_str_large_num(app, sint_get(app, app.scr_hensu, 308)
                                        * skill_data_tbl[app.have_item_list[app.itemIdx]][11]
                                        / 100, 1), 220, 68 + y * KEY_DIR_14, 8);
                                }
                                else
                                {
                                    drawString_sub(app, "Current amount used: "
                                        + get_str_large_num(app, sint_get(app, app.scr_hensu, 308)
                                        * skill_data_tbl[app.have_item_list[app.itemIdx]][11]
                                        / 100, 1), 220, 68 + y * KEY_DIR_14, 8);
                                }
                            }
                            else
                            {
                                if (japan)
                                {
                                    drawString_sub(app,skill_setumei_tbl[app.have_item_list[app.itemIdx] * 3
                                        + y], 220, 68 + y * KEY_DIR_14, 8);
                                }
                                else
                                {
                                    drawString_sub(app, e_skill_setumei_tbl[app.have_item_list[app.itemIdx] * 3
                                        + y], 220, 68 + y * KEY_DIR_14, 8);
                                }
                            }
                        }
                    }
                }
            }
            // Value passed to item_list_draw2: 2 when frame position is 0, otherwise 1 or 0
            // depending on the current menu selection.
            int more_menu_pos = 0;
            if (skill_kaku_pos_x == 0)
            {
                more_menu_pos = 2;
            }
            else
            {
                if (m_mode == 0 && app.selOptSta == 2)
                {
                    more_menu_pos = 1;
                }
                else
                {
                    // && binds before ||, so this is (m_mode not 4 and selSys not 1) or (m_mode 4
                    // and selPos not 1).
                    if (m_mode != 4 && app.selSys != 1 ||
                        m_mode == 4 && app.selPos != 1)
                    {
                        more_menu_pos = 1;
                    }
                }
            }
            // The name table follows the language; the remaining arguments are the same in all
            // four calls.
            if (japan)
            {
                if (app.battle_flg)
                {
                    item_list_draw2(app, 68, 234, 406, 95, 426, 156, app.have_item_list, skill_name_tbl,
                        app.itemIdxSta, draw_num, app.have_item_list_max, 2,
                        app.itemIdx, more_menu_pos, skill_kaku_pos_x_ofs, up_flg,
                        KEY_DIR_5);
                }
                else
                {
                    item_list_draw2(app, 68, 234, 406, 95, 426, 156, app.have_item_list, skill_name_tbl,
                        app.itemIdxSta, draw_num, app.have_item_list_max, 2,
                        app.itemIdx, more_menu_pos, skill_kaku_pos_x_ofs, up_flg,
                        KEY_DIR_5);
                }
            }
            else
            {
                if (app.battle_flg)
                {
                    item_list_draw2(app, 68, 234, 406, 95, 426, 156, app.have_item_list, e_skill_name_tbl,
                        app.itemIdxSta, draw_num, app.have_item_list_max, 2,
                        app.itemIdx, more_menu_pos, skill_kaku_pos_x_ofs, up_flg,
                        KEY_DIR_5);
                }
                else
                {
                    item_list_draw2(app, 68, 234, 406, 95, 426, 156, app.have_item_list, e_skill_name_tbl,
                        app.itemIdxSta, draw_num, app.have_item_list_max, 2,
                        app.itemIdx, more_menu_pos, skill_kaku_pos_x_ofs, up_flg,
                        KEY_DIR_5);
                }
            }
        }
        // Checked even when flag 8192 skipped the skill screen above.
        if ((app.mnuFlg & 1048576) != 0)
        {
            world_map_show(app);
            if (app.efe_draw_flg != 0)
            {
                efe_draw(app);
            }
        }
    }

    /// <summary>
    /// Maps a skill number to an icon pattern through half-open ranges [from, to); numbers outside
    /// every range give -1.
    /// </summary>
    private int get_skill_icon(int skill_no)
    {
        int i;
        int skill_icon = -1;
        // Rows are icon, first skill, end skill. Example: skill 65 falls in [60, 80) and gets icon
        // 160; skill 80 or above gets -1.
        int[,] skill_icon_tbl = {
			{157,0,KEY_DIR_6},
			{158,KEY_DIR_6,KEY_DIR_26},
			{159,KEY_DIR_26,60},
			{160,60,80}
		};
        for (i = 0; i < skill_icon_tbl.GetLength(0); i++)
        {
            if (skill_no >= skill_icon_tbl[i, 1] && skill_no < skill_icon_tbl[i, 2])
            {
                skill_icon = skill_icon_tbl[i, 0];
                break;
            }
        }

        return skill_icon;
    }

    /// <summary>
    /// Counts party slots scr_hensu[269..274] holding a non-negative character number; six slots
    /// are checked here, while the battle-order helpers search four.
    /// </summary>
    private int player_num_get(GameLib app)
    {
        int i;
        int pc_num = 0;
        for (i = 0; i < 6; i++)
        {

            if (app.scr_hensu[269 + i] >= 0)
            {
                pc_num++;
            }
        }

        return pc_num;
    }


    /// <summary>
    /// Draws the change an item would make for character chr if equipped in slot mode, at (x, y).
    /// mode 0 (or 96 and above) compares attack for each weapon slot; other modes compare attack,
    /// defence and two further stats. The item is equipped through item_soubi_sub to measure the
    /// change, and the slot's previous item is equipped again at the end.
    /// </summary>
    private void soubi_para_draw(GameLib app, int chr, int i_idx, int x, int y, int mode)
    {
        int i;
        int cnt;
        int icon = 0;
        int idx = -1;
        int xx;
        int yy;
        int item_icon_no = 0;
        int mag_up;
        int wp_type;
        int mode_now;
        int[] wp_type_tbl = {
            2,3,4,5,6
        };
        // wp_type_tbl has five entries, so chr must be 0 to 4 or this throws
        // IndexOutOfRangeException.
        wp_type = wp_type_tbl[chr];
        __setColor(app, 16777215);
        setShadowColor(app, 0);
        mode_now = i_idx;
        // A mode of 96 or more names a stored weapon entry: idx = mode - 96 selects scr_hensu[1700
        // + idx], and the comparison runs as weapon mode 0.
        if (mode >= 96)
        {
            idx = mode - 96;
            mode = 0;
        }
        // In a non-weapon slot, the item already equipped there only gets the equipped label and
        // no comparison.
        if (i_idx == app.scr_hensu[soubi_idx_tbl[mode] + chr] && mode != 0)
        {
            setFont(0, KEY_DIR_2);
            if (japan)
            {
                drawString_sub(app, "装備中", x + KEY_ALL_WORK_IDX, y + KEY_DIR_MAX, 9);
            }
            else
            {
                drawString_sub(app, "Equipped", x + KEY_ALL_WORK_IDX, y + KEY_DIR_MAX, 9);
            }
            setFont(0, KEY_DIR_10);
        }
        else
        {
            // Bit chr of item column 3 says whether this character may equip the item; if it is
            // clear, pattern 140 is drawn in place of any numbers.
            if ((item_dat_tbl[i_idx][3] & (1 << chr)) == 0)
            {
                draw_ptn(app, 140, x + 85, y + KEY_DIR_17);
            }
            else
            {
                setFont(0, KEY_DIR_2);
                {
                    int defen;
                    int gekiryoku_sa;
                    int saidaiHPMPsa;
                    int speed_sa;
                    int intelligence_sa;
                    int kougeki_atai;
                    int kougeki_sa;
                    int weapon_mp_sa;
                    gekiryoku_sa = 0;
                    speed_sa = 0;
                    intelligence_sa = 0;
                    defen = 0;
                    kougeki_atai = 0;
                    // Baseline values are taken before anything is changed; every difference below
                    // is new value minus one of these.
                    kougeki_atai = get_equ_wep_atk(app, chr, 0, 0);
                    // Defence is the sum of four per-character arrays, plus amr_def_tbl[item -
                    // 195] when the armour slot (base 522) holds item 195 or above.
                    defen = app.scr_hensu[490 + chr] + app.scr_hensu[570 + chr]
                        + app.scr_hensu[944 + chr] + app.scr_hensu[976 + chr];
                    if (app.scr_hensu[522 + chr] >= 195)
                    {
                        defen += amr_def_tbl[app.scr_hensu[522 + chr] - 195];
                    }
                    // Sum of three arrays; its difference is drawn under the SPD label below.
                    gekiryoku_sa = app.scr_hensu[506 + chr] + app.scr_hensu[578 + chr] + app.scr_hensu[952 + chr];
                    // Sum of three arrays; its difference is drawn under the INT label below.
                    speed_sa = app.scr_hensu[498 + chr] + app.scr_hensu[586 + chr] + app.scr_hensu[960 + chr];
                    // Patterns 129 and 130 are drawn through draw_ptn_sub2 with the scale
                    // arguments given in mag_up.
                    if (mode == 0)
                    {
                        mag_up = 4620;
                        draw_ptn_sub2(app, 130, x + 3, y + 62, mag_up, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0);
                        mag_up = 1520;
                        draw_ptn_sub2(app, 129, x + 117, y + KEY_DIR_12, 100, mag_up, 0, 100, 100, 0, 0, 0, 0, 0, 0);
                        // One comparison per weapon slot, laid out two per row: column i % 2 is
                        // 118 pixels apart and row i / 2 is KEY_DIR_23 apart. Example: slot 3 is
                        // drawn in column 1, row 1.
                        for (i = 0; i < get_wep_soubi_max(app); i++)
                        {
                            int w;
                            int sw_s = 0;
                            int sw_e = 0;
                            int kougeki_ataie;
                            item_icon_no = get_chr_wep_item_no(app, chr, i);
                            // wep_rod_chk on the candidate item (mode_now keeps the original
                            // i_idx) picks attack kind 0, labelled ATK, or 1, labelled MGC.
                            if (wep_rod_chk(app, mode_now) == 0)
                            {
                                w = 0;
                            }
                            else
                            {
                                w = 1;
                            }
                            kougeki_atai = get_equ_wep_atk(app, chr, 0, 0 + w, 0, i);
                            icon = get_chr_wep_param_no(app, chr, i);
                            // For a stored entry, the item value is rebuilt from its 16-bit
                            // record: low byte plus 115 in the low bits, high byte shifted left by
                            // KEY_DIR_2. Example: record 0x0203 gives low part 3 + 115 = 118.
                            if (i_idx != 9999 && idx != -1)
                            {
                                i_idx = (short)(app.scr_hensu[1700 + idx] & 0x00ff);
                                i_idx = (((short)((app.scr_hensu[1700 + idx] >> 8) & 0x00ff)) << KEY_DIR_2)
                                    | ((i_idx & 255) + 115);
                            }
                            // The candidate is equipped in slot i so that get_equ_wep_atk can
                            // measure it; the previous item is equipped again at the end of this
                            // iteration.
                            item_soubi_sub(app, soubi_idx[i], i_idx, chr, -1, 1, 1);
                            kougeki_ataie = get_equ_wep_atk(app, chr, 0, 0 + w, 0, i);
                            // Slots whose attack would not change get no text.
                            if (kougeki_ataie - kougeki_atai != 0)
                            {
                                int dgt;
                                dgt = 3;
                                if ((kougeki_ataie - kougeki_atai) / 1000 != 0)
                                {
                                    dgt = 4;
                                }
                                // The magnitude is drawn as the number; the sign is drawn left of
                                // it, shifted by its digit count times KEY_DIR_SC_UP so it sits
                                // against the first digit.
                                sw_e = kougeki_ataie - kougeki_atai;
                                if (sw_e < 0)
                                {
                                    sw_e *= -1;
                                }
                                sw_s = get_num_keta(app, sw_e);
                                if (kougeki_ataie == kougeki_atai)
                                {
                                    __setColor(app, 16777215);
                                }
                                else if (kougeki_ataie < kougeki_atai)
                                {
                                    // A drop gets a minus sign and one color, a rise gets a plus
                                    // sign and another; full-width signs are used in Japanese.
                                    __setColor(app, 16711680);
                                    if (japan)
                                    {
                                        drawString_sub(app, "－", x + 69 + KEY_DIR_18 + ((i % 2) * 118) - (sw_s * KEY_DIR_SC_UP),
                                    y + KEY_DIR_24 + ((i / 2) * KEY_DIR_23), 8);
                                    }
                                    else
                                    {
                                        drawString_sub(app, "-", x + 69 + KEY_DIR_18 + ((i % 2) * 118) - (sw_s * KEY_DIR_SC_UP),
                                    y + KEY_DIR_24 + ((i / 2) * KEY_DIR_23), 8);
                                    }
                                }
                                else
                                {
                                    __setColor(app, 65535);
                                    if (japan)
                                    {
                                        drawString_sub(app, "＋", x + 69 + KEY_DIR_18 + ((i % 2) * 118) - (sw_s * KEY_DIR_SC_UP),
                                    y + KEY_DIR_24 + ((i / 2) * KEY_DIR_23), 8);
                                    }
                                    else
                                    {
                                        drawString_sub(app, "+", x + 69 + KEY_DIR_18 + ((i % 2) * 118) - (sw_s * KEY_DIR_SC_UP),
                                    y + KEY_DIR_24 + ((i / 2) * KEY_DIR_23), 8);
                                    }
                                }
                                // The number is drawn at x + 69 + KEY_DIR_18 plus the column
                                // offset; the sign above shares this anchor.
                                draw_kazu_str_sub(app, sw_e, 1, x + 69 + KEY_DIR_18 + ((i % 2) * 118),
                                    y + KEY_DIR_24 + ((i / 2) * KEY_DIR_23), 1, 8, KEY_DIR_SC_UP);
                                if (japan)
                                {
                                    if (w == 0)
                                    {
                                        drawString_sub(app, "ＡＴＫ", x + 6 + ((i % 2) * 118), y + KEY_DIR_24 + ((i / 2) * KEY_DIR_23),
                                            8, 14);
                                    }
                                    else
                                    {
                                        drawString_sub(app, "ＭＧＣ", x + 6 + ((i % 2) * 118), y + KEY_DIR_24 + ((i / 2) * KEY_DIR_23),
                                            8, 14);
                                    }
                                }
                                else
                                {
                                    if (w == 0)
                                    {
                                        drawString_sub(app, "ATK", x + 6 + ((i % 2) * 118), y + KEY_DIR_24 + ((i / 2) * KEY_DIR_23),
                                            8, 14);
                                    }
                                    else
                                    {
                                        drawString_sub(app, "MGC", x + 6 + ((i % 2) * 118), y + KEY_DIR_24 + ((i / 2) * KEY_DIR_23),
                                            8, 14);
                                    }
                                }
                            }
                            // A negative item number means the slot was empty, so 9999 is equipped
                            // to empty it again.
                            if (item_icon_no >= 0)
                            {
                                if (mode == 0 && icon > 0)
                                {
                                    // With a positive parameter number, it goes into the bits
                                    // above KEY_DIR_2 and the item number is kept in the low 16
                                    // bits.
                                    item_icon_no = ((icon & 255) << KEY_DIR_2) | (item_icon_no & 65535);
                                }
                                item_soubi_sub(app, soubi_idx[i], item_icon_no, chr, -1, 1, 1);
                            }
                            else
                            {
                                item_soubi_sub(app, soubi_idx[i], 9999, chr, -1, 1, 1);
                            }
                        }
                        setFont(0, KEY_DIR_10);
                    }
                    else
                    {
                        // The current slot value is saved before the candidate is equipped, so it
                        // can be equipped again at the end.
                        item_icon_no = app.scr_hensu[soubi_idx_tbl[mode] + chr];
                        item_soubi_sub(app, mode, i_idx, chr, -1, 1, 1);
                        // First pass: counts how many stats change, so the rows drawn below can be
                        // centred vertically.
                        cnt = 0;
                        saidaiHPMPsa = app.scr_hensu[490 + chr] + app.scr_hensu[570 + chr] +
                            app.scr_hensu[944 + chr] + app.scr_hensu[976 + chr];
                        if (app.scr_hensu[522 + chr] >= 195)
                        {
                            saidaiHPMPsa += amr_def_tbl[app.scr_hensu[522 + chr] - 195];
                        }
                        // The armour slot (base 522) always counts defence, so its DEF row appears
                        // even for a zero change, drawn as 0 with no sign.
                        if (saidaiHPMPsa - defen != 0
                            || soubi_idx_tbl[mode] == 522)
                        {
                            cnt++;
                        }
                        saidaiHPMPsa = app.scr_hensu[506 + chr] + app.scr_hensu[578 + chr] +
                            app.scr_hensu[952 + chr];
                        if (saidaiHPMPsa - gekiryoku_sa != 0)
                        {
                            cnt++;
                        }
                        saidaiHPMPsa = app.scr_hensu[498 + chr] + app.scr_hensu[586 + chr] +
                            app.scr_hensu[960 + chr];
                        if (saidaiHPMPsa - speed_sa != 0)
                        {
                            cnt++;
                        }
                        saidaiHPMPsa = get_equ_wep_atk(app, chr, 0, 0);
                        if (saidaiHPMPsa - kougeki_atai != 0)
                        {
                            cnt++;
                        }
                        // i now counts drawn rows; each row sits at y + KEY_DIR_MAX + i *
                        // KEY_DIR_4 - (cnt - 1) * 9. Example: with cnt 3 the first row is 18
                        // pixels above y + KEY_DIR_MAX.
                        i = 0;
                        saidaiHPMPsa = get_equ_wep_atk(app, chr, 0, 0);
                        // Rows follow a fixed order: attack (STR), defence, the 506 sum (SPD),
                        // then the 498 sum (INT); only changed stats take a row, except defence in
                        // the armour slot.
                        if (saidaiHPMPsa - kougeki_atai != 0)
                        {
                            int dgt;
                            dgt = 3;
                            if ((saidaiHPMPsa - kougeki_atai) / 1000 != 0)
                            {
                                dgt = 4;
                            }
                            kougeki_sa = saidaiHPMPsa - kougeki_atai;
                            if (kougeki_sa < 0)
                            {
                                kougeki_sa *= -1;
                            }
                            weapon_mp_sa = get_num_keta(app, kougeki_sa);
                            if (saidaiHPMPsa == kougeki_atai)
                            {
                                __setColor(app, 16777215);
                            }
                            else if (saidaiHPMPsa < kougeki_atai)
                            {
                                __setColor(app, 16711680);
                                if (japan)
                                {
                                    drawString_sub(app, "－", x + 128 + KEY_DIR_18 - (weapon_mp_sa * KEY_DIR_SC_UP),
                                    y + KEY_DIR_MAX + (((i * KEY_DIR_4) - ((cnt - 1) * 9))), 8);
                                }
                                else
                                {
                                    drawString_sub(app, "-", x + 128 + KEY_DIR_18 - (weapon_mp_sa * KEY_DIR_SC_UP),
                                    y + KEY_DIR_MAX + (((i * KEY_DIR_4) - ((cnt - 1) * 9))), 8);
                                }
                            }
                            else
                            {
                                __setColor(app, 65535);
                                if (japan)
                                {
                                    drawString_sub(app, "＋", x + 128 + KEY_DIR_18 - (weapon_mp_sa * KEY_DIR_SC_UP),
                                    y + KEY_DIR_MAX + (((i * KEY_DIR_4) - ((cnt - 1) * 9))), 8);
                                }
                                else
                                {
                                    drawString_sub(app, "+", x + 128 + KEY_DIR_18 - (weapon_mp_sa * KEY_DIR_SC_UP),
                                    y + KEY_DIR_MAX + (((i * KEY_DIR_4) - ((cnt - 1) * 9))), 8);
                                }
                            }
                            draw_kazu_str_sub(app, kougeki_sa, 1, x + 128 + KEY_DIR_18,
                                y + KEY_DIR_MAX + (((i * KEY_DIR_4) - ((cnt - 1) * 9))), 1, 8, KEY_DIR_SC_UP);
                            if (japan)
                            {
                                drawString_sub(app, "ＳＴＲ", x + 65, y + KEY_DIR_MAX + ((i * KEY_DIR_4)
                                    - ((cnt - 1) * 9)), 8, 14);
                            }
                            else
                            {
                                drawString_sub(app, "STR", x + 65, y + KEY_DIR_MAX + ((i * KEY_DIR_4)
                                    - ((cnt - 1) * 9)), 8, 14);
                            }
                            i++;
                        }
                        // The defence total is rebuilt the same way as the baseline, including the
                        // amr_def_tbl bonus, now with the candidate equipped.
                        saidaiHPMPsa = app.scr_hensu[490 + chr] + app.scr_hensu[570 + chr] +
                            app.scr_hensu[944 + chr] + app.scr_hensu[976 + chr];
                        if (app.scr_hensu[522 + chr] >= 195)
                        {
                            saidaiHPMPsa += amr_def_tbl[app.scr_hensu[522 + chr] - 195];
                        }
                        if (saidaiHPMPsa - defen != 0
                            || soubi_idx_tbl[mode] == 522)
                        {
                            int dgt;
                            dgt = 3;
                            if ((saidaiHPMPsa - defen) / 1000 != 0)
                            {
                                dgt = 4;
                            }
                            kougeki_sa = saidaiHPMPsa - defen;
                            if (kougeki_sa < 0)
                            {
                                kougeki_sa *= -1;
                            }
                            weapon_mp_sa = get_num_keta(app, kougeki_sa);
                            // Reached for the armour slot when defence is unchanged; no sign is
                            // drawn then.
                            if (saidaiHPMPsa == defen)
                            {
                                __setColor(app, 16777215);
                            }
                            else if (saidaiHPMPsa < defen)
                            {
                                __setColor(app, 16711680);
                                if (japan)
                                {
                                    drawString_sub(app, "－", x + 128 + KEY_DIR_18 - (weapon_mp_sa * KEY_DIR_SC_UP),
                                y + KEY_DIR_MAX + (((i * KEY_DIR_4) - ((cnt - 1) * 9))), 8);
                                }
                                else
                                {
                                    drawString_sub(app, "-", x + 128 + KEY_DIR_18 - (weapon_mp_sa * KEY_DIR_SC_UP),
                                y + KEY_DIR_MAX + (((i * KEY_DIR_4) - ((cnt - 1) * 9))), 8);
                                }
                            }
                            else
                            {
                                __setColor(app, 65535);
                                if (japan)
                                {
                                    drawString_sub(app, "＋", x + 128 + KEY_DIR_18 - (weapon_mp_sa * KEY_DIR_SC_UP),
                                y + KEY_DIR_MAX + (((i * KEY_DIR_4) - ((cnt - 1) * 9))), 8);
                                }
                                else
                                {
                                    drawString_sub(app, "+", x + 128 + KEY_DIR_18 - (weapon_mp_sa * KEY_DIR_SC_UP),
                                y + KEY_DIR_MAX + (((i * KEY_DIR_4) - ((cnt - 1) * 9))), 8);
                                }
                            }
                            draw_kazu_str_sub(app, kougeki_sa, 1, x + 128 + KEY_DIR_18,
                                y + KEY_DIR_MAX + (((i * KEY_DIR_4) - ((cnt - 1) * 9))), 1, 8, KEY_DIR_SC_UP);
                            {
                                if (japan)
                                {
                                    // The label is DEF for item numbers below 245 and VIT from 245
                                    // up, judged on the candidate item.
                                    if (mode_now < 245)
                                    {
                                        drawString_sub(app, "ＤＥＦ", x + 65, y + KEY_DIR_MAX + ((i * KEY_DIR_4)
                                            - ((cnt - 1) * 9)), 8, 14);
                                    }
                                    else
                                    {
                                        drawString_sub(app, "ＶＩＴ", x + 65, y + KEY_DIR_MAX + ((i * KEY_DIR_4)
                                            - ((cnt - 1) * 9)), 8, 14);
                                    }
                                }
                                else
                                {
                                    if (mode_now < 245)
                                    {
                                        drawString_sub(app, "DEF", x + 65, y + KEY_DIR_MAX + ((i * KEY_DIR_4)
                                            - ((cnt - 1) * 9)), 8, 14);
                                    }
                                    else
                                    {
                                        drawString_sub(app, "VIT", x + 65, y + KEY_DIR_MAX + ((i * KEY_DIR_4)
                                            - ((cnt - 1) * 9)), 8, 14);
                                    }
                                }
                            }
                            i++;
                        }
                        // Rows use the same running i, so skipping an unchanged stat moves later
                        // rows up.
                        saidaiHPMPsa = app.scr_hensu[506 + chr] + app.scr_hensu[578 + chr] +
                            app.scr_hensu[952 + chr];
                        if (saidaiHPMPsa - gekiryoku_sa != 0)
                        {
                            int dgt;
                            dgt = 3;
                            if ((saidaiHPMPsa - gekiryoku_sa) / 1000 != 0)
                            {
                                dgt = 4;
                            }
                            kougeki_sa = saidaiHPMPsa - gekiryoku_sa;
                            if (kougeki_sa < 0)
                            {
                                kougeki_sa *= -1;
                            }
                            weapon_mp_sa = get_num_keta(app, kougeki_sa);
                            if (saidaiHPMPsa == gekiryoku_sa)
                            {
                                __setColor(app, 16777215);
                            }
                            else if (saidaiHPMPsa < gekiryoku_sa)
                            {
                                __setColor(app, 16711680);
                                if (japan)
                                {
                                    drawString_sub(app, "－", x + 128 + KEY_DIR_18 - (weapon_mp_sa * KEY_DIR_SC_UP),
                                y + KEY_DIR_MAX + (((i * KEY_DIR_4) - ((cnt - 1) * 9))), 8);
                                }
                                else
                                {
                                    drawString_sub(app, "-", x + 128 + KEY_DIR_18 - (weapon_mp_sa * KEY_DIR_SC_UP),
                                y + KEY_DIR_MAX + (((i * KEY_DIR_4) - ((cnt - 1) * 9))), 8);
                                }
                            }
                            else
                            {
                                __setColor(app, 65535);
                                if (japan)
                                {
                                    drawString_sub(app, "＋", x + 128 + KEY_DIR_18 - (weapon_mp_sa * KEY_DIR_SC_UP),
                                y + KEY_DIR_MAX + (((i * KEY_DIR_4) - ((cnt - 1) * 9))), 8);
                                }
                                else
                                {
                                    drawString_sub(app, "+", x + 128 + KEY_DIR_18 - (weapon_mp_sa * KEY_DIR_SC_UP),
                                y + KEY_DIR_MAX + (((i * KEY_DIR_4) - ((cnt - 1) * 9))), 8);
                                }
                            }
                            draw_kazu_str_sub(app, kougeki_sa, 1, x + 128 + KEY_DIR_18,
                                y + KEY_DIR_MAX + (((i * KEY_DIR_4) - ((cnt - 1) * 9))), 1, 8, KEY_DIR_SC_UP);
                            if (japan)
                            {
                                drawString_sub(app, "ＳＰＤ", x + 65, y + KEY_DIR_MAX + ((i * KEY_DIR_4)
                                    - ((cnt - 1) * 9)), 8, 14);
                            }
                            else
                            {
                                drawString_sub(app, "SPD", x + 65, y + KEY_DIR_MAX + ((i * KEY_DIR_4)
                                    - ((cnt - 1) * 9)), 8, 14);
                            }
                            i++;
                        }
                        saidaiHPMPsa = app.scr_hensu[498 + chr] + app.scr_hensu[586 + chr] +
                            app.scr_hensu[960 + chr];
                        if (saidaiHPMPsa - speed_sa != 0)
                        {
                            int dgt;
                            dgt = 3;
                            if ((saidaiHPMPsa - speed_sa) / 1000 != 0)
                            {
                                dgt = 4;
                            }
                            kougeki_sa = saidaiHPMPsa - speed_sa;
                            if (kougeki_sa < 0)
                            {
                                kougeki_sa *= -1;
                            }
                            weapon_mp_sa = get_num_keta(app, kougeki_sa);
                            if (saidaiHPMPsa == speed_sa)
                            {
                                __setColor(app, 16777215);
                            }
                            else if (saidaiHPMPsa < speed_sa)
                            {
                                __setColor(app, 16711680);
                                if (japan)
                                {
                                    drawString_sub(app, "－", x + 128 + KEY_DIR_18 - (weapon_mp_sa * KEY_DIR_SC_UP),
                                y + KEY_DIR_MAX + (((i * KEY_DIR_4) - ((cnt - 1) * 9))), 8);
                                }
                                else
                                {
                                    drawString_sub(app, "-", x + 128 + KEY_DIR_18 - (weapon_mp_sa * KEY_DIR_SC_UP),
                                y + KEY_DIR_MAX + (((i * KEY_DIR_4) - ((cnt - 1) * 9))), 8);
                                }
                            }
                            else
                            {
                                __setColor(app, 65535);
                                if (japan)
                                {
                                    drawString_sub(app, "＋", x + 128 + KEY_DIR_18 - (weapon_mp_sa * KEY_DIR_SC_UP),
                                y + KEY_DIR_MAX + (((i * KEY_DIR_4) - ((cnt - 1) * 9))), 8);
                                }
                                else
                                {
                                    drawString_sub(app, "+", x + 128 + KEY_DIR_18 - (weapon_mp_sa * KEY_DIR_SC_UP),
                                y + KEY_DIR_MAX + (((i * KEY_DIR_4) - ((cnt - 1) * 9))), 8);
                                }
                            }
                            draw_kazu_str_sub(app, kougeki_sa, 1, x + 128 + KEY_DIR_18,
                                y + KEY_DIR_MAX + (((i * KEY_DIR_4) - ((cnt - 1) * 9))), 1, 8, KEY_DIR_SC_UP);
                            if (japan)
                            {
                                drawString_sub(app, "ＩＮＴ", x + 65, y + KEY_DIR_MAX + ((i * KEY_DIR_4)
                                    - ((cnt - 1) * 9)), 8, 14);
                            }
                            else
                            {
                                drawString_sub(app, "INT", x + 65, y + KEY_DIR_MAX + ((i * KEY_DIR_4)
                                    - ((cnt - 1) * 9)), 8, 14);
                            }
                        }
                        setFont(0, KEY_DIR_10);
                        // Equips the saved item again, or 9999 when the slot held a negative
                        // value; this must run after all reads so the character keeps the old
                        // equipment.
                        if (item_icon_no >= 0)
                        {
                            if (mode == 0 && icon > 0)
                            {
                                item_icon_no = ((icon & 255) << KEY_DIR_2) |
                                    (item_icon_no & 65535);
                            }
                            item_soubi_sub(app, mode, item_icon_no, chr, -1, 1, 1);
                        }
                        else
                        {
                            item_soubi_sub(app, mode, 9999, chr, -1, 1, 1);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Equips, per slot, the owned item rated highest and strictly above what is currently worn.
    /// mode 0 runs a weapon pass over every weapon slot and then a pass for the armour slot; any
    /// other mode runs the weapon pass only.
    /// </summary>
    private void saikyou_soubi_set(GameLib app, int chr, int mode)
    {
        int i;
        int j;
        int soubi_type;
        int max;
        int new_wp;
        int eq_wp;
        int s_num;
        // s_num is the number of passes: 2 for mode 0, 1 otherwise.
        s_num = 2;
        if (mode != 0)
        {
            s_num--;
        }
        // Pass 0 covers get_wep_soubi_max slots with types from soubi_idx_sub_tbl; pass 1 covers
        // one slot of type 1.
        for (i = 0; i < s_num; i++)
        {
            if (i == 0)
            {
                max = get_wep_soubi_max(app);
            }
            else
            {
                max = 1;
            }
            for (j = 0; j < max; j++)
            {
                if (i == 0)
                {
                    soubi_type = soubi_idx_sub_tbl[j];
                }
                else
                {
                    soubi_type = i;
                }
                // Rebuilds have_item_list for this slot type; the search below reads that list.
                soubi_list_set_sub(app, chr, soubi_type);
                if (app.have_item_list_max > 0)
                {
                    // The current rating is the starting best: weapon attack of kind 3 for slot j,
                    // or get_soubi_dat of the item in the armour slot (soubi_idx_tbl[1]).
                    eq_wp = 0;
                    int max_num;
                    if (i == 0)
                    {
                        eq_wp = get_equ_wep_atk(app, chr, 3, j);
                    }
                    else
                    {
                        eq_wp = get_soubi_dat(app, app.scr_hensu[soubi_idx_tbl[i] + chr]);
                    }
                    // -1 means nothing beat the current equipment, in which case the slot is left
                    // unchanged.
                    max_num = -1;
                    for (int n = 0; n < app.have_item_list_max; n++)
                    {
                        // Entries of 9999 are empty list slots and are not rated.
                        if (app.have_item_list[n] != 9999)
                        {
                            if (i == 0)
                            {
                                new_wp = get_have_wep_atk(app, app.have_item_list[n], 3);
                            }
                            else
                            {
                                new_wp = get_soubi_dat(app, app.have_item_list[n]);
                            }
                            // Strictly greater, so on a tie the current item stays, and among
                            // equal candidates the earliest in the list wins.
                            if (new_wp > eq_wp)
                            {
                                max_num = n;
                                eq_wp = new_wp;
                            }
                        }
                    }
                    if (max_num >= 0)
                    {
                        int idx = 0;
                        idx = app.have_item_list[max_num];
                        // In the weapon pass the list value is a stored-entry index, decoded from
                        // scr_hensu[1700 + index] the same way as in soubi_para_draw before
                        // equipping.
                        if (i == 0 && idx != 9999)
                        {
                            idx = (short)(app.scr_hensu[1700 + app.have_item_list[max_num]] & 0x00ff);
                            idx = (((short)((app.scr_hensu[1700 + app.have_item_list[max_num]] >> 8) & 0x00ff)) << KEY_DIR_2)
                                | ((idx & 255) + 115);
                        }
                        if (i == 0)
                        {
                            item_soubi(app, soubi_type, idx, chr, -1, 0);
                        }
                        else
                        {
                            // The armour pass equips through soubi_type_tbl2[1], not the type
                            // number used to build the list.
                            item_soubi(app, soubi_type_tbl2[i], idx, chr, -1, 0);
                        }
                    }
                }
            }
        }
    }
}
