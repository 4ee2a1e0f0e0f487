/*
 * Runs a byte-coded event script one step per call, choosing one of two branches by whether a
 * message is live. While a message pointer or a pending wait exists, it decodes message bytes into
 * the displayed lines scr_msg and the plain lines a_msg, acting on embedded control and value
 * codes. In mode 0 it then handles skip, history, choice input, page waits and the typewriter
 * count, according to scr_msg_wait. Otherwise it executes script opcodes from scr_idx until an
 * opcode stops the loop or sets scr_msg_idx, and the message that opcode starts is decoded on the
 * following call. The two branches share state only through fields on app, such as scr_msg_idx,
 * scr_msg_wait, the flag array scr_flg and the variable array scr_hensu.
 */
using System;
using System.Text;

public partial class gameSystem
{
    // The record lists a script names, by kind: 0 characters (scr_hensu[1], opcode 6), 1 events
    // (scr_hensu[15], Scr_event_go_chk), 2 messages (opcode 8). Header bytes of a record, code byte
    // included: a character is code, image, facing, type << 4 | move, x, y and ten more bytes; an
    // event is code and kind; a message is code and a label reference.
    public int[] tbl_make_base = { 16, 2, 3 };
    // How each kind is scanned (scr_action_chk_sub): 1 every record is logged, 2 from scr_hensu[2],
    // 0 the first record that holds.
    public int[] tbl_make_makFlg = { 1, 2, 0 };
    /// <summary>
    /// Rows of position permutations. Shuffle code 82 reads row rnd_idx to decide which saved line
    /// each slot receives. A confirmed choice is mapped back through the same row, so the script
    /// sees the index the choice had before shuffling. Rows 0 to 7 can be read, because rnd_idx is
    /// taken from srnd masked with 7 (or with 1 when two lines are shuffled).
    /// </summary>
    public int[][] rnd_sel_tbl;
    /// <summary>
    /// Random treasure entries read as [table][roll][field]. Field 0 equal to 9999 makes the entry
    /// gold (group 6). Field 1 is the item number, or the gold multiplier. Field 2 is the count.
    /// Opcode 39 reads it when a chest parameter group is 100.
    /// </summary>
    public int[][][] rand_item_data_tbl;
    /// <summary>
    /// Used in place of tougijyou_emy_grp_name, with the same index, when gameSystem.japan is
    /// false.
    /// </summary>
    public string[] e_tougijyou_emy_grp_name;
    // The arena's opponents by cup * 12 + difficulty * 4 + round (the bronze cup's three difficulties).
    public string[] tougijyou_emy_grp_name = {
        "ゴブリン", "ゴブリン", "ゴブリン", "ゴブリン",
        "ゴブリン", "ゴブリン", "オーガ", "オーガ",
        "オーガ", "オーガ", "オーガ", "オーガ" };
    /// <summary>
    /// Returns 1 whenever the message branch runs, including its early returns, and 0 after the
    /// opcode loop. In mode 1 the decode loop keeps going while the message pointer is live,
    /// whatever the wait state. Mode 0 also runs the skip, history, choice and page handling
    /// further down.
    /// </summary>
    private int scr_go_sub(gameSystem.GameLib app, int mode)
    {
        // Stays 0 unless the message branch completes or returns early.
        int result = 0;
        // Set when a control byte is followed by a byte in the KEY_DIR_SHARP to 57 range. The next
        // byte 0 then empties the current line instead of moving to the next one, and that byte 0
        // resets the flag.
        int clearLine = 0;
        // Scratch builder shared by the embedded-code reader and the line append. It is emptied
        // after each use, so it holds nothing between steps.
        StringBuilder sb = new StringBuilder();
        // The message branch also runs with scr_msg_idx at -1 when a wait from an earlier call is
        // still set. This lets a finished page keep being drawn and keep waiting for input.
        if (app.scr_msg_idx != -1 || app.scr_msg_wait != 0)
        {
            // While the map name is shown and scr_flg[71] is 0, message work is suspended. The
            // only thing that advances is an effect: it is stepped if bit 128 of efe_draw_flg is
            // clear, and the flag is dropped if that bit is set.
            if (app.map_name_pha != 0 && app.scr_flg[71] == 0)
            {
                if (app.efe_draw_flg != 0)
                {
                    if ((app.efe_draw_flg & 128) == 0)
                        this.disp_efe_ctrl(app);
                    else
                        app.efe_draw_flg = 0;
                }
                return 1;
            }
            // Page summary flags, reset on each outer pass. onlyJump stays 1 while every embedded
            // code seen has kind 106. noText stays 1 until a visible character arrives. hasCode
            // marks any embedded code. msgRead records that a byte was consumed. topState tracks
            // the top-message code.
            int onlyJump;
            int noText;
            int hasCode;
            int msgRead;
            int topState;
            int repeat;
            // The outer loop repeats only when a page turned out to hold nothing but jump codes
            // (wait 6). In that case the next page is decoded in the same call instead of showing
            // an empty page.
            do
            {
                onlyJump = 1;
                noText = 1;
                hasCode = 0;
                msgRead = 0;
                topState = 0;
                // Each pass of the inner loop consumes one character or one code sequence from
                // scr_data at scr_msg_idx.
                do
                {
                    if (app.scr_msg_idx != -1)
                    {
                        // Bytes are masked with 255 so that signed storage still compares as 0 to
                        // 255.
                        int ch = app.scr_data[app.scr_msg_idx] & 255;
                        // Byte 255 followed by a byte of 252 or more ends the message. The
                        // position is kept in scr_msg_idx_mem, the pointer is cleared, and the
                        // inner loop exits.
                        if (ch == 255 && (app.scr_data[app.scr_msg_idx + 1] & 255) >= 252)
                        {
                            // old_scr_msg_wait is 1 right after a code-only page was flushed by
                            // wait 4. In that case no new wait 1 is raised, and the wait 3 already
                            // set keeps control.
                            if (app.old_scr_msg_wait == 0)
                                app.scr_msg_wait = 1;
                            app.scr_msg_idx_mem = app.scr_msg_idx;
                            app.scr_msg_idx = -1;
                        }
                        // Nothing is decoded while any wait is set, so a page stays frozen until
                        // the mode 0 handling clears scr_msg_wait.
                        if (app.scr_msg_idx != -1 && app.scr_msg_wait == 0)
                        {
                            msgRead = 1;
                            // scr_msg_wait_cnt is counted down only when a byte is read. Mode 0
                            // leaves the loop while it is nonzero, so a count of n delays the text
                            // by about n calls.
                            if (app.scr_msg_wait_cnt != 0)
                                app.scr_msg_wait_cnt--;
                            if (ch == 0)
                            {
                                if (app.old_scr_msg_wait == 0)
                                {
                                    if (app.scr_msg_line < 4)
                                    {
                                        if (clearLine == 0)
                                        {
                                            app.scr_msg_line++;
                                        }
                                        else
                                        {
                                            // A clearing break empties the current line instead of
                                            // advancing. If that line is 0, the page summary flags
                                            // are reset as well, so the page again counts as
                                            // empty.
                                            app.scr_msg[app.scr_msg_line] = string.Empty;
                                            app.a_msg[app.scr_msg_line].Length = 0;
                                            if (app.scr_msg_line == 0)
                                            {
                                                noText = 1;
                                                hasCode = 0;
                                                msgRead = 0;
                                                onlyJump = 1;
                                            }
                                        }
                                    }
                                    else
                                        app.scr_msg_wait = 1;
                                }
                                // The break byte is consumed even when old_scr_msg_wait suppresses
                                // its effect.
                                app.scr_msg_idx++;
                                clearLine = 0;
                            }
                            else
                            {
                                // addLen is the display width this step adds. It is 1 for a
                                // character and the resolved length for a value code. It feeds the
                                // per-line and total counts below.
                                string text = string.Empty;
                                int addLen = 0;
                                // startIdx lets the top-message rule below rewind so that this
                                // character is read again on the next page.
                                int startIdx = app.scr_msg_idx;
                                app.scr_msg_idx++;
                                // next is the byte after ch. It selects the control sequence when
                                // ch is 92, and it is the embedded code's kind when ch equals
                                // KEY_DIR_23.
                                int next = app.scr_data[app.scr_msg_idx] & 255;
                                // Lead bytes 128 to 159 and 224 and up are read as two-byte
                                // Shift_JIS characters. Both bytes are consumed, and the character
                                // counts as one display unit.
                                if (ch >= 128 && ch < 160 || ch >= 224)
                                {
                                    text = this.sjis_to_unicode(app.scr_data, app.scr_msg_idx - 1, 2);
                                    app.scr_msg_idx++;
                                    noText = 0;
                                    app.msg_null_flg = 0;
                                    addLen = 1;
                                    app.a_msg[app.scr_msg_line].Append(text);
                                }
                                else if (ch == 92)
                                {
                                    // After byte 92, next picks the command. A next value matching
                                    // no branch consumes only the 92 and adds no text. A next in
                                    // the KEY_DIR_SHARP to 57 range also sets clearLine. Command
                                    // 71 calls msg_game_set and sets wait 5, which is resolved
                                    // below once scr_hensu[276] becomes 1.
                                    if (next == 71)
                                    {
                                        this.msg_game_set(app);
                                        app.scr_msg_wait = 5;
                                    }
                                    else if (next == 80)
                                    {
                                        // Command 80 puts the choice marker "%@" into the line and
                                        // counts it in sel_cnt. It also widens rnd_line_sta to
                                        // rnd_line_end so they cover this line, which sets the
                                        // range that shuffle command 82 permutes.
                                        text = "%@";
                                        app.scr_msg_idx++;
                                        app.sel_cnt++;
                                        if (app.rnd_line_sta > app.scr_msg_line)
                                            app.rnd_line_sta = app.scr_msg_line;
                                        if (app.rnd_line_end < app.scr_msg_line)
                                            app.rnd_line_end = app.scr_msg_line;
                                    }
                                    else if (next == 85)
                                    {
                                        // Command 85 opens a choice. An optional following byte in
                                        // the KEY_DIR_SHARP to 57 range gives a depth d, and
                                        // uin_sindo becomes d + 1, or 1 when that byte is absent.
                                        // For example, d = 2 with choice 1 later jumps to
                                        // sub-message 4000 + 1 + 2 * 10 = 4021.
                                        int depth = app.scr_data[app.scr_msg_idx + 1] & 255;
                                        app.uin_sindo = 0;
                                        if (depth >= KEY_DIR_SHARP && depth <= 57)
                                        {
                                            app.uin_sindo = (short)(depth - KEY_DIR_SHARP);
                                            app.scr_msg_idx++;
                                        }
                                        app.uin_sindo++;
                                        // Wait 2 hands control to the choice input section.
                                        // not_flip_cnt holds back the typewriter count: for 1
                                        // call, or for shop_sel_wait calls when that is set.
                                        app.scr_msg_wait = 2;
                                        app.scr_msg_idx++;
                                        app.not_flip_cnt = 1;
                                        if (app.shop_sel_wait != 0)
                                            app.not_flip_cnt = app.shop_sel_wait;
                                    }
                                    else if (next == 67)
                                    {
                                        // Command 67 reads one digit character as the cancel
                                        // choice index. A non-digit makes int.Parse throw, and
                                        // nothing here catches it.
                                        app.can_idx = int.Parse(this.sjis_to_unicode(app.scr_data, app.scr_msg_idx + 1, 1));
                                        app.scr_msg_idx += 2;
                                    }
                                    else if (next == 82)
                                    {
                                        // Command 82 shuffles the lines between rnd_line_sta and
                                        // rnd_line_end. It copies them to rnd_msg_tmp, picks a row
                                        // with srnd (0 to 1 for two lines, 0 to 7 otherwise), and
                                        // refills each slot i from tmp[row[i]]. With row {1, 0},
                                        // two lines swap.
                                        int lineCount = app.rnd_line_end - app.rnd_line_sta + 1;
                                        for (int i = 0; i < lineCount; i++)
                                            app.rnd_msg_tmp[i] = app.scr_msg[app.rnd_line_sta + i];
                                        if (lineCount == 2)
                                            app.rnd_idx = this.srnd(app) & 1;
                                        else
                                            app.rnd_idx = this.srnd(app) & 7;
                                        for (int i = 0; i < lineCount; i++)
                                            app.scr_msg[app.rnd_line_sta + i] = app.rnd_msg_tmp[this.rnd_sel_tbl[app.rnd_idx][i]];
                                        app.scr_msg_idx++;
                                    }
                                    else if (next == 84)
                                    {
                                        // Command 84 starts a timed choice. Three digits give the
                                        // time step, divided by 10 and capped at KEY_DIR_16, so
                                        // "120" yields 12. The choice section auto-confirms once
                                        // kaiwa_time reaches 270.
                                        app.kaiwa_sel_flg = 1;
                                        app.kaiwa_time = 0;
                                        app.kaiwa_time_add = (sbyte)int.Parse(this.sjis_to_unicode(app.scr_data, app.scr_msg_idx + 1, 3));
                                        app.kaiwa_time_add /= 10;
                                        if (app.kaiwa_time_add > KEY_DIR_16)
                                            app.kaiwa_time_add = KEY_DIR_16;
                                        app.scr_msg_idx += 4;
                                    }
                                    else if (next == 83)
                                    {
                                        // Command 83 sets the initially highlighted choice from
                                        // one digit and resets entry 2 of that choice's uin_posi
                                        // row.
                                        app.sel_idx = (sbyte)int.Parse(this.sjis_to_unicode(app.scr_data, app.scr_msg_idx + 1, 1));
                                        app.scr_msg_idx += 2;
                                        app.uin_posi[app.sel_idx][2] = 0;
                                    }
                                    else if (next == 75 || next == 78 || next == 66)
                                    {
                                        // Commands 75, 78 and 66 end the page. Command 78 also
                                        // requests automatic advance once characters stop moving,
                                        // and 66 keeps the bust picture when the capture is
                                        // cleared.
                                        if (next == 78)
                                            app.mov_next_chk = true;
                                        else if (next == 66)
                                            app.bup_not_clr = true;
                                        app.scr_msg_idx++;
                                        if (app.top_msg_flg == 0)
                                        {
                                            app.scr_msg_wait = 1;
                                            // A page with codes but no visible text gets wait 4 so
                                            // its codes are applied without waiting for a key. If
                                            // every code was kind 106, it gets wait 6 and the
                                            // outer loop goes straight to the next page.
                                            if (noText != 0 && hasCode != 0)
                                            {
                                                app.scr_msg_wait = 4;
                                                if (onlyJump == 1)
                                                    app.scr_msg_wait = 6;
                                            }
                                        }
                                        else
                                        {
                                            // In top-message mode, command strings and codes are
                                            // stripped from the current line through del_msg_com
                                            // and del_msg_str. The result is appended to the line
                                            // above and the line counter returns to 0.
                                            StringBuilder sb2 = new StringBuilder();
                                            this.del_msg_com(app, app.scr_msg[app.scr_msg_line]);
                                            this.del_msg_str(app, sb2, app.scr_msg[app.scr_msg_line]);
                                            app.scr_msg[app.scr_msg_line] = sb2.ToString();
                                            if (app.scr_msg_line > 0)
                                            {
                                                app.scr_msg[app.scr_msg_line - 1] += app.scr_msg[app.scr_msg_line];
                                                app.scr_msg[app.scr_msg_line] = string.Empty;
                                                app.scr_msg_line = 0;
                                            }
                                            // top_msg_flg 2 stops further text from being appended
                                            // to scr_msg. The next single-byte character then
                                            // triggers the rewind below.
                                            app.top_msg_flg = 2;
                                            topState = 0;
                                        }
                                    }
                                    else if (next == 87)
                                    {
                                        // Command 87 pauses decoding for KEY_DIR_16 counted reads
                                        // and also raises wait 1.
                                        app.scr_msg_wait_cnt = KEY_DIR_16;
                                        app.scr_msg_wait = 1;
                                        app.scr_msg_idx++;
                                    }
                                    else if (next == 77)
                                    {
                                        // Command 77 sets uin_cnt_max from one digit. A shop or
                                        // plate choice uses it to reverse the selected index when
                                        // confirming.
                                        app.uin_cnt_max = (sbyte)int.Parse(this.sjis_to_unicode(app.scr_data, app.scr_msg_idx + 1, 1));
                                        app.scr_msg_idx += 2;
                                    }
                                    else if (next == 69)
                                    {
                                        // Command 69 ends the message like the 255 marker, but the
                                        // 69 byte is left at scr_msg_idx_mem. A page that held
                                        // only codes gets wait 4 instead.
                                        app.scr_msg_idx_mem = app.scr_msg_idx;
                                        app.scr_msg_idx = -1;
                                        if (app.old_scr_msg_wait == 0)
                                            app.scr_msg_wait = 1;
                                        if (noText != 0 && hasCode != 0)
                                            app.scr_msg_wait = 4;
                                    }
                                    else if (next >= KEY_DIR_SHARP && next <= 57)
                                        clearLine = 1;
                                }
                                else
                                {
                                    // Any other byte is a single-byte character. A byte equal to
                                    // KEY_DIR_23 opens an embedded code instead, and the byte
                                    // after it gives the code's kind.
                                    text = this.sjis_to_unicode(app.scr_data, app.scr_msg_idx - 1, 1);
                                    if (ch == KEY_DIR_23)
                                    {
                                        int end = 0;
                                        int nameCode = 0;
                                        int workCode = 0;
                                        int valueCode = 0;
                                        int kind = app.scr_data[app.scr_msg_idx] & 255;
                                        // Kind 110 inserts a name, 84 starts top-message mode, 98
                                        // inserts a work string, 81 a formatted value and 113 a
                                        // plain value. Kind 106 is the only kind that keeps
                                        // onlyJump at 1.
                                        hasCode = 1;
                                        if (kind != 106)
                                            onlyJump = 0;
                                        if (kind == 110)
                                            nameCode = 1;
                                        else if (kind == 84)
                                        {
                                            app.top_msg_flg = 1;
                                            topState = 1;
                                        }
                                        else if (kind == 98)
                                            workCode = 1;
                                        else if (kind == 81)
                                            valueCode = 1;
                                        else if (kind == 113)
                                            valueCode = 2;
                                        // The code text is gathered until a second KEY_DIR_23,
                                        // which is consumed but not stored, or until byte 0 or
                                        // 255, which is left in place. So text[0] is the opening
                                        // byte, text[1] the kind, and parameters start at index 2.
                                        do
                                        {
                                            int c = app.scr_data[app.scr_msg_idx] & 255;
                                            if (c != 0 && c != 255)
                                            {
                                                if (c != KEY_DIR_23)
                                                {
                                                    sb.Append(text);
                                                    sb.Append(this.sjis_to_unicode(app.scr_data, app.scr_msg_idx, 1));
                                                    text = sb.ToString();
                                                    sb.Length = 0;
                                                }
                                                else
                                                    end = 1;
                                                app.scr_msg_idx++;
                                            }
                                            else
                                                end = 1;
                                        }
                                        while (end == 0);
                                        if (nameCode != 0)
                                        {
                                            // Name code parameters: character 2 is the name index
                                            // and character 3 the length, where "A" means 10.
                                            // Indexes below 8 take a player name, 8 takes a
                                            // number, and anything higher takes an arena opponent
                                            // name.
                                            int nameIdx = int.Parse(text.Substring(2, 1));
                                            string lenStr = text.Substring(3, 1);
                                            int nameLen;
                                            if (lenStr == "A")
                                                nameLen = 10;
                                            else
                                                nameLen = int.Parse(lenStr);
                                            if (nameIdx < 8)
                                            {
                                                // The length is clamped to the stored name so that
                                                // Substring cannot run past its end. Length 9 on a
                                                // 4-character name gives all 4.
                                                if (nameLen > app.ply_name_tbl[nameIdx].Length)
                                                    nameLen = app.ply_name_tbl[nameIdx].Length;
                                                text = app.ply_name_tbl[nameIdx].Substring(0, nameLen);
                                            }
                                            else if (nameIdx == 8)
                                            {
                                                // Index 8 shows the long value at scr_hensu 1079
                                                // when scr_flg[201] is set, or else btl_total_dam
                                                // when scr_flg[202] is set. With neither flag set,
                                                // the raw code text stays as it is.
                                                if (app.scr_flg[201] != 0)
                                                    text = string.Empty + this.slong_get(app, app.scr_hensu, 1079).ToString();
                                                else if (app.scr_flg[202] != 0)
                                                    text = string.Empty + app.btl_total_dam.ToString();
                                            }
                                            else if (gameSystem.japan)
                                                text = this.tougijyou_emy_grp_name[app.scr_hensu[KEY_DIR_4] * 4 * 3 + app.scr_hensu[KEY_DIR_5] * 4 + app.scr_hensu[KEY_DIR_SHARP]];
                                            else
                                                text = this.e_tougijyou_emy_grp_name[app.scr_hensu[KEY_DIR_4] * 4 * 3 + app.scr_hensu[KEY_DIR_5] * 4 + app.scr_hensu[KEY_DIR_SHARP]];
                                            // For value codes, the resolved string goes both to
                                            // a_msg and, through text, to scr_msg, and its length
                                            // is what the counts advance by.
                                            addLen = text.Length;
                                            app.a_msg[app.scr_msg_line].Append(text);
                                        }
                                        else if (workCode != 0)
                                        {
                                            // Character 2 selects a code_put_work_str entry. If
                                            // the entry contains "%C", the part from position 3 up
                                            // to the next "%C" is kept and written back. For
                                            // example, "%C0Sword%C" becomes "Sword", so later
                                            // reads skip this step.
                                            int workIdx = int.Parse(text.Substring(2, 1));
                                            string workStr = text = app.code_put_work_str[workIdx];
                                            addLen = text.Length;
                                            if (text.IndexOf("%C") >= 0)
                                            {
                                                int endPos = text.IndexOf("%C", 3);
                                                workStr = text.Substring(3, endPos - 3);
                                                addLen = workStr.Length;
                                                app.code_put_work_str[workIdx] = workStr;
                                            }
                                            // scr_msg receives the placeholder "%w2" while a_msg
                                            // receives the real string, so the two line arrays
                                            // differ for work strings.
                                            text = "%w2";
                                            app.a_msg[app.scr_msg_line].Append(workStr);
                                        }
                                        else if (valueCode != 0)
                                        {
                                            try
                                            {
                                                // Value code layout: character 3 chooses scr_flg (0)
                                                // or scr_hensu (anything else), character 4 is a
                                                // one-digit offset added to the value, and
                                                // characters 6 up to the second-to-last form the
                                                // index.
                                                int useHensu = int.Parse(text.Substring(3, 1));
                                                int offset = int.Parse(text.Substring(4, 1));
                                                int varIdx = int.Parse(text.Substring(6, text.Length - 6 - 1));
                                                // Kind 81 formats the value through
                                                // get_str_large_num, and kind 113 prints it plainly.
                                                if (useHensu == 0)
                                                {
                                                    if (valueCode == 1)
                                                        text = this.get_str_large_num(app, app.scr_flg[varIdx] + offset, 1);
                                                    else
                                                        text = string.Empty + (app.scr_flg[varIdx] + offset).ToString();
                                                }
                                                else if (valueCode == 1)
                                                    text = this.get_str_large_num(app, app.scr_hensu[varIdx] + offset, 1);
                                                else
                                                    text = string.Empty + (app.scr_hensu[varIdx] + offset).ToString();
                                            }
                                            catch (Exception)
                                            {
                                                // Any parse failure or out-of-range index is
                                                // replaced by this fixed error text rather than
                                                // stopping the decode.
                                                text = "##エラー##";
                                            }
                                            addLen = text.Length;
                                            app.a_msg[app.scr_msg_line].Append(text);
                                        }
                                    }
                                    else
                                    {
                                        // A plain single-byte character adds one display unit and
                                        // marks the page as having text.
                                        noText = 0;
                                        app.msg_null_flg = 0;
                                        addLen = 1;
                                        app.a_msg[app.scr_msg_line].Append(text);
                                    }
                                    // While top-message mode is on, whether flagged by an earlier
                                    // code or after the merge, the first single-byte character
                                    // decoded outside that code ends the page. The pointer returns
                                    // to startIdx, wait 4 is set, and the character is decoded
                                    // again once the page is flushed.
                                    if (app.top_msg_flg != 0 && topState == 0)
                                    {
                                        app.top_msg_flg = 0;
                                        app.scr_msg_wait = 4;
                                        topState = 2;
                                        app.scr_msg_idx = startIdx;
                                    }
                                }
                                // Any decoded sequence clears old_scr_msg_wait, so later break and
                                // end markers raise their normal waits again.
                                app.old_scr_msg_wait = 0;
                                if (app.top_msg_flg != 2 && topState != 2 && app.scr_msg_line < 4)
                                {
                                    sb.Append(app.scr_msg[app.scr_msg_line]);
                                    sb.Append(text);
                                    app.scr_msg[app.scr_msg_line] = sb.ToString();
                                    sb.Length = 0;
                                    app.scr_msg_cnt[app.scr_msg_line] += addLen;
                                    app.scr_msg_cnt_max += addLen * KEY_DIR_6;
                                }
                            }
                        }
                    }
                }
                while (app.scr_msg_idx != -1 && (mode == 1 || app.scr_msg_spd == 0 && app.scr_msg_wait == 0 && app.scr_msg_wait_cnt == 0));
                // Mode 0 stays in the inner loop only when the text speed is 0 and no wait or wait
                // count is set. At any other speed it decodes one sequence per call.
                repeat = 0;
                // Wait 6 applies the page's codes, moves to the next message and decodes again in
                // the same call.
                if (app.scr_msg_wait == 6)
                {
                    this.scr_msg_code_set(app);
                    this.next_msg_set(app, 0);
                    repeat = 1;
                }
            }
            while (repeat != 0);
            // Soft key labels are cleared each call and set again below only in the states that
            // need them. Wait 5 keeps the current labels.
            if (app.scr_msg_wait != 5)
            {
                app.sftKeyChg = 0;
                app.sftKeyChg2 = 0;
            }
            app.cptDrw |= app.msgFlg;
            // While effect kinds 1 to 3 run, or effect requests exceed tefe_lock_cnt outside phase
            // KEY_DIR_MAX, capture bits 8 and 512 are cleared (-521 is the complement of 520),
            // unless an automatic advance is in progress.
            if ((app.efe_draw_flg & 127) == 2 || (app.efe_draw_flg & 127) == 3 || (app.efe_draw_flg & 127) == 1 || this.shared_data.effect_req_cnt > app.tefe_lock_cnt && app.gamPha != KEY_DIR_MAX)
            {
                if (!app.mov_next_flg)
                    app.cptDrw &= -521;
            }
            // Only mode 0 reads input. Mode 1 just decodes and returns 1.
            if (mode == 0)
            {
                app.map_rewrite_flg = 1;
                // Message skip is offered only for scene types 4 and KEY_DIR_8, with no history or
                // warp message shown, scr_hensu[276] equal to 0, and no skip already running or
                // flagged.
                if (app.scr_flg[137] == 0 && (app.scr_hensu[3] == 4 || app.scr_hensu[3] == KEY_DIR_8) && app.rireki_disp_flg == 0 && app.mes_worp_flg == 0 && app.scr_hensu[276] == 0 && app.scr_flg[136] == 0)
                {
                    app.sftKeyChg = KEY_DIR_3;
                    // A double touch or soft key 1 starts skipping. It sets scr_flg[136] to 2,
                    // drops the message, clears movement counts and moves to the next message. Top
                    // messages with [5] above 0 are blanked and marked 9999 in [0], and [6] is
                    // capped at 2.
                    if (this.double_touch_chk(-1) || (app.joyTrg & _KEY_DIR_SOFT1) != 0L)
                    {
                        this.snd_req_sub(app, KEY_DIR_SC_DN, 1);
                        app.scr_flg[136] = 2;
                        app.old_scr_msg_wait = 0;
                        app.scr_msg_wait = 1;
                        app.scr_msg_idx = -1;
                        app.move_chr_cnt = 0;
                        app.move_act_flg = 0;
                        this.next_msg_set(app, 1);
                        for (int i = 0; i < KEY_DIR_16; i++)
                        {
                            if (app.top_msg_tbl[i][6] > 2)
                                app.top_msg_tbl[i][6] = 2;
                            if (app.top_msg_tbl[i][5] > 0)
                            {
                                app.top_msg_tbl[i][0] = 9999;
                                app.top_msg[i] = string.Empty;
                            }
                        }
                        // Returns at once so the rest of the page handling does not run in the
                        // same call as the skip.
                        this.double_touch_init(false);
                        return 1;
                    }
                }
                // The history view is blocked during skip and in the listed scr_hensu[277] states,
                // with shops, plates and scr_hensu[301] excluded.
                if (app.scr_flg[177] == 0 && app.scr_flg[136] != 2)
                {
                    if (app.rireki_disp_flg == 0 && app.yad_plate_flg == 0 && app.scr_hensu[277] != 5 && app.scr_hensu[301] == 0 && app.scr_msg_shop_msg_flg == 0 && app.scr_hensu[277] != 8 && app.scr_hensu[277] != 9 && app.scr_hensu[277] != 4 && app.scr_hensu[277] != 10 && app.scr_hensu[277] != 11 && app.scr_hensu[277] != KEY_DIR_SC_UP && (app.scr_hensu[276] == 0 || app.scr_hensu[277] != 0 && app.scr_hensu[277] != 2))
                    {
                        app.sftKeyChg2 = KEY_DIR_27;
                        // Key bit 512 or the history button opens the history. A pending choice
                        // saves its count into uin_cnt_copy and zeroes uin_cnt. Waits 3 and 4
                        // clear the capture before the history is shown.
                        if ((app.joyTrg & 512L) != 0L || this.hp_history_btn_chk(0))
                        {
                            this.snd_req_sub(app, KEY_DIR_SC_DN, 1);
                            this.rireki_init(app);
                            if (app.scr_msg_wait == 2)
                            {
                                if (app.uin_cnt > 0)
                                    app.uin_cnt_copy = app.uin_cnt;
                                app.uin_cnt = 0;
                            }
                            else if (app.scr_msg_wait == 3 || app.scr_msg_wait == 4)
                                this.cptDraw_clr(app, app.bup_not_clr);
                            return 1;
                        }
                    }
                }
                // Wait 2 is choice input. uin_cnt is zeroed at the end of this block, so a
                // positive value means choices were registered since the previous call. The choice
                // count is uin_cnt / 2.
                if (app.scr_msg_wait == 2)
                {
                    if (app.uin_cnt > 0)
                    {
                        // cancelSel marks a cancel that commits directly. touchSel 1 is a direct
                        // key or touch confirm, and touchSel 2 means the confirmation delay has
                        // run out.
                        bool cancelSel = false;
                        int touchSel = 0;
                        // When scr_msg_sel_wait is nonzero, input is ignored and the delay counts
                        // down. Reaching 0 sets touchSel to 2, which commits in the branch below.
                        if (app.scr_msg_sel_wait == 0)
                        {
                            // When menu bit KEY_DIR_2 is set, the cancel button picks can_idx, or
                            // if that is -1, sel_cnt / 2 - 1 when sel_cnt is 4 or more. For
                            // example, sel_cnt 6 gives 2, and smaller counts give 0.
                            if ((app.mnuFlg & KEY_DIR_2) != 0)
                            {
                                int buttonMask = SYS_KEY_BUTTON_ON;
                                app.sftKeyChg = 3;
                                if ((app.joyTrg & buttonMask) != 0L)
                                {
                                    if (app.can_idx == -1)
                                    {
                                        if (app.sel_cnt >= 4)
                                            app.sel_idx = (short)(app.sel_cnt / 2 - 1);
                                        else
                                            app.sel_idx = 0;
                                    }
                                    else
                                        app.sel_idx = (short)app.can_idx;
                                    cancelSel = true;
                                }
                            }
                            else if (app.scr_hensu[3] == KEY_DIR_9 || app.scr_hensu[3] == KEY_DIR_10 || app.scr_hensu[3] == KEY_DIR_11 || app.scr_hensu[3] == KEY_DIR_17 || app.scr_hensu[3] == KEY_DIR_18 || app.scr_hensu[3] == KEY_DIR_16 || app.scr_hensu[3] == KEY_DIR_22)
                            {
                                // In the listed scene types the cancel button picks 9 for scene
                                // KEY_DIR_16 and 2 for the others.
                                int buttonMask = SYS_KEY_BUTTON_ON;
                                app.sftKeyChg = 4;
                                if ((app.joyTrg & buttonMask) != 0L)
                                {
                                    if (app.scr_hensu[3] == KEY_DIR_16)
                                        app.sel_idx = 9;
                                    else
                                        app.sel_idx = 2;
                                    cancelSel = true;
                                }
                            }
                            else if (app.scr_hensu[3] == 4 && app.scr_flg[KEY_DIR_ALL] != 0)
                            {
                                // Scene 4 with scr_flg[KEY_DIR_ALL] set lets soft key 1 pick
                                // choice 9.
                                app.sftKeyChg = 3;
                                if ((app.joyTrg & _KEY_DIR_SOFT1) != 0L)
                                {
                                    app.sel_idx = 9;
                                    cancelSel = true;
                                }
                            }
                            // A direct choice key, with none of the 1225 mask keys held, moves the
                            // cursor to get_sc_key_idx's index. Pressing the key of the choice
                            // already highlighted confirms it. In touch mode outside scenes 4 and
                            // KEY_DIR_8 and plate state 2, any key confirms immediately.
                            if ((app.joyCnt & 1225L) == 0L && !cancelSel && (app.joyTrg & 114688L) != 0L)
                            {
                                int keyIdx = this.get_sc_key_idx(app.joyTrg & 114688L);
                                if (app.sel_idx == keyIdx)
                                    touchSel = 1;
                                else if (this.touch_mode == 0 || app.scr_hensu[3] == 4 || app.scr_hensu[3] == KEY_DIR_8 || app.yad_plate_flg == 2)
                                    this.snd_req_sub(app, KEY_DIR_SC_UP, 1);
                                else
                                    touchSel = 1;
                                app.sel_idx = (short)keyIdx;
                            }
                        }
                        else
                        {
                            app.scr_msg_sel_wait--;
                            if (app.scr_msg_sel_wait == 0)
                                touchSel = 2;
                        }
                        // A commit needs the delay finished and scr_msg_draw_chk at 0. It is
                        // triggered by a cancel, a touch or key confirm, the select key, or a
                        // timed choice reaching 270.
                        if (app.scr_msg_sel_wait == 0 && app.scr_msg_draw_chk == 0)
                        {
                            if (cancelSel || touchSel != 0 || (app.joyTrg & _KEY_DIR_SELECT) != 0L || app.kaiwa_sel_flg != 0 && app.kaiwa_time >= 270)
                            {
                                // The first stage of a normal confirm plays the sound and starts
                                // the delay: KEY_DIR_1 calls, or 1 call for the listed scenes and
                                // plate state 1. The commit itself happens when the delay ends and
                                // touchSel becomes 2.
                                if (touchSel != 2 && !cancelSel && (app.yad_plate_flg == 0 || app.yad_plate_flg == 1 || app.yad_plate_flg == 2))
                                {
                                    this.snd_req_sub(app, KEY_DIR_SC_DN, 1);
                                    if (touchSel != 0 || (app.joyTrg & _KEY_DIR_SELECT) != 0L)
                                        app.scr_msg_sel_wait = KEY_DIR_1;
                                    if (app.scr_hensu[3] == KEY_DIR_9 || app.scr_hensu[3] == KEY_DIR_10 || app.scr_hensu[3] == KEY_DIR_16 || app.scr_hensu[3] == KEY_DIR_11 || app.scr_hensu[3] == KEY_DIR_22 || app.scr_hensu[3] == KEY_DIR_18 || app.yad_plate_flg == 1)
                                        app.scr_msg_sel_wait = 1;
                                }
                                else
                                {
                                    // The commit path also runs directly for cancels and for
                                    // yad_plate_flg values other than 0 to 2. The cancel sound is
                                    // 14 and the normal sound is KEY_DIR_SC_DN.
                                    if (cancelSel || touchSel == 1 || touchSel == 0 && (app.joyTrg & _KEY_DIR_SELECT) != 0L)
                                    {
                                        if (!cancelSel)
                                            this.snd_req_sub(app, KEY_DIR_SC_DN, 1);
                                        else
                                            this.snd_req_sub(app, 14, 1);
                                    }
                                    // The index is translated before use. A shuffled list maps it
                                    // through its rnd_sel_tbl row. Shop and non-2 plate lists
                                    // reverse it, so with uin_cnt_max 3 a pick of 0 becomes 2. A
                                    // cancel keeps its fixed index.
                                    app.scr_msg_wait = 0;
                                    if (!cancelSel)
                                    {
                                        if (app.rnd_idx != -1)
                                            app.sel_idx = (short)this.rnd_sel_tbl[app.rnd_idx][app.sel_idx];
                                        else if (app.scr_msg_shop_msg_flg != 0 || app.yad_plate_flg != 0 && app.yad_plate_flg != 2)
                                            app.sel_idx = (short)(app.uin_cnt_max - 1 - app.sel_idx);
                                    }
                                    // The final index is published in scr_hensu[4]. The message
                                    // continues at sub-message 4000 + index + (uin_sindo - 1) * 10
                                    // within the current message.
                                    app.scr_hensu[4] = (short)app.sel_idx;
                                    app.scr_msg_idx = this.chk_scr_msg(app, app.scr_msg_idx, 4000 + app.sel_idx + (app.uin_sindo - 1) * 10);
                                    // The per-message request flags are reset so sound, item and
                                    // effect requests from the prompt page are not applied again
                                    // after the jump.
                                    this.scr_msg_clr(app);
                                    app.scr_bgm_req_flg = 0;
                                    app.scr_snd_req_flg = 0;
                                    app.mes_medal_flg = 0;
                                    app.mes_gold_flg = 0;
                                    app.mes_vib_flg = 0;
                                    app.mes_fuki_bit = 0;
                                    app.tefe_set_flg = 0;
                                    app.top_msg_set_flg = 0;
                                    app.item_clr_flg = 0;
                                    app.item_set_flg = 0;
                                    app.mes_befe_bit = 0;
                                    app.mes_hen_bit = 0;
                                    app.mes_flg_bit = 0;
                                    app.mes_flg_hen_rnd_cnt = 0;
                                    app.mes_flg_hen_rnd_bit = 0;
                                    app.mes_kakin_point_flg = 0;
                                    // Clearing capture bit 8 (-9) drops the page capture. The map
                                    // is redrawn unless scr_hensu[7] is set.
                                    app.cptDrw &= -9;
                                    if (app.scr_hensu[7] == 0)
                                        app.map_rewrite_flg = 1;
                                    this.bup_set(app, 0, 3);
                                    // After a choice the typewriter count is held for 3 calls by
                                    // default, not held for scene KEY_DIR_19, and held for 4 calls
                                    // for scenes KEY_DIR_9 and KEY_DIR_10.
                                    app.not_flip_cnt = 3;
                                    if (app.scr_hensu[3] == KEY_DIR_19)
                                        app.not_flip_cnt = 0;
                                    else if (app.scr_hensu[3] == KEY_DIR_9 || app.scr_hensu[3] == KEY_DIR_10)
                                        app.not_flip_cnt = 4;
                                    // If the menu bit tested here is set, bit 64 is cleared in
                                    // both mnuFlg and cptDrw (-65), and the cursor colour saved in
                                    // last_cur_col is restored.
                                    if ((app.mnuFlg & USER_KEY_BUTTON_MAX) != 0)
                                    {
                                        app.mnuFlg &= -65;
                                        app.cptDrw &= -65;
                                        app.cur_col = app.last_cur_col;
                                        app.map_rewrite_flg = 1;
                                    }
                                }
                            }
                            else if (app.scr_msg_shop_msg_flg != 0 || app.yad_plate_flg == 1)
                            {
                                // Shop and plate 1 lists move with key bits 64 and 128, and other
                                // lists use bits 8 and 1. Both wrap modulo uin_cnt / 2. With
                                // uin_cnt 6, moving forward from choice 2 wraps to 0.
                                if ((app.joyCnt & 64L) != 0L)
                                {
                                    app.sel_idx++;
                                    app.sel_idx %= (short)(app.uin_cnt / 2);
                                    this.snd_req_sub(app, KEY_DIR_SC_UP, 1);
                                }
                                else if ((app.joyCnt & 128L) != 0L)
                                {
                                    app.sel_idx--;
                                    if (app.sel_idx < 0)
                                        app.sel_idx += (short)(app.uin_cnt / 2);
                                    this.snd_req_sub(app, KEY_DIR_SC_UP, 1);
                                }
                            }
                            else if ((app.joyCnt & 8L) != 0L)
                            {
                                app.sel_idx++;
                                app.sel_idx %= (short)(app.uin_cnt / 2);
                                this.snd_req_sub(app, KEY_DIR_SC_UP, 1);
                            }
                            else if ((app.joyCnt & 1L) != 0L)
                            {
                                app.sel_idx--;
                                if (app.sel_idx < 0)
                                    app.sel_idx += (short)(app.uin_cnt / 2);
                                this.snd_req_sub(app, KEY_DIR_SC_UP, 1);
                            }
                        }
                        // uin_cnt_copy keeps the last nonzero choice count for use after uin_cnt
                        // is zeroed.
                        app.uin_cnt_copy = app.uin_cnt;
                    }
                    app.uin_cnt = 0;
                }
                else if (app.scr_msg_wait == 5)
                {
                    // Wait 5 lasts until scr_hensu[276] is 1. Then that variable is reset, the
                    // next message is set, the bust is reset, and all choice state goes back to 0.
                    if (app.scr_hensu[276] == 1)
                    {
                        app.scr_hensu[276] = 0;
                        this.next_msg_set(app, 0);
                        this.bup_init(app);
                        app.uin_cnt_copy = 0;
                        app.uin_cnt_max = 0;
                        app.uin_cnt = 0;
                        app.sel_idx = 0;
                        app.uin_sindo = 0;
                        app.map_rewrite_flg = 1;
                        app.cptDrw &= -9;
                    }
                }
                else if (app.scr_msg_wait == 3)
                {
                    // Wait 3 shows a flushed page. Running effects are stepped first. Once effect
                    // requests are within the lock and character moves are done (or one mover
                    // remains with a pending after-event, or an auto advance was asked for), the
                    // next message starts.
                    bool notClear = app.bup_not_clr;
                    if (app.efe_draw_flg != 0)
                    {
                        if ((app.efe_draw_flg & 128) == 0)
                            this.disp_efe_ctrl(app);
                        else
                            app.efe_draw_flg = 0;
                    }
                    else if (this.shared_data.effect_req_cnt <= app.tefe_lock_cnt && (app.move_chr_cnt == 0 || app.move_aft_eve != -1 && app.move_chr_cnt == 1 || app.mov_next_chk))
                    {
                        // The auto-advance request from command 78 becomes mov_next_flg here, so
                        // the following page advances by itself when moves end.
                        if (app.mov_next_chk)
                        {
                            app.mov_next_flg = true;
                            app.mov_next_chk = false;
                        }
                        this.next_msg_set(app, 0);
                    }
                    // The capture is cleared each call in this state and bit 1 of sys_window_flg
                    // is set.
                    this.cptDraw_clr(app, notClear);
                    this.shared_data.sys_window_flg |= 1;
                }
                else if (app.scr_msg_wait == 4)
                {
                    // Wait 4 applies the codes of a page with no visible text, clears and resets
                    // the page, and moves on to wait 3. old_scr_msg_wait 1 keeps the next break or
                    // end marker from raising a key wait.
                    this.scr_msg_code_set(app);
                    this.cptDraw_clr(app, app.bup_not_clr);
                    app.old_scr_msg_wait = 1;
                    this.scr_msg_clr(app);
                    app.scr_msg_wait = 3;
                    this.mes_chr_make_chk(app);
                    this.shared_data.sys_window_flg |= 1;
                }
                else
                {
                    // In the default state (waits 0 and 1) the page may advance only when no byte
                    // was decoded this call, no unfinished effect blocks it, and effect requests
                    // are within the lock or the phase is KEY_DIR_MAX.
                    if (msgRead == 0 && (app.efe_draw_flg == 0 || (app.efe_draw_flg & 128) != 0) && (this.shared_data.effect_req_cnt <= app.tefe_lock_cnt || app.gamPha == KEY_DIR_MAX))
                    {
                        // Three triggers advance the page: the select key held on a page with text
                        // and no auto advance, an auto advance whose moves are done, or an empty
                        // message whose effect has finished without a key wait.
                        if (app.msg_null_flg == 0 && !app.mov_next_flg && ((app.joyCntPad & _KEY_DIR_SELECT) != 0L || (app.joyCnt & _KEY_DIR_SELECT) != 0L) || app.mov_next_flg && (app.move_chr_cnt == 0 || app.move_aft_eve != -1 && app.move_chr_cnt == 1) || app.msg_null_flg == 1 && (app.efe_draw_flg & 128) != 0 && app.efe_draw_key_wait == 0)
                        {
                            // With no pad input, joyCntPadCnt is set to 10.
                            if (app.joyCntPad == 0L)
                                app.joyCntPadCnt = 10L;
                            if ((app.efe_draw_flg & 128) != 0 && app.efe_draw_key_wait == 0)
                                app.scr_msg_put_cnt = app.scr_msg_cnt_max;
                            app.mov_next_flg = false;
                            // A press while text is still typing shows it all at once and sets
                            // joy_wait to 3. A press on fully shown text stops sound channel 1 and
                            // moves to the next message.
                            if (app.scr_msg_draw_chk <= 0)
                            {
                                if (app.scr_msg_put_cnt < app.scr_msg_cnt_max)
                                {
                                    app.scr_msg_put_cnt = app.scr_msg_cnt_max;
                                    app.joy_wait = 3L;
                                }
                                else
                                {
                                    this.snd_stop(app, 1);
                                    this.next_msg_set(app, 1);
                                }
                            }
                        }
                        else
                        {
                            // The typewriter count grows by scr_msg_cnt_add per call once
                            // not_flip_cnt is 0. It is clamped to the total, and sys_save[6] equal
                            // to 2 shows the page at once.
                            if (app.not_flip_cnt == 0)
                                app.scr_msg_put_cnt += app.scr_msg_cnt_add;
                            if (app.scr_msg_put_cnt >= app.scr_msg_cnt_max || app.sys_save[6] == 2)
                                app.scr_msg_put_cnt = app.scr_msg_cnt_max;
                        }
                    }
                    else
                    {
                        // While bytes are still decoding or effects block the advance, the text
                        // keeps typing. During an auto advance, a running effect is also stepped.
                        if (app.not_flip_cnt == 0)
                            app.scr_msg_put_cnt += app.scr_msg_cnt_add;
                        if (app.scr_msg_put_cnt >= app.scr_msg_cnt_max || app.sys_save[6] == 2)
                            app.scr_msg_put_cnt = app.scr_msg_cnt_max;
                        if (app.mov_next_flg && app.efe_draw_flg != 0)
                        {
                            if ((app.efe_draw_flg & 128) == 0)
                                this.disp_efe_ctrl(app);
                            else
                                app.efe_draw_flg = 0;
                        }
                    }
                }
            }
            result = 1;
        }
        else
        {
            // stop ends the opcode loop together with a nonzero scr_msg_idx. uin_sindo is cleared
            // so a later choice without a depth byte counts from 1.
            int stop = 0;
            app.uin_sindo = 0;
            do
            {
                // scr_idx is advanced past the opcode before the operands are read. Operands sit
                // at 2-byte steps after it, and each case moves scr_idx past exactly its own
                // operands.
                int code = this.get_scr_code(app, app.scr_idx++, 0);
                switch (code)
                {
                    // Opcode 23 sets flag flgIdx to flgVal. For flags 230 to 399, a nonzero value
                    // is stored only if flg_eve_sys_set_chk allows event flgIdx - 230. Clearing to
                    // 0 is always stored.
                    case 23:
                    {
                        int flgIdx = this.get_scr_code(app, app.scr_idx, 1);
                        int flgVal = this.get_scr_code(app, app.scr_idx + 2, 1);
                        if (flgVal == 0 || flgIdx < 230 || flgIdx >= 400 || this.flg_eve_sys_set_chk(app, flgIdx - 230))
                            app.scr_flg[flgIdx] = (sbyte)flgVal;
                        // Flag 1 also turns the event character's facing back by one step,
                        // wrapping from 0 to 3.
                        if (flgIdx == 1)
                        {
                            app.gchr_muki[app.eve_chr_num]--;
                            if (app.gchr_muki[app.eve_chr_num] < 0)
                                app.gchr_muki[app.eve_chr_num] = 3;
                        }
                        else if (flgIdx == KEY_SENSOR_INIT && flgVal == 1 && app.scr_flg[KEY_DIR_23] == 1)
                        {
                            // These flags, when switched on while scr_flg[KEY_DIR_23] is 1 or 2
                            // respectively, record the player's facing and place ride 0 or 1 with
                            // world_ride_pos_set.
                            app.scr_flg[KEY_DIR_25] = app.gchr_muki[app.plyIdx];
                            this.world_ride_pos_set(app, 0, 2, app.gchr_muki[app.plyIdx]);
                        }
                        else if (flgIdx == 58 && flgVal == 1 && app.scr_flg[KEY_DIR_23] == 2)
                        {
                            app.scr_flg[KEY_DIR_26] = app.gchr_muki[app.plyIdx];
                            this.world_ride_pos_set(app, 1, 2, app.gchr_muki[app.plyIdx]);
                        }
                        else if (flgIdx == KEY_DIR_23 && flgVal == 2 && this.kakoi_hit_chk(app, 2) > 0)
                        {
                            // Setting flag KEY_DIR_23 to 2 inside a kakoi hit resets the air
                            // ship's vertical offset and sets its rise speed.
                            app.air_ship_ofy = 0;
                            app.air_ship_addy = KEY_DIR_SC_UP;
                        }
                        app.scr_idx += 4;
                        // Any flag except KEY_DIR_22 requests a character rebuild check, which
                        // opcode 0 carries out at the end of the script.
                        if (flgIdx != KEY_DIR_22)
                            app.chrMakChk = true;
                        break;
                    }
                    // Opcode 24 sets a script variable. Targets 3996 to 3999 are commands instead,
                    // and they leave target at -1 so nothing is stored.
                    case 24:
                    {
                        int target = this.get_scr_code(app, app.scr_idx, 1);
                        int value = this.get_scr_code(app, app.scr_idx + 2, 1);
                        if (target == 3998)
                        {
                            // Target 3998 keeps a value for the next analytics send. Target 3999
                            // sends index value with that stored value, using 1 when none was
                            // kept, and then clears it.
                            gameSystem.code_analytics_value = value;
                            target = -1;
                        }
                        else if (target == 3999)
                        {
                            if (gameSystem.code_analytics_value == 0)
                                gameSystem.code_analytics_value = 1;
                            this.analytics_send_idx(app, value, gameSystem.code_analytics_value);
                            gameSystem.code_analytics_value = 0;
                            target = -1;
                        }
                        else if (target == 3996)
                        {
                            // Target 3996 remembers a trophy number, and target 3997 applies it
                            // with value through scr_trophy_set.
                            this.code_trophy_num = value;
                            target = -1;
                        }
                        else if (target == 3997)
                        {
                            this.scr_trophy_set(app, this.code_trophy_num, value);
                            target = -1;
                        }
                        else if (target == KEY_DIR_SC_UP)
                        {
                            // For target KEY_DIR_SC_UP, value 3 becomes a random number from 0 to
                            // scr_hensu[298], value 14 becomes 30000 + makParDat[0], value 2
                            // stays, and any other value is stored as 0.
                            if (value == 3)
                                value = this.srnd(app) % (app.scr_hensu[298] + 1);
                            else if (value == 14)
                                value = 30000 + app.makParDat[0];
                            else if (value != 2)
                                value = 0;
                        }
                        if (target >= 0)
                            app.scr_hensu[target] = (short)value;
                        // Writing target 278 dispatches an event. Value 0 stores 9999 in
                        // scr_hensu[275], runs that event and sets flag 230 + map_msg_eve when it
                        // is below 2000 and allowed. Value 1 runs eve_msg_go_chk. Value 2 reruns
                        // the event in scr_hensu[275].
                        if (target == 278)
                        {
                            if (value == 0)
                            {
                                int eventNo = 9999;
                                app.scr_hensu[275] = (short)eventNo;
                                this.eve_msg_go_chk_sub(app, (short)eventNo);
                                if (eventNo == 9999)
                                {
                                    int flgIdx = 230 + app.map_msg_eve;
                                    if (flgIdx < 2000 && this.flg_eve_sys_set_chk(app, flgIdx - 230))
                                        app.scr_flg[flgIdx] = 1;
                                }
                            }
                            else if (value == 1)
                                this.eve_msg_go_chk(app);
                            else if (value == 2)
                                this.eve_msg_go_chk_sub(app, app.scr_hensu[275]);
                        }
                        else if (target == 275 && value == 9998)
                            app.scr_hensu[275] = this.chk_event(app, 0, app.scr_hensu[1090]);
                        else if (target == 301)
                            this.shop_menu_make(app, app.scr_hensu[301], app.makParDat[0]);
                        // Every variable write also requests the character rebuild check.
                        app.scr_idx += 4;
                        app.chrMakChk = true;
                        break;
                    }
                    // Opcode 25 jumps to the 2-mode address when the flag equals the value, and
                    // otherwise skips its 6 operand bytes.
                    case 25:
                    {
                        int flgIdx = this.get_scr_code(app, app.scr_idx, 1);
                        int flgVal = this.get_scr_code(app, app.scr_idx + 2, 1);
                        int jump = this.get_scr_code(app, app.scr_idx + 4, 2);
                        if (app.scr_flg[flgIdx] == flgVal)
                            app.scr_idx = jump;
                        else
                            app.scr_idx += 6;
                        break;
                    }
                    // Opcode 26 compares a variable with a value, using the operator code passed
                    // to chk_hensu, and jumps or skips 8 bytes.
                    case 26:
                    {
                        int compare = this.get_scr_code(app, app.scr_idx, 1);
                        int varIdx = this.get_scr_code(app, app.scr_idx + 2, 1);
                        int value = this.get_scr_code(app, app.scr_idx + 4, 1);
                        int jump = this.get_scr_code(app, app.scr_idx + 6, 2);
                        if (this.chk_hensu(app, varIdx, value, compare) != 0)
                            app.scr_idx = jump;
                        else
                            app.scr_idx += 8;
                        break;
                    }
                    // Opcodes 27 and 28 copy a flag or a variable into the work target. The opcode
                    // equal to KEY_DIR_13 reads scr_flg, and the other reads scr_hensu.
                    case 27:
                    case 28:
                    {
                        int target = this.get_scr_code(app, app.scr_idx, 2);
                        int value = this.get_scr_code(app, app.scr_idx + 2, 1);
                        if (code == KEY_DIR_13)
                            value = app.scr_flg[value];
                        else
                            value = app.scr_hensu[value];
                        this.set_scr_work(app, target, value);
                        app.scr_idx += 4;
                        break;
                    }
                    // Opcodes 22 and 37 start message msgNo at a sub-number. A value parked in
                    // scr_work32 by opcode 38 overrides the sub-number once and is then cleared.
                    case 22:
                    case 37:
                    {
                        app.joy_wait = 3L;
                        int msgNo = this.get_scr_code(app, app.scr_idx, code == KEY_DIR_8 ? 2 : 1);
                        int subNo;
                        if (app.scr_work32 != 0)
                        {
                            subNo = app.scr_work32;
                            app.scr_work32 = 0;
                        }
                        else
                            subNo = this.get_scr_code(app, app.scr_idx + 2, 1);
                        // If chk_scr_msg finds the message, the nonzero scr_msg_idx ends the
                        // opcode loop and the next call decodes it. With -1 the script just
                        // continues.
                        app.scr_msg_idx = this.chk_scr_msg(app, msgNo, subNo);
                        if (app.scr_msg_idx != -1)
                            this.scr_msg_clr(app);
                        app.scr_idx += 4;
                        break;
                    }
                    // Opcodes 21 and 32 store an immediate value. The opcode equal to KEY_DIR_7
                    // reads it in mode 1, and the other in mode 2.
                    case 21:
                    case 32:
                    {
                        int value = this.get_scr_code(app, app.scr_idx + 2, code == KEY_DIR_7 ? 1 : 2);
                        int target = this.get_scr_code(app, app.scr_idx, 2);
                        this.set_scr_work(app, target, value);
                        app.scr_idx += 4;
                        break;
                    }
                    // Opcodes 9 to 14 compare two operands (equal, not equal, less, greater, at
                    // most, at least) and jump to the third operand on a match, or else skip 6
                    // bytes. For example, opcode 11 with 3 and 5 jumps.
                    case 9:
                    {
                        int left = this.get_scr_code(app, app.scr_idx, 1);
                        int right = this.get_scr_code(app, app.scr_idx + 2, 1);
                        if (left == right)
                            app.scr_idx = this.get_scr_code(app, app.scr_idx + 4, 2);
                        else
                            app.scr_idx += 6;
                        break;
                    }
                    case 10:
                    {
                        int left = this.get_scr_code(app, app.scr_idx, 1);
                        int right = this.get_scr_code(app, app.scr_idx + 2, 1);
                        if (left != right)
                            app.scr_idx = this.get_scr_code(app, app.scr_idx + 4, 2);
                        else
                            app.scr_idx += 6;
                        break;
                    }
                    case 11:
                    {
                        int left = this.get_scr_code(app, app.scr_idx, 1);
                        int right = this.get_scr_code(app, app.scr_idx + 2, 1);
                        if (left < right)
                            app.scr_idx = this.get_scr_code(app, app.scr_idx + 4, 2);
                        else
                            app.scr_idx += 6;
                        break;
                    }
                    case 12:
                    {
                        int left = this.get_scr_code(app, app.scr_idx, 1);
                        int right = this.get_scr_code(app, app.scr_idx + 2, 1);
                        if (left > right)
                            app.scr_idx = this.get_scr_code(app, app.scr_idx + 4, 2);
                        else
                            app.scr_idx += 6;
                        break;
                    }
                    case 13:
                    {
                        int left = this.get_scr_code(app, app.scr_idx, 1);
                        int right = this.get_scr_code(app, app.scr_idx + 2, 1);
                        if (left <= right)
                            app.scr_idx = this.get_scr_code(app, app.scr_idx + 4, 2);
                        else
                            app.scr_idx += 6;
                        break;
                    }
                    case 14:
                    {
                        int left = this.get_scr_code(app, app.scr_idx, 1);
                        int right = this.get_scr_code(app, app.scr_idx + 2, 1);
                        if (left >= right)
                            app.scr_idx = this.get_scr_code(app, app.scr_idx + 4, 2);
                        else
                            app.scr_idx += 6;
                        break;
                    }
                    // Opcodes 15 to 19 read the first operand twice: in mode 1 as the left value
                    // and in mode 2 as the destination. So the result replaces its own source, for
                    // example 7 mod 2 stores 1.
                    case 15:
                    case 16:
                    case 17:
                    case 18:
                    case 19:
                    {
                        int value = this.get_scr_code(app, app.scr_idx, 1);
                        int target = this.get_scr_code(app, app.scr_idx, 2);
                        int operand = this.get_scr_code(app, app.scr_idx + 2, 1);
                        switch (code)
                        {
                            case 15:
                                value += operand;
                                break;
                            case 16:
                                value -= operand;
                                break;
                            case 17:
                                value *= operand;
                                break;
                            case 18:
                                // Division or remainder by 0 stores 0 instead of throwing.
                                if (operand == 0)
                                    value = 0;
                                else
                                    value /= operand;
                                break;
                            case 19:
                                if (operand == 0)
                                    value = 0;
                                else
                                    value %= operand;
                                break;
                        }
                        this.set_scr_work(app, target, value);
                        app.scr_idx += 4;
                        break;
                    }
                    // Opcode 255 carries one operand, which is skipped unread.
                    case 255:
                        app.scr_idx += 2;
                        break;
                    // Opcode 0 ends the script run. If a rebuild was requested and scr_hensu[1]
                    // names a character list, a record matching the character-kind rules runs
                    // char_make_ctrl. The request is dropped in either case.
                    case 0:
                        if (app.chrMakChk && app.scr_hensu[1] != 0)
                        {
                            if (this.scr_action_chk(app, app.scr_hensu[1], this.tbl_make_base[0], this.tbl_make_makFlg[0]) >= 0)
                                this.char_make_ctrl(app);
                            app.chrMakChk = false;
                        }
                        stop = 1;
                        break;
                    // Opcode 4 is a computed jump. The selector read at selVar picks a 2-byte
                    // entry in the table, so selector 2 reads the address at table + 4.
                    case 4:
                    {
                        int table = this.get_scr_code(app, app.scr_idx, 2);
                        int selVar = this.get_scr_code(app, app.scr_idx + 2, 2);
                        int sel = this.get_scr_code(app, selVar, 1);
                        table += sel * 2;
                        app.scr_idx = this.get_scr_code(app, table, 2);
                        break;
                    }
                    case 1:
                        app.scr_idx = this.get_scr_code(app, app.scr_idx, 2);
                        break;
                    // Opcode 35 is a computed call. The return address skips its two operands, and
                    // the return stack holds at most 7 entries.
                    case 35:
                        if (app.ret_cnt < 7)
                        {
                            int table = this.get_scr_code(app, app.scr_idx, 2);
                            int selVar = this.get_scr_code(app, app.scr_idx + 2, 2);
                            int sel = this.get_scr_code(app, selVar, 1);
                            table += sel * 2;
                            app.ret_idx[app.ret_cnt] = app.scr_idx + 4;
                            app.ret_cnt++;
                            app.scr_idx = this.get_scr_code(app, table, 2);
                        }
                        break;
                    // Opcodes 29 and 30 call a subroutine and return to just after the single
                    // operand. The opcode equal to KEY_DIR_15 reads the address in mode 2, and the
                    // other in mode 1.
                    case 29:
                    case 30:
                        if (app.ret_cnt < 7)
                        {
                            app.ret_idx[app.ret_cnt] = app.scr_idx + 2;
                            app.ret_cnt++;
                            app.scr_idx = this.get_scr_code(app, app.scr_idx, code == KEY_DIR_15 ? 2 : 1);
                        }
                        break;
                    // Opcode 31 returns to the last saved address. It does nothing when the stack
                    // is empty.
                    case 31:
                        if (app.ret_cnt > 0)
                        {
                            app.ret_cnt--;
                            app.scr_idx = app.ret_idx[app.ret_cnt];
                        }
                        break;
                    // Opcode 2 starts the message at a direct address, which ends the opcode loop
                    // once it is set.
                    case 2:
                        app.joy_wait = 3L;
                        app.scr_msg_idx = this.get_scr_code(app, app.scr_idx, 2);
                        app.scr_idx += 2;
                        this.scr_msg_clr(app);
                        break;
                    // Opcode 3 stores its value, with 0 raised to 1, and only when the target read
                    // is not negative.
                    case 3:
                    {
                        int value = this.get_scr_code(app, app.scr_idx, 1);
                        if (value == 0)
                            value = 1;
                        int target = this.get_scr_code(app, app.scr_idx + 2, 2);
                        if (target >= 0)
                            this.set_scr_work(app, target, value);
                        app.scr_idx += 4;
                        break;
                    }
                    // Opcodes 6 to 8 look up a record in list actionIdx, using the record size and
                    // scan rule for kind code - 6. A negative result means no record matched and
                    // nothing happens.
                    case 6:
                    case 7:
                    case 8:
                    {
                        int actionIdx = this.get_scr_code(app, app.scr_idx, 2);
                        app.scr_idx += 2;
                        int pos = this.scr_action_chk(app, actionIdx, this.tbl_make_base[code - 6], this.tbl_make_makFlg[code - 6]);
                        if (pos >= 0)
                        {
                            // pos + 1 skips the record's code byte, so opcode 7 reads the event
                            // kind and opcode 8 reads the label reference.
                            pos++;
                            switch (code)
                            {
                                case 6:
                                    this.char_make_ctrl(app);
                                    break;
                                case 7:
                                    app.scr_hensu[3] = (short)this.get_byte_code(app, pos);
                                    // When the player character is not yet built and the event
                                    // kind is 4 or KEY_DIR_8, it is built now and the loop stops
                                    // for this call.
                                    if (app.gchr_flg[app.plyIdx] == 0)
                                    {
                                        if (app.scr_hensu[3] == 4 || app.scr_hensu[3] == KEY_DIR_8)
                                        {
                                            this.char_make_ctrl(app);
                                            stop = 1;
                                        }
                                    }
                                    break;
                                case 8:
                                    app.scr_msg_idx = this.get_scr_code(app, pos, 2);
                                    break;
                            }
                        }
                        break;
                    }
                    // Opcode 33 warps. It clears warp characters and route state first, and skips
                    // the rest when the player's hp is 0. Parameter type 99 sets worpFlg 1, and
                    // other types set 2.
                    case 33:
                    {
                        this.worp_chr_clr(app);
                        this.GSYS.route_ctrl_init(1);
                        this.zoom_tx = this.zoom_ty = -1;
                        if (app.gchr_hp[app.plyIdx] == 0)
                            break;
                        this.efe_wait_set(app, 1);
                        int worpType = this.get_scr_code(app, app.scr_idx, 1);
                        app.worpPosX = -1;
                        if (worpType == 99)
                            app.worpFlg = 1;
                        else
                            app.worpFlg = 2;
                        // The warp form depends on makParCnt. With one parameter, values 192 to
                        // 196 set scr_hensu[6] to 3 and other values name a map. With more than
                        // three parameters they give x, y, facing and map.
                        if (app.makParCnt == 1)
                        {
                            switch (app.makParDat[0])
                            {
                                case 192:
                                case 193:
                                case 194:
                                case 195:
                                case 196:
                                    app.scr_hensu[6] = 3;
                                    break;
                                default:
                                    app.worpMap = app.makParDat[0];
                                    app.scr_hensu[6] = 6;
                                    break;
                            }
                        }
                        else if (app.makParCnt > 3)
                        {
                            app.worpPosX = app.makParDat[0];
                            app.worpPosY = app.makParDat[1];
                            app.worpMuki = (sbyte)app.makParDat[2];
                            app.worpMap = app.makParDat[3];
                            app.scr_hensu[6] = 6;
                        }
                        else if (app.makParCnt == 3)
                        {
                            // Three parameters move the character within the current map with
                            // chara_worp. If a floor name applies, it is looked up again and
                            // scr_flg[71] is set to 10 to show it.
                            this.chara_worp(app, (short)app.makParDat[0], (short)app.makParDat[1], (sbyte)app.makParDat[2]);
                            if (app.scr_tobi_flg != 0)
                                app.scr_tobi_flg = 2;
                            if (app.map_name_floor_flg >= 0)
                            {
                                app.map_name_idx = -1;
                                app.map_name_cancel = 0;
                                this.map_name_chk(app, app.scr_hensu[260]);
                                app.scr_flg[71] = 10;
                            }
                        }
                        else if (app.makParCnt == 0)
                        {
                            // With no parameters the map number is derived from scr_hensu[299] * 4
                            // + scr_hensu[300]. Values 2 and 1 give map 9.
                            app.worpMap = (app.scr_hensu[299] << 2) + app.scr_hensu[300];
                            app.scr_hensu[6] = 6;
                        }
                        app.scr_idx += 2;
                        break;
                    }
                    // Opcode 34 runs a character move. While chr_mov_ctrl returns false, scr_idx
                    // is stepped back onto the opcode and the loop stops, so the same move is
                    // retried on the next call.
                    case 34:
                    {
                        int moveNo = this.get_scr_code(app, app.scr_idx, 2);
                        if (this.chr_mov_ctrl(app, moveNo))
                            app.scr_idx += 2;
                        else
                        {
                            app.scr_idx--;
                            stop = 1;
                        }
                        break;
                    }
                    // Opcode 36 sets item_chk_cnt and stores item_chk's result in scr_flg[1]. Item
                    // 65535 skips the check but still consumes the 6 bytes.
                    case 36:
                    {
                        int item = this.get_scr_code(app, app.scr_idx, 1);
                        int num = this.get_scr_code(app, app.scr_idx + 2, 1);
                        app.item_chk_cnt = this.get_scr_code(app, app.scr_idx + 4, 1);
                        if (item != 65535)
                            app.scr_flg[1] = (sbyte)this.item_chk(app, item, num);
                        app.scr_idx += 6;
                        break;
                    }
                    // Opcode 38 with 6666 stores 20000 + high byte * 1000 + low byte of
                    // scr_hensu[288]. For example, 0x0203 stores 22003.
                    case 38:
                    {
                        int target = this.get_scr_code(app, app.scr_idx, 1);
                        if (target == 6666)
                        {
                            target = this.get_scr_code(app, app.scr_idx, 2);
                            int value = 20000 + (app.scr_hensu[288] >> 8 & 255) * 1000 + (app.scr_hensu[288] & 255);
                            this.set_scr_work(app, target, value);
                            app.scr_idx += 2;
                        }
                        else
                        {
                            target = this.get_scr_code(app, app.scr_idx, 2);
                            int value = app.scr_hensu[10];
                            // The default comes from scr_hensu[10], with 200 treated as 0. With
                            // four or more parameters, entries 2 and 3 act as a flag gate: type 0
                            // needs the flag clear, and other types need it to be 1, 2 or 4. A
                            // failed gate gives 8888.
                            if (value == 200)
                                value = 0;
                            bool enabled = true;
                            if (app.makParCnt >= 4)
                            {
                                if (app.makParDat[3] == 0)
                                {
                                    if (app.scr_flg[app.makParDat[2]] != 0)
                                        enabled = false;
                                }
                                else if (app.scr_flg[app.makParDat[2]] != 1 && app.scr_flg[app.makParDat[2]] != 2 && app.scr_flg[app.makParDat[2]] != 4)
                                    enabled = false;
                            }
                            if (enabled)
                            {
                                // With three or more parameters, types 201 and 200 build variable
                                // or flag * 1000 + third % 1000. Other types build 30000 + first *
                                // 10000 + second * 100 + third % 100, so {5, 12, 34} gives 81234.
                                if (app.makParCnt >= 3)
                                {
                                    if ((app.makParDat[0] & 255) == 201)
                                    {
                                        value = app.scr_hensu[app.makParDat[1] & 255] * 1000;
                                        value += app.makParDat[2] % 1000;
                                    }
                                    else if ((app.makParDat[0] & 255) == 200)
                                    {
                                        value = app.scr_flg[app.makParDat[1] & 255] * 1000;
                                        value += app.makParDat[2] % 1000;
                                    }
                                    else
                                    {
                                        value = app.makParDat[2] % 100;
                                        value += 30000 + app.makParDat[0] * 10000 + app.makParDat[1] * 100;
                                    }
                                }
                                else
                                {
                                    // With fewer than three parameters, the second parameter (or
                                    // the default) is reduced modulo 1000 and first * 1000 is
                                    // added. For example, {3, 1234} gives 3234.
                                    if (app.makParCnt >= 2)
                                        value = app.makParDat[1];
                                    value %= 1000;
                                    if (app.makParCnt >= 1)
                                        value += app.makParDat[0] * 1000;
                                }
                            }
                            else
                                value = 8888;
                            app.scr_work32 = 0;
                            // Values above 65535 are not written. They are parked in scr_work32
                            // for the next message opcode to use as its sub-number.
                            if (value > 65535)
                                app.scr_work32 = value;
                            else
                                this.set_scr_work(app, target, value);
                            app.scr_idx += 2;
                        }
                        break;
                    }
                    // Opcode 39 opens the treasure box that chkChrHit points at. Each box uses
                    // three parameters: group, item number and count.
                    case 39:
                    {
                        int target = this.get_scr_code(app, app.scr_idx, 2);
                        if (app.chkChrHit >= 0)
                        {
                            int itemIdx = -1;
                            int group = app.makParDat[app.chkChrHit * 3] & 255;
                            int itemNo = app.makParDat[app.chkChrHit * 3 + 1] & 255;
                            int count = app.makParDat[app.chkChrHit * 3 + 2] & 255;
                            int srcGroup = group;
                            // Group 100 rolls from rand_item_data_tbl, with the roll index read
                            // from scr_hensu at 2853 plus the slot offset.
                            if (group == 100)
                            {
                                int randIdx = app.scr_hensu[2853 + app.scr_hensu[2850] + (app.eve_chr_num - app.scr_hensu[2848])];
                                int tblIdx = itemNo;
                                if (this.rand_item_data_tbl[tblIdx][randIdx][0] == 9999)
                                    group = 6;
                                else
                                    group = this.item_group_get(app, this.rand_item_data_tbl[tblIdx][randIdx][1]);
                                itemNo = this.rand_item_data_tbl[tblIdx][randIdx][1];
                                count = this.rand_item_data_tbl[tblIdx][randIdx][2];
                                // Random weapons read six variables per slot from 3100. They take
                                // the item, a 12-bit parameter, and up to two options split into
                                // high and low bytes, where -1 means no option. makParCnt is
                                // rebuilt as 4 + 2 per option.
                                if (group == 1)
                                {
                                    count = 1;
                                    int wepIdx = 3100 + (app.scr_hensu[2850] + (app.eve_chr_num - app.scr_hensu[2848])) * 6;
                                    itemNo = app.scr_hensu[wepIdx];
                                    app.makParDat[app.chkChrHit * 3 + 3] = app.scr_hensu[wepIdx + 1] & 4095;
                                    int optCnt = 0;
                                    for (int i = 0; i < 2; i++)
                                    {
                                        if (app.scr_hensu[wepIdx + 2 + i] != -1)
                                        {
                                            app.makParDat[app.chkChrHit * 3 + 4 + i * 2] = app.scr_hensu[wepIdx + 2 + i] >> 8 & 255;
                                            app.makParDat[app.chkChrHit * 3 + 5 + i * 2] = app.scr_hensu[wepIdx + 2 + i] & 255;
                                            optCnt++;
                                        }
                                    }
                                    app.makParCnt = 4 + optCnt * 2;
                                    app.makParDat[app.chkChrHit * 3 + KEY_DIR_SC_UP] = 0;
                                }
                                // Item numbers are made relative to the group's base in
                                // item_base_tbl. Gold keeps its number as a multiplier.
                                if (group != 6)
                                    itemNo -= this.item_base_tbl[group];
                            }
                            if (group == 6)
                            {
                                // Gold adds count * number to the total held at scr_hensu 308. A
                                // total over 99999999 is not stored and scr_flg[2] becomes 2,
                                // while a stored total sets scr_flg[2] to 1.
                                count *= itemNo;
                                int gold = this.sint_get(app, app.scr_hensu, 308);
                                gold += count;
                                if (gold <= 99999999)
                                {
                                    this.sint_set(app, app.scr_hensu, 308, gold);
                                    app.scr_flg[2] = 1;
                                }
                                else
                                    app.scr_flg[2] = 2;
                                app.item_col_idx2 = -1;
                                app.item_col_idx = 10;
                                // The amount text goes into work string 0 for a message's work
                                // code, and code_put_work[0] is set to 1.
                                app.code_put_work_str[0] = !gameSystem.japan ? count.ToString() + " G" : count.ToString() + " GOLD";
                                app.code_put_work[0] = 1;
                            }
                            else if (group == 1)
                            {
                                // Weapon parameters are rebuilt from the box's fourth parameter
                                // onward. Entry 0 marks them present, the last entry keeps the
                                // random weapon's 12-bit value, and the option count is (makParCnt
                                // - 4) / 2.
                                for (int i = 0; i < app.tbox_wep_param.Length; i++)
                                    app.tbox_wep_param[i] = 0;
                                int optNum = 0;
                                if (srcGroup == 100)
                                    app.tbox_wep_param[app.tbox_wep_param.Length - 1] = (short)app.makParDat[app.chkChrHit * 3 + KEY_DIR_SC_UP];
                                if (app.makParCnt > 3)
                                {
                                    for (int i = 3; i < app.makParCnt; i++)
                                        app.tbox_wep_param[1 + (i - 3)] = (short)(app.makParDat[app.chkChrHit * 3 + i] & 255);
                                    app.tbox_wep_param[0] = 1;
                                    if (app.makParCnt > 4)
                                        optNum = (app.makParCnt - 4) / 2;
                                }
                                itemIdx = this.item_base_tbl[group] + itemNo;
                                app.item_col_idx2 = this.item_icon_ptn_get(app, itemIdx);
                                // From area KEY_DIR_20 onward the icon pattern is shifted by 149
                                // (306 - 157).
                                if (app.scr_hensu[299] >= KEY_DIR_20)
                                    app.item_col_idx2 = app.item_col_idx2 - 157 + 306;
                                // A nonzero wep_fast_kouka_tbl entry for this weapon counts as one
                                // more option, capped at 2. This affects the name colour and the
                                // name built below.
                                if (this.wep_fast_kouka_tbl[(itemIdx - 115) * 2] != 0)
                                {
                                    optNum++;
                                    if (optNum >= 2)
                                        optNum = 2;
                                }
                                app.item_col_idx = this.get_wep_col_num(app, app.tbox_wep_param[1], optNum);
                                this.item_chk(app, itemIdx, 2);
                                app.code_put_work_str[0] = this.get_wep_name_code(app, itemIdx, app.tbox_wep_param[1], optNum, 1);
                                app.code_put_work[0] = count;
                            }
                            else
                            {
                                itemIdx = this.item_base_tbl[group] + itemNo;
                                app.item_col_idx2 = this.item_icon_ptn_get(app, itemIdx);
                                // Other groups use colour 10 + group, one lower for groups above
                                // 3. The name comes from the Japanese or English table.
                                app.item_col_idx = 10 + group;
                                if (group > 3)
                                    app.item_col_idx = 10 + group - 1;
                                this.item_chk(app, itemIdx, 2);
                                if (gameSystem.japan)
                                    app.code_put_work_str[0] = gameSystem.item_nam_tbl[itemIdx];
                                else
                                    app.code_put_work_str[0] = gameSystem.e_item_nam_tbl[itemIdx];
                                app.code_put_work[0] = count;
                            }
                            app.scr_hensu[318] = (short)app.code_put_work[0];
                            // Unless gold overflowed, the pickup sound plays and the box is
                            // recorded as opened. Fixed boxes set bit boxNo + 1 in the area's
                            // record at 319 + area * 2 and update the counter and mini map. Random
                            // slots clear their entry from 137.
                            if (app.scr_flg[2] != 2)
                            {
                                this.snd_req_sub(app, 10, 3);
                                int eveChrNum = app.eve_chr_num;
                                if (srcGroup != 100)
                                {
                                    int itemBase = this.get_map_item_num(app, app.scr_hensu[299], app.scr_hensu[300]);
                                    int boxNo = eveChrNum - app.tboxIdx + itemBase;
                                    int boxCnt = this.get_map_item_cnt(app, app.scr_hensu[299], app.scr_hensu[300]);
                                    // The record is written only when the box lies inside the
                                    // map's box count and boxNo is below KEY_DIR_18.
                                    if (boxNo < KEY_DIR_18 && boxCnt > 0 && eveChrNum - app.tboxIdx < boxCnt)
                                    {
                                        this.sint_bit_set(app, app.scr_hensu, 319 + app.scr_hensu[299] * 2, 2, boxNo + 1, 1);
                                        this.Update_Counter(app, 1105, 1);
                                        this.tbx_open_set(app, eveChrNum);
                                        this.mini_map_point_set(app, app.gchr_x[eveChrNum], app.gchr_y[eveChrNum], app.gchr_atr_size_x[eveChrNum], app.gchr_atr_size_y[eveChrNum], -1);
                                    }
                                }
                                else
                                    app.scr_hensu[137 + app.scr_hensu[2850] + (eveChrNum - app.scr_hensu[2848])] = 0;
                            }
                            app.scr_tbox_msg_flg = 1;
                            // The target receives the absolute item index, or -1 for gold.
                            // scr_tbox_msg_flg is set for the message that follows.
                            this.set_scr_work(app, target, itemIdx);
                        }
                        // All three parameters come from makParDat, so the opcode itself carries
                        // only the target operand.
                        app.scr_idx += 2;
                        break;
                    }
                    // Opcode 40 reads a table entry chosen by a selector at selVar into the
                    // target. Selector 1 reads table + 2.
                    case 40:
                    {
                        int target = this.get_scr_code(app, app.scr_idx, 2);
                        int table = this.get_scr_code(app, app.scr_idx + 2, 2);
                        int selVar = this.get_scr_code(app, app.scr_idx + 4, 2);
                        int sel = this.get_scr_code(app, selVar, 1);
                        table += sel * 2;
                        int value = this.get_scr_code(app, table, 2);
                        this.set_scr_work(app, target, value);
                        app.scr_idx += 6;
                        break;
                    }
                    // Opcode 41 copies parameter argIdx into the target only when that many
                    // parameters exist. Otherwise the target is left untouched.
                    case 41:
                    {
                        int argIdx = this.get_scr_code(app, app.scr_idx, 1);
                        if (app.makParCnt > argIdx)
                        {
                            int target = this.get_scr_code(app, app.scr_idx + 2, 2);
                            this.set_scr_work(app, target, app.makParDat[argIdx]);
                        }
                        app.scr_idx += 4;
                        break;
                    }
                    // Opcode 42 starts an effect on its first run. It then steps back onto the
                    // opcode and stops, so each later call steps disp_efe_ctrl until it returns
                    // true, skips the 10 operand bytes and clears efe_draw_flg.
                    case 42:
                    {
                        int effect = this.get_scr_code(app, app.scr_idx, 1);
                        if (app.efe_draw_flg == 0)
                        {
                            int param1 = this.get_scr_code(app, app.scr_idx + 2, 1);
                            int param2 = this.get_scr_code(app, app.scr_idx + 4, 1);
                            int param3 = this.get_scr_code(app, app.scr_idx + 6, 1);
                            int param4 = this.get_scr_code(app, app.scr_idx + 8, 1);
                            this.efe_set(app, effect, param1, param2, param3, param4);
                            app.scr_idx--;
                            stop = 1;
                        }
                        else if (this.disp_efe_ctrl(app))
                        {
                            app.scr_idx += 10;
                            app.efe_draw_flg = 0;
                        }
                        else
                        {
                            app.scr_idx--;
                            stop = 1;
                        }
                        break;
                    }
                    // Opcode 45 plays a sound. 5555 takes the number from the first parameter's
                    // low byte, and numbers at or above KEY_DIR_MAX are ignored.
                    case 45:
                    {
                        int sound = this.get_scr_code(app, app.scr_idx, 1);
                        if (sound == 5555)
                            sound = app.makParDat[0] & 255;
                        if (sound < KEY_DIR_MAX)
                            this.snd_req_sub(app, sound, 1);
                        app.scr_idx += 2;
                        break;
                    }
                    // Opcode 43 stops sound channel 0 for 9999, restores the map's music for 9998,
                    // and otherwise requests that music number.
                    case 43:
                    {
                        int bgm = this.get_scr_code(app, app.scr_idx, 1);
                        if (bgm == 9999)
                            this.snd_stop(app, 0);
                        else if (bgm == 9998)
                            this.map_bgm_req_set(app, 0);
                        else
                            this.bgm_req(app, bgm);
                        app.scr_idx += 2;
                        break;
                    }
                    // Opcode 44 skips its operand. Unknown opcodes consume only their own byte.
                    case 44:
                        app.scr_idx += 2;
                        break;
                    default:
                        break;
                }
            }
            while (app.scr_msg_idx == -1 && stop == 0);
            // scr_flg[KEY_DIR_21] is cleared each time the opcode loop ends, so it holds only
            // within one run.
            app.scr_flg[KEY_DIR_21] = 0;
        }
        // result is still 0 here after the opcode branch, and 1 after the message branch.
        return result;
    }
}
