public partial class gameSystem
{
    /// <summary>
    /// Pattern numbers for hit markers, indexed by the brk_hit_atr value of each active marker slot
    /// in gctrl_char_disp.
    /// </summary>
    public int[] dam_ptn_tbl;
    /// <summary>
    /// Rows of {x, y} offsets subtracted from a hit marker's position to centre it; row 5 is used
    /// when the chosen pattern is 396, otherwise the row is picked by gchr_dam_atb of that slot.
    /// </summary>
    public int[][] dam_cen_tbl;
    /// <summary>
    /// Resets per-map character, player, menu, projectile, warp, scroll and effect state, and calls
    /// the helper initialisers for effects, movement, NPC and next position along the way.
    /// </summary>
    private void gctrl_gchr_init(GameLib app)
    {
        int a;
        app.move_masu_flg = 0;
        app.chr_disp_off_y = app.chr_disp_off_x = 0;
        app.omori_wit_old = app.omori_wit = -1;
        app.not_worp_dialog_flg = 0;
        // Clears all 8 item display slots so gctrl_char_disp draws no leftover item effects.
        for (a = 0; a < 8; a++)
            app.itemDspCnt[a] = 0;
        // Only one projectile slot exists; tama_make scans the same single slot.
        for (a = 0; a < 1; a++)
            app.tama_flg[a] = 0;
        ply_efe_draw_clr(app);
        app.sikake_idx_max = app.movKey = app.magTrg = app.play_lock_cnt = app.lif_idx_max = 0;
        app.mst_idx_sta = 0;
        // A start of 0 with a max of -1 describes an empty index range; the brk pair below follows
        // the same rule.
        app.mst_idx_max = -1;
        app.brk_idx_sta = 0;
        app.brk_idx_max = -1;
        app.flo_idx_max = 0;
        app.flo_ply_sub_flg = 0;
        app.scr_flg[KEY_DIR_1] = 0;
        app.iniMesFlg = 0;
        app.selSys = 0;
        app.selMnu = 0;
        app.selItm = 0;
        app.selEqu = 0;
        app.mnuFlg = 0;
        app.plyDth = 0;
        app.magSelFlg = 0;
        app.squ_hit_cnt = 0;
        app.brkChrIdx = -1;
        app.item_chk_cnt = 1;
        app.wep_set_skill = -1;
        for (a = 0; a < 2; a++)
            app.ply_rep_pos_flg[a] = 0;
        // Clears both flag words of all 200 characters; with bit 0 of gchr_flg cleared,
        // ply_disp_chk reports -1 for every character until it is flagged again.
        for (a = 0; a < 200; a++)
        {
            app.gchr_flg[a] = 0;
            app.gchr_flg2[a] = 0;
        }
        app.draw_chr_zoom = 100;
        // Rounds the screen height up to a multiple of 60, e.g. 500 gives 559 / 60 = 9, then 9 *
        // 60 = 540; draw_chr_line is the lower clip bound used by draw_chr_sub_sub and
        // draw_chr_cut.
        app.draw_chr_line = (screen_height + 59) / 60 * 60;
        app.draw_fall_line = 0;
        app.draw_chr_line_fall[0] = app.draw_chr_line_fall[1] = (screen_height + 59) / 60 * 60;
        app.draw_chr_zoom_fall[0] = app.draw_chr_zoom_fall[1] = 100;
        app.draw_chr_zoom_idx = app.draw_chr_zoom_idx_sub = -1;
        app.draw_fall_line_fall[0] = app.draw_fall_line_fall[1] = 0;
        app.pshChr = app.pshCnt = -1;
        app.eveChrCnt = 0;
        app.tboxIdx = -1;
        app.rand_tboxIdx = -1;
        app.mov_vec = 0;
        app.mov_joy_old = 0;
        move_chr_init(app);
        // Restores the saved walk-end flag and clears the backup, so a value saved before this
        // reset carries over only once.
        app.player_walk_end_flg = app.player_walk_end_flg_bk;
        app.player_walk_end_flg_bk = 0;
        // Clears bit 13 of every map cell; map_data is indexed [x][y], matching map_size_x by
        // map_size_y.
        for (int b = 0; b < app.map_size_x; b++)
            for (int c = 0; c < app.map_size_y; c++)
                app.map_data[b][c] &= ~(1 << 13);
        app.next_sroll_init = 2;
        app.scr_x = app.scr_y = -9999;
        app.add_scr_x = app.add_scr_y = 0;
        app.ply_sub_jmp_flg_wait = 0;
        app.ply_buf_chk = 0;
        app.ply_sub_num = app.ply_sub_jmp_flg = app.ply_sub_mov_flg = app.ply_sub_jmp_vec = app.ply_chg_flg = app.ply_ent_flg = app.ply_srp_flg = app.ply_sub_srp_flg = 0;
        app.ply_act_flg = app.ply_act_num = -1;
        app.old_ply_act_num = -1;
        app.ply_efe_dis = 0;
        app.chr_eve_num = app.chr_eve_num_sub = -1;
        app.ply_jmp_cnt = 0;
        app.ply_hit_mst = 0;
        app.ply_srp_cnt = app.ply_sub_srp_cnt = app.ply_wit_cnt = 0;
        app.chr_eve_fal_siz = 0;
        // Effect number 5 keeps its counter, level and direction across the reset; any other
        // effect is cleared.
        if (app.ply_efe_num != 5)
        {
            app.ply_efe_num = app.ply_efe_cnt = -1;
            app.ply_efe_level = app.ply_efe_vec = 0;
        }
        app.mag_atk_cnt = 0;
        app.not_mag_cnt = 0;
        app.worp_chr_idx = -1;
        app.ship_chr_idx = -1;
        app.ship_ori_idx = -1;
        app.bomb_chr_idx = -1;
        app.bom_act_pha = 0;
        // Uses the same scr_hensu[299] and scr_hensu[300] pair that gctrl_play_make packs into the
        // per-player position record.
        app.flo_start_idx = get_map_item_num2(app, app.scr_hensu[299], app.scr_hensu[300], 0);
        app.lif_thw_flg = 0;
        app.mst_eve_cnt = app.mst_eve_suc = 0;
        for (a = 0; a < KEY_DIR_6; a++)
            app.mst_eve_pat[a] = 0;
        for (a = 0; a < 10; a++)
            app.brk_hit_atr[a] = app.brk_hit_cnt[a] = 0;
        for (a = 0; a < KEY_ALL_WORK_IDX; a++)
            app.worp_flg[a] = 0;
        app.scr_hensu[84] = -1;
        app.bk_talk_id = -1;
        app.now_hit_worp_idx = -1;
        app.now_hit_chr_num = -1;
        app.worpMukiSub = -1;
        app.worpPosXSub = app.worpPosYSub = -1;
        app.worpPosAddX = app.worpPosAddY = 0;
        ply_npc_init(app);
        app.worp_name_bk = -1;
        app.worp_bit_bk = -1;
        ply_next_pos_init(app);
        app.yuka_dam_posx = -1;
        app.yuka_dam_posy = -1;
        app.yuka_dam_ptn = -1;
        // A pending floor-damage entry in scr_hensu[1082..1084] is moved into the yuka_dam fields
        // and its trigger zeroed, so it is consumed once; when scr_hensu[1082] is 0 or less the
        // three fields stay -1.
        if (app.scr_hensu[1082] > 0)
        {
            app.yuka_dam_posx = app.scr_hensu[1083];
            app.yuka_dam_posy = app.scr_hensu[1084];
            app.yuka_dam_ptn = app.scr_hensu[1082];
            app.scr_hensu[1082] = 0;
        }
        // Releases the talk flag of the character currently talking by setting it to -1 and clears
        // the id, so no conversation carries over.
        if (app.gchr_talk_id != -1)
        {
            app.gchr_talk_flg[app.gchr_talk_id] = -1;
            app.gchr_talk_id = -1;
        }
    }

    /// <summary>
    /// Resets a few game-wide values; a chr_make_pos_typ of 0 makes gctrl_play_make use the
    /// character's own coordinates.
    /// </summary>
    private void gctrl_game_init(GameLib app)
    {
        app.mst_lok_fall = 0;
        app.map_png_num = -1;
        app.worpMuki2 = 3;
        app.local_map_jmp = 0;
        app.chr_make_pos_typ = 0;
    }

    /// <summary>
    /// Places character num at its spawn point; when chr_make_pos_typ is 1, as set by
    /// worp_char_make_set, the warp position is used instead, and the flag is cleared so it applies
    /// to one placement only.
    /// </summary>
    private void gctrl_play_make(GameLib app, int num)
    {
        int a = app.gchr_x[num];
        int b = app.gchr_y[num];
        if (app.chr_make_pos_typ == 1)
        {
            a = app.worpPosX;
            b = app.worpPosY;
        }

        app.chr_make_pos_typ = 0;
        // Snaps down to a multiple of 60 / cel_move_cnt (integer division); with a step of 15, 47
        // becomes 45.
        a = a / (60 / cel_move_cnt) * (60 / cel_move_cnt);
        b = b / (60 / cel_move_cnt) * (60 / cel_move_cnt);
        // Writes the snapped value into old, object, current and spawn positions alike, so the
        // character starts with no movement delta.
        app.gchr_old_x[num] = app.gchr_object_x[num] = app.gchr_x[num] = app.gchr_make_x[num] = (short)a;
        app.gchr_old_y[num] = app.gchr_object_y[num] = app.gchr_y[num] = app.gchr_make_y[num] = (short)b;
        if (num == app.plyIdx)
            app.ply_sub_num = 199;
        // The fixed-point copies hold the position shifted left 16 bits.
        app.ply_fmov_x[num] = app.gchr_x[num] << 16;
        app.ply_fmov_y[num] = app.gchr_y[num] << 16;
        app.ply_fmov_muki[num] = app.gchr_muki[num];
        // Packs the low 6 bits of scr_hensu[299], shifted left 2, with scr_hensu[300]; e.g. 5 and
        // 3 give 5 << 2 | 3 = 23.
        int c = (app.scr_hensu[299] & 63) << 2 | app.scr_hensu[300];
        // Each per-character group (1464, 1466, 1468) is two entries wide, matching the num < 2
        // limit in gctrl_play_pos_set and gctrl_play_muki_set.
        app.scr_hensu[1464 + num] = (short)c;
        app.scr_hensu[1466 + num] = app.gchr_x[num];
        app.scr_hensu[1468 + num] = app.gchr_y[num];
    }

    /// <summary>
    /// For the first two characters only, copies the integer position into the 16.16 fixed-point
    /// fields and then refreshes height through gchr_hig_get from that position; larger indices are
    /// ignored.
    /// </summary>
    private void gctrl_play_pos_set(GameLib app, int num)
    {
        if (num < 2)
        {
            app.ply_fmov_x[num] = app.gchr_x[num] << 16;
            app.ply_fmov_y[num] = app.gchr_y[num] << 16;
            gchr_hig_get(app, num, app.gchr_x[num], app.gchr_y[num]);
        }
    }

    /// <summary>
    /// Same two-character limit as gctrl_play_pos_set, for facing direction.
    /// </summary>
    private void gctrl_play_muki_set(GameLib app, int num)
    {
        if (num < 2)
            app.ply_fmov_muki[num] = app.gchr_muki[num];
    }

    /// <summary>
    /// Arms the warp position for the next gctrl_play_make call, then resets route control and
    /// next-position state.
    /// </summary>
    private void worp_char_make_set(GameLib app)
    {
        app.chr_make_pos_typ = 1;
        GSYS.route_ctrl_init(1);
        ply_next_pos_init(app);
    }

    /// <summary>
    /// Moves pos by size along the axis selected by cod. When the low bit of muki equals cod, bit 1
    /// of muki + 1 picks the sign: muki 0 and 3 add, 1 and 2 subtract. Otherwise, for muki with bit
    /// 2 set (4 to 7), bit 1 of muki picks it: clear subtracts, set adds. Any other case returns
    /// pos unchanged.
    /// </summary>
    private short muki_pos_get2(GameLib app, int cod, short pos, sbyte muki, int size)
    {
        if ((muki & 1) == cod)
        {
            if ((muki + 1 & 2) == 0)
                pos += (short)size;
            else
                pos -= (short)size;
        }
        else if ((muki & 4) != 0)
        {
            if ((muki & 2) == 0)
                pos -= (short)size;
            else
                pos += (short)size;
        }
        return pos;
    }

    /// <summary>
    /// Manhattan distance |x1 - x2| + |y1 - y2|; e.g. (10,4) and (3,9) give 7 + 5 = 12.
    /// </summary>
    private int sub_dis_get2(GameLib app, int x1, int y1, int x2, int y2)
    {
        int a = x1 - x2;
        if (a < 0)
            a *= -1;
        int b = y2 - y1;
        if (b < 0)
            b *= -1;
        return a + b;
    }

    /// <summary>
    /// Splits a speed into x and y parts by angle deg using mulFX with cos_get and sin_get; the y
    /// part is negated, so a positive sine gives a negative y speed.
    /// </summary>
    private void chr_spd_set(GameLib app, int num, short deg, int spd)
    {
        app.gchr_spd_x[num] = mulFX(app, spd, cos_get(deg));
        app.gchr_spd_y[num] = (short)(mulFX(app, spd, sin_get(deg)) * -1);
    }

    private void tama_spd_set(GameLib app, int num, short deg, int sped)
    {
        app.tama_spd_x[num] = mulFX(app, sped, cos_get(deg));
        app.tama_spd_y[num] = (short)(mulFX(app, sped, sin_get(deg)) * -1);
    }

    /// <summary>
    /// Finds the first slot with tama_flg 0, resets every field of that slot and marks it used with
    /// flag 1; returns its index, or -1 when all slots are taken, so callers must check for -1.
    /// </summary>
    private int tama_make(GameLib app)
    {
        int a;
        int b = -1;
        for (a = 0; a < 1; a++)
        {
            if (app.tama_flg[a] == 0)
            {
                b = a;
                break;
            }
        }

        if (b != -1)
        {
            app.tama_near_search_cnt[b] = 0;
            app.tama_near_search_deg[b] = -1;
            app.tama_lv[b] = 0;
            app.tama_flg[b] = 1;
            app.tama_next[b] = 0;
            app.tama_tim[b] = 0;
            app.tama_sch[b] = -1;
            app.tama_ofs_chr[b] = -1;
            app.tama_img[b] = 74;
            app.tama_zan_pat[b] = app.tama_zan_pat2[b] = -1;
            app.tama_zof_x[b] = app.tama_zof_y[b] = 0;
            app.tama_deg_add[b] = 0;
            app.tama_blink[b] = 0;
            app.tama_height[b] = 0;
            app.tama_map_not_hit_cnt[b] = 1;
            app.tama_efe[b] = 99;
            app.tama_img_pat_base[b] = 0;
            app.tama_wait[b] = app.tama_life_cnt[b] = 0;
            app.tama_make_chr[b] = 0;
            app.tama_alpha[b] = 100;
            app.tama_zoom[b] = 100;
            app.tama_search_wait[b] = app.tama_search_dis[b] = 0;
            app.tama_data[b] = 0;
        }

        return b;
    }

    /// <summary>
    /// Creates a stationary timed projectile: position scaled by KEY_DIR_18, all speeds zero, timer
    /// tim, and height from the map cell at posX / 60, posY / 60 masked with KEY_DIR_1. Returns -1
    /// without setting anything when tama_make finds no free slot.
    /// </summary>
    private int time_tama_make(GameLib app, short posX, short posY, short sizX, short sizY, short str, short tim, int flg)
    {
        int a = tama_make(app);
        if (a != -1)
        {
            app.tama_x[a] = posX * KEY_DIR_18;
            app.tama_y[a] = posY * KEY_DIR_18;
            app.tama_size_x[a] = sizX;
            app.tama_size_y[a] = sizY;
            app.tama_str[a] = str;
            app.tama_height[a] = (sbyte)(app.map_dat_height[posX / 60][posY / 60] & KEY_DIR_1);
            app.tama_spd[a] = app.tama_spd_x[a] = app.tama_spd_y[a] = 0;
            app.tama_tim[a] = tim;
            // ORs the caller's flags and fixed flags onto the 1 already set by tama_make.
            app.tama_flg[a] |= flg | KEY_DIR_2 | 2 | KEY_DIR_18;
            app.tama_near_search_cnt[a] = 1;
            app.tama_near_search_deg[a] = -1;
        }

        return a;
    }

    /// <summary>
    /// Draws at full alpha and zoom 100.
    /// </summary>
    private void draw_chr(GameLib app, int idx, int x, int y, int pat, int pri)
    {
        draw_chr_sub(app, idx, x, y, pat, pri, 100, 100);
    }

    /// <summary>
    /// chr_ptn holds 4 entries per pattern: source x, source y, width and height in half units. The
    /// pattern's doubled size is read and half of it subtracted, so x, y become the centre; e.g. a
    /// width entry of 20 gives 40 pixels and moves x left by 20.
    /// </summary>
    private void draw_chr_center(GameLib app, int idx, int x, int y, int pat, int pri, int alpha, int zoom)
    {
        int a;
        int b;
        int c = pat * 4;
        a = (chr_ptn[c + 2] & 255) * 2;
        b = (chr_ptn[c + 3] & 255) * 2;
        x -= a / 2;
        y -= b / 2;
        draw_chr_sub_sub(app, idx, x, y, pat, pri, alpha, zoom, zoom, 0);
    }

    private void draw_chr_sub(GameLib app, int idx, int x, int y, int pat, int pri, int alpha, int zoom)
    {
        draw_chr_sub_sub(app, idx, x, y, pat, pri, alpha, zoom, zoom, 0);
    }

    /// <summary>
    /// Converts priority, clips the pattern to the visible area, applies zoom placement and
    /// requests the sprite. Priority below -10000 becomes -1, 0 becomes y so sprites sort by screen
    /// row, and positive values are offset by 256 * 36 = 9216; negatives from -10000 to -1 pass
    /// through.
    /// </summary>
    private void draw_chr_sub_sub(GameLib app, int idx, int x, int y, int pat, int pri, int alpha, int zoomX, int zoomY, int zoomFlg)
    {
        int a;
        int b;
        int d;
        int e;
        int f;
        int g = app.chr_disp_off_x;
        int h = app.chr_disp_off_y;
        f = app.draw_chr_line;
        if (pri < -10000)
            pri = -1;
        else if (pri >= 0)
        {
            if (pri == 0)
                pri = y;
            else
                pri += 256 * 36;
        }

        pat *= 4;
        a = chr_ptn[pat + 2] * 2;
        d = 0;
        // With zoomFlg 0 the width is trimmed to scr_put_dot_size_x and d counts pixels cut on the
        // left; e.g. x = -10 and width 40 give d = 10, x = 0 and a drawn width of 30.
        if (zoomFlg == 0)
        {
            if (x + a > app.scr_put_dot_size_x)
            {
                a = app.scr_put_dot_size_x - x;
                if (a <= 0)
                    return;
            }
            else if (x + a <= 0)
                return;
            d = 0;
            if (x < 0)
            {
                d = 0 - x;
                x = 0;
            }
        }

        b = chr_ptn[pat + 3] * 2;
        e = 0;
        if (zoomFlg == 0)
        {
            // Same clipping vertically against draw_chr_line, with e counting pixels cut at the
            // top.
            if (y + b > f)
            {
                b = f - y;
                if (b <= 0)
                    return;
            }
            else if (y + b <= 0)
                return;
            e = 0;
            if (y < 0)
            {
                e = 0 - y;
                y = 0;
            }
        }

        x += app.scr_ofs_x;
        y += app.scr_ofs_y;
        // Zoom below 100 keeps the sprite centred horizontally and bottom-aligned: e.g. a = 40, d
        // = 0, zoom 50 shifts x by 20 - 10 = 10. Zoom of 100 or more adds no offset, and zoom
        // below 1 draws nothing.
        if (zoomX < 100 || zoomY < 100)
        {
            if (zoomX < 1 || zoomY < 1)
                return;
            if (zoomFlg == 0)
            {
                x += a / 2 - (a / 2 - d) * zoomX / 100;
                y += b - (b - e) * zoomY / 100;
            }
        }

        // Parts 1 pixel or less in either direction are skipped; pixel values are halved back to
        // source units, the display offsets g and h shift the source position, and zoom is doubled
        // for the request.
        if (d >= 0 && e >= 0 && b - e > 1 && a - d > 1)
        {
            if (idx == -1)
                return;
            // An all_img entry of -1 means no image is loaded for that index, so nothing is drawn.
            if (shared_data.all_img[idx] != -1)
                SprReqSub(shared_data.all_img[idx], x, y, (chr_ptn[pat] * 2 + d + g) / 2, (chr_ptn[pat + 1] * 2 + e + h) / 2, (a - d) / 2, (b - e) / 2, 0, 0, zoomX * 2, zoomY * 2, 0, pri, 0, alpha, 100);
        }
    }

    /// <summary>
    /// Draws an explicit source rectangle after subtracting ofsx and ofsy, with the same clipping
    /// and zoom placement as draw_chr_sub_sub. Here only -1 passes through as priority: 0 becomes
    /// y, any other value including negatives above -10000 gets the 9216 offset.
    /// </summary>
    private void draw_chr_cut(GameLib app, int idx, int x, int y, int sx, int sy, int sizX, int sizY, int ofsx, int ofsy, int pri, int alpha, int zoom)
    {
        x -= ofsx;
        y -= ofsy;
        int a;
        int b;
        int d = app.draw_chr_line;
        if (pri < -10000)
            pri = -1;
        else if (pri != -1)
        {
            if (pri == 0)
                pri = y;
            else
                pri += 256 * 36;
        }

        if (x + sizX > app.scr_put_dot_size_x)
        {
            sizX = app.scr_put_dot_size_x - x;
            if (sizX <= 0)
                return;
        }
        else if (x + sizX <= 0)
            return;
        a = 0;
        if (x < 0)
        {
            a = 0 - x;
            x = 0;
        }

        if (y + sizY > d)
        {
            sizY = d - y;
            if (sizY <= 0)
                return;
        }
        else if (y + sizY <= 0)
            return;
        b = 0;
        if (y < 0)
        {
            b = 0 - y;
            y = 0;
        }

        x += app.scr_ofs_x;
        y += app.scr_ofs_y;
        if (zoom < 100)
        {
            if (zoom < 1)
                return;
            x += sizX / 2 - (sizX / 2 - a) * zoom / 100;
            y += sizY - (sizY - b) * zoom / 100;
        }

        if (a >= 0 && b >= 0 && sizY - b > 1 && sizX - a > 1)
        {
            if (idx == -1)
                return;
            if (shared_data.all_img[idx] != -1)
                SprReq(shared_data.all_img[idx], x, y, (sx + a) / 2, (sy + b) / 2, (sizX - a) / 2, (sizY - b) / 2, 0, 0, zoom * 2, zoom * 2, 0, pri, 0);
        }
    }

    /// <summary>
    /// Returns false for the acting character unless ply_act_flg is 4 or 11, and for every
    /// character other than index 1 while effect 3 or 4 is counting.
    /// </summary>
    private bool obj_draw_chk(GameLib app, int num)
    {
        if (num == app.ply_act_num && app.ply_act_flg != 4 && app.ply_act_flg != 11 || app.ply_efe_cnt >= 0 && num != 1 && (app.ply_efe_num == 3 || app.ply_efe_num == 4))
            return false;
        return true;
    }

    /// <summary>
    /// Returns 1 only for a character with bit 0 of gchr_flg set and character type 1, otherwise
    /// -1.
    /// </summary>
    private int ply_disp_chk(GameLib app, int num)
    {
        if ((app.gchr_flg[num] & 1) == 0 || app.gchr_char_type[num] != 1)
            return -1;
        return 1;
    }

    /// <summary>
    /// Mode 0 resets the overlay queue and draws characters, the acting character, hit markers and
    /// item effects, sorting and transferring each group as its own batch. Other modes draw the
    /// overlay entries queued by gchr_up_disp and then the checkpoint items; since only mode 0
    /// resets the count, it is meant to run before them in a frame.
    /// </summary>
    private void gctrl_char_disp(GameLib app, int mode)
    {
        int a;
        int b;
        int d;
        int e;
        int f;
        int g = 0;
        if (mode == 0)
        {
            app.gchr_up_disp_cnt = 0;
            int h;
            for (a = app.eveChrCnt - 1; a >= 0; a--)
            {
                int i = 0;
                // The player is skipped when ply_efe_num is 3 or more; the sub character and the
                // NPC companion are skipped in their own slots and drawn just before the player
                // instead, in the order NPC, sub character, player.
                if (a == app.plyIdx && app.ply_efe_num >= 3)
                    i = 1;
                if (i == 0 && a != app.ply_sub_num)
                {
                    if (ply_npc_chk(app) == 0 || ply_npc_get(app) != a)
                    {
                        if (obj_draw_chk(app, a))
                        {
                            if (g == 0 && ply_disp_chk(app, a) > 0)
                                g = 1;
                            if (a == app.plyIdx && ply_npc_chk(app) != 0)
                                gctrl_gchr_disp(app, ply_npc_get(app));
                            if (a == app.plyIdx && gchr_chk_life(app, app.ply_sub_num))
                                gctrl_gchr_disp(app, app.ply_sub_num);
                            if (gchr_chk_life(app, a))
                                gctrl_gchr_disp(app, a);
                        }
                    }
                }
            }

            SprReqSort(0, shared_data.spr_req_cnt);
            SprReqTrans(0, shared_data.spr_req_cnt, 1);
            // While effect 3 or 4 is counting, this returns early, skipping the acting character,
            // hit markers, item effects and the final flush.
            if (app.ply_efe_cnt >= 0)
            {
                if (app.ply_efe_num == 3 || app.ply_efe_num == 4)
                    return;
            }

            if (app.ply_act_num > 0)
            {
                if (app.ply_act_flg == 7 || app.ply_act_flg == 6 || (app.scr_hensu[1434] & KEY_DIR_SC_UP) != 0)
                    gctrl_gchr_disp(app, app.ply_act_num);
            }

            SprReqSort(0, shared_data.spr_req_cnt);
            SprReqTrans(0, shared_data.spr_req_cnt, 1);
            for (b = 0; b < 10; b++)
            {
                if (app.brk_hit_cnt[b] > 0)
                {
                    // Attribute 1 alternates between two adjacent patterns using the low bit of
                    // the counter; the marker is placed relative to the scroll and centred with
                    // dam_cen_tbl, and its screen y is used as priority.
                    h = dam_ptn_tbl[app.brk_hit_atr[b]];
                    if (app.brk_hit_atr[b] == 1)
                        h += app.brk_hit_cnt[b] & 1;
                    d = app.brk_chr_x[b] + KEY_DIR_16 - app.scr_x;
                    e = app.brk_chr_y[b] + KEY_DIR_16 - app.scr_y;
                    if (h == 396)
                    {
                        d -= dam_cen_tbl[5][0];
                        e -= dam_cen_tbl[5][1];
                    }
                    else
                    {
                        d -= dam_cen_tbl[app.gchr_dam_atb[b]][0];
                        e -= dam_cen_tbl[app.gchr_dam_atb[b]][1];
                    }
                    draw_chr(app, KEY_DIR_19, d, e, h, e);
                    // The counter only runs down while no menu or magic selection is open, so
                    // markers hold still behind menus.
                    if (app.scr_flg[KEY_DIR_22] == 0 || app.scr_flg[1653] != 0)
                    {
                        if (app.mnuFlg == 0 && app.magSelFlg == 0)
                            app.brk_hit_cnt[b]--;
                    }
                }
            }

            SprReqSort(0, shared_data.spr_req_cnt);
            SprReqTrans(0, shared_data.spr_req_cnt, 1);
            for (b = 0; b < 8; b++)
            {
                if (app.itemDspCnt[b] != 0)
                {
                    // Effects are drawn every frame while the counter exceeds KEY_DIR_26 and only
                    // on even counts below that, which makes them blink; this loop does not change
                    // the counter.
                    if (app.itemDspCnt[b] > KEY_DIR_26 || (app.itemDspCnt[b] & 1) == 0)
                    {
                        f = app.itemDspEfe[b];
                        draw_chr(app, KEY_DIR_19, app.itemDspPosX[b] / KEY_DIR_2 - app.scr_x, app.itemDspPosY[b] / KEY_DIR_2 - app.scr_y, f, app.itemDspPosY[b] / KEY_DIR_2 - app.scr_y);
                    }
                }
            }
        }

        SprReqSort(0, shared_data.spr_req_cnt);
        SprReqTrans(0, shared_data.spr_req_cnt, 1);
        if (mode != 0)
        {
            for (a = 0; a < app.gchr_up_disp_cnt; a++)
                draw_chr_sub(app, app.gchr_up_disp_img[a], app.gchr_up_disp_x[a], app.gchr_up_disp_y[a], app.gchr_up_disp_pat[a], app.gchr_up_disp_pri[a], app.gchr_up_disp_alp[a], app.gchr_up_disp_zom[a]);
            bos_war_item_ckpt_draw(app);
        }
    }

    /// <summary>
    /// Returns 0 when bit 1 of the monster status value is set, otherwise 1; the status index is
    /// the low 16 bits of gchr_stat_idx.
    /// </summary>
    private int monster_shadow_disp_chk(GameLib app, int num)
    {
        int a = 1;
        int b = app.gchr_stat_idx[num] & 65535;
        if ((monster_status_get(app, b, KEY_DIR_SC_DN) & 2) != 0)
            a = 0;
        return a;
    }

    /// <summary>
    /// Mode 0 tests character num, other modes test projectile num. Characters return true at once
    /// in the listed cases and default to 60 by 60 when their width is 0 or less. Each view 0 to
    /// scr_hensu[290] inclusive is tested with margin ofs plus an extra 60 on the left and top;
    /// e.g. a view at x 0, 480 wide, ofs 0 accepts a 60-wide character at x = -50.
    /// </summary>
    private bool chk_scr_area(GameLib app, int num, int x, int y, int ofs, int mod)
    {
        int a;
        int b;
        if (mod == 0)
        {
            if (num < 2 && app.scr_flg[KEY_DIR_1] != 0 || (app.ply_act_num == num || (app.gchr_flg[num] & 8192) != 0))
                return true;
            a = app.gchr_atr_size_x[num];
            b = app.gchr_atr_size_y[num];
            if (a <= 0)
                a = b = 60;
        }
        else
        {
            a = app.tama_size_x[num];
            b = app.tama_size_y[num];
        }

        for (int d = 0; d <= app.scr_hensu[290]; d++)
        {
            if (x + a > app.v2_scr_x[d] - ofs - 60 && x < app.v2_scr_x[d] + ofs + app.v2_scr_put_dot_size_x[d] && y + b > app.v2_scr_y[d] - ofs - 60 && y < app.v2_scr_y[d] + ofs + app.v2_scr_put_dot_size_y[d])
                return true;
        }

        return false;
    }

    /// <summary>
    /// Queues one overlay sprite for the non-zero mode of gctrl_char_disp; at most 8 entries are
    /// kept and further calls are ignored, and values are stored as short.
    /// </summary>
    private void gchr_up_disp(GameLib app, int img, int x, int y, int pat, int pri, int alp, int zom)
    {
        int a = app.gchr_up_disp_cnt;
        if (a >= 0 && a < 8)
        {
            app.gchr_up_disp_img[a] = (short)img;
            app.gchr_up_disp_pat[a] = (short)pat;
            app.gchr_up_disp_x[a] = (short)x;
            app.gchr_up_disp_y[a] = (short)y;
            app.gchr_up_disp_pri[a] = (short)pri;
            app.gchr_up_disp_alp[a] = (short)alp;
            app.gchr_up_disp_zom[a] = (short)zom;
            app.gchr_up_disp_cnt++;
        }
    }
}
