public partial class gameSystem {
    /// <summary>
    /// Pending cursor trigger for icade_opt_chk; -1 means none. Values 1 and 3 wrap the column at
    /// the left and right ends, while 0 and 2 put it back on the row's saved setting. The trigger
    /// is set back to -1 after one use.
    /// </summary>
    public int icade_btn_num_trg;
    /// <summary>
    /// Button number waiting to be given to the option row that holds flat column
    /// icade_opt_chg_num; -1 means no request. It is acted on only when icade_opt_chk gets a
    /// typ_tbl.
    /// </summary>
    public int icade_opt_chg_btn;
    /// <summary>
    /// Column index counted across all rows in order, not within one row. icade_opt_chk turns it
    /// into a row by adding up the row widths.
    /// </summary>
    public int icade_opt_chg_num;
    /// <summary>
    /// Stick direction bits for the current frame. The key checks read bits 1, 64, 8 and 128 as
    /// table codes 24 to 27.
    /// </summary>
    public long chk_real_ana_key;
    /// <summary>
    /// The same mask from the previous frame. key_code_event_up_chk reports a stick release when a
    /// bit is set here and clear in chk_real_ana_key.
    /// </summary>
    public long chk_real_ana_key_old;
    /// <summary>
    /// Down-edge mask read by key_code_event_down_chk for codes 24 to 27; the release check does
    /// not use it.
    /// </summary>
    public long chk_real_ana_key_trg;
    /// <summary>
    /// Source column (table column 4) of the event now being passed to icade_setState, or -1. While
    /// it is -1, icade_setState leaves icade_button_type untouched.
    /// </summary>
    public short icade_button_type_now;
    /// <summary>
    /// One entry per button index 0 to 11, holding a bit 1 &lt;&lt; source for each source that
    /// pressed the button. A press ORs in its bit, and any release zeroes the whole entry. Example:
    /// button 5 pressed by a pad (source 2) and then a letter (source 0) holds 5, and one release
    /// makes it 0.
    /// </summary>
    public short[] icade_button_type = new short[12];
    // {key code, 0 press / 1 release, button (4096 | n: the button saved in sys_save[n]), 0 down / 1 up edge, source}
    // iCade letters press on one letter and release on its pair; stick and pad buttons act on both edges.
    public short[][] icade_key_code_tbl = {
        new short[] {4, 0, 4, 0, 0}, new short[] {16, 1, 4, 0, 0}, new short[] {5, 0, 5, 0, 0}, new short[] {17, 1, 5, 0, 0},
        new short[] {6, 0, 6, 0, 0}, new short[] {18, 1, 6, 0, 0}, new short[] {7, 0, 7, 0, 0}, new short[] {19, 1, 7, 0, 0},
        new short[] {8, 0, 8, 0, 0}, new short[] {20, 1, 8, 0, 0}, new short[] {9, 0, 9, 0, 0}, new short[] {21, 1, 9, 0, 0},
        new short[] {10, 0, 10, 0, 0}, new short[] {22, 1, 10, 0, 0}, new short[] {11, 0, 11, 0, 0}, new short[] {23, 1, 11, 0, 0},
        new short[] {24, 0, 0, 0, 1}, new short[] {24, 1, 0, 1, 1}, new short[] {25, 0, 1, 0, 1}, new short[] {25, 1, 1, 1, 1},
        new short[] {26, 0, 2, 0, 1}, new short[] {26, 1, 2, 1, 1}, new short[] {27, 0, 3, 0, 1}, new short[] {27, 1, 3, 1, 1},
        new short[] {28, 0, 4198, 0, 2}, new short[] {28, 1, 4198, 1, 2}, new short[] {31, 0, 4199, 0, 2}, new short[] {31, 1, 4199, 1, 2},
        new short[] {29, 0, 4200, 0, 2}, new short[] {29, 1, 4200, 1, 2}, new short[] {30, 0, 4201, 0, 2}, new short[] {30, 1, 4201, 1, 2},
        new short[] {33, 0, 4202, 0, 2}, new short[] {33, 1, 4202, 1, 2}, new short[] {32, 0, 4203, 0, 2}, new short[] {32, 1, 4203, 1, 2},
        new short[] {34, 0, 4198, 0, 3}, new short[] {34, 1, 4198, 1, 3},
        new short[] {-1, 0, 0, 0, 0} };
    /// <summary>
    /// Applies pending option-screen input. idx_cnt_tbl[y] is the column count of row y,
    /// syssave_idx_tbl[y] is the sys_save index holding row y's value, and typ_tbl[y] is the row
    /// type, or null for none. The cursor trigger is handled first, then a pending button swap.
    /// </summary>
    private void icade_opt_chk(sbyte[] idx_cnt_tbl, sbyte[] syssave_idx_tbl, sbyte[] typ_tbl) {
        int i, typ;
        gameSystem.GameLib gl;
        int j, cnt, tmp;
        int now_csr;
        int now_key;
        int now_key2;
        int now_csr2;
        int other_key;
        if (icade_btn_num_trg != -1) {
            if (icade_btn_num_trg == 1) {
                // Example: in a row with 3 columns, x 0 wraps to x 2. At x 1 the column is not
                // changed here, and the position goes to icade_csr_move_num_set instead.
                if (check_dim_key_csr_x == 0) {
                    check_dim_key_csr_x = idx_cnt_tbl[check_dim_key_csr_y] - 1;
                } else {
                    icade_csr_move_num_set(check_dim_key_csr_x, check_dim_key_csr_y, 0);
                }
            } else if (icade_btn_num_trg == 3) {
                // Mirror of the case above: on the last column (count - 1) the cursor wraps to 0.
                if (check_dim_key_csr_x == idx_cnt_tbl[check_dim_key_csr_y] - 1) {
                    check_dim_key_csr_x = 0;
                } else {
                    icade_csr_move_num_set(check_dim_key_csr_x, check_dim_key_csr_y, 0);
                }
            }
            // Triggers 0 and 2 put the cursor back on the row's stored value. Type 1 rows start at
            // column 0; other rows start at the column equal to their sys_save value, so that
            // stored value must be a valid column.
            if (icade_btn_num_trg == 0 || icade_btn_num_trg == 2) {
                gl = gameLibWork;
                typ = 0;
                // Without typ_tbl, every row is treated as type 0.
                if (typ_tbl != null) {
                    typ = typ_tbl[check_dim_key_csr_y];
                }
                i = syssave_idx_tbl[check_dim_key_csr_y];
                switch (typ) {
                case 1:
                    check_dim_key_csr_x = 0;
                    break;
                default:
                    check_dim_key_csr_x = gameLibWork.sys_save[i];
                    break;
                }
                icade_csr_move_num_set(check_dim_key_csr_x, check_dim_key_csr_y, 0);
            }
            // Cleared here so the same trigger acts only once.
            icade_btn_num_trg = -1;
        }
        // A swap needs row types, so screens called without typ_tbl never reassign buttons.
        if (icade_opt_chg_btn != -1 && typ_tbl != null) {
            gl = gameLibWork;
            j = 0;
            cnt = tmp = 0;
            // Finds the row that contains the flat column by keeping a running sum. Example:
            // counts {3, 2, 4} and icade_opt_chg_num 4. Row 0 covers 0..2, so cnt becomes 3; row 1
            // covers 3..4, so j ends at 1. The loop has no bound of its own, so the number must be
            // below the total of the counts.
            while (true) {
                tmp = idx_cnt_tbl[j];
                if (icade_opt_chg_num < cnt + tmp) {
                    break;
                }
                cnt += tmp;
                j++;
            }
            now_csr = j;
            now_csr2 = syssave_idx_tbl[now_csr];
            now_key = gameLibWork.sys_save[now_csr2];
            // Choosing the button the row already has changes nothing.
            if (now_key != icade_opt_chg_btn) {
                j = 0;
                // Stops at the first row whose sys_save index is 0. The row list must therefore
                // end with a 0, and no earlier row may use sys_save[0].
                for (; syssave_idx_tbl[j] != 0; j++) {
                    // Only other rows of type 1 can give up the button.
                    if (now_csr != j && typ_tbl[j] == 1) {
                        now_key2 = syssave_idx_tbl[j];
                        other_key = gameLibWork.sys_save[now_key2];
                        // Swap: the row that held the wanted button takes this row's old one, so
                        // this path never leaves two type 1 rows with the same button. If no other
                        // row holds the button, sys_save stays as it is.
                        if (other_key == icade_opt_chg_btn) {
                            gameLibWork.sys_save[now_key2] = (sbyte)now_key;
                            gameLibWork.sys_save[now_csr2] = (sbyte)icade_opt_chg_btn;
                            // After a swap, a sound is requested, sys_save is passed to
                            // data_idx_save, and only then does icade_joy_data_work_set run.
                            snd_req_sub(gl, KEY_DIR_SC_DN, 1);
                            data_idx_save(gl, gameLibWork.sys_save, 0, 0, SYS_KEY_BUTTON_ON);
                            icade_joy_data_work_set();
                        }
                    }
                }
            }
        }
    }
    /// <summary>
    /// Returns a value that cycles with sysTim. The table is counted up to its -1 end (12 entries)
    /// and indexed by sysTim modulo that count, so the value rises from 100 to 105 and falls back,
    /// one step per tick. Example: sysTim 8 gives index 8, value 103. sysTim must not be negative,
    /// because % keeps the sign of its left operand.
    /// </summary>
    private int icade_csr_zoom_get() {
        int i;
        int[][] zoom_tbl = new int[][]{new int[]{100, 101, 102, 103, 104, 105, 105, 104, 103, 102, 101, 100, -1}};
        gameSystem.GameLib gl = gameLibWork;
        i = 0;
        for (; zoom_tbl[0][i] != -1; i++) {
        }
        return zoom_tbl[0][gl.sysTim % i];
    }
    /// <summary>
    /// Same kind of cycle as icade_col_par_get_sub, with each entry held for 2 ticks of sysTim.
    /// </summary>
    private int icade_col_par_get() {
        return icade_col_par_get_sub(2, gameLibWork.sysTim);
    }
    /// <summary>
    /// Counts the 10 entries before -1, then picks entry (time / wait) % 10, so each entry lasts
    /// wait ticks and the pattern runs down from 100 and back. Example: time 13 with wait 2 gives
    /// 6, which is entry 62. wait must not be 0, and time must not be negative.
    /// </summary>
    private int icade_col_par_get_sub(int wait, int time) {
        int i;
        int[] colPar_tbl = new int[]{100, 87, 75, 62, KEY_DIR_ANA_ALL, KEY_DIR_ANA_ALL, 62, 75, 87, 100, -1};
        gameSystem.GameLib gl = gameLibWork;
        i = 0;
        for (; colPar_tbl[i] != -1; i++) {
        }
        return colPar_tbl[time / wait % i];
    }
    /// <summary>
    /// Steps through the 10 entries before -1, one per tick of sysTim; they run down to the middle
    /// and back up. Example: sysTim 23 gives index 3, value 10526880.
    /// </summary>
    private int icade_fnt_col_get() {
        int i;
        int[] fntCol_tbl = new int[]{16777215, 14737632, 12632256, 10526880, 8421504, 8421504, 10526880, 12632256, 14737632, 16777215, -1};
        gameSystem.GameLib gl = gameLibWork;
        i = 0;
        for (; fntCol_tbl[i] != -1; i++) {
        }
        return fntCol_tbl[gl.sysTim % i];
    }
    /// <summary>
    /// True while any of buttons 0 to 3 is held; these are the four that icade_setState turns into
    /// cursor steps.
    /// </summary>
    private bool icade_move_key_on() {
        bool isOn;
        int i;
        isOn = false;
        for (i = 0; i <= 3; i++) {
            if (icade_button_selected[i]) {
                isOn = true;
                break;
            }
        }
        return isOn;
    }
    /// <summary>
    /// -1 marks the cursor as unset, so the next icade_key_csr_get adopts its argument.
    /// </summary>
    private void icade_key_csr_init() {
        shared_data._selNum = -1;
    }
    /// <summary>
    /// Only the first call after icade_key_csr_init uses csr. Later calls return the stored value
    /// and ignore the argument.
    /// </summary>
    private int icade_key_csr_get(int csr) {
        if (shared_data._selNum == -1) {
            icade_key_csr_set(csr);
        }
        return shared_data._selNum;
    }
    /// <summary>
    /// Stores the cursor and passes it to check_dem_key_csr_pos_set with -1 as the second argument.
    /// </summary>
    private void icade_key_csr_set(int csr) {
        shared_data._selNum = csr;
        check_dem_key_csr_pos_set(csr, -1);
    }
    /// <summary>
    /// Battle start: the pad cursor and any pad request or trigger left from the field are
    /// dropped, so the first command window places its own cursor and no battle command fires
    /// from a key pressed before the fight.
    /// </summary>
    private void btl_chr_icade_reset(GameLib app) {
        icade_key_csr_init();
        check_dim_key_csr_init();
        dim_key_reset();
        icase_joy_act_clr();
        battle_auto_trg = battle_semi_auto_trg = battle_waza_trg = battle_auto_wait = 0;
    }
    /// <summary>
    /// Clears held state and source masks for buttons 0 up to KEY_DIR_SC_UP, which must not exceed
    /// 12, the length of icade_button_type. icade_active is not changed here.
    /// </summary>
    private void icade_init() {
        int i;
        for (i = 0; i < KEY_DIR_SC_UP; i++) {
            icade_button_selected[i] = false;
            icade_button_type[i] = 0;
        }
        dim_key_reset();
        code_escape_on = code_menu_on = false;
        // Set to -1 so that no source is recorded until an event sets one.
        icade_button_type_now = -1;
        icade_btn_on_cnt = 0;
        icade_joy_mem = 0L;
    }
    /// <summary>
    /// Turns a one-bit mask into a button index: 1 gives 0, 2 gives 1, and so on up to 2048, which
    /// gives 11. Any other value, including 0 or a mask with two bits, gives -1, and the call then
    /// does nothing. All input is ignored until icade_active is true.
    /// </summary>
    private void icade_setState(bool state, int button) {
        int num = -1;
        switch (button) {
        case 1:
            num = 0;
            break;
        case 2:
            num = 1;
            break;
        case 4:
            num = 2;
            break;
        case 8:
            num = 3;
            break;
        case 16:
            num = 4;
            break;
        case 32:
            num = 5;
            break;
        case 64:
            num = 6;
            break;
        case 128:
            num = 7;
            break;
        case 256:
            num = 8;
            break;
        case 512:
            num = 9;
            break;
        case 1024:
            num = 10;
            break;
        case 2048:
            num = 11;
            break;
        default:
            break;
        }
        if (num >= 0 && icade_active) {
            // Tracks which sources hold the button. Example: a source 2 press sets bit 4. A
            // release clears all bits, whatever its source.
            if (icade_button_type_now != -1) {
                if (state) {
                    icade_button_type[num] |= (short)(1 << icade_button_type_now);
                } else {
                    icade_button_type[num] = 0;
                }
            }
            // Only a change of held state acts, so a second source pressing a button that is
            // already held just adds its bit above.
            if (icade_button_selected[num] != state) {
                icade_button_selected[num] = state;
                // A press starts a key event only when none is active. It sets sys_key_flg to 1
                // with a wait of 8 and records the button in icade_btn_num.
                if (state && sys_key_flg == 0) {
                    sys_key_flg = 1;
                    sys_key_wait = 8;
                    icade_btn_num = num;
                    // Buttons 4 and up select only when the index equals sys_save[102]. That is
                    // the slot table rows 28 and 34 also map to, since 4198 & 4095 = 102.
                    if (num >= 4) {
                        gameSystem.GameLib gl = gameLibWork;
                        if (num == gameLibWork.sys_save[102]) {
                            sys_menu_csr_select = 1;
                        }
                    } else {
                        // Buttons 0 to 3 set one step of cursor movement: 0 gives y -1, 2 gives y
                        // +1, 3 gives x -1, and 1 gives x +1.
                        switch (num) {
                        case 0:
                            sys_menu_csr_add_x = 0;
                            sys_menu_csr_add_y = -1;
                            break;
                        case 2:
                            sys_menu_csr_add_x = 0;
                            sys_menu_csr_add_y = 1;
                            break;
                        case 3:
                            sys_menu_csr_add_x = -1;
                            sys_menu_csr_add_y = 0;
                            break;
                        case 1:
                            sys_menu_csr_add_x = 1;
                            sys_menu_csr_add_y = 0;
                            break;
                        default:
                            break;
                        }
                    }
                } else {
                    // Reached on a release, and also on a press while sys_key_flg is already
                    // nonzero. In either case an active key event moves to state 3.
                    if (sys_key_flg != 0) {
                        sys_key_flg = 3;
                    }
                    // For buttons 4 and up, selection state 2 becomes -1 and any other state
                    // becomes 0.
                    if (num >= 4) {
                        if (sys_menu_csr_select == 2) {
                            sys_menu_csr_select = -1;
                        } else {
                            sys_menu_csr_select = 0;
                        }
                    }
                }
            }
        }
    }
    /// <summary>
    /// Both wrappers take the one-bit mask form, for example 1 &lt;&lt; 5 for button 5.
    /// </summary>
    private void icade_buttonDown(int button) {
        icade_setState(true, button);
    }
    private void icade_buttonUp(int button) {
        icade_setState(false, button);
    }
    /// <summary>
    /// Returns the first row whose key code matches, or -1 if none does. Codes 24 to 34 have a
    /// press row followed by a release row, so the press row is the one found.
    /// </summary>
    private int icade_key_code_tbl_idx_get(int keyCode) {
        int ret;
        int i;
        ret = -1;
        for (i = 0; icade_key_code_tbl[i][0] != -1; i++) {
            if (icade_key_code_tbl[i][0] == keyCode) {
                ret = i;
                break;
            }
        }
        return ret;
    }
    /// <summary>
    /// Reports a down edge this frame for a table key code. Codes 4 to 11 and 16 to 23 are letter
    /// keys read through Unity's GetKeyDown. Codes 24 to 27 test bits of chk_real_ana_key_trg, 28
    /// to 33 ask Input_GetButtonDown with indices 4 to 9, and 34 to 40 are Return and F1 to F6.
    /// Unknown codes give false.
    /// </summary>
    private bool key_code_event_down_chk(int code) {
        bool ch = false;
        switch (code) {
        case 4:
            ch = UnityEngine.Input.GetKeyDown(UnityEngine.KeyCode.Y);
            break;
        case 5:
            ch = UnityEngine.Input.GetKeyDown(UnityEngine.KeyCode.H);
            break;
        case 6:
            ch = UnityEngine.Input.GetKeyDown(UnityEngine.KeyCode.U);
            break;
        case 7:
            ch = UnityEngine.Input.GetKeyDown(UnityEngine.KeyCode.J);
            break;
        case 8:
            ch = UnityEngine.Input.GetKeyDown(UnityEngine.KeyCode.I);
            break;
        case 9:
            ch = UnityEngine.Input.GetKeyDown(UnityEngine.KeyCode.K);
            break;
        case 10:
            ch = UnityEngine.Input.GetKeyDown(UnityEngine.KeyCode.O);
            break;
        case 11:
            ch = UnityEngine.Input.GetKeyDown(UnityEngine.KeyCode.L);
            break;
        case 16:
            ch = UnityEngine.Input.GetKeyDown(UnityEngine.KeyCode.T);
            break;
        case 17:
            ch = UnityEngine.Input.GetKeyDown(UnityEngine.KeyCode.R);
            break;
        case 18:
            ch = UnityEngine.Input.GetKeyDown(UnityEngine.KeyCode.F);
            break;
        case 19:
            ch = UnityEngine.Input.GetKeyDown(UnityEngine.KeyCode.N);
            break;
        case 20:
            ch = UnityEngine.Input.GetKeyDown(UnityEngine.KeyCode.M);
            break;
        case 21:
            ch = UnityEngine.Input.GetKeyDown(UnityEngine.KeyCode.P);
            break;
        case 22:
            ch = UnityEngine.Input.GetKeyDown(UnityEngine.KeyCode.G);
            break;
        case 23:
            ch = UnityEngine.Input.GetKeyDown(UnityEngine.KeyCode.V);
            break;
        case 24:
            if ((chk_real_ana_key_trg & 1L) != 0L) {
                ch = true;
            }
            break;
        case 25:
            if ((chk_real_ana_key_trg & 64L) != 0L) {
                ch = true;
            }
            break;
        case 26:
            if ((chk_real_ana_key_trg & 8L) != 0L) {
                ch = true;
            }
            break;
        case 27:
            if ((chk_real_ana_key_trg & 128L) != 0L) {
                ch = true;
            }
            break;
        case 28:
            // Pad codes are not in index order: codes 28, 31, 29, 30, 33 and 32 ask for indices 4
            // to 9, which the table maps to sys_save[102] through sys_save[107].
            ch = Input_GetButtonDown(4);
            break;
        case 31:
            ch = Input_GetButtonDown(5);
            break;
        case 29:
            ch = Input_GetButtonDown(6);
            break;
        case 30:
            ch = Input_GetButtonDown(7);
            break;
        case 32:
            ch = Input_GetButtonDown(9);
            break;
        case 33:
            ch = Input_GetButtonDown(8);
            break;
        case 34:
            ch = UnityEngine.Input.GetKeyDown(UnityEngine.KeyCode.Return);
            break;
        case 35:
            ch = UnityEngine.Input.GetKeyDown(UnityEngine.KeyCode.F1);
            break;
        case 36:
            ch = UnityEngine.Input.GetKeyDown(UnityEngine.KeyCode.F2);
            break;
        case 37:
            ch = UnityEngine.Input.GetKeyDown(UnityEngine.KeyCode.F3);
            break;
        case 38:
            ch = UnityEngine.Input.GetKeyDown(UnityEngine.KeyCode.F4);
            break;
        case 39:
            ch = UnityEngine.Input.GetKeyDown(UnityEngine.KeyCode.F5);
            break;
        case 40:
            ch = UnityEngine.Input.GetKeyDown(UnityEngine.KeyCode.F6);
            break;
        default:
            break;
        }
        return ch;
    }
    /// <summary>
    /// Same code mapping, but for the release edge. Stick codes compare the two frame masks instead
    /// of a trigger mask. Example: bit 64 set in chk_real_ana_key_old and clear in chk_real_ana_key
    /// reports code 25 as released.
    /// </summary>
    private bool key_code_event_up_chk(int code) {
        bool ch = false;
        switch (code) {
        case 4:
            ch = UnityEngine.Input.GetKeyUp(UnityEngine.KeyCode.Y);
            break;
        case 5:
            ch = UnityEngine.Input.GetKeyUp(UnityEngine.KeyCode.H);
            break;
        case 6:
            ch = UnityEngine.Input.GetKeyUp(UnityEngine.KeyCode.U);
            break;
        case 7:
            ch = UnityEngine.Input.GetKeyUp(UnityEngine.KeyCode.J);
            break;
        case 8:
            ch = UnityEngine.Input.GetKeyUp(UnityEngine.KeyCode.I);
            break;
        case 9:
            ch = UnityEngine.Input.GetKeyUp(UnityEngine.KeyCode.K);
            break;
        case 10:
            ch = UnityEngine.Input.GetKeyUp(UnityEngine.KeyCode.O);
            break;
        case 11:
            ch = UnityEngine.Input.GetKeyUp(UnityEngine.KeyCode.L);
            break;
        case 16:
            ch = UnityEngine.Input.GetKeyUp(UnityEngine.KeyCode.T);
            break;
        case 17:
            ch = UnityEngine.Input.GetKeyUp(UnityEngine.KeyCode.R);
            break;
        case 18:
            ch = UnityEngine.Input.GetKeyUp(UnityEngine.KeyCode.F);
            break;
        case 19:
            ch = UnityEngine.Input.GetKeyUp(UnityEngine.KeyCode.N);
            break;
        case 20:
            ch = UnityEngine.Input.GetKeyUp(UnityEngine.KeyCode.M);
            break;
        case 21:
            ch = UnityEngine.Input.GetKeyUp(UnityEngine.KeyCode.P);
            break;
        case 22:
            ch = UnityEngine.Input.GetKeyUp(UnityEngine.KeyCode.G);
            break;
        case 23:
            ch = UnityEngine.Input.GetKeyUp(UnityEngine.KeyCode.V);
            break;
        case 24:
            if ((chk_real_ana_key_old & 1L) != 0L && (chk_real_ana_key & 1L) == 0L) {
                ch = true;
            }
            break;
        case 25:
            if ((chk_real_ana_key_old & 64L) != 0L && (chk_real_ana_key & 64L) == 0L) {
                ch = true;
            }
            break;
        case 26:
            if ((chk_real_ana_key_old & 8L) != 0L && (chk_real_ana_key & 8L) == 0L) {
                ch = true;
            }
            break;
        case 27:
            if ((chk_real_ana_key_old & 128L) != 0L && (chk_real_ana_key & 128L) == 0L) {
                ch = true;
            }
            break;
        case 28:
            ch = Input_GetButtonUp(4);
            break;
        case 31:
            ch = Input_GetButtonUp(5);
            break;
        case 29:
            ch = Input_GetButtonUp(6);
            break;
        case 30:
            ch = Input_GetButtonUp(7);
            break;
        case 32:
            ch = Input_GetButtonUp(9);
            break;
        case 33:
            ch = Input_GetButtonUp(8);
            break;
        case 34:
            ch = UnityEngine.Input.GetKeyUp(UnityEngine.KeyCode.Return);
            break;
        case 35:
            ch = UnityEngine.Input.GetKeyUp(UnityEngine.KeyCode.F1);
            break;
        case 36:
            ch = UnityEngine.Input.GetKeyUp(UnityEngine.KeyCode.F2);
            break;
        case 37:
            ch = UnityEngine.Input.GetKeyUp(UnityEngine.KeyCode.F3);
            break;
        case 38:
            ch = UnityEngine.Input.GetKeyUp(UnityEngine.KeyCode.F4);
            break;
        case 39:
            ch = UnityEngine.Input.GetKeyUp(UnityEngine.KeyCode.F5);
            break;
        case 40:
            ch = UnityEngine.Input.GetKeyUp(UnityEngine.KeyCode.F6);
            break;
        default:
            break;
        }
        return ch;
    }
    /// <summary>
    /// Same code mapping for the held state, with stick bits read from chk_real_ana_key.
    /// icade_key_err_release_chk uses it to see whether a key is really still down.
    /// </summary>
    private bool key_code_event_now_chk(int code) {
        bool ch = false;
        switch (code) {
        case 4:
            ch = UnityEngine.Input.GetKey(UnityEngine.KeyCode.Y);
            break;
        case 5:
            ch = UnityEngine.Input.GetKey(UnityEngine.KeyCode.H);
            break;
        case 6:
            ch = UnityEngine.Input.GetKey(UnityEngine.KeyCode.U);
            break;
        case 7:
            ch = UnityEngine.Input.GetKey(UnityEngine.KeyCode.J);
            break;
        case 8:
            ch = UnityEngine.Input.GetKey(UnityEngine.KeyCode.I);
            break;
        case 9:
            ch = UnityEngine.Input.GetKey(UnityEngine.KeyCode.K);
            break;
        case 10:
            ch = UnityEngine.Input.GetKey(UnityEngine.KeyCode.O);
            break;
        case 11:
            ch = UnityEngine.Input.GetKey(UnityEngine.KeyCode.L);
            break;
        case 16:
            ch = UnityEngine.Input.GetKey(UnityEngine.KeyCode.T);
            break;
        case 17:
            ch = UnityEngine.Input.GetKey(UnityEngine.KeyCode.R);
            break;
        case 18:
            ch = UnityEngine.Input.GetKey(UnityEngine.KeyCode.F);
            break;
        case 19:
            ch = UnityEngine.Input.GetKey(UnityEngine.KeyCode.N);
            break;
        case 20:
            ch = UnityEngine.Input.GetKey(UnityEngine.KeyCode.M);
            break;
        case 21:
            ch = UnityEngine.Input.GetKey(UnityEngine.KeyCode.P);
            break;
        case 22:
            ch = UnityEngine.Input.GetKey(UnityEngine.KeyCode.G);
            break;
        case 23:
            ch = UnityEngine.Input.GetKey(UnityEngine.KeyCode.V);
            break;
        case 24:
            if ((chk_real_ana_key & 1L) != 0L) {
                ch = true;
            }
            break;
        case 25:
            if ((chk_real_ana_key & 64L) != 0L) {
                ch = true;
            }
            break;
        case 26:
            if ((chk_real_ana_key & 8L) != 0L) {
                ch = true;
            }
            break;
        case 27:
            if ((chk_real_ana_key & 128L) != 0L) {
                ch = true;
            }
            break;
        case 28:
            ch = Input_GetButton(4);
            break;
        case 31:
            ch = Input_GetButton(5);
            break;
        case 29:
            ch = Input_GetButton(6);
            break;
        case 30:
            ch = Input_GetButton(7);
            break;
        case 32:
            ch = Input_GetButton(9);
            break;
        case 33:
            ch = Input_GetButton(8);
            break;
        case 34:
            ch = UnityEngine.Input.GetKey(UnityEngine.KeyCode.Return);
            break;
        case 35:
            ch = UnityEngine.Input.GetKey(UnityEngine.KeyCode.F1);
            break;
        case 36:
            ch = UnityEngine.Input.GetKey(UnityEngine.KeyCode.F2);
            break;
        case 37:
            ch = UnityEngine.Input.GetKey(UnityEngine.KeyCode.F3);
            break;
        case 38:
            ch = UnityEngine.Input.GetKey(UnityEngine.KeyCode.F4);
            break;
        case 39:
            ch = UnityEngine.Input.GetKey(UnityEngine.KeyCode.F5);
            break;
        case 40:
            ch = UnityEngine.Input.GetKey(UnityEngine.KeyCode.F6);
            break;
        default:
            break;
        }
        return ch;
    }
    /// <summary>
    /// Scans the table in order and returns the first row whose event happened, or -1 if none did.
    /// Rows with column 3 = 0 test the down edge, which is how letter releases fire when their pair
    /// letter goes down. Rows with column 3 = 1 test the up edge. Only one row is reported per
    /// call, so an edge on a later row in the same frame is not returned by this call.
    /// </summary>
    private int icade_key_idx_get() {
        int i;
        int num = -1;
        for (i = 0; icade_key_code_tbl[i][0] != -1; i++) {
            if (icade_key_code_tbl[i][3] == 0) {
                if (key_code_event_down_chk(icade_key_code_tbl[i][0])) {
                    num = i;
                    break;
                }
            } else if (key_code_event_up_chk(icade_key_code_tbl[i][0])) {
                num = i;
                break;
            }
        }
        return num;
    }
    /// <summary>
    /// Column 2 holds either a fixed button index or 4096 plus a sys_save index. Example: 4198 has
    /// bit 4096 set and 4198 &amp; 4095 = 102, so the button is whatever sys_save[102] holds. The
    /// result is used as a shift count and a button index, and only 0 to 11 lead to a state change
    /// in icade_setState.
    /// </summary>
    private int icade_key_code_idx_get(int id) {
        int ret = icade_key_code_tbl[id][2];
        if ((ret & 4096) != 0) {
            ret &= 4095;
            ret = gameLibWork.sys_save[ret];
        }
        return ret;
    }
    /// <summary>
    /// Releases buttons whose release edge was missed. Only stick and pad release rows, the ones
    /// that fire on an up edge, are checked, and only when the button is held by that row's own
    /// source. A button is released when none of its checked rows finds the key still down.
    /// </summary>
    private void icade_key_err_release_chk() {
        int code;
        int i;
        int num;
        int stack_flg;
        int release_flg;
        stack_flg = release_flg = 0;
        i = 0;
        for (; icade_key_code_tbl[i][0] != -1; i++) {
            if (icade_key_code_tbl[i][1] == 1 && icade_key_code_tbl[i][3] == 1) {
                code = icade_key_code_idx_get(i);
                int type = icade_key_code_tbl[i][4];
                if (icade_button_selected[code] && (icade_button_type[code] & 1 << type) != 0) {
                    num = 1 << code;
                    // stack_flg marks buttons seen as still held. Once a button is marked, a later
                    // row for it cannot mark it for release, and a release mark from an earlier
                    // row is taken back. Example: with the decision button held by both pad and
                    // Return, the pad row (28) may find its key up and mark a release, but the
                    // later Return row (34) finds Return down and cancels it.
                    if ((stack_flg & num) == 0 && !key_code_event_now_chk(icade_key_code_tbl[i][0])) {
                        // Keeps icade_button_type_now off -1 so that icade_setState clears the
                        // source mask on the release. The source of the last matching row is the
                        // one left here.
                        icade_button_type_now = (short)type;
                        release_flg |= num;
                    } else {
                        stack_flg |= num;
                        release_flg &= ~num;
                    }
                }
            }
        }
        // Release bits are turned back into one-bit masks for icade_buttonUp, for indices below
        // KEY_DIR_SC_UP.
        if (release_flg != 0) {
            i = 0;
            for (; i < KEY_DIR_SC_UP; i++) {
                if ((release_flg & 1 << i) != 0) {
                    icade_buttonUp(1 << i);
                }
            }
        }
    }
    /// <summary>
    /// Handles at most one key event per call. The row's button is resolved, and its source is
    /// stored in icade_button_type_now before icade_setState runs; column 1 then chooses press or
    /// release. When no event is found, the missed-release check runs instead, so that check only
    /// runs on calls with no reported edge.
    /// </summary>
    public void icade_key_event_chk() {
        int num = icade_key_idx_get();
        if (num >= 0) {
            int code = icade_key_code_idx_get(num);
            icade_button_type_now = icade_key_code_tbl[num][4];
            if (icade_key_code_tbl[num][1] == 0) {
                icade_buttonDown(1 << code);
            } else {
                icade_buttonUp(1 << code);
            }
        } else {
            icade_key_err_release_chk();
        }
        // Set only after the event above is handled, so while icade_active is still false, the
        // event from that call does not change button state in icade_setState.
        if (!icade_active) {
            icade_active = true;
        }
    }

    /// <summary>
    /// Holds cnt and two pattern values as shorts. The constructor narrows its int arguments, so
    /// values outside the short range wrap.
    /// </summary>
    private class PTN_DRAW {
        public short cnt;
        public short[] ptn = new short[2];
        public PTN_DRAW(int _cnt, int ptn1, int ptn2) {
            cnt = (short)_cnt;
            ptn[0] = (short)ptn1;
            ptn[1] = (short)ptn2;
        }
    }
    private class GCHR_PTN_CTRL {
        public gameSystem.PTN_DRAW[] tbl;
        public short[] cut;
        public short num;
        public short img;
        public short ptn_idx;
        public short ptn_cnt;
    }
    /// <summary>
    /// The constructor narrows typ and ini to sbyte (-128 to 127) and the other arguments to short;
    /// values out of range wrap.
    /// </summary>
    private class COBWEB_DAT {
        public sbyte typ;
        public sbyte ini;
        public short posX;
        public short posY;
        public short sizX;
        public short sizY;
        public short ptntyp;
        public COBWEB_DAT(int _typ, int _ini, int _posX, int _posY, int _sizX, int _sizY, int _ptntyp) {
            typ = (sbyte)_typ;
            ini = (sbyte)_ini;
            posX = (short)_posX;
            posY = (short)_posY;
            sizX = (short)_sizX;
            sizY = (short)_sizY;
            ptntyp = (short)_ptntyp;
        }
    }
    private class COBWEB_TBL {
        public gameSystem.COBWEB_DAT[] adr;
        public short mapNum;
        /// <summary>
        /// Keeps a reference to the given COBWEB_DAT array, not a copy, together with mapNum
        /// narrowed to short.
        /// </summary>
        public COBWEB_TBL(gameSystem.COBWEB_DAT[] _adr, int _mapNum) {
            adr = _adr;
            mapNum = (short)_mapNum;
        }
    }
    private class COBWEB_TCB {
        public sbyte act;
        public sbyte ptn;
        public sbyte ptn_mem;
        public sbyte par;
        public short timer;
    }
    private class COBWEB_CTRL {
        public gameSystem.COBWEB_TCB[] tcb;
        public sbyte typ;
        public sbyte ini;
        public short ptntyp;
        public short posX;
        public short posY;
        public short sizX;
        public short sizY;
        public short mapX;
        public short mapY;
        public short cntX;
        public short cntY;
    }
    private class SHARED_DATA {
        public long menuKeyChk;
        public short menu_ply_idx;
        public short cut_cen_idx;
        public long analog_key_dir_flg;
        public long analog_key_dir_flg_old;
        public float sound_main_vol;
        public short draw_counter;
        public short efe_req_idx_start;
        public int sound_init_flg;
        public int se_not_req;
        public int sound_all_stop_flg;
        public int _soundFlg;
        public int bgm_no;
        public int bgm_wait;
        public int offwidth;
        public int offheight;
        public int err_code;
        public int enable_vol;
        public int dialog_put_flg;
        public int crack_flg;
        public int spc_record_flg;
        public int touch_sensor_flg;
        public int sys_key_req_wait;
        public int analog_gage_y;
        public int analog_key_dir_idx_old;
        public int spr_req_cnt;
        public int frate_high;
        public int system_nor_font;
        public int system_small_font;
        public int system_font;
        public int sys_window_flg;
        public int syswindow_key_on_wait;
        public int chr_key_icon_flg;
        public int key_spr_not_draw;
        public int not_chg_bgm;
        public int menu_select_flg;
        public int StringEdgeFlg;
        public int texture_spr_zoom;
        public int main_menu_flg;
        public int menu_str_num;
        public int menu_spr_start_no;
        public int sys_spc_col_flg;
        public int sys_2d_ofs_x;
        public int sys_2d_ofs_y;
        public int fill_tex_no;
        public int map_write_texture;
        public int old_color_r;
        public int old_color_g;
        public int old_color_b;
        public int old_color_a;
        public int now_col;
        public int draw_string_add_x;
        public int code_string_add_x_w;
        public int sys_flag_3gs;
        public int dl_file_per;
        public int dl_file_mode;
        public int chg_bgm;
        public int scr_bgm_stop;
        public int menu_one_select;
        public int _cur_sel_wait;
        /// <summary>
        /// Cursor used by icade_key_csr_init, icade_key_csr_get and icade_key_csr_set, where -1
        /// means unset.
        /// </summary>
        public int _selNum;
        public int _cur_next;
        public int _cur;
        public int not_sel_cnt;
        public int key_off_stop_cnt;
        public int menu_timer;
        public int key_deg;
        public int efe_pri;
        public int eve_skip_adr;
        public int kyu_timer;
        public int btl_scr_ofs_x;
        public int btl_scr_ofs_x_sub;
        public int btl_scr_ofs_spd;
        public sbyte alpha_mode;
        public sbyte back_shake;
        public sbyte precious_menu_flg;
        public sbyte result_menu_flg;
        public sbyte pause_flg;
        public sbyte scr_bgm_set_flg;
        public sbyte system_key_wait;
        public bool gamIniFlg;
        public sbyte sprite_hanten_flg;
        public sbyte effect_data_num;
        public sbyte now_effect_draw_flg;
        public sbyte efe_chr_draw_flg;
        public sbyte wait_ofs;
        public sbyte draw_3d_flg;
        public sbyte effect_req_cnt;
        /// <summary>
        /// These arrays are allocated at fixed sizes together with the object, so indexes past
        /// those sizes throw.
        /// </summary>
        public int[] all_img = new int[256];
        public int[] analog_gage_x_w = new int[4];
        public int[] analog_gage_y_w = new int[4];
        public int[] sys_tex_font = new int[11];
        public short[] one_draw_efe_idx = new short[10];
        public short[] efe_buff_data_x = new short[100];
        public short[] efe_buff_data_y = new short[100];
        public short[] efe_buff_data_z = new short[100];
        public short[] efe_buff_data_flg = new short[100];
        public short[] efe_buff_data_efe_no = new short[100];
        public short[] efe_tex_center = new short[436];
        public short[,] menu_spr_ptn = new short[4, 4];
        /// <summary>
        /// An array of 11 references whose elements stay null until assigned, as with any C# array
        /// of a class type.
        /// </summary>
        public gameSystem.KeyOfs[] key_disp_ofs = new gameSystem.KeyOfs[11];
    }
    private class KeyOfs {
        public short ofsX;
        public short ofsY;
    }
    private class KeyPos {
        public short posX;
        public short posY;
        public short sizX;
        public short sizY;
        public short ofsX;
        public short ofsY;
        public short hitX;
        public short hitY;
        public short minX;
        public short minY;
        public short maxX;
        public short maxY;
        public short areaL;
        public short areaR;
        public short areaU;
        public short areaD;
        public short[] rendou;
        /// <summary>
        /// Every int argument is narrowed to short. The rendou array is stored as a reference, so
        /// later changes to the caller's array show through here.
        /// </summary>
        public KeyPos(int posX, int posY, int sizX, int sizY, int ofsX, int ofsY, int hitX, int hitY, int minX, int minY, int maxX, int maxY, int areaL, int areaR, int areaU, int areaD, short[] rendou) {
            this.posX = (short)posX;
            this.posY = (short)posY;
            this.sizX = (short)sizX;
            this.sizY = (short)sizY;
            this.ofsX = (short)ofsX;
            this.ofsY = (short)ofsY;
            this.hitX = (short)hitX;
            this.hitY = (short)hitY;
            this.minX = (short)minX;
            this.minY = (short)minY;
            this.maxX = (short)maxX;
            this.maxY = (short)maxY;
            this.areaL = (short)areaL;
            this.areaR = (short)areaR;
            this.areaU = (short)areaU;
            this.areaD = (short)areaD;
            this.rendou = rendou;
        }
    }
    private class FontStrReqPos {
        public float x;
        public float y;
        public float r;
        public float b;
        public UnityEngine.Color col;
        public int flg;
        public string str;
        public int cx;
        public int cy;
        public int cw;
        public int ch;
        public int font_idx;
    }
    /// 方向情報.
    public class KATAMUKI {
        public float x;
        public float y;
        public float z;
        public int init_wait;
        public KATAMUKI() {
            x = y = z = 0f;
            init_wait = 0;
        }
    }
    /// 傾き入力の作業領域.
    public class KATAMUKI_KEY_WORK {
        public long _katamuki_key;
        public UnityEngine.Vector3 _katamuki_key_move_spd, _katamuki_key_pos, _katamuki_key_pos_old;
        public short _katamuki_power_right_left, _katamuki_power_up_down;
        public int _key_asobix, _key_asobiy;
        public short base_degx, base_degy, base_degz, mv_degx, mv_degy, mv_degz;
        public short nor_degx, nor_degy, nor_degz, now_degx, now_degy, now_degz;
    }
    public class GameWork {
        public long analog_key_dir_flg;
        public long analog_key_dir_flg_old;
        public int analog_key_dir_idx;
        public int analog_key_dir_idx_old;
        public int key_deg;
        public int key_dis;
        public int analog_gage_x;
        public int analog_gage_y;
        public int analog_gage_x_w;
        public int analog_gage_y_w;
        public string msg;
        public long key_buff;
        public long key;
        public long key_trg;
        public long key_cnter;
        public long key_cnt;
        public int gameMode;
        public long up_key;
        /// <summary>
        /// The constructor zeroes only the analog fields; the others keep C# defaults, which are 0
        /// for the numbers and null for msg.
        /// </summary>
        public GameWork() {
            analog_key_dir_flg = 0L;
            analog_key_dir_flg_old = 0L;
            analog_key_dir_idx = 0;
            analog_key_dir_idx_old = 0;
            analog_gage_x = analog_gage_y = analog_gage_x_w = analog_gage_y_w = 0;
        }
    }
    public class ObjAniReq {
        public int obj_idx;
        public int mode;
        public int wait;
        public float fade_time;
        public string ani_name;
    }
}
