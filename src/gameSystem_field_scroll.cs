public partial class gameSystem {
    // Per map, {its tile set}: the world map's (0) picks its row of map_hit_tbl.
    public int[][] map_png_tbl = { new int[] { 0 } };
    /// <summary>
    /// Sea animation offsets, read only as row 0 and indexed by a frame number from 0 to 3; the
    /// chosen value is added to sea tile numbers 37 to 48 in map_write.
    /// </summary>
    public int[][] map_sea_ofs_tbl;
    /// <summary>
    /// Six screen-shake offsets, each read as {x, y}; both map drawers index it with a counter
    /// taken modulo 6.
    /// </summary>
    public int[][] shake_pos_tbl;
    /// <summary>
    /// Moves the main and mini camera origins so the point (xpos, ypos) stays near the centre of
    /// each view. The main view keeps a dead zone of half a cell on each side. Example with cell
    /// 32, view width 480, scr_x 0 and xpos 300: the centre is 240, dist is 60, and scr_x grows by
    /// 60 - 16 = 44. After that the point is exactly 16 pixels right of the new centre.
    /// </summary>
    private void scroll_base_pos_get(gameSystem.GameLib app, int xpos, int ypos) {
        // dist is signed: positive when the point is right of the view centre, negative when it is
        // left.
        int dist = xpos - (app.scr_x + app.scr_put_dot_size_x / 2);
        if (dist > app.map_cel_size / 2) {
            // Moving right can only push scr_x past the upper bound, so this branch checks only
            // the maximum.
            app.scr_x += dist - app.map_cel_size / 2;
            if (app.scr_x > app.scr_max_x - app.scr_put_dot_size_x) {
                app.scr_x = app.scr_max_x - app.scr_put_dot_size_x;
            }
        }
        if (dist < -app.map_cel_size / 2) {
            // Subtracting the negative half cell moves the view left just far enough that the
            // point sits at the dead-zone edge.
            app.scr_x += dist - -app.map_cel_size / 2;
            if (app.scr_x < app.scr_min_x) {
                app.scr_x = app.scr_min_x;
            } else if (app.scr_x > app.scr_max_x - app.scr_put_dot_size_x) {
                app.scr_x = app.scr_max_x - app.scr_put_dot_size_x;
            }
        }
        dist = ypos - (app.scr_y + app.scr_put_dot_size_y / 2);
        if (dist > app.map_cel_size / 2) {
            app.scr_y += dist - app.map_cel_size / 2;
            if (app.scr_y > app.scr_max_y - app.scr_put_dot_size_y) {
                app.scr_y = app.scr_max_y - app.scr_put_dot_size_y;
            }
        }
        if (dist < -app.map_cel_size / 2) {
            app.scr_y += dist - -app.map_cel_size / 2;
            if (app.scr_y < app.scr_min_y) {
                app.scr_y = app.scr_min_y;
            } else if (app.scr_y > app.scr_max_y - app.scr_put_dot_size_y) {
                app.scr_y = app.scr_max_y - app.scr_put_dot_size_y;
            }
        }
        // The mini view follows the same point with its own origin and width, but its bounds are
        // still scr_min/scr_max.
        dist = xpos - (app.mini_scr_x + app.mini_scr_put_dot_size_x / 2);
        if (dist > app.map_cel_size / 2) {
            app.mini_scr_x += dist - app.map_cel_size / 2;
            if (app.mini_scr_x > app.scr_max_x - app.mini_scr_put_dot_size_x) {
                // When the mini view is wider than the whole map, its origin goes to the minimum
                // and its width shrinks to scr_max_x, so it never shows past the map edge.
                if (app.scr_max_x - app.mini_scr_put_dot_size_x < 0) {
                    app.mini_scr_x = app.scr_min_x;
                    app.mini_scr_put_dot_size_x = app.scr_max_x;
                } else {
                    app.mini_scr_x = app.scr_max_x - app.mini_scr_put_dot_size_x;
                }
            }
        }
        // On the left the mini view's dead zone is a full cell, not half, so it lags more when the
        // point moves left than when it moves right.
        if (dist < -app.map_cel_size) {
            app.mini_scr_x += dist - -app.map_cel_size;
            if (app.mini_scr_x < app.scr_min_x) {
                app.mini_scr_x = app.scr_min_x;
            } else if (app.mini_scr_x > app.scr_max_x - app.mini_scr_put_dot_size_x) {
                if (app.scr_max_x - app.mini_scr_put_dot_size_x < 0) {
                    app.mini_scr_x = app.scr_min_x;
                    app.mini_scr_put_dot_size_x = app.scr_max_x;
                } else {
                    app.mini_scr_x = app.scr_max_x - app.mini_scr_put_dot_size_x;
                }
            }
        }
        dist = ypos - (app.mini_scr_y + app.mini_scr_put_dot_size_y / 2);
        if (dist > app.map_cel_size / 2) {
            app.mini_scr_y += dist - app.map_cel_size / 2;
            if (app.mini_scr_y > app.scr_max_y - app.mini_scr_put_dot_size_y) {
                if (app.scr_max_y - app.mini_scr_put_dot_size_y < 0) {
                    app.mini_scr_y = app.scr_min_y;
                    app.mini_scr_put_dot_size_y = app.scr_max_y;
                } else {
                    app.mini_scr_y = app.scr_max_y - app.mini_scr_put_dot_size_y;
                }
            }
        }
        if (dist < -app.map_cel_size) {
            app.mini_scr_y += dist - -app.map_cel_size;
            if (app.mini_scr_y < app.scr_min_y) {
                app.mini_scr_y = app.scr_min_y;
            } else if (app.mini_scr_y > app.scr_max_y - app.mini_scr_put_dot_size_y) {
                if (app.scr_max_y - app.mini_scr_put_dot_size_y < 0) {
                    app.mini_scr_y = app.scr_min_y;
                    app.mini_scr_put_dot_size_y = app.scr_max_y;
                } else {
                    app.mini_scr_y = app.scr_max_y - app.mini_scr_put_dot_size_y;
                }
            }
        }
    }

    /// <summary>
    /// Returns the x origin that centres an object of width siz in the main view. Example: view
    /// 480, siz 32, xpos 300 gives 300 - 224 = 76. The result is clamped to the scroll bounds
    /// unless scr_flg[63] is set.
    /// </summary>
    private int scroll_base_x_get(gameSystem.GameLib app, int xpos, int siz) {
        int base_x = xpos - (app.scr_put_dot_size_x - siz) / 2;
        if (app.scr_flg[63] == 0) {
            if (base_x > app.scr_max_x - app.scr_put_dot_size_x) {
                base_x = app.scr_max_x - app.scr_put_dot_size_x;
            } else if (base_x < app.scr_min_x) {
                base_x = app.scr_min_x;
            }
        }
        return base_x;
    }

    /// <summary>
    /// Vertical counterpart of scroll_base_x_get, using the view height and the y bounds.
    /// </summary>
    private int scroll_base_y_get(gameSystem.GameLib app, int ypos, int siz) {
        int base_y = ypos - (app.scr_put_dot_size_y - siz) / 2;
        if (app.scr_flg[63] == 0) {
            if (base_y > app.scr_max_y - app.scr_put_dot_size_y) {
                base_y = app.scr_max_y - app.scr_put_dot_size_y;
            } else if (base_y < app.scr_min_y) {
                base_y = app.scr_min_y;
            }
        }
        return base_y;
    }

    /// <summary>
    /// Draws the main map layer, and only when a redraw is asked for or scr_flg[56] is set. It
    /// clamps the camera, works out any shake offset and passes the top-left visible cell to
    /// map_write.
    /// </summary>
    private void scr_map_write(gameSystem.GameLib app) {
        if (app.map_size_x == 0) {
            return;
        }
        // Returns unless map_rewrite_flg is set, cptDrw is odd or scr_flg[56] is set.
        if (app.map_rewrite_flg == 0 && (app.cptDrw & 1) == 0 && app.scr_flg[56] == 0) {
            return;
        }
        int tx = (app.map_put_size_x - app.scr_put_size_x) * app.map_cel_size >> 1;
        int ty = (app.map_put_size_y - app.scr_put_size_y) * app.map_cel_size >> 1;
        __setColor(app, 0);
        // The camera is clamped here as well, so positions set elsewhere without clamping still
        // draw inside the map.
        if (app.scr_x < app.scr_min_x) {
            app.scr_x = app.scr_min_x;
        } else if (app.scr_x > app.scr_max_x - app.scr_put_dot_size_x) {
            app.scr_x = app.scr_max_x - app.scr_put_dot_size_x;
        }
        if (app.scr_y < app.scr_min_y) {
            app.scr_y = app.scr_min_y;
        } else if (app.scr_y > app.scr_max_y - app.scr_put_dot_size_y) {
            app.scr_y = app.scr_max_y - app.scr_put_dot_size_y;
        }
        int ofx = 0;
        int ofy = 0;
        // A shake effect (efe_draw_flg 7) picks its offset from the frames elapsed since it
        // started. Otherwise back_shake picks it from the system timer. Both cycle through the six
        // table entries.
        if (app.efe_draw_flg == 7 && app.efe_draw_time > 1) {
            int shake_idx = (app.efe_draw_st_time - app.efe_draw_time) % 6;
            ofx = this.shake_pos_tbl[shake_idx][0];
            ofy = this.shake_pos_tbl[shake_idx][1];
            // The whole 960 by 640 area is filled with color 0 before the shifted map is drawn, so
            // any strip the offset leaves uncovered is that color.
            __setColor(app, 0);
            _fillRect(0, 0, 960, 640);
        } else if (this.shared_data.back_shake != 0) {
            int shake_idx = app.sysTim % 6;
            ofx = this.shake_pos_tbl[shake_idx][0];
            ofy = this.shake_pos_tbl[shake_idx][1];
            __setColor(app, 0);
            _fillRect(0, 0, 960, 640);
        }
        // Pixel scroll divided by cell size gives the first visible cell. Example: scr_x 40 with
        // cell 32 gives cell 1.
        map_write(app, app.map_rewrite_flg, app.scr_x / app.map_cel_size, app.scr_y / app.map_cel_size, app.scr_put_size_x, app.scr_put_size_y, ofx, ofy);
    }

    /// <summary>
    /// Queues one textured draw per visible cell of map_data, column by column, from cell (sx, sy)
    /// for sizex by sizey cells. The queued sprite requests are then sorted and transferred. The
    /// ofx and ofy shake offsets are added to every cell.
    /// </summary>
    private void map_write(gameSystem.GameLib app, int mode, int sx, int sy, int sizex, int sizey, int ofx, int ofy) {
        if (app.map_size_x == 0) {
            return;
        }
        // Tile value 255 marks an empty cell, which is drawn with this image. It is -1 for tile
        // sets up to 2. For higher tile sets it comes from a four-entry table indexed by
        // map_png_tbl's value minus 3, so that value must be from 3 to 6.
        short empty_tile = -1;
        if (app.scr_hensu[299] > 2) {
            int[] empty_tile_tbl = new int[]{ 236, 240, 114, 92 };
            empty_tile = (short)empty_tile_tbl[this.map_png_tbl[app.scr_hensu[299]][0] - 3];
        }
        // One extra column or row is drawn unless the view is already at the map's far edge, so
        // the partial cell exposed by a scroll that is not cell-aligned is filled. Example: scr_x
        // 40 with cell 32 starts 8 pixels into cell 1, so part of one more cell shows at the
        // right.
        if (sx < app.map_size_x - app.scr_put_size_x) {
            sizex++;
        }
        if (sy < app.map_size_y - app.scr_put_size_y) {
            sizey++;
        }
        int end_x = sx + sizex;
        int end_y = sy + sizey;
        // Subtracting scr_x modulo the cell size starts the first column left of the view origin
        // by the sub-cell scroll amount.
        int put_x = app.scr_ofs_x - app.scr_x % app.map_cel_size + app.map_write_ofx + app.map_stop_err_ofx - this.screen_ofx;
        int put_y = app.scr_ofs_y - app.scr_y % app.map_cel_size + app.map_write_ofy - this.screen_ofy;
        int put_y_top = put_y;
        __setColor(app, 0);
        // Advances every 16 timer ticks and cycles 0, 1, 2, 3, picking the sea animation frame.
        int sea_frm = app.sysTim >> 4 & 3;
        int num8 = (app.sysTim >> 3 & 2) >> 1;
        int num9 = app.sysTim / 3 & 1;
        int num10 = this.map_png_tbl[app.scr_hensu[299]][0];
        // The image handle is masked to its low 15 bits. Bit 15 is then set for spr_req_font_set
        // and cleared for the texture request.
        this.shared_data.map_write_texture = this.shared_data.all_img[KEY_DIR_28] & 32767;
        spr_req_font_set(this.shared_data.map_write_texture | 32768);
        set_tex_pofs(0.5f);
        tex_req_start(this.shared_data.map_write_texture);
        // If the buffered writer cannot start, the texture request is still closed and pending
        // sprite requests are still flushed, so the request state stays paired.
        if (!drawAtPointMapBuff_Write_id_init()) {
            tex_req_end();
            set_tex_pofs(0f);
            SprReqSort(0, this.shared_data.spr_req_cnt);
            SprReqTrans(0, this.shared_data.spr_req_cnt, 0);
            return;
        }
        for (int i = sx; i < end_x; i++) {
            // put_y goes back to the top for each column because the outer loop walks x and the
            // inner loop walks y.
            put_y = put_y_top;
            for (int j = sy; j < end_y; j++) {
                // map_data is indexed [x][y], and only its low byte is the tile number.
                int tile = app.map_data[i][j] & 255;
                if (tile < 255) {
                    // Tile sets 0 to 2 animate sea tiles 37 to 48 by adding the current frame's
                    // offset. Other tiles are drawn by their own number.
                    if (app.scr_hensu[299] <= 2) {
                        if (tile >= 37 && tile <= 48) {
                            id_drawImageNum(app, tile + this.map_sea_ofs_tbl[0][sea_frm], put_x + ofx, put_y + ofy);
                        } else {
                            id_drawImageNum(app, tile, put_x + ofx, put_y + ofy);
                        }
                    } else {
                        // array3 starts as all zeros, so this path is taken and the tile is drawn
                        // by its own number. For tile sets above 2, no sea offset is applied.
                        int[] array3 = new int[3];
                        if (array3[0] != -1) {
                            int num12 = 0;
                            int num13 = 0;
                            if (num13 == 0) {
                                id_drawImageNum(app, tile, put_x + ofx, put_y + ofy);
                            }
                        } else {
                            id_drawImageNum(app, tile, put_x + ofx, put_y + ofy);
                        }
                    }
                } else {
                    id_drawImageNum(app, empty_tile, put_x + ofx, put_y + ofy);
                }
                put_y += app.map_cel_size;
            }
            put_x += app.map_cel_size;
        }
        drawAtPointMapBuff_Write_id_end();
        tex_req_end();
        set_tex_pofs(0f);
        SprReqSort(0, this.shared_data.spr_req_cnt);
        SprReqTrans(0, this.shared_data.spr_req_cnt, 0);
    }

    /// <summary>
    /// Draws the overlay layer from map_ex_data over the same cell window and shake offset as the
    /// main map. Each cell's low 6 bits pick one of 64 patterns starting at 1116.
    /// </summary>
    private void map_write_ex(gameSystem.GameLib app) {
        int sx = app.scr_x / app.map_cel_size;
        int sy = app.scr_y / app.map_cel_size;
        int sizex = app.scr_put_size_x;
        int sizey = app.scr_put_size_y;
        int ofx = 0;
        int ofy = 0;
        if (app.efe_draw_flg == 7 && app.efe_draw_time > 1) {
            int shake_idx = (app.efe_draw_st_time - app.efe_draw_time) % 6;
            ofx = this.shake_pos_tbl[shake_idx][0];
            ofy = this.shake_pos_tbl[shake_idx][1];
        } else if (this.shared_data.back_shake != 0) {
            int shake_idx = app.sysTim % 6;
            ofx = this.shake_pos_tbl[shake_idx][0];
            ofy = this.shake_pos_tbl[shake_idx][1];
        }
        // The shake offsets are worked out before this check, but nothing is drawn when no map is
        // loaded.
        if (app.map_size_x == 0) {
            return;
        }
        if (sx < app.map_size_x - app.scr_put_size_x) {
            sizex++;
        }
        if (sy < app.map_size_y - app.scr_put_size_y) {
            sizey++;
        }
        int end_x = sx + sizex;
        int end_y = sy + sizey;
        int put_x = app.scr_ofs_x - app.scr_x % app.map_cel_size + app.map_write_ofx + app.map_stop_err_ofx - this.screen_ofx;
        int put_y = app.scr_ofs_y - app.scr_y % app.map_cel_size + app.map_write_ofy - this.screen_ofy;
        int put_y_top = put_y;
        int ptn_w = app.all_ptn[4466] & 65535;
        int ptn_h = app.all_ptn[4467] & 65535;
        this.shared_data.map_write_texture = this.shared_data.all_img[KEY_DIR_15] & 32767;
        spr_req_font_set(this.shared_data.map_write_texture | 32768);
        set_tex_pofs(0.5f);
        tex_req_start(this.shared_data.map_write_texture);
        for (int i = sx; i < end_x; i++) {
            put_y = put_y_top;
            int cut_w = ptn_w;
            if (put_x - app.scr_ofs_x + ptn_w > app.scr_put_dot_size_x) {
                cut_w = app.scr_put_dot_size_x - (put_x - app.scr_ofs_x);
            }
            for (int j = sy; j < end_y; j++) {
                if ((app.map_ex_data[i][j] & 255) != 255) {
                    // all_ptn holds four entries per pattern (source x, y, width, height), so
                    // pattern p starts at p * 4. The values are masked to 16 bits and read as
                    // unsigned.
                    int ptn = 1116 + (app.map_ex_data[i][j] & 63);
                    int ptn_ofs = ptn * 4;
                    // A pattern is drawn only when all_idx maps it to an image index below 74.
                    if (app.all_idx[ptn] < 74) {
                        drawAtPointMapBuff_Write(this.shared_data.map_write_texture, put_x + ofx, put_y + ofy, app.all_ptn[ptn_ofs] & 65535, app.all_ptn[ptn_ofs + 1] & 65535, app.all_ptn[ptn_ofs + 2] & 65535, app.all_ptn[ptn_ofs + 3] & 65535, 1);
                    }
                }
                put_y += app.map_cel_size;
            }
            put_x += app.map_cel_size;
        }
        tex_req_end();
        set_tex_pofs(0f);
    }

    /// <summary>
    /// Draws every active view from the highest index down to 0: map, characters, second map pass
    /// and balloons for each. Then it draws the mini map when the game state allows it, and a
    /// divider line when the screen is split.
    /// </summary>
    private void v2_ctrl_draw(gameSystem.GameLib app) {
        int view = app.scr_hensu[290];
        while (view >= 0) {
            // v2_scr_idx and v2_scr_chr are set before the push, so the routines called in this
            // loop see which view and which followed character are active.
            app.v2_scr_idx = view;
            app.v2_scr_chr = app.scr_hensu[291 + view];
            gctrl_v2_scr_push(app, view);
            int old_put_size_x = app.map_put_size_x;
            // While a scroll limit is active, the view is narrowed to map_stop_err_sizex cells.
            // The original width is restored before the pop so it is not saved into the view slot.
            if (app.map_stop_err_flg != 0) {
                app.map_put_size_x = app.map_stop_err_sizex;
                app.scr_put_size_x = app.map_stop_err_sizex;
                app.scr_put_dot_size_x = app.map_stop_err_sizex * app.map_cel_size;
            }
            int old_scr_x = app.scr_x;
            if (app.map_rewrite_flg != 0) {
                // With a redraw asked for, the camera follows the view's character unless a jump
                // is in progress. State 2 clears the jump flag for this frame without scrolling.
                if (app.scr_tobi_flg == 0) {
                    gctrl_scroll_map(app, app.gchr_x[app.v2_scr_chr], app.gchr_y[app.v2_scr_chr], 0, 0, this.screen_width, this.screen_height, 0);
                } else if (app.scr_tobi_flg == 2) {
                    app.scr_tobi_flg = 0;
                }
            }
            // The map is drawn in two passes with char_disp in between, so pass 0 lies under the
            // characters and pass 1 over them; fukidasi_draw follows.
            gctrl_scr_map_write(app, app.v2_scr_ofs_x[view], app.v2_scr_ofs_y[view], 0);
            char_disp(app);
            gctrl_scr_map_write(app, app.v2_scr_ofs_x[view], app.v2_scr_ofs_y[view], 1);
            fukidasi_draw(app);
            if (app.scr_hensu[299] > 2 && app.scr_stop_cnt > 0) {
                __setColor(app, 0);
                // For tile sets above 2 with scr_stop_cnt positive, the area past the map's right
                // edge (when at the right bound) or left of it (when at the left bound) is filled
                // with color 0.
                if (app.scr_x + app.scr_put_dot_size_x >= app.scr_max_x) {
                    int edge_x = app.scr_ofs_x - app.scr_x % app.map_cel_size + app.map_write_ofx + app.map_stop_err_ofx + app.scr_put_dot_size_x;
                    int edge_y = app.scr_ofs_y - app.scr_y % app.map_cel_size + app.map_write_ofy;
                    _fillRect(edge_x, edge_y, 960 - edge_x, 640);
                }
                if (app.scr_x <= app.scr_min_x) {
                    int edge_x = app.scr_ofs_x - app.scr_x % app.map_cel_size + app.map_write_ofx + app.map_stop_err_ofx;
                    int edge_y = app.scr_ofs_y - app.scr_y % app.map_cel_size + app.map_write_ofy;
                    if (edge_x > 0) {
                        _fillRect(0, edge_y, edge_x, 240);
                    }
                }
            }
            if (app.map_stop_err_flg == 1) {
                __setColor(app, 0);
            } else if (app.map_stop_err_flg == 2) {
                __setColor(app, 0);
            }
            if (app.map_stop_err_flg != 0) {
                app.map_put_size_x = (short)old_put_size_x;
                app.scr_put_size_x = old_put_size_x;
                app.scr_put_dot_size_x = old_put_size_x * app.map_cel_size;
            }
            gctrl_v2_scr_pop(app, view);
            view--;
        }
        if (app.scr_flg[KEY_DIR_MAX] == 0 || app.gamPha != KEY_DIR_SC_DN) {
            // && binds tighter than ||. The mini map is drawn when the screen is unlocked with no
            // message waiting, or whenever scr_hensu[3] matches one of the four listed values.
            if (!Scr_lock_chk(app) && app.scr_msg_wait == 0 || app.scr_hensu[3] == KEY_DIR_25 || app.scr_hensu[3] == KEY_DIR_26 || app.scr_hensu[3] == KEY_DIR_12 || app.scr_hensu[3] == KEY_DIR_13) {
                // In split mode only the view that follows the player character (plyIdx) draws the
                // mini map, with its own saved scroll state pushed around the call.
                if (app.scr_hensu[290] > 0) {
                    view = app.scr_hensu[290];
                    while (view >= 0) {
                        app.v2_scr_idx = view;
                        app.v2_scr_chr = app.scr_hensu[291 + view];
                        v2_scr_push(app, view);
                        if (app.v2_scr_chr == app.plyIdx) {
                            mini_map_draw(app);
                        }
                        v2_scr_pop(app, view);
                        view--;
                    }
                } else {
                    mini_map_draw(app);
                }
            }
        }
        // When two views are active, a 2-pixel white bar is drawn over the left edge of view 1,
        // the full height of that view.
        if (app.scr_hensu[290] != 0) {
            __setColor(app, 16777215);
            _fillRect(app.v2_scr_ofs_x[1] - 1, app.v2_scr_ofs_y[1], 2, app.v2_scr_put_dot_size_y[1]);
        }
    }

    /// <summary>
    /// Stores the highest view index, limited to 0 or 1 by the mask. Example: cnt 2 stores 0 (one
    /// view) and cnt 3 stores 1 (two views).
    /// </summary>
    private void v2_scr_cnt_set(gameSystem.GameLib app, int cnt) {
        app.scr_hensu[290] = (short)(cnt & 1);
    }

    /// <summary>
    /// Loads view idx's saved scroll, bounds, sizes, offsets and mini-map state into the live
    /// fields that the scroll and draw code use. Pair it with v2_scr_pop on the same idx so changes
    /// made meanwhile are saved back.
    /// </summary>
    private void v2_scr_push(gameSystem.GameLib app, int idx) {
        app.scr_x = app.v2_scr_x[idx];
        app.scr_y = app.v2_scr_y[idx];
        app.scr_min_x = app.v2_scr_min_x[idx];
        app.scr_min_y = app.v2_scr_min_y[idx];
        app.scr_max_x = app.v2_scr_max_x[idx];
        app.scr_max_y = app.v2_scr_max_y[idx];
        app.scr_put_size_x = app.v2_scr_put_size_x[idx];
        app.scr_put_size_y = app.v2_scr_put_size_y[idx];
        app.scr_put_dot_size_x = app.v2_scr_put_dot_size_x[idx];
        app.scr_put_dot_size_y = app.v2_scr_put_dot_size_y[idx];
        app.scr_ofs_x = app.v2_scr_ofs_x[idx];
        app.scr_ofs_y = app.v2_scr_ofs_y[idx];
        app.mini_scr_x = app.v2_mini_scr_x[idx];
        app.mini_scr_y = app.v2_mini_scr_y[idx];
        app.mini_scr_put_size_x = app.v2_mini_scr_put_size_x[idx];
        app.mini_scr_put_size_y = app.v2_mini_scr_put_size_y[idx];
        app.mini_scr_put_dot_size_x = app.v2_mini_scr_put_dot_size_x[idx];
        app.mini_scr_put_dot_size_y = app.v2_mini_scr_put_dot_size_y[idx];
    }

    /// <summary>
    /// Saves the live scroll and mini-map fields into view slot idx, the exact inverse of
    /// v2_scr_push.
    /// </summary>
    private void v2_scr_pop(gameSystem.GameLib app, int idx) {
        app.v2_scr_x[idx] = app.scr_x;
        app.v2_scr_y[idx] = app.scr_y;
        app.v2_scr_min_x[idx] = app.scr_min_x;
        app.v2_scr_min_y[idx] = app.scr_min_y;
        app.v2_scr_max_x[idx] = app.scr_max_x;
        app.v2_scr_max_y[idx] = app.scr_max_y;
        app.v2_scr_put_size_x[idx] = app.scr_put_size_x;
        app.v2_scr_put_size_y[idx] = app.scr_put_size_y;
        app.v2_scr_put_dot_size_x[idx] = app.scr_put_dot_size_x;
        app.v2_scr_put_dot_size_y[idx] = app.scr_put_dot_size_y;
        app.v2_scr_ofs_x[idx] = app.scr_ofs_x;
        app.v2_scr_ofs_y[idx] = app.scr_ofs_y;
        app.v2_mini_scr_x[idx] = app.mini_scr_x;
        app.v2_mini_scr_y[idx] = app.mini_scr_y;
        app.v2_mini_scr_put_size_x[idx] = app.mini_scr_put_size_x;
        app.v2_mini_scr_put_size_y[idx] = app.mini_scr_put_size_y;
        app.v2_mini_scr_put_dot_size_x[idx] = app.mini_scr_put_dot_size_x;
        app.v2_mini_scr_put_dot_size_y[idx] = app.mini_scr_put_dot_size_y;
    }

    /// <summary>
    /// Sets view idx's scroll bounds. When the bounds are narrower than the map display, it turns
    /// on the shared narrowing mode that v2_ctrl_draw applies. All four zero means no limit.
    /// </summary>
    private void v2_scr_stop_set(gameSystem.GameLib app, int idx, int min_x, int min_y, int max_x, int max_y) {
        app.map_stop_err_flg = 0;
        app.map_stop_err_ofx = 0;
        if (min_x != 0 || max_x != 0 || min_y != 0 || max_y != 0) {
            if (max_x - min_x < (app.map_put_size_x * app.map_cel_size)) {
                app.map_stop_err_flg = 2;
                // Cell count is the screen width divided by 60, rounded up. Example: 960 gives
                // 1019 / 60 = 16.
                app.map_stop_err_sizex = (short)((screen_width + 59) / 60);
                // Half the unused width, which centres the limited area. Example: a display 960
                // wide with bounds 640 apart gives 160.
                app.map_stop_err_ofx = (short)((app.map_put_size_x * app.map_cel_size - (max_x - min_x)) / 2);
                // The flag is 2 when the bounds start at 0 and 1 otherwise. The flag and offset
                // are shared fields, not stored per view.
                if (min_x != 0) {
                    app.map_stop_err_flg = 1;
                }
            }
        }
        app.v2_scr_min_x[idx] = min_x;
        app.v2_scr_min_y[idx] = min_y;
        app.v2_scr_max_x[idx] = max_x;
        app.v2_scr_max_y[idx] = max_y;
    }

    /// <summary>
    /// Binds view idx to character chr and starts its camera at that character's position. Sizes
    /// are given in cells and also stored in pixels. The mini view starts at the same place, with
    /// the mini map's cell size.
    /// </summary>
    private void v2_scr_data_set(gameSystem.GameLib app, int idx, int chr, int ofs_x, int ofs_y, int put_x, int put_y) {
        app.scr_hensu[291 + idx] = (short)chr;
        app.v2_scr_x[idx] = app.gchr_x[chr];
        app.v2_scr_y[idx] = app.gchr_y[chr];
        app.v2_scr_put_size_x[idx] = put_x;
        app.v2_scr_put_size_y[idx] = put_y;
        app.v2_scr_put_dot_size_x[idx] = put_x * app.map_cel_size;
        app.v2_scr_put_dot_size_y[idx] = put_y * app.map_cel_size;
        app.v2_scr_ofs_x[idx] = ofs_x;
        app.v2_scr_ofs_y[idx] = ofs_y;
        app.v2_mini_scr_x[idx] = app.v2_scr_x[idx];
        app.v2_mini_scr_y[idx] = app.v2_scr_y[idx];
        app.v2_mini_scr_put_size_x[idx] = app.mini_map_put_size_x;
        app.v2_mini_scr_put_size_y[idx] = app.mini_map_put_size_y;
        app.v2_mini_scr_put_dot_size_x[idx] = app.v2_mini_scr_put_size_x[idx] * app.map_cel_size;
        app.v2_mini_scr_put_dot_size_y[idx] = app.v2_mini_scr_put_size_y[idx] * app.map_cel_size;
    }

    /// <summary>
    /// Returns the first active view whose area overlaps the character's box, or -1 if none does.
    /// The view rectangle is extended one cell up and left, so a character just outside those edges
    /// still counts.
    /// </summary>
    private int v2_chr_view_idx_area_get(gameSystem.GameLib app, int chr) {
        for (int i = 0; i <= app.scr_hensu[290]; i++) {
            if (app.gchr_x[chr] + app.gchr_atr_size_x[chr] > app.v2_scr_x[i] - app.map_cel_size && app.gchr_x[chr] < app.v2_scr_x[i] + app.v2_scr_put_dot_size_x[i] && app.gchr_y[chr] + app.gchr_atr_size_y[chr] > app.v2_scr_y[i] - app.map_cel_size && app.gchr_y[chr] < app.v2_scr_y[i] + app.v2_scr_put_dot_size_y[i]) {
                return i;
            }
        }
        return -1;
    }

    private void char_view_change(gameSystem.GameLib app, int num) {
        gctrl_char_view_change(app, num);
    }

    /// <summary>
    /// Returns which view follows chr: 0 for view 0, 1 for view 1 when two views are active,
    /// otherwise -1. View 0 wins if both follow the same character.
    /// </summary>
    private int v2_chr_view_chk(gameSystem.GameLib app, int chr) {
        if (app.scr_hensu[291] == chr) {
            return 0;
        }
        if (app.scr_hensu[290] == 1 && app.scr_hensu[292] == chr) {
            return 1;
        }
        return -1;
    }

    private void image_ptn_set(gameSystem.GameLib app, int name, int imgIdx, short[] ptnTbl, int ptnIdx, int num, int pal) {
        java_image_ptn_set_sub(app, name, imgIdx, ptnTbl, ptnIdx, num, pal, -1, 0);
    }

    /// <summary>
    /// Builds the file name from name and num padded to three digits, so ("chr", 7) loads
    /// "chr_007". The image is marked as type 1 whether or not the load succeeds.
    /// </summary>
    private void image_ptn_set_name(gameSystem.GameLib app, string name, int imgIdx, short[] ptnTbl, int ptnIdx, int num, int pal) {
        string file_name = string.Format("{0}_{1:D3}", name, num);
        if (app.cut_cen_data_flg) {
            java_image_ptn_set_file(app, file_name, imgIdx, ptnTbl, ptnIdx, pal, 1);
        } else {
            java_image_ptn_set_file(app, file_name, imgIdx, ptnTbl, ptnIdx, pal, 0);
        }
        app.img_type_tbl[imgIdx] = 1;
    }

    /// <summary>
    /// Naming matches image_ptn_set_name, except that when japan is false the pair ("set", 0) loads
    /// "eset_000" instead of "set_000".
    /// </summary>
    private void image_ptn_set_name_png(gameSystem.GameLib app, string name, int imgIdx, short[] ptnTbl, int ptnIdx, int num, int pal) {
        string file_name;
        if (japan) {
            file_name = string.Format("{0}_{1:D3}", name, num);
        } else if (name == "set" && num == 0) {
            file_name = string.Format("e{0}_{1:D3}", name, num);
        } else {
            file_name = string.Format("{0}_{1:D3}", name, num);
        }
        if (app.cut_cen_data_flg) {
            java_image_ptn_set_file_png(app, file_name, imgIdx, ptnTbl, ptnIdx, pal, 1);
        } else {
            java_image_ptn_set_file_png(app, file_name, imgIdx, ptnTbl, ptnIdx, pal, 0);
        }
        app.img_type_tbl[imgIdx] = 1;
    }

    /// <summary>
    /// Marks the slot as type 1 only when java_image_set does not return -1, and passes that result
    /// on.
    /// </summary>
    private int image_set(gameSystem.GameLib app, sbyte[] buf, int imgIdx, int size) {
        int ret = java_image_set(buf, imgIdx, size);
        if (ret != -1) {
            app.img_type_tbl[imgIdx] = 1;
        }
        return ret;
    }

    /// <summary>
    /// Success is read back from the all_img handle, which stays -1 when nothing loaded. The handle
    /// itself is returned.
    /// </summary>
    private int image_set_png(gameSystem.GameLib app, string name, int imgIdx) {
        java_image_ptn_set_file_png(app, name, imgIdx, null, 0, 0, 1);
        if (this.shared_data.all_img[imgIdx] != -1) {
            app.img_type_tbl[imgIdx] = 1;
        }
        return this.shared_data.all_img[imgIdx];
    }

    /// <summary>
    /// Resetting the type to 0 makes the draw_ptn routines skip this index, since they draw only
    /// types 1 and 2.
    /// </summary>
    private void image_delete(gameSystem.GameLib app, int imgIdx) {
        Iimage_free(imgIdx);
        app.img_type_tbl[imgIdx] = 0;
    }

    /// <summary>
    /// get_size_flg 0 returns the width; any other value returns the height.
    /// </summary>
    private int get_image_size(gameSystem.GameLib app, int imgIdx, int get_size_flg) {
        int size = 0;
        if (get_size_flg == 0) {
            size = Iget_image_width(this.shared_data.all_img[imgIdx]);
        } else {
            size = Iget_image_height(this.shared_data.all_img[imgIdx]);
        }
        return size;
    }

    private int chk_use_image(gameSystem.GameLib app, int imgIdx) {
        int ret = 0;
        if (this.shared_data.all_img[imgIdx] != -1) {
            ret = 1;
        }
        return ret;
    }

    private int tex_image_set(gameSystem.GameLib app, sbyte[] buff, int texIdx, int size) {
        return 0;
    }

    /// <summary>
    /// Draws the pattern with its four all_ptn values read as signed shorts and one zoom for both
    /// axes, skipping slots whose handle is -1.
    /// </summary>
    private void draw_ptn_sub_old(gameSystem.GameLib app, int ptn, int x, int y, int img, int zoom) {
        if (this.shared_data.all_img[img] != -1) {
            int ptn_ofs = ptn * 4;
            short src_x = app.all_ptn[ptn_ofs];
            short src_y = app.all_ptn[ptn_ofs + 1];
            short src_w = app.all_ptn[ptn_ofs + 2];
            short src_h = app.all_ptn[ptn_ofs + 3];
            SprReq(this.shared_data.all_img[img], x, y, src_x, src_y, src_w, src_h, 0, 0, zoom, zoom, 0, -1, 0);
        }
    }

    /// <summary>
    /// Draws at scale 100 on both axes with no blending.
    /// </summary>
    private void draw_ptn(gameSystem.GameLib app, int ptn, int x, int y) {
        draw_ptn_sub(app, ptn, x, y, 100, 100, 0);
    }

    /// <summary>
    /// Dispatches on the image's type: type 1 becomes a sprite request, type 2 a 3D texture draw,
    /// and any other type draws nothing.
    /// </summary>
    private void draw_ptn_sub(gameSystem.GameLib app, int ptn, int x, int y, int scalex, int scaley, int alpha_flg) {
        if (app.img_type_tbl[app.all_idx[ptn]] == 1) {
            int ptn_ofs = ptn * 4;
            int angle = 0;
            int blend = 0;
            int alpha = 100;
            // trans_mode 1 to 3 rotate by 90, 180 or 270 degrees. Modes 4 to 7 also set the flip
            // flag, so 4 flips only and 5 to 7 flip and rotate.
            switch (app.trans_mode) {
            case 1:
            case 5:
                angle = 90;
                break;
            case 2:
            case 6:
                angle = 180;
                break;
            case 3:
            case 7:
                angle = 270;
                break;
            }
            if (app.trans_mode >= 4 && app.trans_mode <= 7) {
                this.shared_data.sprite_hanten_flg = 1;
            }
            // alpha_flg 2 and 4 choose blend codes, 1 uses KEY_DIR_ANA_ALL as alpha and 5 uses
            // draw_req_alpha. Any other value keeps alpha 100 with no blend.
            if (alpha_flg == 2) {
                blend = 4096;
            } else if (alpha_flg == 1) {
                alpha = KEY_DIR_ANA_ALL;
            } else if (alpha_flg == 4) {
                blend = 8192;
            } else if (alpha_flg == 5) {
                alpha = app.draw_req_alpha;
            }
            SprReqSub(this.shared_data.all_img[app.all_idx[ptn]], x, y, app.all_ptn[ptn_ofs], app.all_ptn[ptn_ofs + 1], app.all_ptn[ptn_ofs + 2], app.all_ptn[ptn_ofs + 3], 0, 0, scalex, scaley, angle, -1, blend, alpha, 100);
            // The flip flag is cleared right after the request, so it affects only this sprite.
            this.shared_data.sprite_hanten_flg = 0;
        } else if (app.img_type_tbl[app.all_idx[ptn]] == 2) {
            // The texture path gets alpha_flg but not scalex or scaley.
            drawTex3D_img(app, app.all_idx[ptn], ptn, x, y, 0, alpha_flg, 100);
        }
    }

    /// <summary>
    /// Same as draw_ptn_sub but passes a color. Scale is turned into a factor, so 150 becomes 1.5.
    /// </summary>
    private void draw_ptn_sub_rgb(gameSystem.GameLib app, int ptn, int x, int y, int scalex, int scaley, int alpha_flg, int rgb) {
        if (app.img_type_tbl[app.all_idx[ptn]] == 1) {
            int ptn_ofs = ptn * 4;
            int angle = 0;
            int blend = 0;
            int alpha = 100;
            switch (app.trans_mode) {
            case 1:
            case 5:
                angle = 90;
                break;
            case 2:
            case 6:
                angle = 180;
                break;
            case 3:
            case 7:
                angle = 270;
                break;
            }
            if (app.trans_mode >= 4 && app.trans_mode <= 7) {
                this.shared_data.sprite_hanten_flg = 1;
            }
            if (alpha_flg == 2) {
                blend = 4096;
            } else if (alpha_flg == 1) {
                alpha = KEY_DIR_ANA_ALL;
            } else if (alpha_flg == 4) {
                blend = 8192;
            } else if (alpha_flg == 5) {
                alpha = app.draw_req_alpha;
            }
            SprReqSubRGB(this.shared_data.all_img[app.all_idx[ptn]], x, y, app.all_ptn[ptn_ofs], app.all_ptn[ptn_ofs + 1], app.all_ptn[ptn_ofs + 2], app.all_ptn[ptn_ofs + 3], 0, 0, (float)scalex / 100f, (float)scaley / 100f, angle, -1, blend, alpha, rgb);
            this.shared_data.sprite_hanten_flg = 0;
        } else if (app.img_type_tbl[app.all_idx[ptn]] == 2) {
            drawTex3D_img(app, app.all_idx[ptn], ptn, x, y, 0, alpha_flg, 100);
        }
    }

    /// <summary>
    /// Draws only the part of the pattern placed at (x, y) that lies inside the clip rectangle (cx,
    /// cy, cwh, cht). The source offset moves by the amount clipped from the left and top. Example:
    /// x 100, cx 90, cwh 40 becomes cx 100, cwh 30, with source x advanced by 0.
    /// </summary>
    private void draw_ptn_clip(gameSystem.GameLib app, int ptn, int x, int y, int cx, int cy, int cwh, int cht) {
        int ptn_ofs = ptn * 4;
        if (cx < x) {
            cwh -= x - cx;
            cx = x;
        }
        if (cy < y) {
            cht -= y - cy;
            cy = y;
        }
        // The right and bottom are trimmed to the pattern's own width and height. Without overlap,
        // the width or height comes out zero or negative and is passed on as it is.
        if (cx + cwh > x + (app.all_ptn[ptn_ofs + 2] & 65535)) {
            cwh -= cx + cwh - (x + (app.all_ptn[ptn_ofs + 2] & 65535));
        }
        if (cy + cht > y + (app.all_ptn[ptn_ofs + 3] & 65535)) {
            cht -= cy + cht - (y + (app.all_ptn[ptn_ofs + 3] & 65535));
        }
        if (app.img_type_tbl[app.all_idx[ptn]] == 2) {
            drawTex3D_img_sub(app, app.all_idx[ptn], ptn, x, y, 0, 0, 100, cx, cy, cwh, cht);
            return;
        }
        IdrawImageNumCut(app.all_idx[ptn], cx, cy, app.all_ptn[ptn_ofs] + (cx - x), app.all_ptn[ptn_ofs + 1] + (cy - y), cwh, cht);
    }

    /// <summary>
    /// Centres the pattern horizontally on x using its scaled width. Example: width 64 at scale 150
    /// moves x left by 48. y is not adjusted.
    /// </summary>
    private void draw_ptn_center(gameSystem.GameLib app, int ptn, int x, int y, int scalex, int scaley, int alpha, int rgb_alpha) {
        int ptn_ofs = ptn * 4;
        x -= (app.all_ptn[ptn_ofs + 2] & 65535) * scalex / 100 / 2;
        draw_ptn_sub2(app, ptn, x, y, scalex, scaley, 0, alpha, rgb_alpha, 0, 0, 0, 0, 0, 0);
    }

    /// <summary>
    /// Type 1 images are drawn unscaled and unrotated, and flg and alpha are not used. Type 2
    /// images map the single-bit flg values 1 through 64 to trans_mode 1 through 7, and any other
    /// value to 0.
    /// </summary>
    private void draw_ptn_trans(gameSystem.GameLib app, int ptn, int x, int y, int flg, int alpha) {
        if (app.img_type_tbl[app.all_idx[ptn]] == 1) {
            int ptn_ofs = ptn * 4;
            IdrawImageNumCut(app.all_idx[ptn], x, y, app.all_ptn[ptn_ofs], app.all_ptn[ptn_ofs + 1], app.all_ptn[ptn_ofs + 2], app.all_ptn[ptn_ofs + 3]);
            return;
        }
        if (app.img_type_tbl[app.all_idx[ptn]] == 2) {
            switch (flg) {
            case 1:
                app.trans_mode = 1;
                break;
            case 2:
                app.trans_mode = 2;
                break;
            case 4:
                app.trans_mode = 3;
                break;
            case 8:
                app.trans_mode = 4;
                break;
            case 16:
                app.trans_mode = 5;
                break;
            case 32:
                app.trans_mode = 6;
                break;
            case 64:
                app.trans_mode = 7;
                break;
            default:
                app.trans_mode = 0;
                break;
            }
            drawTex3D_img(app, app.all_idx[ptn], ptn, x, y, 0, alpha, 100);
            // trans_mode is set back to 0, not to its earlier value, once the texture draw is
            // queued.
            app.trans_mode = 0;
        }
    }
}
