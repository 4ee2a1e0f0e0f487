public partial class gameSystem
{
    /// <summary>
    /// Pattern table for "#nnn" markup. The three digits pick a row: [0] is the pattern drawn,
    /// skipped when negative; [1] is its x; [2] is its y relative to the line's top before the
    /// scroll offset is taken off.
    /// </summary>
    public int[][] help_ptn_tbl;
    /// <summary>
    /// Passed to image_ptn_set_name_png when a topic opens, together with image slot 40. That slot
    /// is deleted again when going back to the topic list.
    /// </summary>
    public short[] help_ptn;
    /// <summary>
    /// English heads and descriptions, read instead of help_head and help_head_setumei whenever
    /// japan is false. They need the same 8 topics and the same 3 description rows per topic.
    /// </summary>
    public string[] e_help_head;
    public string[] e_help_head_setumei;
    // The topics of the help list, drawn two to a row, with three lines of description each.
    public string[] help_head = { "基本操作", "フィールド", "メニュー", "バトル", "武器", "クエスト", "セーブ", "オプション" };
    /// <summary>
    /// Three rows per topic, read as help_sub_idx*3 + row, so topic 3 uses entries 9, 10 and 11. An
    /// empty string leaves that row blank. The array must keep 24 entries for the 8 topics.
    /// </summary>
    public string[] help_head_setumei = {
        "画面のタッチとキーでの操作の仕方です。", "ボタンを選んで決める方法と、", "前の画面への戻り方を説明します。",
        "フィールドでの移動と調べ方です。", "人と話したり、宝箱を開けたりできます。", "",
        "メニュー画面の使い方です。", "アイテム、スキル、装備、ステータスなどを", "確かめたり使ったりできます。",
        "バトルの進め方です。", "武器やスキルを選んで敵と戦います。", "",
        "武器の強化と分解です。", "武器はメニューの「武器強化」で", "強くすることができます。",
        "クエストの受け方です。", "町の人から依頼を受けて、", "報酬を手に入れましょう。",
        "セーブとロードの仕方です。", "セーブは３つまで残せます。", "",
        "オプションで変えられる設定です。", "音量や操作の方法を変えられます。", "",
    };
    /// <summary>
    /// English topic lines, used in place of help when japan is false. Every length calculation
    /// below switches between the two arrays, so both need one entry per topic.
    /// </summary>
    public string[][] e_help;
    // The lines of each topic. Plain text starts at x 463, so a line holds 18 characters; the
    // markup at a line's start is read by menu_help_draw ("@D" colour, "*" centred).
    public string[][] help = {
        new string[] {
            "@0タッチでの操作", "ボタンや項目にタッチ", "して選びます。", "選んだボタンにもう一度", "タッチすると決定です。", "",
            "@0キーでの操作", "方向キーで項目を選び、", "決定キーで決めます。", "キャンセルキーで一つ前", "の画面に戻ります。", "",
            "@0長い説明の読み方", "上下に指でなぞるか、", "方向キーの上下で少し、", "左右で７行ずつ", "送ります。", "",
            "*－　おわり　－",
        },
        new string[] {
            "@0移動", "行きたい場所にタッチ", "すると歩きます。", "右下のボタンで、", "画面のパッドでの移動に", "切り替えられます。", "",
            "@0調べる", "人や宝箱の前で決定", "すると、話したり", "開けたりします。",
        },
        new string[] {
            "@0メニュー", "フィールドでメニューを", "開くと、アイテム、", "スキル、装備、", "ステータス、戦略、", "システムなどを", "選べます。",
        },
        new string[] {
            "@0バトル", "敵に出会うとバトルに", "なります。武器や", "スキルを選び、", "狙う敵を決めて", "攻撃します。", "",
            "@0オート", "オートボタンで", "自動で戦います。",
        },
        new string[] {
            "@0武器強化", "武器を強化すると", "攻撃力が上がります。", "いらない武器は", "分解できます。",
        },
        new string[] {
            "@0クエスト", "町の人から依頼を", "受けると、メニューの", "クエストで内容を", "確かめられます。",
        },
        new string[] {
            "@0セーブ", "メニューのシステムから", "セーブできます。", "タイトルの", "ＬＯＡＤ　ＧＡＭＥで", "続きから遊べます。",
        },
        new string[] {
            "@0オプション", "ＢＧＭや効果音の音量、", "操作の方法などを", "変えられます。", "変えた設定は", "すぐに保存されます。",
        },
    };
    /// <summary>
    /// Per-frame input for the help screen. In phase 0 (sys_menu_pha 0) it moves the cursor over
    /// the 8 topics and opens one. In phase 1 it scrolls the open topic, measured in pixels in
    /// help_idx_sta, with 30 px per line and a 450 px page. Leaving through the title path is
    /// handled here over two calls; leaving from the main menu goes through menu_help_ret.
    /// </summary>
    private void menu_help_ctrl(GameLib app)
    {
        int num;
        int key_chg = 0;
        int key_act = 0;
        // Input is ignored while a menu transition time runs or once title_menu_end_flg is set, so
        // the title exit below runs without any key being taken that frame.
        if ((app.menu_act_time == 0) && (app.title_menu_end_flg == 0))
        {
            if ((app.selGrp != 0) || (app.title_jump != 0))
            {
                if (app.sys_menu_pha == 0)
                {
                    // A direct topic key (mask 0xffc000) selects a topic by index. Pressing the
                    // key of the topic already selected opens it, the same as confirm. key_chg stops
                    // sel_ctrl from overriding the new choice and blocks opening on the same
                    // frame.
                    if (((app.joyCnt & 0x4c9L) == 0L) && ((app.joyTrg & 0xffc000L) != 0L))
                    {
                        // get_sc_key_idx turns the pressed topic key into a topic index; the
                        // result indexes help_head and ptn_set, so it must be 0..7.
                        num = this.get_sc_key_idx(app.joyTrg & 0xffc000L);
                        if (num == app.help_sub_idx)
                        {
                            key_act = 1;
                        }
                        else
                        {
                            this.snd_req_sub(app, 12, 1);
                            key_chg = 1;
                            app.help_sub_idx = (sbyte) num;
                            this.sel_ctrl_sub_init(app, 2, app.help_sub_idx, 8, 2, 1);
                        }
                    }
                    if (key_chg == 0)
                    {
                        if (((app.joyTrg & 0x400L) != 0L) || (key_act != 0))
                        {
                            // Opening a topic always starts it at its first line.
                            this.snd_req_sub(app, 13, 1);
                            app.sys_menu_pha = 1;
                            app.help_idx = 0;
                            app.help_idx_sta = 0;
                            if (japan)
                            {
                                app.menu_title = help_head[app.help_sub_idx];
                            }
                            else
                            {
                                app.menu_title = e_help_head[app.help_sub_idx];
                            }
                            // Image set per topic, in topic order; topics 2 and 3 both load set
                            // 12, for example.
                            int[] ptn_set = { 4, 4, 12, 12, 13, 13, 14, 14 };
                            this.image_ptn_set_name_png(app, "set", 40, this.help_ptn, 0x420, ptn_set[app.help_sub_idx], 120);
                        }
                        else
                        {
                            // sel_ctrl returns the cursor after moving it. The draw code lays the
                            // 8 topics out two per row.
                            app.help_sub_idx = (sbyte) this.sel_ctrl(app);
                        }
                    }
                }
                else
                {
                    int num7;
                    int move_y;
                    // These alternate keys count only when none of the bits in 0x4c9 is held.
                    // 0x40000 and 0x80000 act once per press as page back and page forward. 0x1000
                    // and 0x2000 act while held, like bits 1 and 8 of joyCnt below.
                    if (((app.joyCnt & 0x4c9L) == 0L) && ((app.joyTrg & 0x40000L) != 0L))
                    {
                        key_act = 1;
                    }
                    else if (((app.joyCnt & 0x4c9L) == 0L) && ((app.joyTrg & 0x80000L) != 0L))
                    {
                        key_act = 2;
                    }
                    else if (((app.joyCnt & 0x4c9L) == 0L) && ((app.joyCnt & 0x1000L) != 0L))
                    {
                        key_act = 3;
                    }
                    else if (((app.joyCnt & 0x4c9L) == 0L) && ((app.joyCnt & 0x2000L) != 0L))
                    {
                        key_act = 4;
                    }
                    // drag_ctrl reports the drag distance in move_y and returns a flick code. The
                    // glide below runs from help_idx_ana_spd, a speed scaled by 0xffff per pixel
                    // per frame.
                    int flick_code = this.drag_ctrl(0, out num7, out move_y, out var val, out var val2, out var val3, true, 7, 6);
                    if ((move_y != 0) || (app.help_idx_ana_spd != 0))
                    {
                        if (app.help_idx_ana_spd != 0)
                        {
                            // A new touch (drag_start_y[0] not -1) stops the glide and makes the
                            // current position the base for the drag.
                            if (this.drag_start_y[0] != -1)
                            {
                                app.help_idx_ana_y = 0;
                                app.help_idx_sta_bk = app.help_idx_sta;
                                app.help_idx_ana_spd = 0;
                            }
                            else
                            {
                                // Each frame the glide moves by the negated whole pixels of the
                                // speed, then keeps 85% of the speed, and stops once that is 5 px
                                // or less. A flick_code of 6 gives steps of 20, 17, 14, 12, 10, 8,
                                // 7 and 6 px, 94 px in all.
                                app.help_idx_sta = (short) (app.help_idx_sta + ((short) ((app.help_idx_ana_spd * -1) / 0xffff)));
                                app.help_idx_ana_spd = (app.help_idx_ana_spd * 0x55) / 100;
                                if (((app.help_idx_ana_spd / 0xffff) <= 5) && ((app.help_idx_ana_spd / 0xffff) >= -5))
                                {
                                    app.help_idx_ana_spd = 0;
                                }
                            }
                        }
                        else
                        {
                            move_y *= -1;
                            // help_idx_ana_y is -1 only after an idle frame, so the first frame of
                            // a drag records help_idx_sta as the base. Later frames set the
                            // position to that base plus the negated drag distance.
                            if (app.help_idx_ana_y == -1)
                            {
                                app.help_idx_ana_y = 0;
                                app.help_idx_sta_bk = app.help_idx_sta;
                                app.help_idx_ana_spd = 0;
                            }
                            else
                            {
                                app.help_idx_sta = (short) (app.help_idx_sta_bk + move_y);
                                // A flick sets the glide speed from flick_code. Values 6..9 give 20,
                                // 35, 50 or 65 px, negated so help_idx_sta grows. Values 14..17
                                // give the same sizes in the other direction. Any other value
                                // leaves the speed as it was.
                                if ((flick_code >= 6) && (flick_code <= 9))
                                {
                                    app.help_idx_ana_spd = -((0x14 + ((flick_code - 6) * 15)) * 0xffff);
                                }
                                else if ((flick_code >= 14) && (flick_code <= 0x11))
                                {
                                    app.help_idx_ana_spd = (0x14 + ((flick_code - 14) * 15)) * 0xffff;
                                }
                            }
                        }
                        // After a drag or glide, keep the position within 0..(Length-15)*30, at 0 in
                        // a topic shorter than a page. Base, speed and drag start are reset together
                        // so the next frame carries on from the clamped value. The draw code relies
                        // on this upper bound when it indexes lines.
                        if (app.help_idx_sta < 0)
                        {
                            app.help_idx_sta = 0;
                            app.help_idx_sta_bk = app.help_idx_sta;
                            app.help_idx_ana_spd = 0;
                            this.drag_ctrl_start_pos_set(0, 0, 0);
                        }
                        else if ((japan && (app.help_idx_sta > ((help[app.help_sub_idx].Length - 15) * 30))) || (!japan && (app.help_idx_sta > ((e_help[app.help_sub_idx].Length - 15) * 30))))
                        {
                            if (japan)
                            {
                                app.help_idx_sta = (short) ((help[app.help_sub_idx].Length - 15) * 30);
                            }
                            else
                            {
                                app.help_idx_sta = (short) ((e_help[app.help_sub_idx].Length - 15) * 30);
                            }
                            if (app.help_idx_sta < 0)
                            {
                                app.help_idx_sta = 0;
                            }
                            app.help_idx_sta_bk = app.help_idx_sta;
                            app.help_idx_ana_spd = 0;
                            this.drag_ctrl_start_pos_set(0, 0, 0);
                        }
                    }
                    else
                    {
                        // Marks the next drag frame as the first one, so a new drag starts from
                        // wherever keys or the bar left the view.
                        app.help_idx_ana_y = -1;
                        // While this bit is held, the position follows the scroll bar. The bar
                        // position num is scaled by 0xffff/322, then by (Length-15)*30. With 19
                        // lines the maximum is 120, and a bar position of 161 gives 32767 and then
                        // a position of 59.
                        if ((app.joy & 0x10000000000000L) != 0L)
                        {
                            num = this.get_analog_item_bar_cur_pos(app, 160, 0x142, 0, 2);
                            num7 = (num * 0xffff) / 0x142;
                            if (japan)
                            {
                                app.help_idx_sta = (short) ((((help[app.help_sub_idx].Length - 15) * 30) * num7) / 0xffff);
                            }
                            else
                            {
                                app.help_idx_sta = (short) ((((e_help[app.help_sub_idx].Length - 15) * 30) * num7) / 0xffff);
                            }
                        }
                        else if (((app.joyCnt & 1L) != 0L) || (key_act == 3))
                        {
                            // Holding a line key speeds up the scroll. genCnt grows by 2 per frame
                            // up to 28, and the step is 6*genCnt, so 12, 24, 36 px and so on, up
                            // to 168 px per frame.
                            app.genCnt += 2;
                            if (app.genCnt > 0x1c)
                            {
                                app.genCnt = 0x1c;
                            }
                            // At the top, the key wraps to the last page, which is 0 for a topic
                            // of 15 lines or fewer.
                            if (app.help_idx_sta > 0)
                            {
                                app.help_idx_sta = (short) (app.help_idx_sta - (6 * app.genCnt));
                                if (app.help_idx_sta < 0)
                                {
                                    app.help_idx_sta = 0;
                                }
                            }
                            else
                            {
                                // Same last-page value as the clamp after a drag, kept at 0 for
                                // short topics by the check below.
                                if (japan)
                                {
                                    app.help_idx_sta = (short) ((help[app.help_sub_idx].Length - 15) * 30);
                                }
                                else
                                {
                                    app.help_idx_sta = (short) ((e_help[app.help_sub_idx].Length - 15) * 30);
                                }
                                if (app.help_idx_sta < 0)
                                {
                                    app.help_idx_sta = 0;
                                }
                            }
                        }
                        else if (((app.joyCnt & 8L) != 0L) || (key_act == 4))
                        {
                            app.genCnt += 2;
                            if (app.genCnt > 0x1c)
                            {
                                app.genCnt = 0x1c;
                            }
                            // help_idx_sta+450 equal to the content height means the last page is
                            // showing, so the key wraps to the top. Otherwise the step is added
                            // and capped at Length*30-450, and a topic shorter than a page stays
                            // at 0.
                            if ((japan && ((app.help_idx_sta + 450) == (help[app.help_sub_idx].Length * 30))) || (!japan && ((app.help_idx_sta + 450) == (e_help[app.help_sub_idx].Length * 30))))
                            {
                                app.help_idx_sta = 0;
                            }
                            else
                            {
                                app.help_idx_sta = (short) (app.help_idx_sta + (6 * app.genCnt));
                                if (japan)
                                {
                                    if ((app.help_idx_sta + 450) > (help[app.help_sub_idx].Length * 30))
                                    {
                                        app.help_idx_sta = (short) ((help[app.help_sub_idx].Length * 30) - 450);
                                    }
                                }
                                else if ((app.help_idx_sta + 450) > (e_help[app.help_sub_idx].Length * 30))
                                {
                                    app.help_idx_sta = (short) ((e_help[app.help_sub_idx].Length * 30) - 450);
                                }
                                if (app.help_idx_sta < 0)
                                {
                                    app.help_idx_sta = 0;
                                }
                            }
                        }
                        else if (((app.joyCnt & 0x80L) != 0L) || (key_act == 1))
                        {
                            // Page keys move 210 px, seven lines, with the same wraparound as the
                            // line keys but no speed-up. With 19 lines, paging down from 0 stops
                            // at 120, and the next page down returns to 0.
                            if (app.help_idx_sta > 0)
                            {
                                app.help_idx_sta = (short) (app.help_idx_sta - 210);
                                if (app.help_idx_sta < 0)
                                {
                                    app.help_idx_sta = 0;
                                }
                            }
                            else
                            {
                                if (japan)
                                {
                                    app.help_idx_sta = (short) ((help[app.help_sub_idx].Length - 15) * 30);
                                }
                                else
                                {
                                    app.help_idx_sta = (short) ((e_help[app.help_sub_idx].Length - 15) * 30);
                                }
                                if (app.help_idx_sta < 0)
                                {
                                    app.help_idx_sta = 0;
                                }
                            }
                        }
                        else if (((app.joyCnt & 0x40L) != 0L) || (key_act == 2))
                        {
                            if ((japan && ((app.help_idx_sta + 450) == (help[app.help_sub_idx].Length * 30))) || (!japan && ((app.help_idx_sta + 450) == (e_help[app.help_sub_idx].Length * 30))))
                            {
                                app.help_idx_sta = 0;
                            }
                            else
                            {
                                app.help_idx_sta = (short) (app.help_idx_sta + 210);
                                if (japan)
                                {
                                    if ((app.help_idx_sta + 450) > (help[app.help_sub_idx].Length * 30))
                                    {
                                        app.help_idx_sta = (short) ((help[app.help_sub_idx].Length * 30) - 450);
                                    }
                                }
                                else if ((app.help_idx_sta + 450) > (e_help[app.help_sub_idx].Length * 30))
                                {
                                    app.help_idx_sta = (short) ((e_help[app.help_sub_idx].Length * 30) - 450);
                                }
                                if (app.help_idx_sta < 0)
                                {
                                    app.help_idx_sta = 0;
                                }
                            }
                        }
                        // The speed-up restarts whenever neither bit 1 nor bit 8 of app.joy is
                        // set.
                        if ((app.joy & 9L) == 0L)
                        {
                            app.genCnt = 0;
                        }
                    }
                }
            }
        }
        // Exit path used when help was entered with title_jump set. Cancel in the topic list only
        // sets title_menu_end_flg, which also blocks the input block above. The restore then runs
        // in the branch below on the next call with no transition time left.
        if ((app.title_jump != 0) && (app.menu_act_time == 0))
        {
            if (app.title_menu_end_flg != 0)
            {
                // Restores the phase and music saved in bk_gamPha and bk_bgm, resets the soft
                // keys, re-initialises the selection on selSys, and clears the flags so that a
                // later entry starts at the topic list.
                app.gamPha = (sbyte) app.bk_gamPha;
                this.bgm_req(app, app.bk_bgm);
                app.sftKeyChg = 3;
                app.sftKeyChg2 = 0;
                app.not_flip_cnt = 1;
                if (app.title_jump != 0)
                {
                    app.sftKeyChg2 = 0;
                    app.sftKeyChg2 = 7;
                }
                this.sel_ctrl_sub_init(app, 1, app.selSys, 5, 1, 1);
                app.title_jump = 0;
                app.sys_menu_pha = 0;
                app.title_menu_end_flg = 0;
                // Same resource unload request that menu_item_init makes.
                GSYS.res_unload_req_flg = 1;
            }
            else if ((app.joyTrg & 0x100L) != 0L)
            {
                // In an open topic, cancel only returns to the list, with the same steps as
                // menu_help_ret.
                this.snd_req_sub(app, 14, 1);
                if ((app.sys_menu_pha == 0) || ((app.joyTrg & 0x100L) == 0L))
                {
                    app.title_menu_end_flg = 1;
                    app.sftKeyChg = 0;
                }
                else
                {
                    // Frees the topic's image set that was loaded into slot 40 when it was opened.
                    this.image_delete(app, 40);
                    if (japan)
                    {
                        app.menu_title = "ヘルプ";
                    }
                    else
                    {
                        app.menu_title = "Help";
                    }
                    app.sys_menu_pha = 0;
                }
            }
        }
    }

    /// <summary>
    /// Draws the current phase every frame from the state menu_help_ctrl leaves behind. This is
    /// either the topic grid with the selected topic's description, or the open topic's lines
    /// clipped to a 450 px body with a scroll bar.
    /// </summary>
    private void menu_help_draw(GameLib app)
    {
        int px = 0x1cf;
        int py = 0x86;
        int num6 = 0;
        this.snd_on_off_chk(app);
        int idx;
        if (app.sys_menu_pha == 0)
        {
            for (idx = 0; idx < 8; idx++)
            {
                // Two columns 475 px apart and rows 110 px apart, so topic 5 goes to x 495, y 420.
                // The label is drawn 223 px in, half of the 446 px box width.
                px = 20 + ((idx % 2) * 0x1db);
                py = 200 + ((idx / 2) * 110);
                int win_mode = 8;
                int col_num = 0;
                this.__setColor(app, 0xffffff);
                this.setShadowColor(app, 0);
                // The selected topic gets the 0x4000 window flag and yellow text; the colour is
                // set back to white for each box.
                if (idx == app.help_sub_idx)
                {
                    win_mode |= 0x4000;
                    this.__setColor(app, 0xffff00);
                }
                this.draw_win_cur_area(app, px, py, 0x1be, 0x5f, win_mode, col_num, 100, 14 + idx);
                if (japan)
                {
                    this.drawString_sub(app, help_head[idx], px + 0xdf, py + 0x22, 9);
                }
                else
                {
                    this.drawString_sub(app, e_help_head[idx], px + 0xdf, py + 0x22, 9);
                }
            }
            this.window_draw(app, 0, 0x36, 960, 0x88, 1, 3, 100);
            this.__setColor(app, 0xffffff);
            this.setShadowColor(app, 0);
            // The selected topic's three description rows go in the top window, 28 px apart,
            // starting at y 100.
            for (idx = 0; idx < 3; idx++)
            {
                if (japan)
                {
                    this.drawString_sub(app, help_head_setumei[(app.help_sub_idx * 3) + idx], 480, 100 + (idx * 0x1c), 9);
                }
                else
                {
                    this.drawString_sub(app, e_help_head_setumei[(app.help_sub_idx * 3) + idx], 480, 100 + (idx * 0x1c), 9);
                }
            }
        }
        else
        {
            int index = app.help_idx_sta / 30;
            int ofs_y = app.help_idx_sta % 30;
            this.window_draw(app, 0, 0, 0x159, 0x37, 1, 4, 100);
            this.window_draw(app, 0x159, 0, 0x267, 0x37, 1, 3, 100);
            // Title bar left and right, then the text body.
            this.window_draw(app, 3, 0x7f, 0x3ba, 0x1cf, 4, 5, 100);
            this.setFont(0, 0x1e);
            this.__setColor(app, 0xffffff);
            this.setShadowColor(app, 0);
            if (japan)
            {
                app.menu_title = "ヘルプ";
            }
            else
            {
                app.menu_title = "Help";
            }
            this.drawString_sub(app, app.menu_title, 0xc7, 12, 9);
            if (japan)
            {
                this.drawString_sub(app, help_head[app.help_sub_idx], 650, 12, 9);
            }
            else
            {
                this.drawString_sub(app, e_help_head[app.help_sub_idx], 650, 12, 9);
            }
            if (japan)
            {
                this.setFont(0, 0x18);
            }
            else
            {
                this.setFont(0, 0x16);
            }
            // Region 0 is the one menu_help_ctrl reads through drag_ctrl and drag_start_y[0].
            this.drag_area_set(0, 4, 120, 0x35f, 0x204, 0, 0, 0, 0, 0, 0, 0, 0);
            this.setClipPush();
            // Lines start at the clip top, y 134, and are 30 px apart. The clip hides whatever the
            // offset pushes above it or the 16th line pushes below it.
            this.setClip(0, 0x86, 960, 450);
            // Fifteen lines fill the 450 px clip. A 16th line is drawn when the view is partly
            // scrolled, and every line shifts up by ofs_y. A nonzero offset means help_idx_sta is
            // below its maximum, so index+15 stays inside the array.
            int line_max = 15;
            if (ofs_y != 0)
            {
                line_max++;
            }
            // px is restored for each line because "$" markup moves it.
            int line_x = px;
            for (idx = 0; idx < line_max; idx++)
            {
                int num13;
                if (japan)
                {
                    // A topic shorter than a page ends the loop once its lines run out.
                    if (idx >= help[app.help_sub_idx].Length)
                    {
                        break;
                    }
                }
                else if (idx >= e_help[app.help_sub_idx].Length)
                {
                    break;
                }
                int startIndex = 0;
                px = line_x;
                // Empty lines draw nothing but still take their 30 px. Markup is read in a fixed
                // order: any "#nnn" patterns, one "$n$" x shift, one "@d" colour, then "*" for
                // centred text. Each token must be followed by at least one more character, since
                // the next check reads the character after it.
                if ((japan && (help[app.help_sub_idx][(idx + num6) + index].Length > 0)) || (!japan && (e_help[app.help_sub_idx][(idx + num6) + index].Length > 0)))
                {
                    this.__setColor(app, 0xffffff);
                    // Each pattern token is "#" plus three digits, 4 characters in all. The
                    // pattern moves up by ofs_y together with the text.
                    while ((japan && (help[app.help_sub_idx][(idx + num6) + index][startIndex] == '#')) || (!japan && (e_help[app.help_sub_idx][(idx + num6) + index][startIndex] == '#')))
                    {
                        if (japan)
                        {
                            num13 = int.Parse(help[app.help_sub_idx][(idx + num6) + index].Substring(startIndex + 1, 3));
                        }
                        else
                        {
                            num13 = int.Parse(e_help[app.help_sub_idx][(idx + num6) + index].Substring(startIndex + 1, 3));
                        }
                        if (this.help_ptn_tbl[num13][0] >= 0)
                        {
                            this.draw_ptn(app, this.help_ptn_tbl[num13][0], this.help_ptn_tbl[num13][1], (py + this.help_ptn_tbl[num13][2]) - ofs_y);
                        }
                        startIndex += 4;
                    }
                    if ((japan && (help[app.help_sub_idx][(idx + num6) + index][startIndex] == '$')) || (!japan && (e_help[app.help_sub_idx][(idx + num6) + index][startIndex] == '$')))
                    {
                        num13 = 1;
                        // Scans to the closing "$" or to the line end. In "$40$text" the count
                        // reaches 3, the digits "40" move x 40 px right, and startIndex skips 4
                        // characters to "text".
                        while ((japan && (help[app.help_sub_idx][(idx + num6) + index][startIndex + num13] != '$')) || (!japan && (e_help[app.help_sub_idx][(idx + num6) + index][startIndex + num13] != '$')))
                        {
                            num13++;
                            if (japan)
                            {
                                if ((startIndex + num13) >= help[app.help_sub_idx][(idx + num6) + index].Length)
                                {
                                    break;
                                }
                            }
                            else if ((startIndex + num13) >= e_help[app.help_sub_idx][(idx + num6) + index].Length)
                            {
                                break;
                            }
                        }
                        int skip = num13 + 1;
                        if (japan)
                        {
                            num13 = int.Parse(help[app.help_sub_idx][(idx + num6) + index].Substring(startIndex + 1, num13 - 1));
                        }
                        else
                        {
                            num13 = int.Parse(e_help[app.help_sub_idx][(idx + num6) + index].Substring(startIndex + 1, num13 - 1));
                        }
                        px += num13;
                        startIndex += skip;
                    }
                    // One digit picks the colour from help_col, so "@0" gives 0xf3d700; only
                    // digits 0 to 5 have entries.
                    if ((japan && (help[app.help_sub_idx][(idx + num6) + index][startIndex] == '@')) || (!japan && (e_help[app.help_sub_idx][(idx + num6) + index][startIndex] == '@')))
                    {
                        if (japan)
                        {
                            num13 = int.Parse(help[app.help_sub_idx][(idx + num6) + index].Substring(startIndex + 1, 1));
                        }
                        else
                        {
                            num13 = int.Parse(e_help[app.help_sub_idx][(idx + num6) + index].Substring(startIndex + 1, 1));
                        }
                        int[] help_col = new int[] { 0xf3d700, 0x815e2d, 0x9ae200, 0x110bbff, 0x4becff, 0x4becff };
                        this.__setColor(app, help_col[num13]);
                        startIndex += 2;
                    }
                    // "*" centres the rest of the line on x 479, ignoring any "$" shift; other
                    // lines start at px.
                    if ((japan && (help[app.help_sub_idx][(idx + num6) + index][startIndex] == '*')) || (!japan && (e_help[app.help_sub_idx][(idx + num6) + index][startIndex] == '*')))
                    {
                        if (japan)
                        {
                            this.drawStringCenter(help[app.help_sub_idx][(idx + num6) + index].Substring(startIndex + 1), 0x1df, py - ofs_y);
                        }
                        else
                        {
                            this.drawStringCenter(e_help[app.help_sub_idx][(idx + num6) + index].Substring(startIndex + 1), 0x1df, py - ofs_y);
                        }
                    }
                    else if (japan)
                    {
                        this._drawString(help[app.help_sub_idx][(idx + num6) + index].Substring(startIndex), px, py - ofs_y);
                    }
                    else
                    {
                        this._drawString(e_help[app.help_sub_idx][(idx + num6) + index].Substring(startIndex), px, py - ofs_y);
                    }
                }
                // Each line advances py by 30 even when empty, matching the 30 px per line that
                // menu_help_ctrl uses.
                py += 30;
            }
            // Pairs with setClipPush above, so the scroll bar is drawn unclipped.
            this.setClipPop();
            if (japan)
            {
                // Scroll bar built from the content height Length*30, the 450 px page and
                // help_idx_sta.
                this.draw_item_bar_analog(app, 910, 0xa7, 0x17e, help[app.help_sub_idx].Length * 30, 450, app.help_idx_sta);
            }
            else
            {
                this.draw_item_bar_analog(app, 910, 0xa7, 0x17e, e_help[app.help_sub_idx].Length * 30, 450, app.help_idx_sta);
            }
            // Leaves the font at 24 px in both languages.
            this.setFont(0, 0x18);
        }
    }

    /// <summary>
    /// Backs out one level. From the topic list, it sets up the main menu selection again and
    /// removes this menu with kill_menu. From an open topic, it frees image slot 40 and returns to
    /// the list.
    /// </summary>
    private void menu_help_ret(GameLib app)
    {
        if (app.sys_menu_pha == 0)
        {
            this.sel_ctrl_sub_init(app, 2, app.selMnu, 10, 5, 1);
            app.sub_cock_draw_cancel_flg = 0;
            // genCnt, the scroll speed-up counter used above, is cleared before leaving.
            app.genCnt = 0;
            if (japan)
            {
                app.menu_title = "メニュー";
            }
            else
            {
                app.menu_title = "Menu";
            }
            // kill_menu comes last, after the main menu selection and title are restored.
            this.kill_menu();
        }
        else
        {
            this.image_delete(app, 40);
            if (japan)
            {
                app.menu_title = "ヘルプ";
            }
            else
            {
                app.menu_title = "Help";
            }
            app.sys_menu_pha = 0;
        }
    }

    /// <summary>
    /// Sets up the item menu. It clears the cursor and list state, builds the item list, picks the
    /// starting area, and only then pushes the item ctrl, draw and ret handlers with add_menu,
    /// after everything else is set.
    /// </summary>
    private void menu_item_init(GameLib app)
    {
        app.sftKeyChg = 3;
        app.sftKeyChg2 = 0;
        app.have_item_list_max = 0;
        app.show_item_sel = 0;
        app.selGrp = 0;
        app.selSys = 0;
        app.itemIdx = 0;
        app.itemIdxSta = 0;
        app.player_max = (sbyte) this.player_num_get(app);
        this.item_list_make(app, 0);
        // Focus starts at selSys 1 only when the list built above has items; with an empty list it
        // stays at 0.
        if (app.have_item_list_max > 0)
        {
            app.selSys = 1;
        }
        // Selection starts on selGrp, cleared to 0 above.
        this.sel_ctrl_init(app, 1, app.selGrp, 5);
        GSYS.res_unload_req_flg = 1;
        app.genCnt = 0;
        if (japan)
        {
            app.menu_title = "アイテム";
        }
        else
        {
            app.menu_title = "Items";
        }
        this.menu_flick_init(app);
        this.page_window_touch_init(app);
        app.item_dust_flg = 0;
        app.genFlg = 0;
        this.add_menu(new gameSystem.Delegate(this.menu_item_ctrl), new gameSystem.Delegate(this.menu_item_draw), new gameSystem.Delegate(this.menu_item_ret));
    }
}
