/*
 * Draws the field mini-map (a blinking player marker plus an optional pulsing object marker inside
 * a two-ring frame), the floor/name banner, and the select-button hint, and looks up map tile
 * patterns with their animation frames. It also holds a ten-level menu stack of control, draw and
 * return delegates; menu_init must run before add_menu, kill_menu or menu_exec are used. The rest
 * maps positions between scrolling loops, runs the shop pause mode, keeps a one-slot file cache,
 * and reads and writes 96 weapon work records of 9 words each inside app.scr_hensu.
 */
using System;

public partial class gameSystem
{
    // The scr_hensu index of each character's four weapon slots (514, then 2700, 2708, 2716: game_data_init).
    public static int[,] chr_wep_hen_idx_tbl = {
        {514, 2700, 2708, 2716}, {515, 2701, 2709, 2717}, {516, 2702, 2710, 2718}, {517, 2703, 2711, 2719},
        {518, 2704, 2712, 2720}, {519, 2705, 2713, 2721}, {520, 2706, 2714, 2722}, {521, 2707, 2715, 2723} };
    // The scr_hensu index of the work record number (0 none) of each character's four weapons; the code
    // names no place for them, so they take the free words 2788-2819 after the skill lists.
    public static int[,] chr_wep_param_hen_idx_tbl = {
        {2788, 2796, 2804, 2812}, {2789, 2797, 2805, 2813}, {2790, 2798, 2806, 2814}, {2791, 2799, 2807, 2815},
        {2792, 2800, 2808, 2816}, {2793, 2801, 2809, 2817}, {2794, 2802, 2810, 2818}, {2795, 2803, 2811, 2819} };
    /// <summary>
    /// Mini-map image size per size index; mini_map_png_data_tbl column 1 indexes into it.
    /// </summary>
    public int[] mini_map_png_size_tbl;
    /// <summary>
    /// Rows of {map number, size index, x, y of the map's image}, ended by a row whose first value
    /// is -1.
    /// </summary>
    public int[][] mini_map_png_data_tbl;
    // Per tile set and layer, the animated tiles; the sets past its end (all here) have none.
    public int[][][][] map_ani_ofs_tbl = { };
    /// <summary>
    /// One row per menu level, each holding {ctrl, draw, ret}; menu_init allocates the rows.
    /// </summary>
    public static Delegate[][] menu_func_tbl = new Delegate[10][];
    /// <summary>
    /// Number of pushed menu levels; the top level sits at delegate_idx - 1.
    /// </summary>
    public static int delegate_idx;
    /// <summary>
    /// Bottom edge of the last drawn floor banner, written by map_floor_num_draw.
    /// </summary>
    public static int map_name_pos_y;
    public static int[,] slot_to_item_tbl;
    public static int[,] stat_hyoujyou_ofs_tbl;
    /// <summary>
    /// Byte count of the one cache slot; only index 0 exists.
    /// </summary>
    public static int[] file_cash_buff_size = new int[1];
    public static int[] option_bunkai_ok_tbl;
    // The first portrait pattern of each hero (poses at +4, +8, +12, +16); the portrait sheet is missing
    // art, so these patterns have no image and draw nothing.
    public static int[] stat_bup_start_tbl = { 1100, 1120, 1140, 1160 };
    public static int[] stat_hyoujyou_start_tbl;
    public static int[][] home_map_pos_tbl;
    public static int[][] map_floor_num_sp_tbl;
    public static int[][] map_floor_num_tbl;
    public static int[][][] map_floor_num_sp_data;
    /// <summary>
    /// Refers to the same array as gameLibWork.any_buff after file_cash_set succeeds, so later
    /// writes to any_buff change the cached data.
    /// </summary>
    public static sbyte[] file_cash_buff;
    // The tile sheets of each tile set (map_atr_file_table column 1).
    public static string[][] map_png_name_tbl = { new string[] { "field_a" } };
    /// <summary>
    /// Only sets the marker when (mx, my) is not (0, 0) and scr_flg[KEY_DIR_23] is nonzero;
    /// otherwise mini_map_obj_act stays 0 and no marker is drawn.
    /// </summary>
    private void mini_map_obj_pos_set(gameSystem.GameLib app, int mapNum, int mx, int my)
    {
        app.mini_map_obj_act = 0;
        if (mx != 0 || my != 0)
        {
            if (app.scr_flg[KEY_DIR_23] != 0)
            {
                // Linear search over the -1-terminated table; a map with no row leaves the marker
                // off.
                for (int i = 0; this.mini_map_png_data_tbl[i][0] != -1; i++)
                {
                    if (this.mini_map_png_data_tbl[i][0] == mapNum)
                    {
                        int sizeIdx = this.mini_map_png_data_tbl[i][1];
                        int pngSize = this.mini_map_png_size_tbl[sizeIdx];
                        int baseX = this.mini_map_png_data_tbl[i][2];
                        int baseY = this.mini_map_png_data_tbl[i][3];
                        int mapW = app.map_size_x * 60;
                        int mapH = app.map_size_y * 60;
                        // Scales the cell position into image pixels: mx = 10, map_size_x = 20
                        // (mapW 1200) and pngSize 100 give 10 * 60 * 100 / 1200 = 50.
                        int ofsX = mx * 60 * pngSize / mapW;
                        int ofsY = my * 60 * pngSize / mapH;
                        app.mini_map_obj_px = (short)(baseX + ofsX);
                        app.mini_map_obj_py = (short)(baseY + ofsY);
                        app.mini_map_obj_act = 1;
                        break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Marks the current character on the mini-map at (wx, wy) plus the image origin, then draws
    /// the object marker when mini_map_obj_pos_set enabled it.
    /// </summary>
    private void mini_map_pos_draw(gameSystem.GameLib app, int wx, int wy)
    {
        // Saved so the fill texture can be restored after the rectangles, which need it at -1.
        int fill_tex_no = shared_data.fill_tex_no;
        int mapW = app.map_size_x * 60;
        int mapH = app.map_size_y * 60;
        // Pixel position scaled into the image the same way as mini_map_obj_pos_set scales cells.
        int chrX = app.gchr_x[app.v2_scr_chr] * app.mini_map_png_siz / mapW;
        int chrY = app.gchr_y[app.v2_scr_chr] * app.mini_map_png_siz / mapH;
        int px = wx + chrX + app.mini_map_png_px;
        int py = wy + chrY + app.mini_map_png_py;
        // Bit 2 of sysTim flips every 4 ticks, so the marker alternates between two colors.
        if ((app.sysTim >> 2 & 1) != 0)
        {
            shared_data.fill_tex_no = -1;
            this.__setColor(app, 16718311);
        }
        else
        {
            this.__setColor(app, 0);
            shared_data.fill_tex_no = -1;
        }
        // One map cell in image pixels; below 8 it is widened to 8 and shifted by half the growth
        // to stay centred, e.g. size 2 gives ofs 3.
        int size = 60 * app.mini_map_png_siz / mapW;
        if (size < 8)
        {
            int ofs = (8 - size) / 2;
            px -= ofs;
            py -= ofs;
            size = 8;
        }
        this._fillRect(px, py, size, size);
        this.__setColor(app, 0);
        shared_data.fill_tex_no = fill_tex_no;
        if (app.mini_map_obj_act != 0)
        {
            px = wx + app.mini_map_obj_px;
            py = wy + app.mini_map_obj_py;
            // Passes the player marker's size so both markers scale together.
            this.mini_map_obj_pos_draw(app, px, py, size);
        }
    }

    /// <summary>
    /// Draws three nested squares, each inset by step on every side, colored from one row of
    /// colorTbl.
    /// </summary>
    private void mini_map_obj_pos_draw(gameSystem.GameLib app, int wx, int wy, int ww)
    {
        int[][] colorTbl = new int[][]
		{
			new int[]
			{
				16711680,
				16777215,
				16744833
			},
			new int[]
			{
				16744833,
				16744833,
				16777215
			},
			new int[]
			{
				16777215,
				16711680,
				16744833
			},
			new int[]
			{
				16744833,
				16744833,
				16711680
			}
		};
        // Moves to the next color row every 4 ticks, cycling through all four rows every 16 ticks.
        int colIdx = (app.sysTim >> 2) % 4;
        // ww = 12 gives step 2: squares of 12, 8 and 4 pixels at offsets 0, 2 and 4; step is at
        // least 1 and the side never drops below 1.
        int step = ww / 3 / 2;
        if (step <= 0)
        {
            step = 1;
        }
        this.__setColor(app, colorTbl[colIdx][0]);
        this._fillRect(wx, wy, ww, ww);
        for (int i = 0; i < 2; i++)
        {
            wx += step;
            wy += step;
            ww -= step * 2;
            if (ww <= 0)
            {
                ww = 1;
            }
            this.__setColor(app, colorTbl[colIdx][i + 1]);
            this._fillRect(wx, wy, ww, ww);
        }
    }

    /// <summary>
    /// Draws the frame outside the given rectangle: each {width, color} row adds a ring around the
    /// previous one, ended by the -1 row.
    /// </summary>
    private void mini_map_waku_draw(gameSystem.GameLib app, int x, int y, int w, int h)
    {
        int[][] frameTbl = new int[][]
		{
			new int[]
			{
				2,
				8421504
			},
			new int[]
			{
				2,
				16777215
			},
			new int[]
			{
				-1
			}
		};
        for (int i = 0; frameTbl[i][0] != -1; i++)
        {
            int width = frameTbl[i][0];
            // Grows the rectangle outward before drawing its four edges; x = 10, w = 100 become 8,
            // 104 for the first ring and 6, 108 for the second.
            x -= width;
            y -= width;
            w += width * 2;
            h += width * 2;
            this.__setColor(app, frameTbl[i][1]);
            this._fillRect(x, y, w, width);
            this._fillRect(x, y, width, h);
            this._fillRect(x, y + h - width, w, width);
            this._fillRect(x + w - width, y, width, h);
        }
    }

    private void scr_go_pause_init(gameSystem.GameLib app)
    {
        this.scr_go_pause_req(app, 0);
    }

    /// <summary>
    /// Mode 2 only raises the kill request and keeps the current mode; any other mode becomes the
    /// mode and cancels a pending kill.
    /// </summary>
    private void scr_go_pause_req(gameSystem.GameLib app, int mode)
    {
        if (mode == 2)
        {
            app.scr_go_pause_kill = 1;
            return;
        }
        app.scr_go_pause_mode = (short)mode;
        app.scr_go_pause_kill = 0;
    }

    /// <summary>
    /// Only mode 1 (the shop) has work each frame.
    /// </summary>
    private void scr_go_pause_ctrl(gameSystem.GameLib app)
    {
        short scr_go_pause_mode = app.scr_go_pause_mode;
        if (scr_go_pause_mode == 1)
        {
            this.scr_go_pause_shop_exec(app);
        }
    }

    private void scr_go_pause_shop_exec(gameSystem.GameLib app)
    {
        // A kill request clears the shop word scr_hensu[303], returns to mode 0 and clears both
        // key-change flags.
        if (app.scr_go_pause_kill != 0)
        {
            app.scr_hensu[303] = 0;
            this.scr_go_pause_init(app);
            app.chg_key_flg = (app.chg_key_flgw = 0L);
            return;
        }
        app.sftKeyChg = 3;
        // scr_hensu[303] is read again after the call; once it is 0 the pause mode returns to 0.
        this.select_shop_item(app, app.scr_hensu[303]);
        if (app.scr_hensu[303] == 0)
        {
            this.scr_go_pause_init(app);
        }
    }

    /// <summary>
    /// Bits 0-1 of mapNum pick the floor column and bits 2-7 the table row; mapNum 22 reads row 5,
    /// column 2, and column 9 of the row holds the name index.
    /// </summary>
    private void map_floor_num_get(gameSystem.GameLib app, int mapNum)
    {
        int floorIdx = mapNum & 3;
        int tblIdx = mapNum >> 2 & 63;
        app.map_floor_num_flo = gameSystem.map_floor_num_tbl[tblIdx][floorIdx];
        app.map_floor_num_nam = gameSystem.map_floor_num_tbl[tblIdx][9];
        app.map_floor_num_typ = 0;
        app.map_floor_num_idx = 0;
        // A match in the -1-terminated special table records its type and data index for
        // map_floor_num_sp_get; no match leaves both at 0.
        for (int i = 0; gameSystem.map_floor_num_sp_tbl[i][0] != -1; i++)
        {
            if (gameSystem.map_floor_num_sp_tbl[i][0] == mapNum)
            {
                app.map_floor_num_typ = gameSystem.map_floor_num_sp_tbl[i][1];
                app.map_floor_num_idx = gameSystem.map_floor_num_sp_tbl[i][2];
                break;
            }
        }
    }

    /// <summary>
    /// Overrides the floor and name with one row of map_floor_num_sp_data[idx]; rows are counted up
    /// to the first whose floor value is 99.
    /// </summary>
    private void map_floor_num_sp_get(gameSystem.GameLib app)
    {
        int typ = app.map_floor_num_typ;
        int idx = app.map_floor_num_idx;
        int sel = -1;
        int cnt = 0;
        // With type 0 cnt stays 0, so no row is chosen and the values from map_floor_num_get
        // remain.
        if (typ != 0 && idx >= 0)
        {
            cnt = 0;
            while (gameSystem.map_floor_num_sp_data[idx][cnt][0] != 99)
            {
                cnt++;
            }
        }
        switch (typ)
        {
        case 1:
            sel = app.scr_stop_idx;
            break;
        case 2:
            // Type 2 chooses the row by the player's height value for the direction given by the
            // low two bits of gchr_muki.
            sel = app.gchr_height[app.plyIdx][app.gchr_muki[app.plyIdx] & 3];
            break;
        }
        if (sel >= 0 && sel < cnt)
        {
            app.map_floor_num_flo = gameSystem.map_floor_num_sp_data[idx][sel][0];
            app.map_floor_num_nam = gameSystem.map_floor_num_sp_data[idx][sel][1];
        }
    }

    private void map_floor_num_draw(gameSystem.GameLib app)
    {
        int disp = 1;
        // Floor 0 means no banner; it is also hidden while the listed message and lock states
        // hold.
        if (app.map_floor_num_flo == 0 || app.scr_msg_wait == 3 || this.Scr_lock_chk(app) || app.scr_flg[KEY_DIR_1] != 0)
        {
            disp = 0;
        }
        if (disp > 0)
        {
            int floor = app.map_floor_num_flo;
            int nameIdx = app.map_floor_num_nam;
            string name_str;
            if (japan)
            {
                name_str = gameSystem.map_str[nameIdx];
            }
            else
            {
                name_str = gameSystem.e_map_str[nameIdx];
            }
            // Floor 3 shows "name : 3F"; floor -2 is negated and shows "name : B2F".
            if (floor > 0)
            {
                name_str = name_str + " : " + floor + "F";
            }
            else
            {
                floor *= -1;
                name_str = name_str + " : B" + floor + "F";
            }
            shared_data.sys_2d_ofs_x = 0;
            shared_data.sys_2d_ofs_y = 0;
            // Box width is the text width plus KEY_DIR_18 of padding, centred on the screen.
            int width = this.get_str_width(name_str) + KEY_DIR_18;
            int height = KEY_DIR_26;
            int px = (this.screen_width - width) / 2;
            // Banner height follows cock_draw_alpha; map_name_pos_y keeps its bottom edge for
            // other layout code.
            int py = gameSystem.cock_draw_alpha - 100;
            gameSystem.map_name_pos_y = py + height;
            this.fillRectRGB(px, py, width, height, -2145378272, -1, 1);
            int srcX = 0;
            int srcY = 0;
            int srcW = 160;
            int srcH = KEY_DIR_ANA_ALL;
            // Draws the left end piece from font sheet 2 centred on the box's left edge; the right
            // piece uses the next row (srcY = srcH) and is centred on the right edge.
            this.SprReqSub(shared_data.sys_tex_font[2], px - srcW / 2, py, srcX / 1, srcY / 1, srcW / 1, srcH / 1, 0, 0, 100, 100, 0, -1, 0, 100, 100);
            srcY = srcH;
            this.SprReqSub(shared_data.sys_tex_font[2], px + width - srcW / 2, py, srcX / 1, srcY / 1, srcW / 1, srcH / 1, 0, 0, 100, 100, 0, -1, 0, 100, 100);
            this.__setColor(app, 16777215);
            // Text goes at the box's horizontal middle, 4 pixels below its top.
            this.drawString_sub(app, name_str, px + width / 2, py + 4, 1);
        }
    }

    private void home_map_set(gameSystem.GameLib app, int mapNum)
    {
        // Records the map as the home map only when scr_flg[1660] is 0 and the map appears in
        // home_map_pos_tbl.
        if (app.scr_flg[1660] == 0 && this.home_map_idx_get(app, mapNum) != -1)
        {
            app.scr_hensu[1441] = (short)mapNum;
        }
    }

    /// <summary>
    /// Returns the row of mapNum in the -1-terminated home table, or -1 when absent.
    /// </summary>
    private int home_map_idx_get(gameSystem.GameLib app, int mapNum)
    {
        int result = -1;
        int idx = 0;
        while (gameSystem.home_map_pos_tbl[idx][0] != -1)
        {
            int tblMap = gameSystem.home_map_pos_tbl[idx][0];
            if (tblMap == mapNum)
            {
                result = idx;
                break;
            }
            idx++;
        }
        return result;
    }

    /// <summary>
    /// Allocates the inner arrays of the jagged work arrays; code that indexes gchr_height,
    /// map_data and the others needs this run first.
    /// </summary>
    private void gctrl_mem_init(gameSystem.GameLib app)
    {
        int i = 0;
        while (i < 200)
        {
            app.gchr_height[i] = new sbyte[4];
            i++;
        }
        i = 0;
        while (i < KEY_DIR_SC_UP)
        {
            app.ply_pos_buf[i] = new short[2];
            i++;
        }
        i = 0;
        while (i < SYS_KEY_BUTTON_ON)
        {
            app.map_data[i] = new int[SYS_KEY_BUTTON_ON];
            app.map_data_put[i] = new int[SYS_KEY_BUTTON_ON];
            app.map_atr_cnt[i] = new sbyte[SYS_KEY_BUTTON_ON];
            app.map_dat_height[i] = new sbyte[SYS_KEY_BUTTON_ON];
            i++;
        }
        i = 0;
        while (i < 8)
        {
            this.spc_key_buff[i] = new long[6];
            i++;
        }
        i = 0;
        while (i < 2)
        {
            app.hako_nose_chr[i] = new sbyte[9];
            i++;
        }
    }

    /// <summary>
    /// Reads up to 524288 bytes into the shared any_buff and returns cache slot 0, or -1 when the
    /// read returns 0 or less, leaving the previous cache untouched.
    /// </summary>
    private int file_cash_set(string fname)
    {
        sbyte[] any_buff = Glb.Wk.game_system.gameLibWork.any_buff;
        int size = this.file_read(fname, any_buff, 0, 524288);
        int result = -1;
        if (size > 0)
        {
            result = 0;
            gameSystem.file_cash_buff = any_buff;
            gameSystem.file_cash_buff_size[result] = size;
        }
        return result;
    }

    /// <summary>
    /// There is a single cache slot, so fidx does not affect the result.
    /// </summary>
    private sbyte[] file_cash_buff_get(int fidx)
    {
        return gameSystem.file_cash_buff;
    }

    private int file_cash_size_get(int fidx)
    {
        return gameSystem.file_cash_buff_size[fidx];
    }

    /// <summary>
    /// Converts pixel (x, y) to a 60-pixel cell and returns its tile pattern for layer 0 or the
    /// extra layer, advanced to the current animation frame.
    /// </summary>
    private int map_ptn_no_get(gameSystem.GameLib app, int x, int y, int layer)
    {
        int aniIdx = 9999;
        int minX = app.scr_min_x / 60;
        int maxX = app.scr_max_x / 60;
        int minY = app.scr_min_y / 60;
        int maxY = app.scr_max_y / 60;
        int pngIdx = this.gctrl_map_png_idx_get(app);
        // An index past the table's end leaves aniIdx at 9999, which skips the animation step.
        if (pngIdx >= 0 && pngIdx < this.map_ani_ofs_tbl.Length && this.map_ani_ofs_tbl[pngIdx][layer][0][0] != -1)
        {
            aniIdx = pngIdx;
        }
        int cellX = x / 60;
        int cellY = y / 60;
        int ptn;
        // Cells outside the scroll bounds read as pattern 0.
        if (cellY < minY || cellY >= maxY || cellX < minX || cellX >= maxX)
        {
            ptn = 0;
        }
        else if (layer == 0)
        {
            // Layer 0 keeps the low 16 bits of the placed data; other layers keep the low 8 bits
            // of map_ex_data, but -1 passes through unchanged.
            ptn = (app.map_data_put[cellX][cellY] & 65535);
        }
        else
        {
            ptn = app.map_ex_data[cellX][cellY];
            if (ptn != -1)
            {
                ptn &= 255;
            }
        }
        if (aniIdx != 9999)
        {
            for (int i = 0; i < this.map_ani_ofs_tbl[aniIdx][layer].Length; i++)
            {
                // Entries are {base, wait, alt frames...}, so frames = base plus alternates: {12,
                // 8, 40, 41} gives 3, and sysTim 20 gives 20 / 8 % 3 = 2, i.e. pattern 41.
                int frameCnt = this.map_ani_ofs_tbl[aniIdx][layer][i].Length - 2 + 1;
                int basePtn = this.map_ani_ofs_tbl[aniIdx][layer][i][0];
                int wait = this.map_ani_ofs_tbl[aniIdx][layer][i][1];
                if (basePtn == ptn)
                {
                    int frame = app.sysTim / wait % frameCnt;
                    // Frame 0 keeps the base pattern and the search goes on to later entries.
                    if (frame != 0)
                    {
                        ptn = this.map_ani_ofs_tbl[aniIdx][layer][i][2 + frame - 1];
                        break;
                    }
                }
            }
        }
        return ptn;
    }

    /// <summary>
    /// Compares the current map's tile sheet name (map_atr_file_table column 1) by string value
    /// with every set's names and returns the first matching set, or -1.
    /// </summary>
    private int gctrl_map_png_idx_get(gameSystem.GameLib app)
    {
        int result = -1;
        for (int i = 0; i < gameSystem.map_png_name_tbl.Length; i++)
        {
            for (int j = 0; j < gameSystem.map_png_name_tbl[i].Length; j++)
            {
                if (gameSystem.map_atr_file_table[app.scr_hensu[299]][1] == gameSystem.map_png_name_tbl[i][j])
                {
                    result = i;
                    // Setting i to Length ends the outer loop as well after the inner break.
                    i = gameSystem.map_png_name_tbl.Length;
                    break;
                }
            }
        }
        return result;
    }

    private void ship_btn_ctrl_init(gameSystem.GameLib app)
    {
        app.ship_btn_ctrl_typ = 0;
    }

    /// <summary>
    /// Sets ship_btn_ctrl_typ from the low byte of the ride flag: on foot, tid 2 gives 2 and tid 1
    /// gives 3; on ride 1 or 2 it is 1 when the matching get-off check passes; any other case gives
    /// 0.
    /// </summary>
    private void ship_btn_ctrl(gameSystem.GameLib app, int tid)
    {
        int ride = app.scr_flg[KEY_DIR_23] & 255;
        app.ship_btn_ctrl_typ = 0;
        if (ride == 0)
        {
            if (tid == 2)
            {
                app.ship_btn_ctrl_typ = 2;
            }
            else if (tid == 1)
            {
                app.ship_btn_ctrl_typ = 3;
            }
        }
        else if (ride == 1)
        {
            if (this.ship_oriru_chk(app) != 0)
            {
                app.ship_btn_ctrl_typ = 1;
            }
        }
        else if (ride == 2 && this.airship_oriru_chk(app, 2) != 0)
        {
            app.ship_btn_ctrl_typ = 1;
        }
    }

    /// <summary>
    /// Chooses the select-button hint: 1 from the save state by default, replaced by 5 (ride 2) or
    /// 7 (ride 1) when getting off is possible, or by 2 or 6 on foot for ship_btn_ctrl types 2 and
    /// 3.
    /// </summary>
    private int select_btn_typ_get(gameSystem.GameLib app)
    {
        int btnTyp = 0;
        if (app.sys_save[KEY_DIR_14] > 1 && app.sys_save[KEY_DIR_17] == 0)
        {
            btnTyp = 1;
        }
        int ride = app.scr_flg[KEY_DIR_23] & 255;
        if (ride == 2)
        {
            if (app.ship_btn_ctrl_typ == 1)
            {
                btnTyp = 5;
            }
        }
        else if (ride == 1)
        {
            if (app.ship_btn_ctrl_typ == 1)
            {
                btnTyp = 7;
            }
        }
        else if (app.ship_btn_ctrl_typ == 2)
        {
            btnTyp = 2;
        }
        else if (app.ship_btn_ctrl_typ == 3)
        {
            btnTyp = 6;
        }
        return btnTyp;
    }

    private void select_btn_draw(gameSystem.GameLib app, int btnTyp, int wx, int wy, int alpha)
    {
        int pushed = 0;
        // Pushed only when not_flip_cnt is 0 and the select bit is set in joy; only type 1 uses
        // it.
        if (app.not_flip_cnt == 0 && (app.joy & _KEY_DIR_SELECT) != 0L)
        {
            pushed = 1;
        }
        if (btnTyp == 1)
        {
            int texNo;
            if (pushed != 0)
            {
                texNo = shared_data.sys_tex_font[1];
            }
            else
            {
                texNo = shared_data.sys_tex_font[0];
            }
            this.SprReqSub(texNo, wx, wy, -1, -1, -1, -1, 0, 0, 100, 100, 0, -1, 0, alpha, 100);
            return;
        }
        if (btnTyp != 0)
        {
            // Indexed by button type 0-7; types 2, 5, 6 and 7 have a pattern drawn over the button
            // image, and -1 entries draw nothing.
            int[] ptnTbl = new int[]
			{
				-1,
				-1,
				SYS_KEY_BUTTON_ON,
				-1,
				-1,
				257,
				SYS_KEY_BUTTON_ON,
				257
			};
            int ptnNo = ptnTbl[btnTyp];
            if (ptnNo != -1)
            {
                this.SprReqSub(shared_data.sys_tex_font[0], wx, wy, -1, -1, -1, -1, 0, 0, 100, 100, 0, -1, 0, alpha, 100);
                this.draw_ptn_sub2(app, ptnNo, wx, wy, 100, 100, 0, alpha, 100, 0, 0, 0, 0, 0, 0);
            }
        }
    }

    /// <summary>
    /// Returns the first group 0-11 whose atrWlk threshold is at least hit and whose atrWlkCnt is
    /// positive, checked in the listed order; hit at or below atrWlk[KEY_DIR_8], or no match, gives
    /// -1.
    /// </summary>
    public int map_hit_grp_chk(gameSystem.GameLib app, int hit)
    {
        if (hit > app.atrWlk[KEY_DIR_8])
        {
            if (hit <= app.atrWlk[8] && app.atrWlkCnt[8] > 0)
            {
                return 0;
            }
            if (hit <= app.atrWlk[9] && app.atrWlkCnt[9] > 0)
            {
                return 1;
            }
            if (hit <= app.atrWlk[10] && app.atrWlkCnt[10] > 0)
            {
                return 2;
            }
            if (hit <= app.atrWlk[11] && app.atrWlkCnt[11] > 0)
            {
                return 3;
            }
            if (hit <= app.atrWlk[KEY_DIR_SC_UP] && app.atrWlkCnt[KEY_DIR_SC_UP] > 0)
            {
                return 4;
            }
            if (hit <= app.atrWlk[KEY_DIR_SC_DN] && app.atrWlkCnt[KEY_DIR_SC_DN] > 0)
            {
                return 5;
            }
            if (hit <= app.atrWlk[14] && app.atrWlkCnt[14] > 0)
            {
                return 6;
            }
            if (hit <= app.atrWlk[KEY_DIR_1] && app.atrWlkCnt[KEY_DIR_1] > 0)
            {
                return 7;
            }
            if (hit <= app.atrWlk[KEY_DIR_2] && app.atrWlkCnt[KEY_DIR_2] > 0)
            {
                return 8;
            }
            if (hit <= app.atrWlk[KEY_DIR_3] && app.atrWlkCnt[KEY_DIR_3] > 0)
            {
                return 9;
            }
            if (hit <= app.atrWlk[KEY_DIR_4] && app.atrWlkCnt[KEY_DIR_4] > 0)
            {
                return 10;
            }
            if (hit <= app.atrWlk[KEY_DIR_5] && app.atrWlkCnt[KEY_DIR_5] > 0)
            {
                return 11;
            }
        }
        return -1;
    }

    public int map_num_get(gameSystem.GameLib app)
    {
        return app.scr_hensu[299];
    }

    /// <summary>
    /// Unlike the other readers of this flag, returns the full value without masking to the low
    /// byte.
    /// </summary>
    public int get_ride_num(gameSystem.GameLib app)
    {
        return app.scr_flg[KEY_DIR_23];
    }

    /// <summary>
    /// Shifts the player's pending route points by one scroll-loop length when the field wraps,
    /// then recomputes the next step; skipped when sys_save[KEY_DIR_14] is 1.
    /// </summary>
    public void route_search_loop(gameSystem.GameLib app, int flg, int norisiro)
    {
        if (app.sys_save[KEY_DIR_14] == 1)
        {
            return;
        }
        int loopX = 0;
        int loopY = 0;
        int moveX = 0;
        int moveY = 0;
        // Bit 1 beats bit 4 for x and bit 2 beats bit 8 for y; flg 1, norisiro 3 and scr_max_x
        // 3600 give a shift of -6 + 3600 = 3594.
        norisiro *= 2;
        if ((flg & 1) != 0)
        {
            moveX = -norisiro;
            loopX = app.scr_max_x;
        }
        else if ((flg & 4) != 0)
        {
            moveX = norisiro;
            loopX = -app.scr_max_x;
        }
        if ((flg & 2) != 0)
        {
            moveY = -norisiro;
            loopY = app.scr_max_y;
        }
        else if ((flg & 8) != 0)
        {
            moveY = norisiro;
            loopY = -app.scr_max_y;
        }
        // -1 in ply_next_pos_x means no route, so nothing moves; the display, old and correction
        // points are shifted only when they are not -1.
        if (app.ply_next_pos_x != -1)
        {
            app.ply_next_pos_x += (short)(moveX + loopX);
            app.ply_next_pos_y += (short)(moveY + loopY);
            app.ply_next_pos_start_x += (short)(moveX + loopX);
            app.ply_next_pos_start_y += (short)(moveY + loopY);
            if (app.ply_next_pos_disp_x != -1)
            {
                app.ply_next_pos_disp_x += (short)(moveX + loopX);
                app.ply_next_pos_disp_y += (short)(moveY + loopY);
            }
            if (app.ply_next_pos_old_x != -1)
            {
                app.ply_next_pos_old_x += (short)(moveX + loopX);
                app.ply_next_pos_old_y += (short)(moveY + loopY);
            }
            if (app.ply_next_hosei_x != -1)
            {
                app.ply_next_hosei_x += (short)(moveX + loopX);
                app.ply_next_hosei_y += (short)(moveY + loopY);
            }
            Pnt.Point2D pos = new Pnt.Point2D(0, 0);
            pos = GSYS.next_map_posi_get(app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx], app.ply_next_pos_disp_x, app.ply_next_pos_disp_y, app.ply_next_talk_id);
            // A negative x from next_map_posi_get is negated back into a position, passed to
            // ply_next_pos_set with -2, and the route and display point are cleared.
            if (pos.x < 0)
            {
                pos.x *= -1;
                pos.y *= -1;
                app.ply_next_pos_x = -1;
                app.ply_next_pos_y = -1;
                this.ply_next_pos_set(app, pos.x, pos.y, -2);
                app.ply_next_pos_disp_x = -1;
                app.ply_next_pos_disp_y = -1;
                return;
            }
            pos = GSYS.next_map_posi_ctrl(app.gchr_x[app.plyIdx], app.gchr_y[app.plyIdx]);
            int nextX = pos.x;
            int nextY = pos.y;
            app.ply_next_pos_x = (short)nextX;
            app.ply_next_pos_y = (short)nextY;
        }
    }

    /// <summary>
    /// Allocates each level's three delegate slots and empties the stack; menu_work_init and
    /// add_menu index these rows.
    /// </summary>
    private void menu_init()
    {
        for (int i = 0; i < gameSystem.menu_func_tbl.Length; i++)
        {
            gameSystem.menu_func_tbl[i] = new gameSystem.Delegate[3];
        }
        gameSystem.delegate_idx = 0;
        this.menu_ret_snd_cancel_flg = 0;
        gameSystem.menu_ret_cancel_flg = 0;
        this.menu_ret_req_flg = 0;
    }

    /// <summary>
    /// Empties the stack and return flags without reallocating the rows.
    /// </summary>
    private void menu_work_init()
    {
        for (int i = 0; i < gameSystem.menu_func_tbl.Length; i++)
        {
            gameSystem.menu_func_tbl[i][0] = null;
            gameSystem.menu_func_tbl[i][1] = null;
            gameSystem.menu_func_tbl[i][2] = null;
        }
        gameSystem.delegate_idx = 0;
        this.menu_ret_snd_cancel_flg = 0;
        gameSystem.menu_ret_cancel_flg = 0;
        this.menu_ret_req_flg = 0;
    }

    /// <summary>
    /// Signature shared by each menu level's ctrl, draw and ret handlers.
    /// </summary>
    public delegate void Delegate(GameLib app);
    /// <summary>
    /// Pushes a level only when the stack has room and the next row is empty; otherwise the call
    /// does nothing.
    /// </summary>
    private void add_menu(gameSystem.Delegate func_ctrl, gameSystem.Delegate func_draw, gameSystem.Delegate func_ret)
    {
        if (gameSystem.delegate_idx < gameSystem.menu_func_tbl.Length)
        {
            if (gameSystem.menu_func_tbl[gameSystem.delegate_idx][0] == null)
            {
                gameSystem.menu_func_tbl[gameSystem.delegate_idx][0] = func_ctrl;
                gameSystem.menu_func_tbl[gameSystem.delegate_idx][1] = func_draw;
                gameSystem.menu_func_tbl[gameSystem.delegate_idx][2] = func_ret;
                gameSystem.delegate_idx++;
            }
        }
    }

    /// <summary>
    /// Pops the top level by clearing its three slots; on an empty stack it does nothing.
    /// </summary>
    private void kill_menu()
    {
        if (gameSystem.delegate_idx > 0)
        {
            gameSystem.menu_func_tbl[gameSystem.delegate_idx - 1][0] = null;
            gameSystem.menu_func_tbl[gameSystem.delegate_idx - 1][1] = null;
            gameSystem.menu_func_tbl[gameSystem.delegate_idx - 1][2] = null;
            gameSystem.delegate_idx--;
        }
    }

    /// <summary>
    /// idx selects the top level's handler: 0 ctrl, 1 draw, 2 ret.
    /// </summary>
    private void menu_exec(gameSystem.GameLib app, int idx)
    {
        if (gameSystem.delegate_idx > 0)
        {
            gameSystem.menu_func_tbl[gameSystem.delegate_idx - 1][idx](app);
        }
    }

    /// <summary>
    /// Pops every level without calling any ret handler.
    /// </summary>
    private void kill_menu_all()
    {
        while (gameSystem.delegate_idx > 0)
        {
            this.kill_menu();
        }
    }

    /// <summary>
    /// Calls the top level's ret handler until the stack is empty, so each ret handler must remove
    /// its own level or the loop does not end.
    /// </summary>
    private void kill_menu_ret_all(gameSystem.GameLib app)
    {
        while (gameSystem.delegate_idx > 0)
        {
            gameSystem.menu_func_tbl[gameSystem.delegate_idx - 1][2](app);
        }
        int mnuFlg = app.mnuFlg;
        // & -17 clears the bit with value 16 in mnuFlg and keeps the others.
        app.mnuFlg = (short)(mnuFlg & -17);
        app.map_rewrite_flg = 1;
        app.sftKeyChg = 0;
        app.sftKeyChg2 = 0;
    }

    /// <summary>
    /// Draws the size of the difference between num and num2 with mode 0 when equal, 1 when num is
    /// lower, 2 when higher: 30 vs 45 draws 15 with mode 1.
    /// </summary>
    private void para_num_draw(gameSystem.GameLib app, int num, int num2, int x, int y, int size)
    {
        int mode = 0;
        if (num - num2 < 0)
        {
            mode = 1;
            num = num2 - num;
        }
        else if (num - num2 > 0)
        {
            mode = 2;
            num -= num2;
        }
        this.draw_kazu_img(app, num, 1, x, y, mode, size);
    }

    /// <summary>
    /// Draws the size of the difference between num and num2, e.g. 50 vs 45 draws 5, with the
    /// caller's mode and offset.
    /// </summary>
    private void para_num_str_draw(gameSystem.GameLib app, int num, int num2, int x, int y, int size, int mode, int ofx)
    {
        int col = 16777215;
        if (num - num2 < 0)
        {
            col = 16711680;
            num = num2 - num;
        }
        else if (num - num2 > 0)
        {
            col = 255;
            num -= num2;
        }
        this.draw_kazu_str_sub(app, num, 1, x, y, size, mode, ofx);
    }

    /// <summary>
    /// Draws a hero's posed portrait and, for a nonzero hyoujyou, eye and mouth patterns placed
    /// relative to the pose.
    /// </summary>
    private void menu_bup_draw_sub(gameSystem.GameLib app, int x, int y, int chr, int mode, int hyoujyou, int gray_flg, int ofs_w, int sin)
    {
        int eyePtn = -1;
        int mouthPtn = -1;
        int col = 100;
        int imgIdx = app.all_idx[gameSystem.stat_bup_start_tbl[chr]];
        if (this.shared_data.all_img[imgIdx] == -1)
        {
            return;
        }
        // gray_flg 1 uses the fixed color value KEY_DIR_ANA_ALL, 2 the value from
        // icade_col_par_get, and 3 that value scaled by KEY_DIR_ANA_ALL / 100.
        if (gray_flg == 1)
        {
            col = KEY_DIR_ANA_ALL;
        }
        else if (gray_flg >= 2)
        {
            col = this.icade_col_par_get();
            if (gray_flg == 3)
            {
                col = col * KEY_DIR_ANA_ALL / 100;
            }
        }
        int ptn = gameSystem.stat_bup_start_tbl[chr];
        // Modes not listed keep the first pattern.
        switch (mode)
        {
        case 0:
            ptn += 8;
            break;
        case 3:
            ptn += KEY_DIR_2;
            break;
        case 5:
            ptn += KEY_DIR_SC_UP;
            break;
        case 7:
            ptn += 4;
            break;
        case 9:
            ptn += KEY_DIR_2;
            break;
        }
        int ptnOfs = ptn * 4;
        // Subtracts the pose pattern's stored x/y (all_ptn holds 4 values per pattern) from the
        // first pattern's, so the face parts follow the pose's shift.
        int baseX = x - (app.all_ptn[ptnOfs] - app.all_ptn[gameSystem.stat_bup_start_tbl[chr] * 4] - ofs_w / 2);
        int baseY = y - (app.all_ptn[ptnOfs + 1] - app.all_ptn[gameSystem.stat_bup_start_tbl[chr] * 4 + 1]);
        this.draw_ptn_sub2(app, ptn, x, y, 100, 100, 0, 100, col, ofs_w / -2, 0, ofs_w, 0, 0, 0);
        if (hyoujyou != 0)
        {
            // hyoujyou 2 gives eye pattern 1 and mouth pattern KEY_DIR_SC_UP + 1, counted from
            // stat_hyoujyou_start_tbl[chr].
            eyePtn = hyoujyou - 1;
            mouthPtn = KEY_DIR_SC_UP + (hyoujyou - 1);
        }
        if (eyePtn >= 0)
        {
            this.draw_ptn_sub2(app, gameSystem.stat_hyoujyou_start_tbl[chr] + eyePtn, baseX + gameSystem.stat_hyoujyou_ofs_tbl[chr, 0], baseY + gameSystem.stat_hyoujyou_ofs_tbl[chr, 1], 100, 100, 0, 100, col, 0, 0, 0, 0, 0, 0);
        }
        if (mouthPtn >= 0)
        {
            this.draw_ptn_sub2(app, gameSystem.stat_hyoujyou_start_tbl[chr] + mouthPtn, baseX + gameSystem.stat_hyoujyou_ofs_tbl[chr, 2], baseY + gameSystem.stat_hyoujyou_ofs_tbl[chr, 3], 100, 100, 0, 100, col, 0, 0, 0, 0, 0, 0);
        }
    }

    /// <summary>
    /// Draws one of the four heroes' portraits at alpha, then eye and mouth patterns at full alpha,
    /// offset by face_pos_tbl[chr].
    /// </summary>
    private void menu_bup_draw(gameSystem.GameLib app, int x, int y, int chr, int hyoujyou, int tere, int alpha)
    {
        int[] bupPtnTbl = new int[]
		{
			650,
			697,
			744,
			791
		};
        // hyoujyou 0-3 selects a row; each row uses the same value for eyes and mouth.
        int[,] faceTbl = new int[,]
		{
			{
				0,
				0
			},
			{
				1,
				1
			},
			{
				2,
				2
			},
			{
				3,
				3
			}
		};
        int eyePtn = -1;
        int mouthPtn = -1;
        int bupPtn = bupPtnTbl[chr];
        int imgIdx = app.all_idx[bupPtn];
        if (this.shared_data.all_img[imgIdx] == -1)
        {
            return;
        }
        this.draw_ptn_sub2(app, bupPtn, x, y, 100, 100, 0, alpha, 100, 0, 0, 0, 0, 0, 0);
        // A nonzero tere picks the eye pattern from face_ptn_ofs_tbl at KEY_DIR_16 plus the face
        // value, even for face 0; otherwise face 0 draws no eyes.
        if (tere != 0)
        {
            eyePtn = bupPtn + this.face_ptn_ofs_tbl[KEY_DIR_16 + faceTbl[hyoujyou, 0]];
        }
        else if (faceTbl[hyoujyou, 0] > 0)
        {
            eyePtn = bupPtn + this.face_ptn_ofs_tbl[0 + (faceTbl[hyoujyou, 0] - 1)];
        }
        if (faceTbl[hyoujyou, 1] > 0)
        {
            mouthPtn = bupPtn + this.face_ptn_ofs_tbl[KEY_DIR_1 + (faceTbl[hyoujyou, 1] - 1)];
        }
        if (eyePtn >= 0)
        {
            int fx = x + this.face_pos_tbl[chr][0];
            int fy = y + this.face_pos_tbl[chr][1];
            this.draw_ptn_sub2(app, eyePtn, fx, fy, 100, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0);
        }
        if (mouthPtn >= 0)
        {
            int fx = x + this.face_pos_tbl[chr][2];
            int fy = y + this.face_pos_tbl[chr][3];
            this.draw_ptn_sub2(app, mouthPtn, fx, fy, 100, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0);
        }
    }

    /// <summary>
    /// Marks all 96 weapon records free (first word -1, other 8 words 0) in scr_hensu[1796..2659]
    /// and sets the 96 words from scr_hensu[1700] to -1.
    /// </summary>
    private void wep_work_init(gameSystem.GameLib app)
    {
        for (int i = 0; i < 96; i++)
        {
            app.scr_hensu[1796 + 9 * i] = -1;
            for (int j = 1; j < 9; j++)
            {
                app.scr_hensu[1796 + 9 * i + j] = 0;
            }
        }
        for (int i = 0; i < 96; i++)
        {
            app.scr_hensu[1700 + i] = -1;
        }
    }

    /// <summary>
    /// Returns the 0-based index of the first free record, or -1 when all 96 are used; wep_work_clr
    /// takes the 1-based number, so index i is number i + 1.
    /// </summary>
    private int get_empty_wep_work(gameSystem.GameLib app)
    {
        int result = -1;
        for (int i = 0; i < 96; i++)
        {
            if (app.scr_hensu[1796 + 9 * i] == -1)
            {
                result = i;
                break;
            }
        }
        return result;
    }

    /// <summary>
    /// param_idx 1-96 clears record param_idx - 1; 0 or numbers above 96 fall outside 0-863 and are
    /// ignored.
    /// </summary>
    private void wep_work_clr(gameSystem.GameLib app, int param_idx)
    {
        int ofs = (param_idx - 1) * 9;
        if (ofs >= 0 && ofs < 864)
        {
            app.scr_hensu[1796 + ofs] = -1;
            for (int i = 1; i < 9; i++)
            {
                app.scr_hensu[1796 + ofs + i] = 0;
            }
        }
    }

    /// <summary>
    /// Counts filled slots among parameters 10 and 11, where values above 0 other than 59 count as
    /// filled.
    /// </summary>
    private int get_wep_slot_num(gameSystem.GameLib app, int param_idx)
    {
        int cnt = 0;
        for (int i = 0; i < 2; i++)
        {
            int wep_param = this.get_wep_param(app, param_idx, 10 + i);
            if (wep_param > 0 && wep_param != 59)
            {
                cnt++;
            }
        }
        return cnt;
    }

    private int get_wep_slot_num_empty(gameSystem.GameLib app, int param_idx)
    {
        int cnt = 0;
        for (int i = 0; i < 2; i++)
        {
            int wep_param = this.get_wep_param(app, param_idx, 10 + i);
            if (wep_param == 0)
            {
                cnt++;
            }
        }
        return cnt;
    }

    /// <summary>
    /// Counts filled slots whose type is absent from spSlotTbl.
    /// </summary>
    private int get_wep_nor_slot_num(gameSystem.GameLib app, int param_idx)
    {
        int cnt = 0;
        int[] spSlotTbl = new int[]
		{
			KEY_DIR_11,
			KEY_DIR_10,
			KEY_DIR_12,
			KEY_DIR_13,
			KEY_DIR_14,
			KEY_DIR_15,
			KEY_DIR_31,
			KEY_DIR_MENU,
			KEY_DIR_ASTER,
			KEY_DIR_SHARP,
			KEY_DIR_MOVE,
			9,
			11,
			KEY_DIR_ANA_ALL,
			KEY_DIR_ANA_ALL2,
			KEY_DIR_ANA_ALL3,
			KEY_DIR_ANA_ALL4,
			KEY_DIR_ALL,
			KEY_DIR_MAX,
			KEY_DIR_SC_UP,
			KEY_DIR_SC_DN,
			14
		};
        for (int i = 0; i < 2; i++)
        {
            int slot = this.get_wep_param(app, param_idx, 10 + i);
            if (slot > 0 && slot != 59)
            {
                int j;
                for (j = 0; j < spSlotTbl.Length; j++)
                {
                    if (spSlotTbl[j] == slot)
                    {
                        break;
                    }
                }
                if (j >= spSlotTbl.Length)
                {
                    cnt++;
                }
            }
        }
        return cnt;
    }

    /// <summary>
    /// Adds the parameter 2 + i of each filled slot i.
    /// </summary>
    private int get_wep_slot_sum(gameSystem.GameLib app, int param_idx)
    {
        int sum = 0;
        for (int i = 0; i < 2; i++)
        {
            int wep_param = this.get_wep_param(app, param_idx, 10 + i);
            if (wep_param > 0 && wep_param != 59)
            {
                sum += this.get_wep_param(app, param_idx, 2 + i);
            }
        }
        return sum;
    }

    /// <summary>
    /// Returns 1 when any filled slot has parameter 2 + i of 0 or more, or a type listed in
    /// option_bunkai_ok_tbl; otherwise 0.
    /// </summary>
    private int wep_slot_plus_chk(gameSystem.GameLib app, int param_idx)
    {
        for (int i = 0; i < 2; i++)
        {
            int wep_param = this.get_wep_param(app, param_idx, 10 + i);
            if (wep_param > 0 && wep_param != 59)
            {
                int j;
                for (j = 0; j < gameSystem.option_bunkai_ok_tbl.Length; j++)
                {
                    if (gameSystem.option_bunkai_ok_tbl[j] == wep_param)
                    {
                        break;
                    }
                }
                if (this.get_wep_param(app, param_idx, 2 + i) >= 0 || j < gameSystem.option_bunkai_ok_tbl.Length)
                {
                    return 1;
                }
            }
        }
        return 0;
    }

    /// <summary>
    /// Returns column 1 of the first row whose column 0 equals slot_type, or -1 when none matches.
    /// </summary>
    private int get_slot_to_item(gameSystem.GameLib app, int slot_type, int slot_lv)
    {
        int result = -1;
        for (int i = 0; i < gameSystem.slot_to_item_tbl.GetLength(0); i++)
        {
            if (gameSystem.slot_to_item_tbl[i, 0] == slot_type)
            {
                result = gameSystem.slot_to_item_tbl[i, 1];
                // Types 1-6 move further by level: KEY_DIR_SC_UP at level KEY_DIR_MENU or above,
                // else 6 at level KEY_DIR_9 or above.
                if (slot_type == 1 || slot_type == 2 || slot_type == 3 || slot_type == 4 || slot_type == 5 || slot_type == 6)
                {
                    if (slot_lv >= KEY_DIR_MENU)
                    {
                        result += KEY_DIR_SC_UP;
                    }
                    else if (slot_lv >= KEY_DIR_9)
                    {
                        result += 6;
                    }
                }
                break;
            }
        }
        return result;
    }

    private int get_chr_wep_item_no(gameSystem.GameLib app, int chr, int wep_idx)
    {
        int hen_idx = gameSystem.chr_wep_hen_idx_tbl[chr, wep_idx];
        return app.scr_hensu[hen_idx];
    }

    private int get_chr_wep_param_hen_idx(gameSystem.GameLib app, int chr, int wep_idx)
    {
        return gameSystem.chr_wep_param_hen_idx_tbl[chr, wep_idx];
    }

    private int get_chr_wep_hen_idx(gameSystem.GameLib app, int chr, int wep_idx)
    {
        return gameSystem.chr_wep_hen_idx_tbl[chr, wep_idx];
    }

    private int get_chr_wep_param_no(gameSystem.GameLib app, int chr, int wep_idx)
    {
        int hen_idx = gameSystem.chr_wep_param_hen_idx_tbl[chr, wep_idx];
        return app.scr_hensu[hen_idx];
    }

    /// <summary>
    /// equ_idx is first mapped to a weapon slot through soubi_idx_sub_tbl.
    /// </summary>
    private int get_chr_wep_item_no2(gameSystem.GameLib app, int chr, int equ_idx)
    {
        int hen_idx = gameSystem.chr_wep_hen_idx_tbl[chr, this.soubi_idx_sub_tbl[equ_idx]];
        return app.scr_hensu[hen_idx];
    }

    private int get_chr_wep_param_no2(gameSystem.GameLib app, int chr, int equ_idx)
    {
        int hen_idx = gameSystem.chr_wep_param_hen_idx_tbl[chr, this.soubi_idx_sub_tbl[equ_idx]];
        return app.scr_hensu[hen_idx];
    }

    /// <summary>
    /// Slot 0 stays 0 and slots 1-3 map to 4-6.
    /// </summary>
    private int get_chr_wep_pos(gameSystem.GameLib app, int chr, int wep_idx)
    {
        int pos = wep_idx;
        if (wep_idx > 0)
        {
            pos = wep_idx + 3;
        }
        return pos;
    }

    /// <summary>
    /// Returns 1 only for items 115-194 whose item_dat_tbl column 1 is 1.
    /// </summary>
    private int wep_rod_chk(gameSystem.GameLib app, int item_no)
    {
        int result = 0;
        if (item_no >= 115 && item_no < 195 && this.item_dat_tbl[item_no][1] == 1)
        {
            result = 1;
        }
        return result;
    }
}
