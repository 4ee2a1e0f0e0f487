/*
 * Draws the battle screen's menus and overlays for the current battle phase (app.btl_pha) and
 * registers the touch areas that go with them through sys_key_req. In the burst phase it shows the
 * weapon panels with their rolled burst effects and the weapons already chosen; in the weapon
 * phase it shows the same panels with each weapon's skill and SP cost. Phase 2 draws the rotating
 * command ring, the auto battle button and a small map of battler positions, and steps the menu
 * slide and ring-roll timers kept on app. Other phases draw the retreat prompt or the 2x2 target
 * grid with an optional clock. Nearly all state is read from the GameLib passed in; the only
 * fields written are those timers and app.menu_kaji_mode.
 */
using UnityEngine;
using System.Runtime.CompilerServices;

public partial class gameSystem
{
    /// <summary>
    /// Serves both as a pixel offset for text rows and as the image pattern of the auto battle
    /// button in comBtnTbl, so changing it moves text and swaps that button's image at once.
    /// </summary>
    public const int KEY_SENSOR_INIT = 54;
    // The enemy area of each target window: front right, front left, back right, back left.
    public int[] b_chk_area = { 6, 4, 9, 7 };
    // The size type of each monster model (0 one area).
    public int[] btl_mon_model_size = { 0, 0 };
    // The place of each enemy area (4 to 9) in the position map and its queue mark: column * 2 + row.
    public int[] emy_ico_ptn_idx_tbl = { 0, 2, 4, 1, 3, 5 };
    // The touch keys of the command ring (attack, item, skill, retreat, then the first two again),
    // of the auto battle button, and of the four weapon panels.
    public int[][] b_key_tbl = { new int[] { 28, 29, 30, 31, 28, 29 }, new int[] { 32 }, new int[] { 33, 34, 35, 36 } };
    // The two uses of a weapon panel, the chosen one large below the other: attack, skill, attack.
    public string[] btl_wep_msg = { "攻撃", "スキル", "攻撃" };
    /// <summary>
    /// The non-Japanese counterparts of btl_wep_msg, esc_ask_str, fever_kouka_str and
    /// fever_wep_setumei, read with the same indices whenever japan is false; nothing here gives
    /// them a value, so they must be filled before a battle screen draws in that mode.
    /// </summary>
    public string[] e_btl_wep_msg;
    public string[] e_esc_ask_str;
    public string[] e_fever_kouka_str;
    public string[] e_fever_wep_setumei;
    // The answers of the retreat prompt (the second retreats).
    public string[] esc_ask_str = { "いいえ", "はい" };
    // The burst effect a weapon rolls (fever_kouka_set): more gold, experience, drops, rare drops and
    // super rare drops from the target, HP or SP drained, its strength, defence, magic or speed
    // lowered.
    public string[] fever_kouka_str = {
        "ゴールドアップ", "経験値アップ", "ドロップ率アップ", "レアドロップ率アップ", "激レアドロップ率アップ",
        "ＨＰ吸収", "ＳＰ吸収", "攻撃力ダウン", "防御力ダウン", "魔力ダウン", "素早さダウン" };
    // The two lines under the burst title.
    public string[] fever_wep_setumei = { "敵がひるんだ！", "追い打ちに使う武器を選んでください。" };
    /// <summary>
    /// Runs once per drawn frame and picks its layout from app.btl_pha, reading the acting battler
    /// from app.btl_act_que_tbl[0]. It requests sprites and touch areas rather than handling input,
    /// so any phase that draws nothing also offers no touch targets. In phase 2 it also advances
    /// app.btl_menu_move_time and app.btl_com_roll_time, which makes the ring and button positions
    /// depend on how many frames have been drawn.
    /// </summary>
    private void btl_cock_draw(GameLib app)
    {
        int idx;
        int ptn;
        int itemNo;
        int wepMax;
        int wepCnt;
        int equipMax;
        int winX;
        int winY;
        int moveOfs;
        int alpha;
        int scale;
        int drawPar;
        int rollX;
        int rollY;
        int mapX;
        int mapY;
        int icoScale;
        int chrNo;
        int skillNo;
        // Triples of (pattern, x, y): row 0 holds the six command ring entries in the order of
        // b_key_tbl[0], alternating between a front position at y 388 and a back position at y
        // 276; row 1 holds the single auto battle button.
        int[][] comBtnTbl = new int[][] { new int[] {
            KEY_DIR_24, 818 + screen_ofx, 388 + screen_ofy, 11, 818 + screen_ofx, 276 + screen_ofy, KEY_DIR_26, 818 + screen_ofx, 388 + screen_ofy, KEY_DIR_27, 818 + screen_ofx, 276 + screen_ofy, KEY_DIR_24, 818 + screen_ofx, 388 + screen_ofy, 11,
            818 + screen_ofx, 276 + screen_ofy
         }, new int[] { KEY_SENSOR_INIT, 817 + screen_ofx, 124 + screen_ofy } };
        // Nothing is drawn and no touch area is requested while bit 0x800 of app.cptDrw is set,
        // including the full-screen auto battle area at the end.
        if ((app.cptDrw & 0x800) == 0)
        {
            // With auto battle on, none of the phase menus are drawn; only the full-screen touch
            // area further down is registered.
            if (!app.btl_auto_flg)
            {
                // Panel x positions, one row per count of equipped weapons: row equipMax - 1 has
                // equipMax entries, filled left to right. With two weapons, for example, the
                // panels sit at (KEY_DIR_28 - screen_ofx) + 114 and 0x25c + screen_ofx, i.e. 604 +
                // screen_ofx.
                int[][] wepWinXTbl = new int[][] { new int[] { 0x25c + screen_ofx }, new int[] { (KEY_DIR_28 - screen_ofx) + 114, 0x25c + screen_ofx }, new int[] { KEY_DIR_28 - screen_ofx, (KEY_DIR_28 - screen_ofx) + 228, 0x25c + screen_ofx }, new int[] { KEY_DIR_28 - screen_ofx, (KEY_DIR_28 - screen_ofx) + 228, 490 + screen_ofx, 0x2ce + screen_ofx } };
                // Burst phase: a title strip explains the burst, a counter shows how many
                // follow-up weapons may still be picked, and each weapon panel shows the burst
                // effect rolled for its slot.
                if (app.btl_pha == KEY_DIR_SHARP)
                {
                    this.menu_title_draw(app, 0, 0 - screen_ofy);
                    this.window_draw(app, 0, KEY_SENSOR_INIT - screen_ofy, 0x3c0, 0x88, 1, 3, 100);
                    this.setFont(0, KEY_DIR_10);
                    this.__setColor(app, 0xffffff);
                    this.setShadowColor(app, 0);
                    if (japan)
                    {
                        this.drawString_sub(app, this.menu_sel_str_tbl[KEY_DIR_ANA_ALL4][0], 480, 0x4a - screen_ofy, 9);
                        this.drawString_sub(app, this.fever_wep_setumei[0], 480, 0x69 - screen_ofy, 9);
                        this.drawString_sub(app, this.fever_wep_setumei[1], 480, 0x88 - screen_ofy, 9);
                    }
                    else
                    {
                        this.drawString_sub(app, this.e_menu_sel_str_tbl[KEY_DIR_ANA_ALL4][0], 480, 0x4a - screen_ofy, 9);
                        this.drawString_sub(app, this.e_fever_wep_setumei[0], 480, 0x69 - screen_ofy, 9);
                        this.drawString_sub(app, this.e_fever_wep_setumei[1], 480, 0x88 - screen_ofy, 9);
                    }
                    this.setFont(0, KEY_DIR_18);
                    if (japan)
                    {
                        this.drawString_sub(app, "残り", 490, KEY_DIR_6 - screen_ofy, 8);
                    }
                    else
                    {
                        this.drawString_sub(app, "Left", 490, KEY_DIR_6 - screen_ofy, 8);
                    }
                    this.drawString_sub(app, "/", 606, KEY_DIR_6 - screen_ofy, 8);
                    this.setFont(0, KEY_DIR_SHARP);
                    // The remaining count is bcombo_num_max minus break_atk_set_num; with a
                    // maximum of 3 and one weapon picked, it shows 2.
                    this.draw_kazu_str_sub(app, app.bcombo_num_max - app.break_atk_set_num, 1, 556, 5 - screen_ofy, 1, 8, KEY_DIR_SHARP);
                    // One icon per weapon already picked, spaced KEY_DIR_31 apart from x 639, so a
                    // second pick appears at 639 + KEY_DIR_31.
                    for (idx = 0; idx < app.break_atk_set_num; idx++)
                    {
                        // break_atk_wep_keep holds the picked weapon slots; the weapon type in
                        // column 1 of item_dat_tbl is added to 157 to give the icon pattern.
                        itemNo = 157 + this.item_dat_tbl[this.get_chr_wep_item_no(app, app.scr_hensu[0x10d + app.btl_act_que_tbl[0]], app.break_atk_wep_keep[idx])][1];
                        this.draw_ptn(app, itemNo, 639 + (idx * KEY_DIR_31), KEY_DIR_5 - screen_ofy);
                    }
                    this.draw_ptn(app, 0x14d, 363, 1 - screen_ofy);
                    this.setFont(0, KEY_DIR_10);
                    // The acting battler's character number, read from the script variables at
                    // 0x10d plus its battle slot; the same lookup recurs throughout this method.
                    chrNo = app.scr_hensu[0x10d + app.btl_act_que_tbl[0]];
                    // wepMax is the number of weapon slots scanned, while equipMax counts only the
                    // filled slots of this character and picks the row of wepWinXTbl.
                    wepMax = this.get_wep_soubi_max(app);
                    wepCnt = 0;
                    equipMax = this.btl_chr_wep_soubi_max(app, chrNo);
                    // Slots are scanned in order but panels are packed by wepCnt, so an empty slot
                    // leaves no gap. This relies on equipMax matching the number of slots whose
                    // item is not -1; a mismatch would index past the chosen row of wepWinXTbl.
                    for (idx = 0; idx < wepMax; idx++)
                    {
                        itemNo = this.get_chr_wep_item_no(app, chrNo, idx);
                        winY = 0x16e + screen_ofy;
                        if (itemNo != -1)
                        {
                            winX = wepWinXTbl[equipMax - 1][wepCnt];
                            // The panel whose slot equals app.selGrp gets a pulsing window (style
                            // 0x24001, colour from icade_col_par_get) and an extra header pattern
                            // 0x14c above it.
                            if (idx == app.selGrp)
                            {
                                this.window_draw(app, winX - KEY_DIR_6, winY, 0xf0, 0x84, 0x24001, 9, this.icade_col_par_get());
                                this.draw_ptn(app, 0x14c, winX + KEY_DIR_6, winY - 0x8e);
                            }
                            else
                            {
                                this.window_draw(app, winX - KEY_DIR_6, winY, 0xf0, 0x84, 0x20001, 1, 100);
                            }
                            this.set_font_type2(KEY_DIR_8);
                            this.__setColor(app, 0xffffff);
                            // The weapon icon is KEY_DIR_30 plus the weapon type from
                            // item_dat_tbl, drawn partly outside the top-left corner of the panel.
                            this.draw_ptn(app, KEY_DIR_30 + this.item_dat_tbl[itemNo][1], winX - KEY_DIR_SC_DN, winY - KEY_DIR_20);
                            this.draw_ptn(app, 0x138, winX + KEY_DIR_8, winY + 0x6c);
                            // The gauge width is the slot's aura level times 92 divided by 8, so
                            // level 4 fills 46 pixels and level 8 fills all 92; integer division
                            // drops fractions, e.g. level 3 gives 34.
                            this.fillRectGradationRGB2((winX + KEY_DIR_8) + 3, (winY + 0x6c) + 3, (app.aura_dam_up_num[app.btl_act_que_tbl[0], idx] * 0x5c) / 8, 5, 0xa0ff, 0x4e2798, 0xff0000, 100, 100, 100);
                            this.__setColor(app, 0xffffff);
                            if (japan)
                            {
                                // Weapons of type 1 show a magic value (mnd + mnd2 + weapon
                                // bonus); every other type shows attack (str + atk2 + weapon
                                // bonus). The same split is repeated for the non-Japanese labels.
                                if (this.item_dat_tbl[itemNo][1] == 1)
                                {
                                    this.drawString_sub(app, "ＭＧＣ", winX + 0x8a, winY + 6, 9);
                                    this.drawString_sub(app, string.Empty + ((app.btl_chr_mnd[app.btl_act_que_tbl[0]] + app.btl_chr_mnd2[app.btl_act_que_tbl[0]]) + this.get_equ_wep_atk(app, chrNo, 3, idx)), winX + 0x8a, winY + KEY_DIR_15, 9);
                                }
                                else
                                {
                                    this.drawString_sub(app, "ＡＴＫ", winX + 0x8a, winY + 6, 9);
                                    this.drawString_sub(app, string.Empty + ((app.btl_chr_str[app.btl_act_que_tbl[0]] + app.btl_chr_atk2[app.btl_act_que_tbl[0]]) + this.get_equ_wep_atk(app, chrNo, 3, idx)), winX + 0x8a, winY + KEY_DIR_15, 9);
                                }
                            }
                            else if (this.item_dat_tbl[itemNo][1] == 1)
                            {
                                this.drawString_sub(app, "MGC", winX + 0x8a, winY + 6, 9);
                                this.drawString_sub(app, string.Empty + ((app.btl_chr_mnd[app.btl_act_que_tbl[0]] + app.btl_chr_mnd2[app.btl_act_que_tbl[0]]) + this.get_equ_wep_atk(app, chrNo, 3, idx)), winX + 0x8a, winY + KEY_DIR_15, 9);
                            }
                            else
                            {
                                this.drawString_sub(app, "ATK", winX + 0x8a, winY + 6, 9);
                                this.drawString_sub(app, string.Empty + ((app.btl_chr_str[app.btl_act_que_tbl[0]] + app.btl_chr_atk2[app.btl_act_que_tbl[0]]) + this.get_equ_wep_atk(app, chrNo, 3, idx)), winX + 0x8a, winY + KEY_DIR_15, 9);
                            }
                            if (japan)
                            {
                                // The damage bonus shown is 100 plus aura_dam_up_tbl at the slot's
                                // aura level, so a table value of 20 reads as 120 %.
                                this.draw_kazu_str_sub(app, 100 + this.aura_dam_up_tbl[app.aura_dam_up_num[app.btl_act_que_tbl[0], idx]], 1, (winX + 0xa9) - KEY_DIR_6, winY + 0x66, 1, 8, KEY_DIR_3);
                                this.drawString_sub(app, "％", winX + 0xa9, winY + 0x66, 8);
                            }
                            else
                            {
                                this.draw_kazu_str_sub(app, 100 + this.aura_dam_up_tbl[app.aura_dam_up_num[app.btl_act_que_tbl[0], idx]], 1, (winX + 0xa9) - KEY_DIR_6, winY + 0x66, 1, 8, 10);
                                this.drawString_sub(app, "%", winX + 0xa9, winY + 0x66, 8);
                            }
                            if (japan)
                            {
                                // rnd_fever_kouka_tbl is indexed by weapon slot, so each slot
                                // carries its own rolled burst effect, looked up in
                                // fever_kouka_str.
                                this.drawString_sub(app, this.fever_kouka_str[app.rnd_fever_kouka_tbl[idx]], winX + 100, winY + KEY_SENSOR_INIT, 9);
                            }
                            else
                            {
                                this.drawString_sub(app, this.e_fever_kouka_str[app.rnd_fever_kouka_tbl[idx]], winX + 100, winY + KEY_SENSOR_INIT, 9);
                            }
                            // Only the selected panel gets the yellow attack label in its header.
                            if (idx == app.selGrp)
                            {
                                this.set_font_type2(KEY_DIR_22);
                                this.__setColor(app, 0xffff00);
                                if (japan)
                                {
                                    this.drawString_sub(app, "攻　撃", (winX + KEY_DIR_6) + 80, (winY - 0x8e) + KEY_DIR_28, 5);
                                }
                                else
                                {
                                    this.drawString_sub(app, "Attack", (winX + KEY_DIR_6) + 80, (winY - 0x8e) + KEY_DIR_28, 5);
                                }
                            }
                            this.draw_ptn(app, 0x139, winX + 2, winY + 0x5f);
                            // The touch key is chosen by slot idx, not by panel position, and its
                            // 200 by 336 area starts 0xcc above the panel, covering the header as
                            // well.
                            this.sys_key_req(this.b_key_tbl[2][idx], winX, winY - 0xcc, 200, 0x150, 1, 2);
                            // Counted only for filled slots, so the next filled slot takes the
                            // next x in the row.
                            wepCnt++;
                        }
                        else if ((equipMax == 0) && (idx == 0))
                        {
                            // With no weapon equipped, slot 0 still gets a single panel at the
                            // one-weapon position so the character can attack empty-handed.
                            winX = wepWinXTbl[0][0];
                            if (idx == app.selGrp)
                            {
                                this.window_draw(app, winX - KEY_DIR_6, winY, 0xf0, 0x84, 0x24001, 9, this.icade_col_par_get());
                                this.draw_ptn(app, 0x14c, winX + KEY_DIR_6, winY - 0x8e);
                            }
                            else
                            {
                                this.window_draw(app, winX - KEY_DIR_6, winY, 0xf0, 0x84, 0x20001, 1, 100);
                            }
                            this.set_font_type2(KEY_DIR_8);
                            this.__setColor(app, 0xffffff);
                            if (japan)
                            {
                                this.drawString_sub(app, "ＡＴＫ", winX + 0x8a, winY + 6, 9);
                                // The empty-handed panel shows strength plus atk2 only, since
                                // there is no weapon to add a bonus, and has no gauge or
                                // percentage.
                                this.drawString_sub(app, string.Empty + (app.btl_chr_str[app.btl_act_que_tbl[0]] + app.btl_chr_atk2[app.btl_act_que_tbl[0]]), winX + 0x8a, winY + KEY_DIR_15, 9);
                                this.drawString_sub(app, this.fever_kouka_str[app.rnd_fever_kouka_tbl[idx]], winX + 100, winY + KEY_SENSOR_INIT, 9);
                                this.drawString_sub(app, "素　手", winX + 100, winY + KEY_DIR_ASTER, 9);
                            }
                            else
                            {
                                this.drawString_sub(app, "ATK", winX + 0x8a, winY + 6, 9);
                                this.drawString_sub(app, string.Empty + (app.btl_chr_str[app.btl_act_que_tbl[0]] + app.btl_chr_atk2[app.btl_act_que_tbl[0]]), winX + 0x8a, winY + KEY_DIR_15, 9);
                                this.drawString_sub(app, this.e_fever_kouka_str[app.rnd_fever_kouka_tbl[idx]], winX + 100, winY + KEY_SENSOR_INIT, 9);
                                this.drawString_sub(app, "Empty handed", winX + 100, winY + KEY_DIR_ASTER, 9);
                            }
                            if (idx == app.selGrp)
                            {
                                this.__setColor(app, 0xffff00);
                                if (japan)
                                {
                                    this.set_font_type2(KEY_DIR_22);
                                    // The English label uses the smaller font KEY_DIR_20 and sits
                                    // one pixel lower than the Japanese one.
                                    this.drawString_sub(app, this.btl_wep_msg[0], (winX + KEY_DIR_6) + 80, (winY - 0x8e) + KEY_DIR_28, 5);
                                }
                                else
                                {
                                    this.set_font_type2(KEY_DIR_20);
                                    this.drawString_sub(app, this.e_btl_wep_msg[0], (winX + KEY_DIR_6) + 80, ((winY - 0x8e) + KEY_DIR_28) + 1, 5);
                                }
                            }
                            this.sys_key_req(this.b_key_tbl[2][idx], winX, winY - 0xcc, 200, 0x150, 1, 2);
                        }
                    }
                    // Restores the default font size so later drawing is not affected by the panel
                    // fonts.
                    this.setFont(0, KEY_DIR_10);
                }
                else if (app.btl_pha == KEY_DIR_20)
                {
                    // Weapon phase: the same panel layout and stat rows as the burst phase, but
                    // each filled slot shows its weapon skill and SP cost instead of a burst
                    // effect.
                    chrNo = app.scr_hensu[0x10d + app.btl_act_que_tbl[0]];
                    wepMax = this.get_wep_soubi_max(app);
                    wepCnt = 0;
                    equipMax = this.btl_chr_wep_soubi_max(app, chrNo);
                    for (idx = 0; idx < wepMax; idx++)
                    {
                        itemNo = this.get_chr_wep_item_no(app, chrNo, idx);
                        winY = 0x16e + screen_ofy;
                        if (itemNo != -1)
                        {
                            winX = wepWinXTbl[equipMax - 1][wepCnt];
                            if (idx == app.selGrp)
                            {
                                this.window_draw(app, winX - KEY_DIR_6, winY, 0xf0, 0x84, 0x24001, 9, this.icade_col_par_get());
                                this.draw_ptn(app, 0x14c, winX + KEY_DIR_6, winY - 0x8e);
                            }
                            else
                            {
                                this.window_draw(app, winX - KEY_DIR_6, winY, 0xf0, 0x84, 0x20001, 1, 100);
                            }
                            this.set_font_type2(KEY_DIR_8);
                            this.__setColor(app, 0xffffff);
                            this.draw_ptn(app, KEY_DIR_30 + this.item_dat_tbl[itemNo][1], winX - KEY_DIR_SC_DN, winY - KEY_DIR_20);
                            this.draw_ptn(app, 0x138, winX + KEY_DIR_8, winY + 0x6c);
                            this.fillRectGradationRGB2((winX + KEY_DIR_8) + 3, (winY + 0x6c) + 3, (app.aura_dam_up_num[app.btl_act_que_tbl[0], idx] * 0x5c) / 8, 5, 0xa0ff, 0x4e2798, 0xff0000, 100, 100, 100);
                            this.__setColor(app, 0xffffff);
                            if (japan)
                            {
                                if (this.item_dat_tbl[itemNo][1] == 1)
                                {
                                    this.drawString_sub(app, "ＭＧＣ", winX + 0x8a, winY + 6, 9);
                                    this.drawString_sub(app, string.Empty + ((app.btl_chr_mnd[app.btl_act_que_tbl[0]] + app.btl_chr_mnd2[app.btl_act_que_tbl[0]]) + this.get_equ_wep_atk(app, chrNo, 3, idx)), winX + 0x8a, winY + KEY_DIR_15, 9);
                                }
                                else
                                {
                                    this.drawString_sub(app, "ＡＴＫ", winX + 0x8a, winY + 6, 9);
                                    this.drawString_sub(app, string.Empty + ((app.btl_chr_str[app.btl_act_que_tbl[0]] + app.btl_chr_atk2[app.btl_act_que_tbl[0]]) + this.get_equ_wep_atk(app, chrNo, 3, idx)), winX + 0x8a, winY + KEY_DIR_15, 9);
                                }
                            }
                            else if (this.item_dat_tbl[itemNo][1] == 1)
                            {
                                this.drawString_sub(app, "MGC", winX + 0x8a, winY + 6, 9);
                                this.drawString_sub(app, string.Empty + ((app.btl_chr_mnd[app.btl_act_que_tbl[0]] + app.btl_chr_mnd2[app.btl_act_que_tbl[0]]) + this.get_equ_wep_atk(app, chrNo, 3, idx)), winX + 0x8a, winY + KEY_DIR_15, 9);
                            }
                            else
                            {
                                this.drawString_sub(app, "ATK", winX + 0x8a, winY + 6, 9);
                                this.drawString_sub(app, string.Empty + ((app.btl_chr_str[app.btl_act_que_tbl[0]] + app.btl_chr_atk2[app.btl_act_que_tbl[0]]) + this.get_equ_wep_atk(app, chrNo, 3, idx)), winX + 0x8a, winY + KEY_DIR_15, 9);
                            }
                            // The skill number is parameter KEY_DIR_3 of the weapon's parameter
                            // set, which indexes both the skill name tables and skill_data_tbl.
                            skillNo = this.get_wep_param(app, this.get_chr_wep_param_no(app, chrNo, idx), KEY_DIR_3);
                            if (japan)
                            {
                                this.drawString_sub(app, gameSystem.skill_name_tbl[skillNo], winX + KEY_DIR_SC_UP, winY + KEY_SENSOR_INIT, 8);
                                this.drawString_sub(app, "消費ＳＰ", winX + KEY_DIR_MAX, winY + 0x4e, 8);
                                // Column 0 of skill_data_tbl is the SP cost shown next to the
                                // label.
                                this.draw_kazu_str_sub(app, this.skill_data_tbl[skillNo][0], 1, winX + 0xac, winY + 0x4e, 1, 8, KEY_DIR_3);
                            }
                            else
                            {
                                this.drawString_sub(app, gameSystem.e_skill_name_tbl[skillNo], winX + KEY_DIR_SC_UP, winY + KEY_SENSOR_INIT, 8);
                                this.drawString_sub(app, "SP used", winX + KEY_DIR_MAX, winY + 0x4e, 8);
                                this.draw_kazu_str_sub(app, this.skill_data_tbl[skillNo][0], 1, winX + 0xac, winY + 0x4e, 1, 8, KEY_DIR_3);
                            }
                            if (japan)
                            {
                                this.draw_kazu_str_sub(app, 100 + this.aura_dam_up_tbl[app.aura_dam_up_num[app.btl_act_que_tbl[0], idx]], 1, (winX + 0xa9) - KEY_DIR_6, winY + 0x66, 1, 8, KEY_DIR_3);
                                this.drawString_sub(app, "％", winX + 0xa9, winY + 0x66, 8);
                            }
                            else
                            {
                                this.draw_kazu_str_sub(app, 100 + this.aura_dam_up_tbl[app.aura_dam_up_num[app.btl_act_que_tbl[0], idx]], 1, (winX + 0xa9) - KEY_DIR_6, winY + 0x66, 1, 8, 10);
                                this.drawString_sub(app, "%", winX + 0xa9, winY + 0x66, 8);
                            }
                            if (idx == app.selGrp)
                            {
                                int lineMax = 2;
                                int[] jpFontTbl = new int[] { KEY_DIR_26, 0xffff00, KEY_DIR_10, 0xffffff };
                                int[] enFontTbl = new int[] { KEY_DIR_24, 0xffff00, KEY_DIR_9, 0xffffff };
                                int line = 0;
                                while (line < lineMax)
                                {
                                    if (japan)
                                    {
                                        this.set_font_type2(jpFontTbl[line * 2]);
                                        this.__setColor(app, jpFontTbl[(line * 2) + 1]);
                                    }
                                    else
                                    {
                                        this.set_font_type2(enFontTbl[line * 2]);
                                        this.__setColor(app, enFontTbl[(line * 2) + 1]);
                                    }
                                    if ((line + app.selUse) == 1)
                                    {
                                        // Looked up again for app.selGrp, which here equals idx,
                                        // so it yields the same skill as the panel.
                                        skillNo = this.get_wep_param(app, this.get_chr_wep_param_no(app, chrNo, app.selGrp), KEY_DIR_3);
                                        if (this.skill_use_chk(app, chrNo, skillNo, app.btl_chr_sp_write[app.btl_act_que_tbl[0]], 1) != 0)
                                        {
                                            this.__setColor(app, 0x949494);
                                        }
                                        else if ((app.btl_chr_flg2[app.btl_act_que_tbl[0]] & 0x2000000) != 0)
                                        {
                                            this.__setColor(app, 0x949494);
                                        }
                                    }
                                    if (japan)
                                    {
                                        // Reading btl_wep_msg at line + selUse gives attack and
                                        // skill for selUse 0, and skill and attack (entry 2) for
                                        // selUse 1.
                                        this.drawString_sub(app, this.btl_wep_msg[line + app.selUse], (winX + KEY_DIR_6) + 80, ((winY - 0x8e) + KEY_DIR_28) - (line * KEY_DIR_16), 5);
                                    }
                                    else
                                    {
                                        this.drawString_sub(app, this.e_btl_wep_msg[line + app.selUse], (winX + KEY_DIR_6) + 80, (((winY - 0x8e) + KEY_DIR_28) + 1) - (line * KEY_DIR_16), 5);
                                    }
                                    line++;
                                }
                            }
                            this.draw_ptn(app, 0x139, winX + 2, winY + 0x5f);
                            this.sys_key_req(this.b_key_tbl[2][idx], winX, winY - 0xcc, 200, 0x150, 1, 2);
                            wepCnt++;
                        }
                        else if ((equipMax == 0) && (idx == 0))
                        {
                            winX = wepWinXTbl[0][0];
                            if (idx == app.selGrp)
                            {
                                this.window_draw(app, winX - KEY_DIR_6, winY, 0xf0, 0x84, 0x24001, 9, this.icade_col_par_get());
                                this.draw_ptn(app, 0x14c, winX + KEY_DIR_6, winY - 0x8e);
                            }
                            else
                            {
                                this.window_draw(app, winX - KEY_DIR_6, winY, 0xf0, 0x84, 0x20001, 1, 100);
                            }
                            // The empty-handed panel here gets pattern 0x14f as its icon and shows
                            // only the attack label, with no skill line.
                            this.draw_ptn(app, 0x14f, winX - KEY_DIR_SC_DN, winY - KEY_DIR_20);
                            this.set_font_type2(KEY_DIR_8);
                            this.__setColor(app, 0xffffff);
                            if (japan)
                            {
                                this.drawString_sub(app, "ＡＴＫ", winX + 0x8a, winY + 6, 9);
                                this.drawString_sub(app, string.Empty + (app.btl_chr_str[app.btl_act_que_tbl[0]] + app.btl_chr_atk2[app.btl_act_que_tbl[0]]), winX + 0x8a, winY + KEY_DIR_15, 9);
                                this.drawString_sub(app, "素　手", winX + 100, winY + KEY_SENSOR_INIT, 9);
                            }
                            else
                            {
                                this.drawString_sub(app, "ATK", winX + 0x8a, winY + 6, 9);
                                this.drawString_sub(app, string.Empty + (app.btl_chr_str[app.btl_act_que_tbl[0]] + app.btl_chr_atk2[app.btl_act_que_tbl[0]]), winX + 0x8a, winY + KEY_DIR_15, 9);
                                this.drawString_sub(app, "Empty handed", winX + 100, winY + KEY_SENSOR_INIT, 9);
                            }
                            if (idx == app.selGrp)
                            {
                                this.__setColor(app, 0xffff00);
                                if (japan)
                                {
                                    this.set_font_type2(KEY_DIR_26);
                                    this.drawString_sub(app, this.btl_wep_msg[0], (winX + KEY_DIR_6) + 80, (winY - 0x8e) + KEY_DIR_28, 5);
                                }
                                else
                                {
                                    this.set_font_type2(KEY_DIR_24);
                                    this.drawString_sub(app, this.e_btl_wep_msg[0], (winX + KEY_DIR_6) + 80, ((winY + 1) - 0x8e) + KEY_DIR_28, 5);
                                }
                            }
                            this.sys_key_req(this.b_key_tbl[2][idx], winX, winY - 0xcc, 200, 0x150, 1, 2);
                        }
                    }
                    this.setFont(0, KEY_DIR_10);
                }
                else if (((app.btl_pha == 2) && !app.bcombo_ply_flg) && !app.btl_start_mov)
                {
                    // The command ring is drawn only when the acting battler has flg2 bits 0x900
                    // clear and stat bit 0x8000 clear; otherwise the slide timer is reset further
                    // down.
                    if (((app.btl_chr_flg2[app.btl_act_que_tbl[0]] & 0x900) == 0) && ((app.btl_chr_stat[app.btl_act_que_tbl[0]] & 0x8000) == 0))
                    {
                        // The ring and map are drawn only for a player battler (slot below
                        // btl_ply_max) without flag bit 4; the timer update below still runs for
                        // the other battlers that passed the check above.
                        if ((app.btl_act_que_tbl[0] < app.btl_ply_max) && ((app.btl_chr_flg[app.btl_act_que_tbl[0]] & 4) == 0))
                        {
                            // Draws the four ring entries from roll_idx * 2 + 3 down to roll_idx *
                            // 2, so the two back entries are requested before the two front ones.
                            // btl_com_roll_idx must be 0 or 1 to stay within the six entries; with
                            // 1 the entries drawn are 5, 4, 3, 2.
                            for (idx = (4 + (app.btl_com_roll_idx * 2)) - 1; idx >= (app.btl_com_roll_idx * 2); idx--)
                            {
                                alpha = 100;
                                // The whole ring slides right by KEY_DIR_1 per step of
                                // btl_menu_move_time, which stays between 0 and 3.
                                moveOfs = app.btl_menu_move_time * KEY_DIR_1;
                                // Entry 3, the retreat command, is drawn with alpha
                                // KEY_DIR_ANA_ALL instead of 100 while app.btl_esc_flg is false.
                                if (!app.btl_esc_flg && (comBtnTbl[0][idx * 3] == KEY_DIR_27))
                                {
                                    alpha = KEY_DIR_ANA_ALL;
                                }
                                // While the ring is rolling, entries are shifted and shrunk by the
                                // remaining roll time: with btl_com_roll_time 2 a front entry
                                // draws at scale 90, 2 * KEY_DIR_SC_UP to the right and 20 up.
                                rollX = app.btl_com_roll_time * KEY_DIR_SC_UP;
                                rollY = app.btl_com_roll_time * -10;
                                scale = drawPar = 100 - (app.btl_com_roll_time * 5);
                                // The two back entries start from scale 80, 60 right and 40 up;
                                // with roll time 2 they draw at scale 70 and 60 up.
                                if (idx >= ((app.btl_com_roll_idx * 2) + 2))
                                {
                                    scale = drawPar = 80 - (app.btl_com_roll_time * 5);
                                    rollX = 60 + (app.btl_com_roll_time * KEY_DIR_SC_UP);
                                    rollY = -40 + (app.btl_com_roll_time * -10);
                                }
                                // The highlighted entry is drawn without roll offset and with the
                                // pulsing colour, but only when the ring has stopped and the
                                // selection is not the auto button (selBtlBk 2). Pattern 10 is
                                // drawn KEY_DIR_5 up and left behind each button.
                                if ((((app.selBtlBk + (app.btl_com_roll_idx * 2)) == idx) && (app.selBtlBk != 2)) && (app.btl_com_roll_time == 0))
                                {
                                    ptn = 10;
                                    this.SprReqSub(shared_data.all_img[app.all_idx[ptn]], (comBtnTbl[0][(idx * 3) + 1] + moveOfs) - KEY_DIR_5, comBtnTbl[0][(idx * 3) + 2] - KEY_DIR_5, app.all_ptn[ptn * 4], app.all_ptn[(ptn * 4) + 1], app.all_ptn[(ptn * 4) + 2], app.all_ptn[(ptn * 4) + 3], 0, 0, scale, scale, 0, -1, 0, drawPar, (this.icade_col_par_get() * alpha) / 100);
                                    ptn = comBtnTbl[0][idx * 3];
                                    this.SprReqSub(shared_data.all_img[app.all_idx[ptn]], comBtnTbl[0][(idx * 3) + 1] + moveOfs, comBtnTbl[0][(idx * 3) + 2], app.all_ptn[ptn * 4], app.all_ptn[(ptn * 4) + 1], app.all_ptn[(ptn * 4) + 2], app.all_ptn[(ptn * 4) + 3], 0, 0, scale, scale, 0, -1, 0, drawPar, (this.icade_col_par_get() * alpha) / 100);
                                }
                                else
                                {
                                    ptn = 10;
                                    this.SprReqSub(shared_data.all_img[app.all_idx[ptn]], ((comBtnTbl[0][(idx * 3) + 1] + moveOfs) + rollX) - KEY_DIR_5, (comBtnTbl[0][(idx * 3) + 2] + rollY) - KEY_DIR_5, app.all_ptn[ptn * 4], app.all_ptn[(ptn * 4) + 1], app.all_ptn[(ptn * 4) + 2], app.all_ptn[(ptn * 4) + 3], 0, 0, scale, scale, 0, -1, 0, drawPar, alpha);
                                    ptn = comBtnTbl[0][idx * 3];
                                    this.SprReqSub(shared_data.all_img[app.all_idx[ptn]], (comBtnTbl[0][(idx * 3) + 1] + moveOfs) + rollX, comBtnTbl[0][(idx * 3) + 2] + rollY, app.all_ptn[ptn * 4], app.all_ptn[(ptn * 4) + 1], app.all_ptn[(ptn * 4) + 2], app.all_ptn[(ptn * 4) + 3], 0, 0, scale, scale, 0, -1, 0, drawPar, alpha);
                                }
                                // A ring entry is touchable only at full size and with no
                                // transition running; back entries start at 80 and only shrink, so
                                // only the two front entries ever get touch areas.
                                if ((app.trans_action_time == 0) && (drawPar == 100))
                                {
                                    this.sys_key_req(this.b_key_tbl[0][idx], comBtnTbl[0][(idx * 3) + 1] + moveOfs, comBtnTbl[0][(idx * 3) + 2], this.get_ptn_width(app, ptn), this.get_ptn_height(app, ptn), 1, 2);
                                }
                            }
                            // The auto button slides left, the opposite way from the ring, by
                            // KEY_DIR_16 per slide step.
                            moveOfs = app.btl_menu_move_time * KEY_DIR_16;
                            idx = 0;
                            alpha = 100;
                            // selBtlBk 2 marks the auto button as the current choice, drawn with
                            // the pulsing colour once the ring has stopped rolling.
                            if ((app.selBtlBk == 2) && (app.btl_com_roll_time == 0))
                            {
                                ptn = comBtnTbl[1][idx * 3];
                                this.SprReqSub(shared_data.all_img[app.all_idx[ptn]], comBtnTbl[1][(idx * 3) + 1] - moveOfs, comBtnTbl[1][(idx * 3) + 2], app.all_ptn[ptn * 4], app.all_ptn[(ptn * 4) + 1], app.all_ptn[(ptn * 4) + 2], app.all_ptn[(ptn * 4) + 3], 0, 0, 100, 100, 0, -1, 0, 100, this.icade_col_par_get());
                            }
                            else
                            {
                                ptn = comBtnTbl[1][idx * 3];
                                this.SprReqSub(shared_data.all_img[app.all_idx[ptn]], comBtnTbl[1][(idx * 3) + 1] - moveOfs, comBtnTbl[1][(idx * 3) + 2], app.all_ptn[ptn * 4], app.all_ptn[(ptn * 4) + 1], app.all_ptn[(ptn * 4) + 2], app.all_ptn[(ptn * 4) + 3], 0, 0, 100, 100, 0, -1, 0, 100, alpha);
                            }
                            if (app.trans_action_time == 0)
                            {
                                this.sys_key_req(this.b_key_tbl[1][idx], comBtnTbl[1][(idx * 3) + 1] - moveOfs, comBtnTbl[1][(idx * 3) + 2], this.get_ptn_width(app, ptn), this.get_ptn_height(app, ptn), 1, 2);
                            }
                            if ((app.btl_com_roll_time == 0) && (app.trans_action_time == 0))
                            {
                                // This extra touch area is registered only after the ring has
                                // finished rolling and while no transition runs.
                                this.sys_key_req(KEY_DIR_5, (((818 + screen_ofx) + moveOfs) - KEY_DIR_5) + 128, (((164 + screen_ofy) - KEY_DIR_5) - KEY_DIR_28) + 112, KEY_DIR_24, 204, 1, 2);
                            }
                            // The name window shows the acting character's name, from the same
                            // script-variable lookup used for chrNo elsewhere.
                            this.window_draw(app, 0x10d + screen_ofx, 503 + screen_ofy, 245, KEY_DIR_ALL, 1, 1, 100);
                            this.__setColor(app, 0xffffff);
                            this.drawString_sub(app, this.get_chr_name(app, app.scr_hensu[0x10d + app.btl_act_que_tbl[0]]), 391 + screen_ofx, 516 + screen_ofy, 9);
                            // A negative offset of 109 pixels per slide step; pattern 10 adds it
                            // while the KEY_DIR_ANA_ALL4 button subtracts it, so the two move in
                            // opposite directions.
                            moveOfs = (app.btl_menu_move_time * 109) * -1;
                            ptn = 10;
                            this.SprReqSub(shared_data.all_img[app.all_idx[ptn]], ((KEY_DIR_ANA_ALL - screen_ofx) + moveOfs) - KEY_DIR_5, (388 + screen_ofy) - KEY_DIR_5, app.all_ptn[ptn * 4], app.all_ptn[(ptn * 4) + 1], app.all_ptn[(ptn * 4) + 2], app.all_ptn[(ptn * 4) + 3], 0, 0, 100, 100, 0, -1, 0, 100, alpha);
                            ptn = KEY_DIR_ANA_ALL4;
                            this.SprReqSub(shared_data.all_img[app.all_idx[ptn]], (KEY_DIR_ANA_ALL - screen_ofx) - moveOfs, 388 + screen_ofy, app.all_ptn[ptn * 4], app.all_ptn[(ptn * 4) + 1], app.all_ptn[(ptn * 4) + 2], app.all_ptn[(ptn * 4) + 3], 0, 0, 100, 100, 0, -1, 0, 100, alpha);
                            if (app.trans_action_time == 0)
                            {
                                this.sys_key_req(KEY_DIR_13, (KEY_DIR_ANA_ALL - screen_ofx) - moveOfs, 388 + screen_ofy, this.get_ptn_width(app, ptn), this.get_ptn_height(app, ptn), 1, 2);
                                this.icase_joy_act_req(108, 1);
                            }
                            // The position map sits near the top-left by default; when
                            // sys_save[70] is nonzero it moves to (585 - screen_ofx, 367 -
                            // screen_ofy), i.e. 950 - 190 - 175 and 640 - 10 - 118 - 145.
                            mapX = 10 - screen_ofx;
                            mapY = KEY_DIR_16 - screen_ofy;
                            if (app.sys_save[70] != 0)
                            {
                                mapX = ((950 - screen_ofx) - 190) - 175;
                                mapY = (((640 - screen_ofy) - 10) - 118) - 145;
                            }
                            // Pattern 321 is the map background; the player and enemy icons below
                            // are placed relative to mapX and mapY.
                            this.draw_ptn(app, 321, mapX, mapY);
                            // Player icons form a column, each KEY_DIR_6 lower than the previous;
                            // a battler whose btl_chr_pos is nonzero is shifted KEY_DIR_6 right.
                            for (idx = 0; idx < app.btl_ply_max; idx++)
                            {
                                int posOfs = 0;
                                if (app.btl_chr_pos[idx] != 0)
                                {
                                    posOfs = KEY_DIR_6;
                                }
                                // Pattern 255 marks a player at zero or negative HP, 80 the acting
                                // player, 79 any other.
                                if (app.btl_chr_hp[idx] <= 0)
                                {
                                    this.draw_ptn(app, 255, (mapX + 155) + posOfs, (mapY + KEY_DIR_6) + (idx * KEY_DIR_6));
                                }
                                else if (app.btl_act_que_tbl[0] == idx)
                                {
                                    this.draw_ptn(app, 80, (mapX + 155) + posOfs, (mapY + KEY_DIR_6) + (idx * KEY_DIR_6));
                                }
                                else
                                {
                                    this.draw_ptn(app, 79, (mapX + 155) + posOfs, (mapY + KEY_DIR_6) + (idx * KEY_DIR_6));
                                }
                            }
                            // Enemies occupy the battle slots from btl_ply_max up to btl_chr_max
                            // in the same arrays as the players; only those with HP above zero are
                            // shown.
                            for (idx = app.btl_ply_max; idx < app.btl_chr_max; idx++)
                            {
                                if (app.btl_chr_hp[idx] > 0)
                                {
                                    // Enemies with flg2 bit 0x1000000 set get their map icon
                                    // scaled to KEY_DIR_ANA_ALL percent instead of 100.
                                    icoScale = 100;
                                    if ((app.btl_chr_flg2[idx] & 0x1000000) != 0)
                                    {
                                        icoScale = KEY_DIR_ANA_ALL;
                                    }
                                    // The enemy's area (4 to 9) picks a slot; column is slot / 2
                                    // and row is slot % 2, and each step moves the icon KEY_DIR_26
                                    // left or down. Area 6, for example, gives slot 4: column 2,
                                    // row 0.
                                    int slot = emy_ico_ptn_idx_tbl[app.btl_chr_area[idx] - 4];
                                    // With flg2 bit 0x10000000 set, the icon is drawn at one fixed
                                    // spot and the area is ignored for placement.
                                    if ((app.btl_chr_flg2[idx] & 0x10000000) != 0)
                                    {
                                        // Pattern 83 at full size is used when flg2 bit 0x400000
                                        // is set and the model size is not 2; otherwise model size
                                        // 0 gives pattern 81, 1 gives 82, 4 gives 254, and any
                                        // other size gives 83.
                                        if (((app.btl_chr_flg2[idx] & 0x400000) != 0) && (btl_mon_model_size[app.btl_chr_img_no[idx]] != 2))
                                        {
                                            this.draw_ptn(app, 83, (mapX + KEY_DIR_30) - KEY_DIR_6, (mapY + KEY_DIR_8) + KEY_DIR_6);
                                        }
                                        else if (btl_mon_model_size[app.btl_chr_img_no[idx]] == 0)
                                        {
                                            this.draw_ptn_sub(app, 81, (mapX + KEY_DIR_MAX) - KEY_DIR_6, (mapY + KEY_DIR_20) + KEY_DIR_6, icoScale, icoScale, 0);
                                        }
                                        else if (btl_mon_model_size[app.btl_chr_img_no[idx]] == 1)
                                        {
                                            this.draw_ptn_sub(app, 82, (mapX + KEY_DIR_MAX) - KEY_DIR_6, (mapY + KEY_DIR_15) + KEY_DIR_6, icoScale, icoScale, 0);
                                        }
                                        else if (btl_mon_model_size[app.btl_chr_img_no[idx]] == 4)
                                        {
                                            this.draw_ptn_sub(app, 254, (mapX + KEY_DIR_ANA_ALL2) - KEY_DIR_6, (mapY + KEY_DIR_15) + KEY_DIR_6, icoScale, icoScale, 0);
                                        }
                                        else if ((app.btl_chr_flg2[idx] & 0x1000000) != 0)
                                        {
                                            this.draw_ptn_sub(app, 83, (mapX + KEY_DIR_30) - KEY_DIR_6, (mapY + KEY_DIR_8) + KEY_DIR_6, icoScale, icoScale, 0);
                                        }
                                        else
                                        {
                                            this.draw_ptn(app, 83, (mapX + KEY_DIR_30) - KEY_DIR_6, (mapY + KEY_DIR_8) + KEY_DIR_6);
                                        }
                                        // After the body icon, the queue mark for the enemy's slot
                                        // is drawn 10 right of and KEY_DIR_15 above the body
                                        // position.
                                        this.draw_ptn(app, emy_ico_ptn_tbl[emy_ico_ptn_idx_tbl[app.btl_chr_area[idx] - 4]], ((mapX + KEY_DIR_MAX) - KEY_DIR_6) + 10, ((mapY + KEY_DIR_20) + KEY_DIR_6) - KEY_DIR_15);
                                    }
                                    else
                                    {
                                        // The same choice of pattern as above, but each icon is
                                        // offset by the slot's column and row.
                                        if (((app.btl_chr_flg2[idx] & 0x400000) != 0) && (btl_mon_model_size[app.btl_chr_img_no[idx]] != 2))
                                        {
                                            this.draw_ptn(app, 83, (mapX + KEY_DIR_30) - ((slot / 2) * KEY_DIR_26), (mapY + KEY_DIR_8) + ((slot % 2) * KEY_DIR_26));
                                        }
                                        else if (btl_mon_model_size[app.btl_chr_img_no[idx]] == 0)
                                        {
                                            this.draw_ptn_sub(app, 81, (mapX + KEY_DIR_MAX) - ((slot / 2) * KEY_DIR_26), (mapY + KEY_DIR_20) + ((slot % 2) * KEY_DIR_26), icoScale, icoScale, 0);
                                        }
                                        else if (btl_mon_model_size[app.btl_chr_img_no[idx]] == 1)
                                        {
                                            this.draw_ptn_sub(app, 82, (mapX + KEY_DIR_ANA_ALL2) - ((slot / 2) * KEY_DIR_26), (mapY + KEY_DIR_15) + ((slot % 2) * KEY_DIR_26), icoScale, icoScale, 0);
                                        }
                                        else if (btl_mon_model_size[app.btl_chr_img_no[idx]] == 4)
                                        {
                                            this.draw_ptn_sub(app, 254, (mapX + KEY_DIR_30) - ((slot / 2) * KEY_DIR_26), (mapY + KEY_DIR_15) + ((slot % 2) * KEY_DIR_26), icoScale, icoScale, 0);
                                        }
                                        else if ((app.btl_chr_flg2[idx] & 0x1000000) != 0)
                                        {
                                            this.draw_ptn_sub(app, 83, (mapX + KEY_DIR_30) - ((slot / 2) * KEY_DIR_26), (mapY + KEY_DIR_8) + ((slot % 2) * KEY_DIR_26), icoScale, icoScale, 0);
                                        }
                                        else
                                        {
                                            this.draw_ptn(app, 83, (mapX + KEY_DIR_30) - ((slot / 2) * KEY_DIR_26), (mapY + KEY_DIR_8) + ((slot % 2) * KEY_DIR_26));
                                        }
                                        this.draw_ptn(app, emy_ico_ptn_tbl[emy_ico_ptn_idx_tbl[app.btl_chr_area[idx] - 4]], ((mapX + KEY_DIR_MAX) - ((slot / 2) * KEY_DIR_26)) + 10, ((mapY + KEY_DIR_20) + ((slot % 2) * KEY_DIR_26)) - KEY_DIR_15);
                                    }
                                }
                            }
                            this.set_font_type2(KEY_DIR_10);
                            this.__setColor(app, 0xffffff);
                            if (japan)
                            {
                                this.drawString_sub(app, "配置確認", mapX + 96, mapY + 96, 9);
                            }
                            else
                            {
                                this.drawString_sub(app, "Check positions", mapX + 96, mapY + 96, 9);
                            }
                            this.setFont(0, KEY_DIR_10);
                            // The whole map is also one touch area of 192 by 108 pixels.
                            this.sys_key_req(KEY_DIR_6, mapX, mapY, 192, 108, 1, 2);
                            this.icase_joy_act_req(106, 1);
                        }
                        // When btl_menu_move_set_flg is clear, both timers count down by one per
                        // draw to 0; when set, only the slide timer counts up, stopping at 3. The
                        // roll timer is then left as it is.
                        if (!app.btl_menu_move_set_flg)
                        {
                            if (app.btl_menu_move_time != 0)
                            {
                                app.btl_menu_move_time--;
                            }
                            if (app.btl_com_roll_time != 0)
                            {
                                app.btl_com_roll_time--;
                            }
                        }
                        else if (app.btl_menu_move_time < 3)
                        {
                            app.btl_menu_move_time++;
                        }
                    }
                    else
                    {
                        // Resets the slide so the menu starts from its resting position when a
                        // later battler can act again.
                        app.btl_menu_move_time = 0;
                    }
                }
                else if (app.btl_pha == KEY_DIR_MOVE)
                {
                    // Retreat prompt: a two-line question whose second line is empty, with the two
                    // answers from esc_ask_str.
                    string[] textArray2 = new string[2];
                    if (japan)
                    {
                        textArray2[0] = "戦闘から離脱しますか？";
                    }
                    else
                    {
                        textArray2[0] = "Retreat from battle?";
                    }
                    textArray2[1] = string.Empty;
                    if (japan)
                    {
                        // Bit 0 of app.genFlg is passed as the current answer, so the cursor can
                        // only be on the first or second entry.
                        this.sel_window_draw(app, 0, 0xcd, textArray2, this.esc_ask_str, 2, app.genFlg & 1, KEY_DIR_4, 0);
                    }
                    else
                    {
                        this.sel_window_draw(app, 0, 0xcd, textArray2, this.e_esc_ask_str, 2, app.genFlg & 1, KEY_DIR_4, 0);
                    }
                    // Set on every frame while the prompt shows.
                    app.menu_kaji_mode = -1;
                }
                else if (app.btl_pha == 7)
                {
                    // Target selection: a 2x2 grid of 223 by 103 windows anchored at (514 +
                    // screen_ofx, 434 + screen_ofy), or one large window when the first enemy has
                    // flg2 bit 0x10000000 set.
                    int area;
                    int emyIdx;
                    int selFlg;
                    int colPar;
                    int winW = 0xdf;
                    int winH = 0x67;
                    int baseX = 514 + screen_ofx;
                    int baseY = 434 + screen_ofy;
                    // The first enemy slot decides the layout; in the single-window case the whole
                    // 446 by 206 area is one touch key, 14, showing both parts of that enemy's
                    // name.
                    if ((app.btl_chr_flg2[app.btl_ply_max] & 0x10000000) != 0)
                    {
                        this.window_draw(app, baseX, baseY, winW * 2, winH * 2, 0x4008, 5, this.icade_col_par_get());
                        this.draw_ptn(app, 0xe4, (baseX + winW) - KEY_DIR_SC_UP, (baseY + (winH - KEY_DIR_SC_UP)) - KEY_DIR_29);
                        this.set_font_type2(KEY_DIR_10);
                        this.__setColor(app, 0xffffff);
                        this.setHutiColor(app, 0);
                        this.drawString_sub(app, this.emy_name_get_sub(app, app.btl_ply_max, 3), baseX + winW, (baseY + (winH - KEY_DIR_SC_UP)) - KEY_DIR_SC_UP, 5);
                        this.drawString_sub(app, this.emy_name_get_sub(app, app.btl_ply_max, 2), baseX + winW, (baseY + (winH - KEY_DIR_SC_UP)) + KEY_DIR_SC_UP, 5);
                        this.sys_key_req(14, baseX, baseY, winW * 2, winH * 2, 1, 2);
                    }
                    else
                    {
                        // After this shift, area % 2 picks the column (0 right, 1 left) and area /
                        // 2 the row (0 lower, 1 upper). Area 0 lands at (737 + screen_ofx, 537 +
                        // screen_ofy) and area 3 at (514 + screen_ofx, 434 + screen_ofy).
                        baseX += winW;
                        baseY += winH;
                        for (area = 0; area < 4; area++)
                        {
                            // b_chk_area maps each grid cell to its enemy area; an empty area (-1)
                            // or a defeated enemy falls to the dimmed dash window below.
                            emyIdx = this.area_emy_idx_get(app, this.b_chk_area[area]);
                            if ((emyIdx != -1) && (app.btl_chr_hp[emyIdx] > 0))
                            {
                                // A size-4 enemy is drawn only from the front cells (0 and 1), as
                                // one window spanning both rows of its column, so its back cell
                                // adds no second window.
                                if ((app.btl_chr_size[emyIdx] != 4) || (area < 2))
                                {
                                    selFlg = 0;
                                    colPar = 100;
                                    // A target already chosen gets selection style 0x4000 and the
                                    // pulsing colour instead of 100.
                                    if (this.target_set_chk(app, emyIdx) != 0)
                                    {
                                        selFlg = 0x4000;
                                        colPar = this.icade_col_par_get();
                                    }
                                    if (app.btl_chr_size[emyIdx] == 4)
                                    {
                                        this.window_draw(app, baseX - ((area % 2) * winW), baseY - winH, winW, winH * 2, 8 | selFlg, 5, colPar);
                                        this.draw_ptn(app, 0xe4 + area, ((baseX - ((area % 2) * winW)) + 111) - KEY_DIR_SC_UP, (baseY - ((area / 2) * winH)) - KEY_DIR_29);
                                    }
                                    else
                                    {
                                        this.window_draw(app, baseX - ((area % 2) * winW), baseY - ((area / 2) * winH), winW, winH, 8 | selFlg, 5, colPar);
                                        this.draw_ptn(app, 0xe4 + area, ((baseX - ((area % 2) * winW)) + 111) - KEY_DIR_SC_UP, ((baseY - ((area / 2) * winH)) + KEY_DIR_SHARP) - KEY_DIR_29);
                                    }
                                    this.set_font_type2(KEY_DIR_8);
                                    this.__setColor(app, 0xffffff);
                                    this.setHutiColor(app, 0);
                                    // A cell is greyed and gets no touch area when the command is
                                    // 1 and btl_atk_chk returns 0 for the selected weapon, or for
                                    // any other command when the enemy's size is not 2, 4 or 6,
                                    // column 3 of the skill's data is between 4 and 6, and the
                                    // enemy's btl_chr_pos is 2.
                                    if (((app.btl_com_dat == 1) && (this.btl_atk_chk(app, emyIdx, app.selGrp) == 0)) || ((app.btl_com_dat != 1) && ((((((app.btl_chr_size[emyIdx] != 4) && (app.btl_chr_size[emyIdx] != 6)) && (app.btl_chr_size[emyIdx] != 2)) && ((this.skill_data_tbl[app.skillIdxSta][3] >= 4) && (this.skill_data_tbl[app.skillIdxSta][3] <= 6))) && (app.btl_chr_pos[emyIdx] == 2)))))
                                    {
                                        this.__setColor(app, 0xb4b4b4);
                                        if (app.btl_chr_size[emyIdx] == 4)
                                        {
                                            this.drawString_sub(app, this.emy_name_get_sub(app, emyIdx, 3), (baseX - ((area % 2) * winW)) + 111, (baseY - ((area / 2) * winH)) - KEY_DIR_SC_UP, 9);
                                            this.drawString_sub(app, this.emy_name_get_sub(app, emyIdx, 2), (baseX - ((area % 2) * winW)) + 111, (baseY - ((area / 2) * winH)) + KEY_DIR_SC_UP, 9);
                                        }
                                        else
                                        {
                                            this.drawString_sub(app, this.emy_name_get_sub(app, emyIdx, 3), (baseX - ((area % 2) * winW)) + 111, ((baseY - ((area / 2) * winH)) + KEY_DIR_SHARP) - KEY_DIR_SC_UP, 9);
                                            this.drawString_sub(app, this.emy_name_get_sub(app, emyIdx, 2), (baseX - ((area % 2) * winW)) + 111, ((baseY - ((area / 2) * winH)) + KEY_DIR_SHARP) + KEY_DIR_SC_UP, 9);
                                            // Only greyed single-cell targets get the 0x147
                                            // overlay pattern; greyed size-4 windows do not.
                                            this.draw_ptn(app, 0x147, baseX - ((area % 2) * winW), baseY - ((area / 2) * winH));
                                        }
                                    }
                                    else if (app.btl_chr_size[emyIdx] == 4)
                                    {
                                        this.drawString_sub(app, this.emy_name_get_sub(app, emyIdx, 3), (baseX - ((area % 2) * winW)) + 111, (baseY - ((area / 2) * winH)) - KEY_DIR_SC_UP, 9);
                                        if ((app.btl_chr_flg2[emyIdx] & 0x1000000) != 0)
                                        {
                                            this.drawString_sub(app, this.emy_name_get_sub(app, emyIdx, 2), (baseX - ((area % 2) * winW)) + 111, (baseY - ((area / 2) * winH)) + KEY_DIR_SC_UP, 9);
                                        }
                                        else
                                        {
                                            this.drawString_sub(app, this.emy_name_get_sub(app, emyIdx, 2), (baseX - ((area % 2) * winW)) + 111, (baseY - ((area / 2) * winH)) + KEY_DIR_SC_UP, 9);
                                        }
                                        // Touch keys run 14 to 17 by cell; a size-4 enemy's key
                                        // covers both rows of its column.
                                        this.sys_key_req(14 + area, baseX - ((area % 2) * winW), baseY - winH, winW, winH * 2, 1, 2);
                                    }
                                    else
                                    {
                                        this.drawString_sub(app, this.emy_name_get_sub(app, emyIdx, 3), (baseX - ((area % 2) * winW)) + 111, ((baseY - ((area / 2) * winH)) + KEY_DIR_SHARP) - KEY_DIR_SC_UP, 9);
                                        if ((app.btl_chr_flg2[emyIdx] & 0x1000000) != 0)
                                        {
                                            this.drawString_sub(app, this.emy_name_get_sub(app, emyIdx, 2), (baseX - ((area % 2) * winW)) + 111, ((baseY - ((area / 2) * winH)) + KEY_DIR_SHARP) + KEY_DIR_SC_UP, 9);
                                        }
                                        else
                                        {
                                            this.drawString_sub(app, this.emy_name_get_sub(app, emyIdx, 2), (baseX - ((area % 2) * winW)) + 111, ((baseY - ((area / 2) * winH)) + KEY_DIR_SHARP) + KEY_DIR_SC_UP, 9);
                                        }
                                        this.sys_key_req(14 + area, baseX - ((area % 2) * winW), baseY - ((area / 2) * winH), winW, winH, 1, 2);
                                    }
                                }
                            }
                            else
                            {
                                // Empty cells are drawn with alpha KEY_DIR_ANA_ALL, a dash in
                                // place of a name, and no touch area.
                                this.window_draw(app, baseX - ((area % 2) * winW), baseY - ((area / 2) * winH), winW, winH, 8, 5, KEY_DIR_ANA_ALL);
                                this.draw_ptn(app, 0xe4 + area, ((baseX - ((area % 2) * winW)) + 111) - KEY_DIR_SC_UP, ((baseY - ((area / 2) * winH)) + KEY_DIR_SHARP) - KEY_DIR_29);
                                this.set_font_type2(KEY_DIR_10);
                                this.__setColor(app, 0xb4b4b4);
                                if (japan)
                                {
                                    this.drawString_sub(app, "－", (baseX - ((area % 2) * winW)) + (winW / 2), (baseY - ((area / 2) * winH)) + ((winH / 2) - KEY_DIR_SC_UP), 1);
                                }
                                else
                                {
                                    this.drawString_sub(app, "-", (baseX - ((area % 2) * winW)) + (winW / 2), (baseY - ((area / 2) * winH)) + ((winH / 2) - KEY_DIR_SC_UP), 1);
                                }
                            }
                        }
                    }
                    // Two parameters of the selected weapon are checked for a clock display; if
                    // either is nonzero, the current time is shown in a strip above the grid.
                    int minChk = this.get_wep_param_chk(app, this.get_chr_wep_param_no(app, app.scr_hensu[0x10d + app.btl_act_que_tbl[0]], app.selGrp), KEY_DIR_ANA_ALL3);
                    int secChk = this.get_wep_param_chk(app, this.get_chr_wep_param_no(app, app.scr_hensu[0x10d + app.btl_act_que_tbl[0]], app.selGrp), KEY_DIR_ANA_ALL4);
                    if ((minChk != 0) || (secChk != 0))
                    {
                        int hour = this.get_time(3);
                        int minute = this.get_time(4);
                        int second = this.get_time(5);
                        winW = 0x1bc;
                        winH = KEY_DIR_16;
                        baseX = 514 + screen_ofx;
                        baseY = 405 + screen_ofy;
                        this.window_draw(app, baseX, baseY, winW, winH, 8, 5, KEY_DIR_ANA_ALL);
                        this.set_font_type2(KEY_DIR_10);
                        this.__setColor(app, 0xffffff);
                        // The time turns red when the second equals the second check value, else
                        // yellow when the minute equals the minute check value; the red case wins
                        // when both match. With a second check of 30 at 12:05:30, the clock is
                        // red.
                        if ((secChk != 0) && (secChk == second))
                        {
                            this.__setColor(app, 0xff0000);
                        }
                        else if ((minChk != 0) && (minChk == minute))
                        {
                            this.__setColor(app, 0xffff00);
                        }
                        if (japan)
                        {
                            // Each field is zero-padded to two digits, e.g. 9:05:03 shows as
                            // 09：05：03.
                            this.drawString_sub(app, hour.ToString("D2") + "：" + minute.ToString("D2") + "：" + second.ToString("D2"), baseX + (winW / 2), baseY + 3, 1);
                        }
                        else
                        {
                            this.drawString_sub(app, hour.ToString("D2") + " : " + minute.ToString("D2") + " : " + second.ToString("D2"), baseX + (winW / 2), baseY + 3, 1);
                        }
                    }
                }
            }
            if (app.btl_auto_flg)
            {
                // During auto battle one touch area covers the whole screen, offset by the negated
                // screen offsets so it starts at the visible top-left.
                this.sys_key_req(KEY_DIR_4, -screen_ofx, -screen_ofy, screen_width, screen_height, 1, 2);
            }
        }
    }
}
