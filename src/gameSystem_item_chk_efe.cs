public partial class gameSystem
{
    /// <summary>
    /// Event table read by chk_event. The outer index is the chk_num passed in, and the middle
    /// index is one candidate entry. In each entry, element 0 is a flag number, and any later
    /// elements are condition words, some followed by a compare value. A negative flag number ends
    /// the candidate list early.
    /// </summary>
    public short[][][] eve_field_map_tbl;
    #region Performs

    /// <summary>
    /// Adds to a held item (flg 1), removes from it (flg 0), or only checks it (flg 2), using
    /// app.item_chk_cnt as the quantity. Returns 1 when the item is still held afterwards, and for
    /// flg 2 only when at least item_chk_cnt are held; otherwise it returns 0. It writes a 0/1/2
    /// holding status to scr_flg[2] and resets item_chk_cnt to 1 on every call, so callers must set
    /// the quantity before each call.
    /// </summary>
    int item_chk(GameLib app, int num, int flg)
    {
        // key stays -1 unless a weapon is actually added, and later code uses that to skip
        // weapon-specific steps.
        int  fff, i, key      = -1;
        int  loop             = 1;
        int  item_flg         = 0;
        int  item_stat        = 0;
        int  item_end         = 660;
        // The untouched item number is kept here because num is rebased below to index the count
        // flags, while the range checks and name lookups need the full number.
        int  queued_item      = num;

        // An add with item 0 means the item number was staged in scr_hensu[302] (0x12e is the same
        // slot). The slot is cleared once read so it is not reused.
        if(flg == 1 && num == 0)
        {
            num                = app.scr_hensu[0x12e];
            app.scr_hensu[302] = 0;
        }

        // Items from 295 up keep their counts in a block 60 slots lower. For example, num 300 maps
        // to scr_flg[600 + 5] = scr_flg[605], while num 10 maps to scr_flg[660 + 10] =
        // scr_flg[670].
        if(num >= 295)
        {
            num += -1 * 295;
            item_end += -1 * 60;
        }

        if(flg == 1)
        {
            if(app.item_chk_cnt > 0)
            {
                // Runs before the count is raised. The item is added to the held-item list when it
                // had no count yet or is missing from the list. Items in 115..294 are never listed
                // here.
                if(app.scr_flg[item_end + num] == 0 || have_item_list_chk(app, queued_item) == 0)
                {
                    if(queued_item < 115 || queued_item >= 295)
                    {
                        have_item_list_add(app, queued_item);
                    }
                }

                // Items 115..194 are weapons. Each unit becomes its own entry through
                // add_have_wep_item instead of a count in scr_flg.
                if(queued_item >= 115 && queued_item < 115 + 80)
                {
                    int addlen = app.item_chk_cnt;
                    // Caps how many weapons are added to the free space. For example, with a max
                    // of 10, 8 held and item_chk_cnt 5, addlen becomes 2. When no space is left,
                    // addlen is 0 or less and the loop does not run.
                    if(get_have_wep_num(app) + addlen > get_now_wep_have_max(app))
                    {
                        addlen = get_now_wep_have_max(app) - get_have_wep_num(app);
                    }

                    for(i = 0; i < addlen; i++)
                    {
                        // A nonzero tbox_wep_param[0] marks that entries 1..5 hold preset
                        // parameters for the new weapon. Otherwise the weapon is created with an
                        // empty parameter array.
                        if(app.tbox_wep_param[0] != 0)
                        {
                            key = add_have_wep_item(
                                app,
                                queued_item,
                                2,
                                new short[]{app.tbox_wep_param[1], app.tbox_wep_param[2], app.tbox_wep_param[3], app.tbox_wep_param[4], app.tbox_wep_param[5]}
                            );
                        }
                        else
                        {
                            key = add_have_wep_item(app, queued_item, 2, new short[]{});
                        }

                        // The high byte of scr_hensu[0x6a4 + key] is the weapon's parameter slot.
                        // A pending skill (not -1) is written to parameter 0x11 of the first
                        // weapon added.
                        if(app.wep_set_skill >= 0)
                        {
                            set_wep_param(
                                app,
                                (short)((app.scr_hensu[0x6a4 + key] >> 8) & 0xff),
                                0x11,
                                app.wep_set_skill
                            );
                            // Clearing it here means later weapons in the same loop do not get the
                            // skill.
                            app.wep_set_skill = -1;
                        }
                    }

                    // When scr_hensu[299] is 0x22 or more, only the last weapon added gets
                    // parameter 0x10 set to 1.
                    if(app.scr_hensu[299] >= 0x22 && key >= 0)
                    {
                        set_wep_param(
                            app,
                            (short)((app.scr_hensu[0x6a4 + key] >> 8) & 0xff),
                            0x10,
                            1
                        );
                    }

                    // The preset parameters are consumed by this call and cleared, so the next
                    // weapon starts without them.
                    for(i = 0; i < app.tbox_wep_param.Length; i++)
                    {
                        app.tbox_wep_param[i] = 0;
                    }
                    // Stores the last added entry plus one, so 0 means nothing was added.
                    app.tbox_wep_idx = (short)(key + 1);
                }
                else
                {
                    // Counts are stored as sbyte, so masking with 255 reads them back as 0..255
                    // before adding. The sum is capped at 99. For example, 97 held plus 5 gives
                    // 102, which is stored as 99.
                    fff = (255 & app.scr_flg[item_end + num]) + app.item_chk_cnt;
                    if(fff > 99)
                    {
                        fff = 99;
                    }
                    app.scr_flg[item_end + num] = (sbyte)fff;
                }
            }
        }
        else if(flg == 0)
        {
            if(app.item_chk_cnt > 0)
            {
                // Removal skips the weapon range 115..194 entirely. Those entries are not touched
                // here.
                if(queued_item < 115 || queued_item >= 115 + 80)
                {
                    fff = (255 & app.scr_flg[item_end + num]) - app.item_chk_cnt;
                    // Removing the last unit clears the slot. For items outside 115..294 it also
                    // calls have_item_list_reset. A removal larger than the count only clears the
                    // slot and never goes negative.
                    if(fff <= 0)
                    {
                        app.scr_flg[item_end + num] = 0;
                        if(queued_item < 115 || queued_item >= 295)
                        {
                            have_item_list_reset(app);
                        }
                    }
                    else
                    {
                        if(fff > 99)
                        {
                            fff = 99;
                        }
                        app.scr_flg[item_end + num] = (sbyte)fff;
                    }
                }
            }
        }

        // Unless this is a check-only call, the item name is placed in code_put_work_str[0] and
        // the item's category is placed in scr_hensu[288]. chrMakChk is also set.
        if(flg != 2)
        {
            app.chrMakChk = true;
            if(queued_item >= 115 && queued_item < 115 + 80)
            {
                // Runs only when a weapon was added. Weapons use their held name, but a nonzero
                // parameter 15 replaces it with a name built from the weapon's slot number via
                // get_wep_name_code.
                if(key >= 0)
                {
                    app.code_put_work_str[0] = get_have_wep_name_code(app, key, 1);
                    if(get_wep_param(app, (short)((app.scr_hensu[0x6a4 + key] >> 8) & 0xff), 15) != 0)
                    {
                        app.code_put_work_str[0] = get_wep_name_code(app, 9999, 0, get_wep_slot_num(app, (short)((app.scr_hensu[0x6a4 + key] >> 8) & 0xff)), 1);
                    }
                }
            }
            else
            {
                // Non-weapon names come from item_nam_tbl or e_item_nam_tbl, depending on the
                // japan setting.
                if(japan)
                {
                    app.code_put_work_str[0] = item_nam_tbl[queued_item];
                }
                else
                {
                    app.code_put_work_str[0] = e_item_nam_tbl[queued_item];
                }
            }

            // Finds the first of the six entries in item_base_tbl that lies above the item. The
            // entry before it is the item's category.
            for(i = 0; i < 6; i++)
            {
                if(queued_item < item_base_tbl[i])
                {
                    break;
                }
            }
            // Packs the category in the high byte and the offset from that category's base in the
            // low byte. For example, an item 5 above item_base_tbl[2] and below item_base_tbl[3]
            // gives 0x0205. If no entry lies above the item, i ends at 6 and category 5 is used.
            app.scr_hensu[288] = (short)((((i - 1) << 8) | (queued_item - item_base_tbl[i - 1])));
        }

        if(queued_item >= 115 && queued_item < 115 + 80)
        {
            // For weapons, the status compares the number of held entries with the current
            // maximum: 2 when full, 1 when some are held, and a return of 0 when none are held.
            i                          = get_have_wep_num(app);
            if(i >= get_now_wep_have_max(app))
            {
                item_stat = 2;
            }
            else if(i > 0)
            {
                item_stat = 1;
            }
            else
            {
                loop = 0;
            }
            item_flg                   = i;
            // A check-only call also returns 0 when fewer than item_chk_cnt are held.
            if(flg == 2 && item_flg < app.item_chk_cnt)
            {
                loop = 0;
            }
        }
        else
        {
            // For other items the stored count decides the status: 2 at the 99 cap, 1 when
            // positive, and a return of 0 otherwise.
            if(app.scr_flg[item_end + num] >= 99)
            {
                item_stat = 2;
            }
            else if(app.scr_flg[item_end + num] > 0)
            {
                item_stat = 1;
            }
            else
            {
                loop = 0;
            }
            item_flg                   = app.scr_flg[item_end + num];
            if(flg == 2 && item_flg < app.item_chk_cnt)
            {
                loop = 0;
            }
        }

        // Status 0 means none held, 1 means some held, and 2 means at the cap.
        app.scr_flg[2]       = (sbyte)item_stat;
        // Restores the default quantity of 1, so a later call without a fresh setting moves one
        // unit.
        app.item_chk_cnt     = 1;

        return loop;
    }

    void draw_item_bar_sub(GameLib app, int x, int y, int idx, int dsp_max, int line_max, int retu, int all_ht)
    {
    }

    void cur_disp(GameLib app, int x, int y, int wh, int ht, int mode)
    {
    }

    /// <summary>
    /// Chooses the equipment check by item number: below 195 checks weapons, 195..244 checks armor,
    /// and the rest goes to ace_soubi_chk. The result is how many matching pieces the character
    /// wears.
    /// </summary>
    int chr_soubi_chk(GameLib app, int idx, int item_no)
    {
        int chk_num = 0;
        if (item_no < 195)
            chk_num = chr_wep_chk(app, idx, item_no);
        else if (item_no < 245)
            chk_num = chr_amr_chk(app, idx, item_no);
        else
            chk_num = ace_soubi_chk(app, idx, item_no);

        return chk_num;
    }

    int chr_wep_chk(GameLib app, int idx, int wep_no)
    {
        int rtv = 0;

        // During battle, only indexes below btl_ply_max are checked, and any other index returns
        // 0. scr_hensu[269 + idx] holds the character number used for the lookup.
        if(!app.battle_flg || idx < app.btl_ply_max)
        {
            // Counts matches across the four weapon slots, so the same weapon worn twice returns
            // 2.
            for(int i = 0; i < 4; i++)
            {
                int tmp = get_chr_wep_item_no(app, app.scr_hensu[269 + idx], (short)i);
                if(tmp == wep_no)
                {
                    rtv++;
                }
            }
        }

        return rtv;
    }

    int chr_amr_chk(GameLib app, int idx, int amr_no)
    {
        int rtv = 0;

        if(!app.battle_flg || idx < app.btl_ply_max)
        {
            // The character's armor is the single value at scr_hensu[522 + character], so the
            // result is 0 or 1.
            if(app.scr_hensu[522 + app.scr_hensu[269 + idx]] == amr_no)
            {
                rtv++;
            }
        }

        return rtv;
    }

    /// <summary>
    /// Sets up the screen effect state that efe_draw renders and disp_efe_ctrl counts down. flg
    /// chooses the effect, time is in doubled ticks, and spd and bg carry per-effect values such as
    /// a speed, a color index, a height, a focus point or a zoom target. Per-row offsets and
    /// fixed-point rates are precomputed here.
    /// </summary>
    void efe_set(GameLib app, int flg, int time, int spd, int bg, int key_wait)
    {
        int i;
        // Doubles the duration, so efe_set(app, 0xd, 5, ...) lasts 10 ticks of disp_efe_ctrl.
        time *= 2;

        // For effects 11 and 12, spd and bg are the x and y of the focus point. 9999 means use
        // 0x1e0 and 0x140, which are half of the 960 by 640 default area used in efe_draw.
        if(flg == 0xc || flg == 0xb)
        {
            if(spd == 9999)
            {
                spd = 0x1e0;
            }
            if(bg == 9999)
            {
                bg = 0x140;
            }
        }

        app.efe_draw_flg      = flg;
        app.efe_draw_st_time  = app.efe_draw_time = time;
        app.efe_draw_spd      = spd;
        app.efe_draw_next_bg  = bg;

        // A bg of 9 takes the value from scr_hensu[1090] instead.
        if(bg == 9)
        {
            app.efe_draw_next_bg = app.scr_hensu[1090];
        }

        app.efe_draw_key_wait = key_wait;

        // Effects 4 and 5 use 32 rows. Each row starts at a random x between -40 and -185 in steps
        // of 5. Its speed, in 1/32 pixel per tick, carries it to x 1048 by the end. For example, a
        // start of -40 with time 20 gives (1048 + 40) * 32 / 20 = 1740.
        if(flg == 5 || flg == 4)
        {
            for(i = 0; i < 0x20; i++)
            {
                app.efe_draw_slide_x[i]   = (short)(0 - (0x28 + srnd(app) % 0x1e * 5));
                app.efe_draw_slide_spd[i] = (short)((1048 - app.efe_draw_slide_x[i]) * 0x20 / time);
            }
        }
        else if(flg == 0x14 || flg == 0x13)
        {
            // Effects 19 and 20 stagger their rows. Rows 0..15 start 8 pixels further left each,
            // and rows 16..31 start at -128 and step right by 8. Every row moves 0x5a0 / time per
            // tick, for example 36 with a doubled time of 40.
            for(i = 0; i < 0x10; i++)
            {
                app.efe_draw_slide_x[i]   = (short)(0 - 8 * i);
                app.efe_draw_slide_spd[i] = (short)(0x5a0 / time);
            }
            for(i = 0x10; i < 0x20; i++)
            {
                app.efe_draw_slide_x[i]   = (short)(0 - 0x80 + 8 * (i - 0x10));
                app.efe_draw_slide_spd[i] = (short)(0x5a0 / time);
            }
        }
        else if(flg == 0xc || flg == 0xb)
        {
            // spd and next_bg are zeroed because efe_draw reads this effect only from
            // efe_para_fix. A time of zero or less is raised to 1 before the divisions.
            app.efe_draw_spd = app.efe_draw_next_bg = 0;
            if(time <= 0)
            {
                time = 1;
            }
            // Four per-tick growth rates in 4096ths of a pixel: the top edge up to y = bg, the
            // bottom edge from bg to the screen height, the left edge up to x = spd, and the right
            // edge from spd to the width. For example, bg 320 and time 8 give (320 << 12) / 8 =
            // 163840, which is 40 pixels per tick.
            app.efe_para_fix[0] = (bg << 12) / time;
            if(screen_ofy != 0)
            {
                // The shift binds more loosely than the subtraction, so the whole difference is
                // shifted. A screen offset replaces the 640 default with screen_height minus the
                // offset.
                app.efe_para_fix[1] = (screen_height - (bg + screen_ofy) << 12) / time;
            }
            else
            {
                app.efe_para_fix[1] = (640 - bg << 12) / time;
            }
            app.efe_para_fix[2] = (spd << 12) / time;
            if(screen_ofx != 0)
            {
                app.efe_para_fix[3] = (screen_width - (spd + screen_ofx) << 12) / time;
            }
            else
            {
                app.efe_para_fix[3] = (960 - spd << 12) / time;
            }
        }
        else if(flg == 21)
        {
            // Effect 21 zooms layer 1 from its current value to spd / 100. next_bg holds the
            // per-tick step in 16.16 fixed point and para_fix[0] holds the start. For example,
            // going from 1.0 to spd 150 over 10 ticks gives a step of 0.5 * 65536 / 10 = 3276.
            app.efe_draw_next_bg = (int)(((float)spd / 100 - layer_zoom[1]) * 65536 / time);
            app.efe_para_fix[0]  = (int)(layer_zoom[1] * 65536);
        }
    }

    /// <summary>
    /// Draws one frame of the effect set by efe_set, using the elapsed ticks (efe_draw_st_time
    /// minus efe_draw_time) that disp_efe_ctrl advances. The drawing area defaults to 960 by 640 at
    /// the origin and moves to the screen offset and size when offsets are set. Finished effects
    /// have bit 0x80 set and match no case, so nothing is drawn for them.
    /// </summary>
    void efe_draw(GameLib app)
    {
        int i, ofs_x, wi, he, wk, ht = 640;

        ofs_x = 0;
        int ofs_y = 0;
        ht    = 640;
        wi    = 960;

        if(screen_ofx != 0)
        {
            ofs_x = -screen_ofx;
            wi    = screen_width;
        }
        if(screen_ofy != 0)
        {
            ofs_y = -screen_ofy;
            ht    = screen_height;
        }

        if(app.gamPha == 0x22)
        {
            str_canvas_flush();
        }

        switch(app.efe_draw_flg)
        {
        case 1:
        case 10:
            ht = screen_height;
            // Flash effect. The color from col_tbl[next_bg] fills the area while (time / 2) % (spd
            // * 2) is below 2. For example, spd 3 gives a cycle of 6 halved ticks with the fill
            // shown on 2 of them.
            if(app.efe_draw_time / 2 % (app.efe_draw_spd * 2) < 2)
            {
                __setColor(app, col_tbl[app.efe_draw_next_bg]);
                _fillRect(ofs_x, ofs_y, wi, ht);
            }
            app.map_rewrite_flg = 1;
            break;
        case 2:
            __setColor(app, 0);
            // Twelve black bars, one every 20 pixels, shrink from wi / 12 - 2 by spd each elapsed
            // tick, stopping at 0. Each bar is right-aligned in its cell. With wi 960 they start
            // 78 wide. A nonzero next_bg limits their height.
            wk = (wi / 0xc) - (app.efe_draw_st_time - app.efe_draw_time) * app.efe_draw_spd - 2;
            if(wk < 0)
            {
                wk = 0;
            }
            if(app.efe_draw_next_bg != 0)
            {
                ht = app.efe_draw_next_bg;
            }

            for(i = 0; i < 0xc; i++)
            {
                _fillRect(ofs_x + (i * 0x14 + 0x14 - wk), ofs_y, wk, ht);
            }

            app.map_rewrite_flg = 1;
            break;
        case 3:
            __setColor(app, 0);
            // The reverse of effect 2: left-aligned bars grow from 2 by spd per tick up to wi /
            // 12.
            wk = (app.efe_draw_st_time - app.efe_draw_time) * app.efe_draw_spd + 2;
            if(wk > wi / 0xc)
            {
                wk = wi / 0xc;
            }
            if(app.efe_draw_next_bg != 0)
            {
                ht = app.efe_draw_next_bg;
            }
            for(i = 0; i < 0xc; i++)
            {
                _fillRect(ofs_x + i * 0x14, ofs_y, wk, ht);
            }
            app.map_rewrite_flg = 1;
            break;
        case 5:
            for(i = 0; i < 0x20; i++)
            {
                __setColor(app, 0);
                // Each 20-pixel row draws a pointed shape from seven strips 8, 16, 24, 32, 24, 16
                // and 8 wide. It moves right by slide_spd / 32 per elapsed tick from the random
                // start set in efe_set.
                he   = app.efe_draw_slide_x[i] + 8 + (app.efe_draw_st_time - app.efe_draw_time) * app.efe_draw_slide_spd[i] / 0x20;
                _fillRect(ofs_x + he, i * 0x14, 8, 2);
                _fillRect(ofs_x + he, i * 0x14 + 2, 0x10, 3);
                _fillRect(ofs_x + he, i * 0x14 + 5, 0x18, 3);
                _fillRect(ofs_x + he, i * 0x14 + 8, 0x20, 4);
                _fillRect(ofs_x + he, i * 0x14 + 0xc, 0x18, 3);
                _fillRect(ofs_x + he, i * 0x14 + 0xf, 0x10, 3);
                _fillRect(ofs_x + he, i * 0x14 + 0x12, 8, 2);
                _fillRect(
                    app.efe_draw_slide_x[i],
                    ofs_x + i * 0x14,
                    8 + (app.efe_draw_st_time - app.efe_draw_time) * app.efe_draw_slide_spd[i] / 0x20,
                    0x14
                );
            }
            break;
        case 4:
            for(i = 0; i < 0x20; i++)
            {
                __setColor(app, 0);
                // 8-pixel rows with the pointed shape on the left side of he. Everything from he
                // to the right edge is filled, and the width is clamped at 0 once he passes wi.
                he   = app.efe_draw_slide_x[i] + (app.efe_draw_st_time - app.efe_draw_time) * app.efe_draw_slide_spd[i] / 0x20;
                _fillRect(ofs_x + he - 8, i * 8, 8, 1);
                _fillRect(ofs_x + he - 0x10, i * 8 + 1, 0x10, 1);
                _fillRect(ofs_x + he - 0x18, i * 8 + 2, 0x18, 1);
                _fillRect(ofs_x + he - 0x20, i * 8 + 3, 0x20, 1);
                _fillRect(ofs_x + he - 0x18, i * 8 + 4, 0x18, 1);
                _fillRect(ofs_x + he - 0x10, i * 8 + 5, 0x10, 1);
                _fillRect(ofs_x + he - 8, i * 8 + 6, 8, 1);
                _fillRect(
                    ofs_x + he,
                    i * 8,
                    wi - he >= 0 ? wi - he : 0,
                    8
                );
            }
            break;
        case 6:
            __setColor(app, 0);
            // Band pairs are ceil(screen_height / 40). A new pair starts each tick, and each band
            // grows 2 pixels per tick up to 20. For example, at elapsed 3 the bands 0..3 are 7, 5,
            // 3 and 1 high.
            he = (screen_height + 0x27) / 0x28;
            for(i = 0; i < he; i++)
            {
                if(1 + app.efe_draw_st_time - app.efe_draw_time <= i)
                {
                    break;
                }
                wk = 1 + (1 + app.efe_draw_st_time - app.efe_draw_time - i - 1) * 2;
                if(wk > 0x14)
                {
                    wk = 0x14;
                }
                // ofs_y is reused here as a shared shift that grows with elapsed ticks up to 14.
                // It moves every band up by the same amount. Top bands step down from the top edge
                // and bottom bands step up from 640.
                ofs_y = 1 + app.efe_draw_st_time - app.efe_draw_time - 1;
                if(ofs_y > 14)
                {
                    ofs_y = 14;
                }
                _fillRect(ofs_x, (-screen_ofy + 14 + i * 0x14) - ofs_y, wi, wk);
                _fillRect(ofs_x, (640 + screen_ofy - 6 - i * 0x14) - ofs_y, wi, wk);
            }
            break;
        case 8:
            __setColor(app, 0);
            // 7864320 is 120 * 65536, so the frame thickness falls from 120 pixels to 0 as time
            // runs out. For example, st 20 and time 10 give 393216 * 10 / 65536 = 60.
            wk = app.efe_draw_time * (7864320 / app.efe_draw_st_time) / 65536;
            for(i = 0; i < 2; i++)
            {
                _fillRect(ofs_x, 0, wi, wk);
                _fillRect(ofs_x, 640 - wk, wi, wk);
            }
            for(i = 0; i < 2; i++)
            {
                _fillRect(ofs_x, wk, wk, 640 - wk * 2);
                _fillRect(ofs_x + wi - wk, wk, wk, 640 - wk * 2);
            }
            app.map_rewrite_flg = 1;
            break;
        case 9:
            __setColor(app, 0);
            // Mirror of effect 8: the frame thickness grows from 0 to 120 over the effect.
            wk = (app.efe_draw_st_time - app.efe_draw_time) * (7864320 / app.efe_draw_st_time) / 65536;
            for(i = 0; i < 2; i++)
            {
                _fillRect(ofs_x, 0, wi, wk);
                _fillRect(ofs_x, 640 - wk, wi, wk);
            }
            for(i = 0; i < 2; i++)
            {
                _fillRect(ofs_x, wk, wk, 640 - wk * 2);
                _fillRect(ofs_x + wi - wk, wk, wk, 640 - wk * 2);
            }
            app.map_rewrite_flg = 1;
            break;
        case 11:
        case 12:
            __setColor(app, 0);
            // Effect 12 grows the four edge rectangles with elapsed ticks toward the focus point,
            // and effect 11 shrinks them with remaining ticks. The +1 keeps the last or first tick
            // from drawing nothing.
            he = app.efe_draw_flg == 0xc ? app.efe_draw_st_time - app.efe_draw_time : app.efe_draw_time;
            he++;
            i = (int)(app.efe_para_fix[1] * he / 4096f);
            wk = (int)(app.efe_para_fix[3] * he / 4096f);
            _fillRect(ofs_x, ofs_y, wi, (int)(app.efe_para_fix[0] * he / 4096f));
            _fillRect(ofs_x, ht - i, wi, i);
            _fillRect(ofs_x, ofs_y, (int)(app.efe_para_fix[2] * he / 4096f), ht);
            _fillRect(ofs_x + (wi - wk), ofs_y, wk, ht);
            break;
        case 13:
        case 14:
            // Black overlay. Effect 13 fades out with remaining time and effect 14 fades in,
            // capped at 255. 255 / st is divided first, so st 20 gives steps of 12 and a peak of
            // 240.
            if(app.efe_draw_flg == 0xd)
            {
                i = 255 / app.efe_draw_st_time * app.efe_draw_time;
            }
            else
            {
                he = app.efe_draw_st_time - app.efe_draw_time;
                i  = 255 / app.efe_draw_st_time * he;
                if(i > 255)
                {
                    i = 255;
                }
            }
            // Blend mode 2 applies only to this fill and is reset to 0 right after, before the 3D
            // batch is flushed.
            shared_data.alpha_mode = 2;
            if(app.efe_draw_next_bg != 0)
            {
                ht = app.efe_draw_next_bg;
            }
            fillRectRGB(ofs_x, ofs_y, wi, ht, 0 | ((i & 0xff) << 0x18), 0, 1);
            shared_data.alpha_mode = 0;
            i3d_flush(app);
            break;
        case 15:
        case 16:
            // Same timing as effects 13 and 14, but a white fill with blend mode 1.
            if(app.efe_draw_flg == 0xf)
            {
                i = 255 / app.efe_draw_st_time * app.efe_draw_time;
            }
            else
            {
                he = app.efe_draw_st_time - app.efe_draw_time;
                i  = 255 / app.efe_draw_st_time * he;
                if(i > 255)
                {
                    i = 255;
                }
            }
            shared_data.alpha_mode = 1;
            if(app.efe_draw_next_bg != 0)
            {
                ht = app.efe_draw_next_bg;
            }
            fillRectRGB(ofs_x, ofs_y, wi, ht, 16777215 | ((i & 0xff) << 0x18), 0, 1);
            shared_data.alpha_mode = 0;
            i3d_flush(app);
            break;
        case 17:
        case 18:
            int p1p2;
            // The sin_get argument steps by 180 / st per elapsed tick. The result is scaled by spd
            // and divided by 65536 to give the alpha.
            i  = 180 / app.efe_draw_st_time * (app.efe_draw_st_time - app.efe_draw_time);
            i  = app.efe_draw_spd * sin_get(i) / 65536;
            // Effect 17 uses the low 24 bits of next_bg as the color with blend mode 2. Effect 18
            // uses white with blend mode 1.
            if(app.efe_draw_flg == 0x11)
            {
                shared_data.alpha_mode = 2;
                p1p2 = (
                    (app.efe_draw_next_bg & 0xFF) |
                    ((app.efe_draw_next_bg >> 8) & 0xFF) << 8 | ((app.efe_draw_next_bg >> 0x10) & 0xFF) << 0x10 |
                    (i & 0xFF) << 0x18
                );
            }
            else
            {
                shared_data.alpha_mode = 1;
                p1p2 = 0xFFFFFF | ((i & 0xFF) << 0x18);
            }
            fillRectRGB(ofs_x, ofs_y, wi, ht, p1p2, 0, 1);
            shared_data.alpha_mode = 0;
            i3d_flush(app);
            break;
        case 20:
            __setColor(app, 0);
            // Even rows grow from their left start positions and odd rows grow in from the right
            // edge, both by slide_spd per tick. The three strips per row give a stepped edge, and
            // the step direction flips for rows from 16 on.
            for(i = 0; i < 0x20; i += 2)
            {
                if(i < 0x10)
                {
                    _fillRect(
                        app.efe_draw_slide_x[i],
                        ofs_x + i * 0x14,
                        (app.efe_draw_st_time - app.efe_draw_time + 1) * app.efe_draw_slide_spd[i] + 8,
                        7
                    );
                    _fillRect(
                        app.efe_draw_slide_x[i],
                        ofs_x + i * 0x14 + 7,
                        (app.efe_draw_st_time - app.efe_draw_time + 1) * app.efe_draw_slide_spd[i] + 4,
                        7
                    );
                    _fillRect(
                        app.efe_draw_slide_x[i],
                        ofs_x + i * 0x14 + 0xe,
                        (app.efe_draw_st_time - app.efe_draw_time + 1) * app.efe_draw_slide_spd[i],
                        6
                    );
                }
                else
                {
                    _fillRect(
                        app.efe_draw_slide_x[i],
                        ofs_x + i * 0x14,
                        (app.efe_draw_st_time - app.efe_draw_time + 1) * app.efe_draw_slide_spd[i],
                        6
                    );
                    _fillRect(
                        app.efe_draw_slide_x[i],
                        ofs_x + i * 0x14 + 6,
                        (app.efe_draw_st_time - app.efe_draw_time + 1) * app.efe_draw_slide_spd[i] + 4,
                        7
                    );
                    _fillRect(
                        app.efe_draw_slide_x[i],
                        ofs_x + i * 0x14 + 0xd,
                        (app.efe_draw_st_time - app.efe_draw_time + 1) * app.efe_draw_slide_spd[i] + 8,
                        7
                    );
                }
            }
            for(i = 1; i < 0x20; i += 2)
            {
                if(i < 0x10)
                {
                    _fillRect(
                        ofs_x + wi + app.efe_draw_slide_x[i] * -1 - (app.efe_draw_st_time - app.efe_draw_time + 1) * app.efe_draw_slide_spd[i] - 8,
                        i * 0x14,
                        (app.efe_draw_st_time - app.efe_draw_time + 1) * app.efe_draw_slide_spd[i] + 8,
                        7
                    );
                    _fillRect(
                        ofs_x + wi + app.efe_draw_slide_x[i] * -1 - (app.efe_draw_st_time - app.efe_draw_time + 1) * app.efe_draw_slide_spd[i] - 4,
                        i * 0x14 + 7,
                        (app.efe_draw_st_time - app.efe_draw_time + 1) * app.efe_draw_slide_spd[i] + 4,
                        7
                    );
                    _fillRect(
                        ofs_x + wi + app.efe_draw_slide_x[i] * -1 - (app.efe_draw_st_time - app.efe_draw_time + 1) * app.efe_draw_slide_spd[i],
                        i * 0x14 + 0xe,
                        (app.efe_draw_st_time - app.efe_draw_time + 1) * app.efe_draw_slide_spd[i],
                        6
                    );
                }
                else
                {
                    _fillRect(
                        ofs_x + wi + app.efe_draw_slide_x[i] * -1 - (app.efe_draw_st_time - app.efe_draw_time + 1) * app.efe_draw_slide_spd[i],
                        i * 0x14,
                        (app.efe_draw_st_time - app.efe_draw_time + 1) * app.efe_draw_slide_spd[i],
                        6
                    );
                    _fillRect(
                        ofs_x + wi + app.efe_draw_slide_x[i] * -1 - (app.efe_draw_st_time - app.efe_draw_time + 1) * app.efe_draw_slide_spd[i] - 4,
                        i * 0x14 + 6,
                        (app.efe_draw_st_time - app.efe_draw_time + 1) * app.efe_draw_slide_spd[i] + 4,
                        7
                    );
                    _fillRect(
                        ofs_x + wi + app.efe_draw_slide_x[i] * -1 - (app.efe_draw_st_time - app.efe_draw_time + 1) * app.efe_draw_slide_spd[i] - 8,
                        i * 0x14 + 0xd,
                        (app.efe_draw_st_time - app.efe_draw_time + 1) * app.efe_draw_slide_spd[i] + 8,
                        7
                    );
                }
            }
            break;
        case 19:
            __setColor(app, 0);
            // The reverse of effect 20. Even-row strips start wi + 120 wide and shrink by
            // slide_spd per tick. Odd rows start 1080 wide and their left edge moves right,
            // uncovering the screen.
            for(i = 0; i < 0x20; i += 2)
            {
                if(i < 0x10)
                {
                    _fillRect(
                        ofs_x + app.efe_draw_slide_x[i],
                        i * 0x14,
                        wi + 120 - (app.efe_draw_st_time - app.efe_draw_time) * app.efe_draw_slide_spd[i] + 8,
                        7
                    );
                    _fillRect(
                        ofs_x + app.efe_draw_slide_x[i],
                        i * 0x14 + 7,
                        wi + 120 - (app.efe_draw_st_time - app.efe_draw_time) * app.efe_draw_slide_spd[i] + 4,
                        7
                    );
                    _fillRect(
                        ofs_x + app.efe_draw_slide_x[i],
                        i * 0x14 + 0xe,
                        wi + 120 - (app.efe_draw_st_time - app.efe_draw_time) * app.efe_draw_slide_spd[i],
                        6
                    );
                }
                else
                {
                    _fillRect(
                        ofs_x + app.efe_draw_slide_x[i],
                        i * 0x14,
                        wi + 120 - (app.efe_draw_st_time - app.efe_draw_time) * app.efe_draw_slide_spd[i],
                        6
                    );
                    _fillRect(
                        ofs_x + app.efe_draw_slide_x[i],
                        i * 0x14 + 6,
                        wi + 120 - (app.efe_draw_st_time - app.efe_draw_time) * app.efe_draw_slide_spd[i] + 4,
                        7
                    );
                    _fillRect(
                        ofs_x + app.efe_draw_slide_x[i],
                        i * 0x14 + 0xd,
                        wi + 120 - (app.efe_draw_st_time - app.efe_draw_time) * app.efe_draw_slide_spd[i] + 8,
                        7
                    );
                }
            }
            for(i = 1; i < 0x20; i += 2)
            {
                if(i < 0x10)
                {
                    _fillRect(
                        ((ofs_x - 120) + app.efe_draw_slide_x[i] * -1) + (app.efe_draw_st_time - app.efe_draw_time) * app.efe_draw_slide_spd[i],
                        i * 0x14,
                        1080 - (app.efe_draw_st_time - app.efe_draw_time) * app.efe_draw_slide_spd[i],
                        7
                    );
                    _fillRect(
                        ((ofs_x - 120) + app.efe_draw_slide_x[i] * -1) + (app.efe_draw_st_time - app.efe_draw_time) * app.efe_draw_slide_spd[i] + 4,
                        i * 0x14 + 7,
                        1080 - (app.efe_draw_st_time - app.efe_draw_time) * app.efe_draw_slide_spd[i] - 4,
                        7
                    );
                    _fillRect(
                        ((ofs_x - 120) + app.efe_draw_slide_x[i] * -1) + (app.efe_draw_st_time - app.efe_draw_time) * app.efe_draw_slide_spd[i] + 8,
                        i * 0x14 + 0xe,
                        1080 - (app.efe_draw_st_time - app.efe_draw_time) * app.efe_draw_slide_spd[i] - 8,
                        6
                    );
                }
                else
                {
                    _fillRect(
                        ((ofs_x - 120) + app.efe_draw_slide_x[i] * -1) + (app.efe_draw_st_time - app.efe_draw_time) * app.efe_draw_slide_spd[i] + 8,
                        i * 0x14,
                        1080 - (app.efe_draw_st_time - app.efe_draw_time) * app.efe_draw_slide_spd[i] - 8,
                        6
                    );
                    _fillRect(
                        ((ofs_x - 120) + app.efe_draw_slide_x[i] * -1) + (app.efe_draw_st_time - app.efe_draw_time) * app.efe_draw_slide_spd[i] + 4,
                        i * 0x14 + 6,
                        1080 - (app.efe_draw_st_time - app.efe_draw_time) * app.efe_draw_slide_spd[i] - 4,
                        7
                    );
                    _fillRect(
                        ofs_x - 120 + app.efe_draw_slide_x[i] * -1 + (app.efe_draw_st_time - app.efe_draw_time) * app.efe_draw_slide_spd[i],
                        i * 0x14 + 0xd,
                        1080 - (app.efe_draw_st_time - app.efe_draw_time) * app.efe_draw_slide_spd[i],
                        7
                    );
                }
            }
            break;
        case 21:
            // Interpolates the zoom linearly from the start value by the per-tick step.
            // disp_efe_ctrl sets the exact target when the effect ends.
            layer_zoom[1] = app.efe_para_fix[0] / 65536f + app.efe_draw_next_bg / 65536f * (app.efe_draw_st_time - app.efe_draw_time);
            break;
        case 22:
            // The step advances every two ticks. Steps 0 and 2 flash the fixed 960 by 640 area
            // white, and steps 3..10 show eight 256 by 128 cells of image 0x27, two per row,
            // stretched over the area. Later steps fill black.
            i = (app.efe_draw_st_time - app.efe_draw_time) / 2;
            if(i < 3)
            {
                if(i % 2 == 0)
                {
                    __setColor(app, 16777215);
                    _fillRect(0, 0, 960, 640);
                }
            }
            else if(i < 11)
            {
                i -= 3;
                SprReqSubF(
                    shared_data.all_img[0x27],
                    ofs_x,
                    ofs_y,
                    i % 2 * 0x100,
                    (i / 2) * 128,
                    0x100,
                    128,
                    0,
                    0,
                    (wi + 2) / 256f,
                    (ht + 2) / 128f,
                    0,
                    -1,
                    0,
                    100,
                    100
                );
            }
            else
            {
                __setColor(app, 0);
                _fillRect(0, 0, 960, 640);
            }
            break;
        }
    }

    /// <summary>
    /// Advances the current effect by one tick and returns true only on the tick its countdown
    /// reaches zero. At the end it sets the 0x80 done bit and runs the wait-phase chain started by
    /// efe_wait_set. It also moves to any pending game phase.
    /// </summary>
    bool disp_efe_ctrl(GameLib app)
    {
        bool rtv = false;
        // On the first tick, the effects that start a pair (2, 4, 8, 11, 13, 15, 19) clear
        // scr_flg[59] and turn scr_flg[177] from 2 to 0.
        if(app.efe_draw_time == app.efe_draw_st_time)
        {
            if(
                app.efe_draw_flg == 2 ||
                app.efe_draw_flg == 4 ||
                app.efe_draw_flg == 8 ||
                app.efe_draw_flg == 0xb ||
                app.efe_draw_flg == 0xd ||
                app.efe_draw_flg == 0xf ||
                app.efe_draw_flg == 0x13
            )
            {
                app.scr_flg[59] = 0;
                if(app.scr_flg[177] == 2)
                {
                    app.scr_flg[177] = 0;
                }
            }
        }

        app.efe_draw_time--;
        if(app.efe_draw_time == 0)
        {
            rtv = true;
            // The effects that finish a pair (3, 5, 9, 12, 14, 16, 20), plus 6 and 22, end by
            // setting not_flip_cnt and scr_flg[59]. Effect 16 sets scr_flg[59] to 3 instead of 1.
            if(
                app.efe_draw_flg == 3 ||
                app.efe_draw_flg == 6 ||
                app.efe_draw_flg == 5 ||
                app.efe_draw_flg == 9 ||
                app.efe_draw_flg == 0xc ||
                app.efe_draw_flg == 0xe ||
                app.efe_draw_flg == 0x10 ||
                app.efe_draw_flg == 0x14 ||
                app.efe_draw_flg == 0x16
            )
            {
                app.not_flip_cnt = 1;
                if(app.efe_draw_flg != 0x10)
                {
                    app.scr_flg[59] = 1;
                }
                else
                {
                    app.scr_flg[59] = 3;
                }
            }
            else if(app.efe_draw_flg == 21)
            {
                // Sets the exact zoom target, removing any rounding drift from the fixed-point
                // steps. zoom_normal_flg is set only when returning to 100.
                layer_zoom[1] = (float)app.efe_draw_spd / 100;
                if(app.efe_draw_spd == 100)
                {
                    zoom_normal_flg = 1;
                }
            }

            // Setting bit 0x80 keeps the effect number readable through & 0x7f while efe_draw
            // stops drawing it.
            app.efe_draw_flg |= 0x80;

            // The wait chain and phase change run only while game_end_flg is 1 or less.
            if(app.game_end_flg <= 1 )
            {
                // Phase 1 comes from efe_wait_set(1). When its closing effect ends, a pending warp
                // is done once (x -1 means none). If scr_hensu[6] is 0, the opening effect and map
                // music start and the chain moves to phase 3.
                if(app.efe_wait_pha == 1)
                {
                    app.efe_wait_pha = 2;
                    if(app.efe_wait_worp_x != -1)
                    {
                        chara_worp(app, app.efe_wait_worp_x, app.efe_wait_worp_y, app.efe_wait_worp_muki);
                        app.efe_wait_worp_x = -1;
                    }

                    if(app.scr_hensu[6] == 0)
                    {
                        efe_wait_set(app, 3);
                        map_bgm_req_set(app, 1);
                    }
                }
                else if(app.efe_wait_pha == 3)
                {
                    // When the opening effect of phase 3 ends, the chain finishes and the effect
                    // number is cleared.
                    app.efe_wait_pha = 0;
                    app.efe_draw_flg = 0;
                }

                // Both 0 and -1 mean no pending phase. It is cleared once used. An ending effect
                // 14 is followed by a 5-tick effect 13 fade, which is doubled to 10.
                if(app.efe_end_next_pha != 0 && app.efe_end_next_pha != -1)
                {
                    app.gamPha       = app.efe_end_next_pha;
                    app.efe_end_next_pha = -1;
                    if((app.efe_draw_flg & 0x7f) == 0xe)
                    {
                        efe_set(app, 0xd, 5, 0, 0, 0);
                    }
                }
            }
        }

        return rtv;
    }

    /// <summary>
    /// Starts an effect centered on the player character. Phase 1 closes and starts the wait chain,
    /// phase 3 opens and finishes it, and phase 4 only closes. The focus point is the character's
    /// position on screen plus 30, passed as spd (x) and bg (y) to efe_set.
    /// </summary>
    void efe_wait_set(GameLib app, int pha)
    {
        int i, j, k;
        // A positive scr_hensu[290] means several views. The view whose character in scr_hensu[291
        // + k] is the player is searched from the last down, and that view's scroll and offset are
        // used.
        if(app.scr_hensu[290] > 0)
        {
            j = app.plyIdx;
            for(k = app.scr_hensu[290]; k >= 0; k--)
            {
                if(app.scr_hensu[291 + k] == j)
                {
                    break;
                }
            }
            i = app.gchr_x[j] - app.v2_scr_x[k] + 30 + app.v2_scr_ofs_x[k];
            j = app.gchr_y[j] - app.v2_scr_y[k] + 30 + app.v2_scr_ofs_y[k];
        }
        else
        {
            // With a single view, the position is taken relative to the main scroll for the
            // character in v2_scr_chr.
            i = app.gchr_x[app.v2_scr_chr] - app.scr_now_x + 30;
            j = app.gchr_y[app.v2_scr_chr] - app.scr_now_y + 30;
        }

        switch(pha)
        {
        case 1:
            efe_set(app, 0xc, 4, i, j, 0);
            app.efe_wait_pha = 1;
            break;
        case 3:
            efe_set(app, 0xb, 4, i, j, 0);
            app.efe_wait_pha = 3;
            break;
        case 4:
            efe_set(app, 0xc, 4, i, j, 0);
            break;
        }
    }

    /// <summary>
    /// Returns the flag number of the first entry in eve_field_map_tbl[chk_num] whose flag
    /// scr_flg[230 + flag] is still 0 and whose conditions all pass. It returns 9999 when none
    /// qualifies. Conditions are checked in order and the first failure rejects the entry.
    /// </summary>
    short chk_event(GameLib app, int place, int chk_num)
    {
        int len, sub_len;
        short[][][] d = eve_field_map_tbl;
        short j, j2, j3, j4, j5, j6, flg_num;

        short ret = 9999;
        len       = d[chk_num].Length;
        for(j = 0; j < len; j++)
        {
            flg_num = d[chk_num][j][0];

            if(flg_num < 0)
            {
                break;
            }

            if(app.scr_flg[230 + flg_num] == 0)
            {
                j6 = 0;

                // Are there any conditions attached?
                if(d[chk_num][j].Length > 1)
                {
                    // Run through all conditions
                    j5      = 1;
                    sub_len = d[chk_num][j].Length;
                    for(; j5 < sub_len; j5++)
                    {
                        // Each condition word keeps its operation in bits 9..15 and a flag or
                        // variable index of 0..511 in bits 0..8.
                        int op = d[chk_num][j][j5] & 0xFE00;

                        // Flag or variable index
                        j2 = (short)(d[chk_num][j][j5] & 0x1FF);

                        // Compare value
                        j4 = 0;
                        // 0x4E00 covers the operations 0x4000, 0x0800, 0x0400 and 0x0200, which
                        // read a compare value from the next element. j5 is advanced past that
                        // value so it is not read as a condition. The flag tests 0x2000 and 0x1000
                        // take no value.
                        if((op & 0x4E00) != 0)
                        {
                            j5++;
                            j4 = d[chk_num][j][j5];
                        }

                        // Flag options
                        switch(op)
                        {
                            // Not equal 0
                            case 0x2000:
                                if(app.scr_flg[j2] == 0)
                                {
                                    j6 = 1;
                                }

                                break;

                            // Equal 0
                            case 0x1000:
                                if(app.scr_flg[j2] != 0)
                                {
                                    j6 = 1;
                                }

                                break;

                            // Greater than or equal
                            case 0x0200:
                                if(app.scr_hensu[j2] < j4)
                                {
                                    j6 = 1;
                                }

                                break;

                            // Equal
                            case 0x0400:
                                if(app.scr_hensu[j2] != j4)
                                {
                                    j6 = 1;
                                }

                                break;

                            // Less than or equal
                            case 0x0800:
                                if(app.scr_hensu[j2] > j4)
                                {
                                    j6 = 1;
                                }

                                break;

                            // Get quantity of items in inventory
                            case 0x4000:
                                j3 = (short)get_have_item_num(app, j2, 0);
                                if(j3 < j4)
                                {
                                    j6 = 1;
                                }

                                break;
                        }

                        // j6 marks a failed condition. An unlisted operation leaves it 0 and
                        // counts as passed.
                        if(j6 != 0)
                        {
                            break;
                        }
                    }
                }

                // An entry with no conditions qualifies as soon as its flag is unset.
                if(j6 == 0)
                {
                    ret = d[chk_num][j][0];
                    break;
                }
            }
        }

        return ret;
    }

    #endregion
}
