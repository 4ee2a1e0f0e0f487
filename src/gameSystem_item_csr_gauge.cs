/*
 * Equips and unequips items on characters and keeps the held-item counts and the held-weapon list
 * in step with each change. It moves menu cursors through single-column lists and multi-column
 * grids. It builds quest lists from quest flags, applies percentage damage to the party, and draws
 * gauges and party status panels. The cursor wrappers pack an index and a window start into a
 * two-element array, set app.item_csr_mode, and let item_csr_move_sub change the array in place
 * before they write it back. set_quest_list fills app.have_item_list, which get_quest_no_end_num
 * then searches. Most gauge drawers scale a bar to a value, raise a small non-zero value to a
 * minimum length, and snap a full value to the full width.
 */
using System;
using UnityEngine;
using Object = System.Object;

public partial class gameSystem
{
    /// <summary>
    /// Bits 13 and 12 of app.joyTrg. item_csr_ctrl3 uses them to page the list without moving the
    /// cursor.
    /// </summary>
    public const long _KEY_DIR_SC_DN = 1L << 13;
    public const long _KEY_DIR_SC_UP = 1L << 12;
    // The quests in list order: story quests in 0-67, sub-quests from 110 (110 the east forest's
    // hunter's goblins, its flag scr_flg[510]).
    public static short[] quest_narabi_tbl = {
        0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15, 16, 17, 18, 19, 20, 21, 22, 23, 24, 25, 26, 27, 28, 29, 30, 31, 32, 33,
        34, 35, 36, 37, 38, 39, 40, 41, 42, 43, 44, 45, 46, 47, 48, 49, 50, 51, 52, 53, 54, 55, 56, 57, 58, 59, 60, 61, 62, 63, 64, 65, 66, 67,
        68, 69, 70, 71, 72, 73, 74, 75, 76, 77, 78, 79, 80, 81, 82, 83, 84, 85, 86, 87, 88, 89, 90, 91, 92, 93, 94, 95, 96, 97, 98, 99,
        100, 101, 102, 103, 104, 105, 106, 107, 108, 109, 110 };
    /// <summary>
    /// Always passes list_mode 0, so the held-weapon list or the item counters are updated along
    /// with the slot.
    /// </summary>
    private void item_soubi(GameLib app, int mode, int item_no, int soubi_chr, int ini_soubi, int hp_mode)
    {
        item_soubi_sub(app, mode, item_no, soubi_chr, ini_soubi, hp_mode, 0);
    }

    /// <summary>
    /// mode selects the slot table and the item type, and soubi_chr is the character. The item
    /// comes from item_no when ini_soubi is negative, otherwise from ini_soubi. Item number 9999
    /// empties the slot. Modes 0, 4, 5 and 6 also keep a per-character weapon parameter next to the
    /// slot. list_mode 0 moves items between the slot and the held stock, list_mode 2 only clears
    /// the removed weapon's work data, and any other value changes neither.
    /// </summary>
    private void item_soubi_sub(GameLib app, int mode, int item_no, int soubi_chr, int ini_soubi, int hp_mode, int list_mode)
    {
        int itemType = item_type_tbl[soubi_type_tbl[mode]];
        int oldItem;
        int itemNo;
        int fullItem;
        int oldWepParam = 0;
        // Both arrays are indexed by soubi_type_tbl[mode] - 2, so the type-4 branch needs that
        // value to be 0 or 1. Position entries are three per character, and set entries are one
        // per character.
        int[] skillPosBase = new int[] { 873, 874 };
        int[] skillSetBase = new int[] { 848, 856 };

        if (ini_soubi < 0)
        {
            itemNo = item_no;
        }
        else if ((ini_soubi & 0xF000) != 0)
        {
            int listIdx = add_have_wep_item(app, ini_soubi & 0x0FFF, 2, new short[0]);
            itemNo = ((app.scr_hensu[1700 + listIdx] & 0xFF00) << 8) | (ini_soubi & 0x0FFF);
            ini_soubi &= 0x0FFF;
            del_have_wep_item(app, listIdx, 1);
        }
        else
        {
            itemNo = ini_soubi;
        }
        // fullItem keeps the weapon parameter in bits 16 and up, while itemNo is cut to the bare
        // item number in the low 16 bits.
        fullItem = itemNo;
        itemNo &= 0xFFFF;

        // The old slot value and the old weapon parameter are read before the slot is overwritten,
        // so they can be returned to the held stock further down.
        oldItem = app.scr_hensu[soubi_idx_tbl[mode] + soubi_chr];
        if (mode == 0 || mode == 4 || mode == 5 || mode == 6)
        {
            oldWepParam = get_chr_wep_param_no2(app, soubi_chr, mode);
        }

        if (itemNo == 9999)
        {
            // Unequipping stores -1 in the slot and, for weapon modes, 0 as the parameter.
            app.scr_hensu[soubi_idx_tbl[mode] + soubi_chr] = -1;
            if (mode == 0 || mode == 4 || mode == 5 || mode == 6)
            {
                app.scr_hensu[get_chr_wep_param_hen_idx(app, soubi_chr, soubi_idx_sub_tbl[mode])] = 0;
            }
        }
        else
        {
            app.scr_hensu[soubi_idx_tbl[mode] + soubi_chr] = (short)itemNo;
            if (mode == 0 || mode == 4 || mode == 5 || mode == 6)
            {
                // The weapon parameter is the upper half of fullItem, e.g. 0x0300 for 0x030075.
                app.scr_hensu[get_chr_wep_param_hen_idx(app, soubi_chr, soubi_idx_sub_tbl[mode])] = (short)((fullItem >> 16) & 0xFFFF);
            }
        }

        if (itemType == 4)
        {
            int typeIdx = soubi_type_tbl[mode] - 2;
            // The skill position data is reset only if a position was set. Then the position is
            // cleared to -1 and the set value to 0 either way.
            if (app.scr_hensu[skillPosBase[typeIdx] + soubi_chr * 3] != -1)
            {
                chr_skl_pos_dat_reset(app, soubi_chr);
            }
            app.scr_hensu[skillPosBase[typeIdx] + soubi_chr * 3] = -1;
            app.scr_hensu[skillSetBase[typeIdx] + soubi_chr] = 0;
        }

        // Stats are recomputed only after the slot holds its new value, so the totals reflect the
        // new equipment.
        all_stat_add(app, soubi_chr, hp_mode);

        if (list_mode == 0)
        {
            if (mode == 0 || mode == 4 || mode == 5 || mode == 6)
            {
                if (ini_soubi < 0 && itemNo != 9999)
                {
                    // A weapon chosen from the list (ini_soubi < 0) leaves the held list. Its
                    // entry key is the parameter's low byte in bits 8-15 plus (itemNo - 115) in
                    // bits 0-7. Example: fullItem 0x030075 and itemNo 117 give the key 0x0300 | 2
                    // = 0x0302.
                    del_have_wep_item(app, get_have_wep_list_idx(app, ((fullItem >> 8) & 0xFF00) | ((itemNo - 115) & 0xFF)), 1);
                }
                if (oldItem >= 0 && oldWepParam > 0)
                {
                    // The weapon taken off goes back to the held list with its parameter's low
                    // byte in bits 16-23. A weapon with no positive parameter is not returned.
                    add_have_wep_item(app, ((oldWepParam & 0xFF) << 16) | oldItem, 1, new short[0]);
                }
            }
            else
            {
                // Non-weapon slots use per-item counters at scr_flg[660 + item]. The removed item
                // is counted back in, and the newly equipped one is counted out only when it was
                // chosen from the list.
                if (oldItem >= 0)
                {
                    app.scr_flg[660 + oldItem]++;
                }
                if (ini_soubi < 0 && itemNo != 9999)
                {
                    app.scr_flg[660 + itemNo]--;
                }
            }
        }
        else if (list_mode == 2)
        {
            if (mode == 0 || mode == 4 || mode == 5 || mode == 6)
            {
                if (oldItem >= 0 && oldWepParam > 0)
                {
                    // In this mode the removed weapon is not put back into the held list. Only its
                    // work data is cleared.
                    wep_work_clr(app, oldWepParam);
                }
            }
        }
    }

    /// <summary>
    /// Returns the table value for the item's range: 115-194 index wep_str_tbl, 195-244 index
    /// amr_def_tbl, and anything else gives 0. Example: item 120 reads wep_str_tbl[5], and item 200
    /// reads amr_def_tbl[5].
    /// </summary>
    private int get_soubi_dat(GameLib app, int item_no)
    {
        int value = 0;
        if (item_no >= 115 && item_no < 195)
        {
            value = wep_str_tbl[item_no - 115];
        }
        else if (item_no >= 195 && item_no < 245)
        {
            value = amr_def_tbl[item_no - 195];
        }
        return value;
    }

    /// <summary>
    /// The option cursor is passed relative to app.selOptSta, with a window start of 0. Any scroll
    /// that item_csr_move_sub makes is then added back onto selOptSta. It always runs in mode 0
    /// with one column, so the list wraps at both ends.
    /// </summary>
    private void opt_csr_ctrl(GameLib app, int dsp_max, int max)
    {
        int[] csr = new int[] { app.selOpt - app.selOptSta, 0 };
        app.item_csr_mode = 0;
        item_csr_move_sub(app, csr, dsp_max, max, 1);
        app.selOpt = csr[0] + app.selOptSta;
        app.selOptSta = csr[1] + app.selOptSta;
    }

    /// <summary>
    /// Writes the result back to app.itemIdx and app.itemIdxSta. One column uses mode 0 (wrapping
    /// list). A grid uses mode 1, where up and down scroll row by row and left and right wrap
    /// inside the row.
    /// </summary>
    private void item_csr_ctrl(GameLib app, int dsp_max, int max, int retu)
    {
        int[] csr = new int[] { app.itemIdx, app.itemIdxSta };
        if (retu == 1)
        {
            app.item_csr_mode = 0;
        }
        else
        {
            app.item_csr_mode = 1;
        }
        item_csr_move_sub(app, csr, dsp_max, max, retu);
        app.itemIdx = csr[0];
        app.itemIdxSta = csr[1];
    }

    /// <summary>
    /// Same as item_csr_ctrl, but a grid uses mode 2. In that mode up and down stop at the page
    /// edges, and stepping past a row's first or last column turns the page instead.
    /// </summary>
    private void item_csr_ctrl2(GameLib app, int dsp_max, int max, int retu)
    {
        int[] csr = new int[] { app.itemIdx, app.itemIdxSta };
        if (retu == 1)
        {
            app.item_csr_mode = 0;
        }
        else
        {
            app.item_csr_mode = 2;
        }
        item_csr_move_sub(app, csr, dsp_max, max, retu);
        app.itemIdx = csr[0];
        app.itemIdxSta = csr[1];
    }

    /// <summary>
    /// Works on caller-owned ref values instead of app fields. A move that changes the window start
    /// is not committed; it is replaced by a page-slide animation (app.menu_pos_spd_x) or a flick
    /// to the far page. The scroll keys start the same page change without moving the cursor. Only
    /// a move that keeps the same start is written back.
    /// </summary>
    private void item_csr_ctrl3(GameLib app, int dsp_max, int max, int retu, ref int csr_idx, ref int csr_start)
    {
        int[] csr = new int[] { csr_idx, csr_start };
        // Items per page. Example: dsp_max 3 and retu 4 give 12, so with max 30 the last page
        // number is 29 / 12 = 2.
        int pageSize = dsp_max * retu;
        if (retu == 1)
        {
            app.item_csr_mode = 0;
        }
        else
        {
            app.item_csr_mode = 2;
        }
        item_csr_move_sub(app, csr, dsp_max, max, retu);

        if (csr_start != csr[1])
        {
            // The backward paging key (bit 128) slides back a page unless the list is already on
            // page 0. In that case it flicks to the last page, (max - 1) / pageSize, and sets the
            // cursor for the jump.
            if ((app.joyCnt & 128L) != 0L)
            {
                if (csr_start / pageSize > 0)
                {
                    app.menu_pos_add_x = 0;
                    app.menu_pos_spd_x = 1;
                    csr_idx = csr_idx + 1;
                }
                else
                {
                    menu_flick_set(app, (max - 1) / pageSize, csr_idx, pageSize, 1);
                    app.menu_flick_jump_csr = app.menu_flick_jump_idx + csr_idx + 1;
                }
            }
            else if ((app.joyCnt & 64L) != 0L)
            {
                if (csr_start / pageSize < (max - 1) / pageSize)
                {
                    app.menu_pos_add_x = 0;
                    app.menu_pos_spd_x = -1;
                    csr_idx = csr_idx - 1;
                }
                else
                {
                    menu_flick_set(app, 0, csr_idx, pageSize, 1);
                    app.menu_flick_jump_csr = csr_idx % pageSize - 1;
                }
            }
        }
        else if ((app.joyTrg & _KEY_DIR_SC_UP) != 0L)
        {
            if (csr_start / pageSize > 0)
            {
                app.menu_pos_add_x = 0;
                app.menu_pos_spd_x = 1;
            }
            else
            {
                menu_flick_set(app, (max - 1) / pageSize, csr_idx, pageSize, 1);
            }
        }
        else if ((app.joyTrg & _KEY_DIR_SC_DN) != 0L)
        {
            if (csr_start / pageSize < (max - 1) / pageSize)
            {
                app.menu_pos_add_x = 0;
                app.menu_pos_spd_x = -1;
            }
            else
            {
                menu_flick_set(app, 0, csr_idx, pageSize, 1);
            }
        }
        else
        {
            // The window start did not change and no scroll key was pressed, so the moved cursor
            // is simply stored.
            csr_idx = csr[0];
            csr_start = csr[1];
        }
    }

    /// <summary>
    /// csr[0] is the absolute item index and csr[1] is the first visible index. dsp_max rows of
    /// retu columns fit on screen, and max is the item count. Held-key bits 1 and 8 move one row up
    /// or down. Bits 128 and 64 page a single-column list, or move one column in a grid.
    /// app.item_csr_mode picks the wrapping rule. An empty list (max &lt;= 0) changes nothing and
    /// plays no sound.
    /// </summary>
    private void item_csr_move_sub(GameLib app, int[] csr, int dsp_max, int max, int retu)
    {
        int prev;
        int prevCsr = csr[0];
        if (max <= 0)
        {
            return;
        }
        int rowMax;
        int keys;
        // A single column reads the paging keys from app.joyTrg, so they act once per press. A
        // grid reads them from app.joyCnt.
        if (retu == 1)
        {
            rowMax = max;
            keys = (int)app.joyTrg;
        }
        else
        {
            // rowMax rounds the count up to whole rows. Example: max 10 and retu 4 give 12.
            rowMax = (max + (retu - 1)) / retu * retu;
            keys = (int)app.joyCnt;
        }

        if ((app.joyCnt & 1L) != 0L)
        {
            // Mode 2 stops at the top row of the page instead of scrolling.
            if (app.item_csr_mode == 2)
            {
                csr[0] -= retu;
                if (csr[0] < csr[1])
                {
                    csr[0] += retu;
                }
            }
            else
            {
                csr[0] -= retu;
                // Moving above the window scrolls it up one row. Going past the first row wraps to
                // the last page.
                if (csr[0] < csr[1])
                {
                    csr[1] -= retu;
                    if (csr[1] < 0)
                    {
                        if (max <= dsp_max * retu)
                        {
                            csr[1] = 0;
                        }
                        else
                        {
                            // Example: rowMax 12, dsp_max 2 and retu 4 put the window start at 4.
                            csr[1] = rowMax - dsp_max * retu;
                        }
                        if (app.item_csr_mode == 0)
                        {
                            // Mode 0 wraps to the last item. Mode 1 keeps the column: cursor 1
                            // minus 4 is -3, plus 12 is 9, which is column 1 of the last row when
                            // max is 10. If that spot is past the end, it steps up one row.
                            csr[0] = max - 1;
                        }
                        else
                        {
                            csr[0] += rowMax;
                            if (csr[0] >= max)
                            {
                                csr[0] -= retu;
                            }
                        }
                    }
                }
            }
        }
        else if ((app.joyCnt & 8L) != 0L)
        {
            csr[0] += retu;
            // The cursor left the visible window at the bottom.
            if (csr[0] >= csr[1] + dsp_max * retu)
            {
                if (app.item_csr_mode == 2)
                {
                    csr[0] -= retu;
                }
                else if (max <= dsp_max * retu)
                {
                    if (csr[0] >= max)
                    {
                        if (app.item_csr_mode == 0)
                        {
                            csr[0] = 0;
                        }
                        else
                        {
                            csr[0] %= retu;
                        }
                    }
                    else
                    {
                        csr[0] %= max;
                    }
                }
                else
                {
                    // Scroll down one row. Going beyond the last possible window start, or past
                    // the last item, wraps to the first page.
                    csr[1] += retu;
                    if (csr[1] > rowMax - dsp_max * retu || csr[0] >= max)
                    {
                        csr[1] = 0;
                        if (app.item_csr_mode == 0)
                        {
                            csr[0] = 0;
                        }
                        else
                        {
                            csr[0] %= retu;
                        }
                    }
                }
            }
            else if (app.item_csr_mode == 2)
            {
                if (csr[0] >= max)
                {
                    csr[0] -= retu;
                }
            }
            else if (csr[0] >= max)
            {
                if (app.item_csr_mode == 0)
                {
                    csr[0] = 0;
                }
                else
                {
                    csr[0] %= retu;
                }
                csr[1] = 0;
            }
            else
            {
                csr[0] %= max;
            }
        }
        else if ((keys & 128L) != 0L)
        {
            if (retu == 1)
            {
                // Pages back by dsp_max, stopping at 0. The cursor jumps to the new window start
                // only if the window actually moved.
                if (max > dsp_max)
                {
                    prev = csr[1];
                    csr[1] -= dsp_max;
                    if (csr[1] < 0)
                    {
                        csr[1] = 0;
                    }
                    if (prev != csr[1])
                    {
                        csr[0] = csr[1];
                    }
                }
            }
            else if (app.item_csr_mode == 0)
            {
                // Mode 0 grid: step back one item, scrolling up a row or wrapping to the last item
                // like the up key does.
                csr[0]--;
                if (csr[0] < csr[1])
                {
                    csr[1] -= retu;
                    if (csr[1] < 0)
                    {
                        if (rowMax <= dsp_max * retu)
                        {
                            csr[1] = 0;
                        }
                        else
                        {
                            csr[1] = rowMax - dsp_max * retu;
                        }
                        csr[0] = max - 1;
                    }
                }
            }
            else if (app.item_csr_mode == 1)
            {
                // Mode 1: move left inside the row, and from column 0 wrap to the row's last
                // column, pulled back onto the last item. Example: retu 4 and max 10 with the
                // cursor at 8: 7 is in another row, so the cursor becomes 11, then walks down to
                // 9.
                prev = csr[0] / retu;
                csr[0]--;
                if (csr[0] < 0 || csr[0] / retu != prev)
                {
                    csr[0] += retu;
                    while (csr[0] >= max)
                    {
                        csr[0]--;
                    }
                }
            }
            else
            {
                // Mode 2: move left inside the row. From column 0 it goes to the same row on the
                // previous page, at that row's last column, or from the first page to the last
                // page.
                prev = csr[0] / retu;
                csr[0]--;
                if (csr[0] < 0 || csr[0] / retu != prev)
                {
                    csr[0]++;
                    if (max <= dsp_max * retu)
                    {
                        csr[0] += retu - 1;
                        if (csr[0] >= max)
                        {
                            csr[0] = max - 1;
                        }
                    }
                    else if (csr[1] - dsp_max * retu < 0)
                    {
                        // The last page starts at the largest multiple of the page size up to max.
                        // If max is an exact multiple, that start would be empty, so the page
                        // before it is used. Example: page size 8 and max 20 give a start of 16. A
                        // cursor at 4 becomes 4 + 16 + 3 = 23, which is clamped to 19.
                        csr[1] = max / (dsp_max * retu) * (dsp_max * retu);
                        if (csr[1] == max)
                        {
                            csr[1] = max - dsp_max * retu;
                            csr[0] += (max - dsp_max * retu) / (dsp_max * retu) * (dsp_max * retu);
                        }
                        else
                        {
                            csr[0] += max / (dsp_max * retu) * (dsp_max * retu);
                        }
                        csr[0] += retu - 1;
                        if (csr[0] >= max)
                        {
                            csr[0] = max - 1;
                        }
                    }
                    else
                    {
                        // Previous page, same row, last column.
                        csr[1] -= dsp_max * retu;
                        csr[0] -= dsp_max * retu;
                        csr[0] += retu - 1;
                    }
                }
            }
        }
        else if ((keys & 64L) != 0L)
        {
            if (retu == 1)
            {
                // Pages forward by dsp_max, but keeps a full window in view. Example: max 10,
                // dsp_max 4 and start 4 give 8, which is then pulled back by 2 to 6.
                if (max > dsp_max)
                {
                    prev = csr[1];
                    csr[1] += dsp_max;
                    if (csr[1] + dsp_max > max)
                    {
                        csr[1] -= csr[1] + dsp_max - max;
                    }
                    if (prev != csr[1])
                    {
                        csr[0] = csr[1];
                    }
                }
            }
            else if (app.item_csr_mode == 0)
            {
                // Mode 0 grid: step forward one item, scrolling down a row or wrapping to item 0
                // at the end.
                csr[0]++;
                if (csr[0] >= csr[1] + dsp_max * retu)
                {
                    if (max < dsp_max * retu)
                    {
                        csr[0] %= max;
                    }
                    else
                    {
                        csr[1] += retu;
                        if (csr[1] > rowMax - dsp_max * retu)
                        {
                            csr[1] = 0;
                            csr[0] = 0;
                        }
                    }
                }
                else if (csr[0] == max)
                {
                    csr[0] = 0;
                    csr[1] = 0;
                }
                else
                {
                    csr[0] %= max;
                }
            }
            else if (app.item_csr_mode == 1)
            {
                // Mode 1: move right inside the row, and wrap to the row's first column. On a
                // short last row, stepping past the last item also returns to the row start.
                prev = csr[0] / retu;
                csr[0]++;
                if (csr[0] / retu != prev)
                {
                    csr[0] -= retu;
                }
                else if (csr[0] >= max)
                {
                    csr[0] = prev * retu;
                }
            }
            else
            {
                // Mode 2: move right inside the row. From the last column it goes to the same row
                // on the next page at column 0, or from the last page back to the first page.
                prev = csr[0] / retu;
                csr[0]++;
                if (csr[0] / retu != prev)
                {
                    csr[0]--;
                    if (max <= dsp_max * retu)
                    {
                        csr[0] -= retu - 1;
                        if (csr[0] >= max)
                        {
                            csr[0] = max - 1;
                        }
                    }
                    else if (csr[1] + dsp_max * retu >= max)
                    {
                        csr[1] = 0;
                        csr[0] %= dsp_max * retu;
                        csr[0] -= retu - 1;
                    }
                    else
                    {
                        csr[1] += dsp_max * retu;
                        csr[0] += dsp_max * retu;
                        csr[0] -= retu - 1;
                        if (csr[0] >= max)
                        {
                            // The target row on the next page does not exist, so the cursor goes
                            // to the first column of the last row.
                            csr[0] = (max - 1) / retu * retu;
                        }
                    }
                }
                else if (csr[0] >= max)
                {
                    // Stepping past the end of a short last row goes to that row's start on a
                    // single page. With several pages it goes to the same row position on the
                    // first page, e.g. index 16 with page size 8 goes to 0.
                    if (max <= dsp_max * retu)
                    {
                        csr[0] = prev * retu;
                    }
                    else
                    {
                        csr[1] = 0;
                        csr[0] = prev * retu;
                        csr[0] %= dsp_max * retu;
                    }
                }
            }
        }

        // The cursor sound plays only if the index changed, so a blocked move at an edge is
        // silent.
        if (prevCsr != csr[0])
        {
            snd_req_sub(app, 12, 1);
        }
    }

    /// <summary>
    /// Mode 0 scans list positions 0-67 and any other mode scans from 110 to the table's end. The
    /// first pass finds the last position whose quest flag scr_flg[400 + quest] is non-zero. The
    /// second pass copies each flagged quest number, in table order, into app.have_item_list and
    /// counts them in have_item_list_max. With no flagged quest the count ends at 0.
    /// </summary>
    private void set_quest_list(GameLib app, int mode)
    {
        int start = 0;
        int end = 68;
        if (mode != 0)
        {
            start = 110;
            end = quest_narabi_tbl.Length;
        }
        int idx;
        int last = 0;
        for (idx = start; idx < end; idx++)
        {
            if (app.scr_flg[400 + quest_narabi_tbl[idx]] != 0)
            {
                last = idx;
            }
        }
        app.have_item_list_max = 0;
        for (idx = start; idx < last + 1; idx++)
        {
            if (app.scr_flg[400 + quest_narabi_tbl[idx]] != 0)
            {
                app.have_item_list[app.have_item_list_max++] = quest_narabi_tbl[idx];
            }
        }
    }

    /// <summary>
    /// Counts quests over the same ranges as set_quest_list. flg 0 counts only quests whose flag
    /// equals 2, and any other flg counts every non-zero flag.
    /// </summary>
    private short get_quest_num(GameLib app, int flg, int mode)
    {
        int idx;
        int start = 0;
        int end = 68;
        short count = 0;
        if (mode != 0)
        {
            start = 110;
            end = quest_narabi_tbl.Length;
        }
        for (idx = start; idx < end; idx++)
        {
            if (flg == 0)
            {
                if (app.scr_flg[400 + quest_narabi_tbl[idx]] == 2)
                {
                    count++;
                }
            }
            else if (app.scr_flg[400 + quest_narabi_tbl[idx]] != 0)
            {
                count++;
            }
        }
        return count;
    }

    /// <summary>
    /// Searches app.have_item_list, as filled by set_quest_list, for a quest whose flag equals 1.
    /// vec 0 searches backward from now_csr - 1, and other values search forward from now_csr + 1.
    /// If that finds nothing, it rescans the whole list from the far end, which can return now_csr
    /// itself. It returns -1 only if no entry has flag 1.
    /// </summary>
    private short get_quest_no_end_num(GameLib app, int flg, int now_csr, int vec)
    {
        short found = -1;
        int idx;
        if (vec == 0)
        {
            for (idx = now_csr - 1; idx >= 0; idx--)
            {
                if (app.scr_flg[400 + app.have_item_list[idx]] == 1)
                {
                    found = (short)idx;
                    break;
                }
            }
            if (idx < 0)
            {
                for (idx = app.have_item_list_max - 1; idx >= 0; idx--)
                {
                    if (app.scr_flg[400 + app.have_item_list[idx]] == 1)
                    {
                        found = (short)idx;
                        break;
                    }
                }
            }
        }
        else
        {
            for (idx = now_csr + 1; idx < app.have_item_list_max; idx++)
            {
                if (app.scr_flg[400 + app.have_item_list[idx]] == 1)
                {
                    found = (short)idx;
                    break;
                }
            }
            if (idx >= app.have_item_list_max)
            {
                for (idx = 0; idx < app.have_item_list_max; idx++)
                {
                    if (app.scr_flg[400 + app.have_item_list[idx]] == 1)
                    {
                        found = (short)idx;
                        break;
                    }
                }
            }
        }
        return found;
    }

    /// <summary>
    /// Sums the per-place counts of places 0 to pla - 1, giving the offset of place pla's first
    /// entry. Example: counts {3, 2, 4} and pla 2 give 5.
    /// </summary>
    private int get_map_item_num(GameLib app, int map, int pla)
    {
        int idx;
        int total = 0;
        for (idx = 0; idx < pla; idx++)
        {
            total += map_item_max_tbl[map][idx];
        }
        return total;
    }

    private int get_map_item_cnt(GameLib app, int map, int pla)
    {
        int count = map_item_max_tbl[map][pla];
        return count;
    }

    /// <summary>
    /// Goes through the six slots at scr_hensu[269..274] and hits the character idx, or every
    /// member when idx is negative. A member with bit 16384 set in scr_hensu[864 + chr] is skipped.
    /// Damage is dmg percent of parameter 8, at least 1: 250 at 10 percent gives 25, and 5 at 10
    /// percent gives 1. The value at the index pair 394 + chr and 1115 + chr is reduced but never
    /// left below 1. Returns how many members were hit.
    /// </summary>
    private int party_dmg(GameLib app, int idx, int dmg)
    {
        int slot;
        int chr;
        int damage;
        int hitCount = 0;
        for (slot = 0; slot < 6; slot++)
        {
            chr = app.scr_hensu[269 + slot];
            if (chr >= 0)
            {
                if (idx == chr || idx < 0)
                {
                    if ((app.scr_hensu[864 + chr] & 16384) == 0)
                    {
                        damage = chr_para_get(app, chr, 8);
                        damage = damage * dmg / 100;
                        if (damage == 0)
                        {
                            damage = 1;
                        }
                        sint_add2(app, app.scr_hensu, 394 + chr, 1115 + chr, -damage);
                        if (sint_get2(app, app.scr_hensu, 394 + chr, 1115 + chr) <= 0)
                        {
                            sint_set2(app, app.scr_hensu, 394 + chr, 1115 + chr, 1);
                        }
                        hitCount++;
                    }
                }
            }
        }
        return hitCount;
    }

    private void chr_trans_gauge_add(GameLib app, int chr, int num)
    {
    }

    private void chr_bskill_gauge_add(GameLib app, int chr, int num)
    {
    }

    /// <summary>
    /// The gauge value comes from scr_hensu[1037 + chr].
    /// </summary>
    private void chr_trans_gauge_draw(GameLib app, int chr, int x, int y, int gauge_mode)
    {
        chr_trans_gauge_draw_sub(app, app.scr_hensu[1037 + chr], x, y, gauge_mode);
    }

    /// <summary>
    /// pow runs from 0 to 8. Bit 0 of gauge_mode picks the large or small layout, and values below
    /// 2 also print the number with a percent sign. The bar is pow / 8 of the layout width, at
    /// least 2 when pow is positive. Example: large layout with pow 3 gives 3 * 101 / 8 = 37. At 8
    /// a white rectangle replaces the bar for 10 of every 20 sysTim ticks, so a full gauge blinks.
    /// </summary>
    private void chr_trans_gauge_draw_sub(GameLib app, int pow, int x, int y, int gauge_mode)
    {
        int barLen;
        int power;
        int gaugeMax = 8;
        int[] ptnTbl = new int[] { 138, 252, 68, 69 };
        int[] numOfsX = new int[] { 133, 62 };
        int[] barWidth = new int[] { 101, 43 };
        int[] numOfsY = new int[] { 5, 5 };
        int[] pctOfsX = new int[] { 7, 3 };
        int[] fontSize = new int[] { 24, 20 };
        int[] digitWidth = new int[] { 14, 12 };
        int type = gauge_mode & 1;

        power = pow;
        barLen = power * barWidth[type] / gaugeMax;
        if (power > 0 && barLen <= 1)
        {
            barLen = 2;
        }
        else if (gaugeMax == power)
        {
            barLen = barWidth[type];
        }
        draw_ptn_sub(app, ptnTbl[type * 2], x, y, 100, 100, 0);
        if (power == 8 && app.sysTim % 20 < 10)
        {
            __setColor(app, 0xFFFFFF);
            if (type == 0)
            {
                _fillRect(x + 1, y + 1, 101, 15);
            }
            else
            {
                _fillRect(x + 1, y + 1, 41, 8);
            }
        }
        else
        {
            // all_ptn holds four values per pattern. The bar is drawn from its pattern's values
            // with barLen in place of the width, so only the left part appears.
            int ptnIdx = ptnTbl[type * 2 + 1] * 4;
            SprReq(shared_data.all_img[app.all_idx[ptnTbl[type * 2 + 1]]], x, y, app.all_ptn[ptnIdx], app.all_ptn[ptnIdx + 1], barLen, app.all_ptn[ptnIdx + 3], 0, 0, 100, 100, 0, -1, 0);
        }
        if (gauge_mode < 2)
        {
            set_font_type2(fontSize[type]);
            __setColor(app, 0xFFFFFF);
            // The Japanese build prints a full-width percent sign and other builds print an ASCII
            // one, both after the number drawn below.
            if (japan)
            {
                drawString_sub(app, "％", x + numOfsX[type] + digitWidth[type] + pctOfsX[type], y - numOfsY[type] - 1, 8);
            }
            else
            {
                drawString_sub(app, "%", x + numOfsX[type] + digitWidth[type] + pctOfsX[type], y - numOfsY[type] - 1, 8);
            }
            draw_kazu_str_sub(app, power, 1, x + numOfsX[type], y - numOfsY[type], 1, 8, digitWidth[type]);
        }
    }

    /// <summary>
    /// The bar length is num as a percentage of num_max (0-100), at least 4 when num is positive,
    /// and the pattern's own width when full. Nothing is drawn over the background when num is 0.
    /// col chooses one of three pattern pairs, where 0 and 2 are the same.
    /// </summary>
    private void stat_gage_draw2(GameLib app, int num, int num_max, int x, int y, int col)
    {
        int barLen;
        int ptnIdx;
        int[] backPtn = new int[] { 64, 66, 64 };
        int[] barPtn = new int[] { 65, 67, 65 };
        ptnIdx = barPtn[col] * 4;
        barLen = num * 100 / num_max;
        if (num > 0 && barLen < 4)
        {
            barLen = 4;
        }
        else if (num_max == num)
        {
            barLen = app.all_ptn[ptnIdx + 2];
        }
        draw_ptn_sub(app, backPtn[col], x, y, 100, 100, 0);
        if (num != 0)
        {
            SprReq(shared_data.all_img[app.all_idx[barPtn[col]]], x, y, app.all_ptn[ptnIdx], app.all_ptn[ptnIdx + 1], barLen, app.all_ptn[ptnIdx + 3], 0, 0, 100, 100, 0, -1, 0);
        }
    }

    /// <summary>
    /// Scales the bar pattern's width with 16.16 fixed point. Example: width 120, num_max 300 and
    /// num 75 give 120 * 65536 / 300 = 26214, then 26214 * 75 / 65536 = 29, so truncation can lose
    /// a pixel. Positive values are raised to 4, and a full value gets the exact width. With
    /// num_max &lt;= 0 only the background is drawn.
    /// </summary>
    private void stat_gage_draw(GameLib app, int num, int num_max, int x, int y, int col)
    {
        int barLen;
        int ptnIdx;
        int[,] ptnTbl = new int[,] { { 64, 65 }, { 66, 67 }, { 62, 63 } };
        draw_ptn(app, ptnTbl[col, 0], x, y);
        if (num_max > 0)
        {
            ptnIdx = ptnTbl[col, 1] * 4;
            barLen = app.all_ptn[ptnIdx + 2] * 65536 / num_max;
            barLen = barLen * num / 65536;
            if (num > 0 && barLen < 4)
            {
                barLen = 4;
            }
            else if (num_max == num)
            {
                barLen = app.all_ptn[ptnIdx + 2];
            }
            if (num != 0)
            {
                SprReq(shared_data.all_img[app.all_idx[ptnTbl[col, 1]]], x, y, app.all_ptn[ptnIdx], app.all_ptn[ptnIdx + 1], barLen, app.all_ptn[ptnIdx + 3], 0, 0, 100, 100, 0, -1, 0);
            }
        }
    }

    /// <summary>
    /// HP gauge of enemy idx, centred on x with its bottom edge at y, drawn as the party's HP gauge
    /// (stat_gage_draw colour 0) from the shown HP, so it runs down with the damage count.
    /// </summary>
    private void emy_hp_bar_draw(GameLib app, int idx, short x, int y)
    {
        // Pattern 64 is colour 0's background in stat_gage_draw, so its width and height centre
        // the gauge on x and place its bottom at y.
        int ptnIdx = 64 * 4;
        stat_gage_draw(app, app.btl_chr_hp_write[idx], app.btl_chr_hp_max[idx], x - app.all_ptn[ptnIdx + 2] / 2, y - app.all_ptn[ptnIdx + 3], 0);
    }

    /// <summary>
    /// Draws a white frame of width wid and height 42 with a black interior. The bar then uses the
    /// same fixed-point scaling as stat_gage_draw over wid - 2 pixels, at least 2 when num is
    /// positive. A marker, pattern 258, is drawn at the bar's end whenever num_max is positive,
    /// including when the bar is empty.
    /// </summary>
    private void vol_gage_draw(GameLib app, int num, int num_max, int x, int y, int wid)
    {
        int barLen;
        int ptnIdx;
        __setColor(app, 0xFFFFFF);
        _fillRect(x + 1, y + 1, wid, 42);
        __setColor(app, 0);
        _fillRect(x + 2 + 1, y + 2 + 1, wid - 4, 38);
        wid -= 2;
        x++;
        y++;
        if (num_max > 0)
        {
            barLen = wid * 65536 / num_max;
            barLen = barLen * num / 65536;
            if (num > 0 && barLen == 0)
            {
                barLen = 2;
            }
            else if (num_max == num)
            {
                barLen = wid;
            }
            if (num != 0)
            {
                ptnIdx = 556;
                SprReq(shared_data.all_img[app.all_idx[139]], x, y, app.all_ptn[ptnIdx], app.all_ptn[ptnIdx + 1], barLen, app.all_ptn[ptnIdx + 3], 0, 0, 100, 100, 0, -1, 0);
            }
            draw_ptn(app, 258, x + barLen - 35, y - 12);
        }
    }

    /// <summary>
    /// mode indexes a table with a single row, so only mode 0 is valid. A num_max of 0 is treated
    /// as 1. The fill is num as a percentage of num_max, used as the horizontal scale of pattern
    /// 252: num 30 of 120 gives 25. A positive value gets at least 2, and a full value gets 100.
    /// </summary>
    private void wep_exp_gage_draw(GameLib app, int num, int num_max, int x, int y, int mode)
    {
        int barLen;
        int[,] gaugeTbl = new int[,] { { 138, 252, 100 } };
        if (num_max == 0)
        {
            num_max = 1;
        }
        barLen = num * gaugeTbl[mode, 2] / num_max;
        if (num > 0 && barLen <= 1)
        {
            barLen = 2;
        }
        else if (num_max == num)
        {
            barLen = 100;
        }
        draw_ptn_sub(app, gaugeTbl[mode, 0], x, y, 100, 100, 0);
        draw_ptn_sub(app, gaugeTbl[mode, 1], x + 2, y, barLen, 100, 0);
    }

    /// <summary>
    /// Draws up to four party slots 240 apart, starting at 360 - 120 * (party size - 1), so one
    /// member starts at 360 and four start at 0. It returns early when no character select is
    /// shown, one of the mnuFlg bits is set, and selMnu is 5 or 6. In battle with no menu open the
    /// panels move down by screen_ofy. Modes 0-2 draw in a row, and any other mode draws a vertical
    /// list at x 12 with rows 100 apart.
    /// </summary>
    private void party_stat_draw(GameLib app, int cur, int _lock, int mode, int key_req, int ofs_y)
    {
        int slot;
        int colorPer;
        int chr;
        int x;
        int y;
        int active;
        int slotMax;
        int offsetY = 0;
        if (app.show_chr_sel == 0 && (app.mnuFlg & 532496) != 0)
        {
            if (app.selMnu == 6 || app.selMnu == 5)
            {
                return;
            }
        }
        if (app.battle_flg && app.mnuFlg == 0)
        {
            offsetY = screen_ofy;
        }
        int baseX = 360 - 120 * (player_num_get(app) - 1);
        for (slotMax = 4, slot = 0; slot < slotMax; slot++)
        {
            chr = app.scr_hensu[269 + slot];
            x = baseX + slot * 240;
            y = 533 + offsetY + ofs_y;
            if (mode == 0)
            {
                if (chr >= 0)
                {
                    active = 0;
                    colorPer = 100;
                    // The locked slot is highlighted only when cur names it exactly. Other slots
                    // are highlighted when cur matches them or cur is 99.
                    if (slot == _lock)
                    {
                        if (cur >= 0 && slot == cur)
                        {
                            active = 1;
                            colorPer = icade_col_par_get();
                        }
                    }
                    else if (cur >= 0)
                    {
                        if (slot == cur || cur == 99)
                        {
                            active = 1;
                            colorPer = icade_col_par_get();
                        }
                    }
                    // Mode 0 layers a window, a dark gradient, the status, and a top frame, and
                    // may register a touch area with key 27 + slot.
                    window_draw(app, x, y, 240, 107, 16, 2, 100);
                    fillRectGradationRGB(x, y, 240, 107, 0, 0, 0, 70, 0);
                    ply_stat_one_draw(app, x, y, slot, 5, active);
                    window_draw(app, x, y, 240, 107, 1, 11, 100);
                    if (key_req != 0)
                    {
                        sys_key_req(27 + slot, x, y, 240, 107, 1, 2);
                    }
                }
            }
            else if (mode == 1)
            {
                active = 0;
                if (chr >= 0)
                {
                    ply_stat_one_draw(app, x, y, slot, 5, active);
                }
            }
            else if (mode == 2)
            {
                active = 0;
                ply_stat_one_draw(app, x, y, slot, 5, active);
            }
            else if (chr >= 0)
            {
                x = 12;
                y = 227 + slot * 100;
                int winFlags = 8;
                // The list row for the cursor gets window flag 16384 when sys_save[31] is set. An
                // open dialog drops that flag and registers no touch area for the row.
                if (cur == slot && app.sys_save[31] != 0)
                {
                    winFlags |= 16384;
                }
                if (app.dialogFlg != 0)
                {
                    winFlags = 8;
                }
                window_draw(app, x, y, 936, 95, winFlags, 0, 100);
                ply_stat_one_draw(app, x, y, slot, 6, 0);
                if (app.dialogFlg == 0)
                {
                    sys_key_req(14 + slot, x, y, 936, 95, 1, 2);
                }
            }
        }
    }

    /// <summary>
    /// Mode 1 is the battle layout: slots 110 apart with a scaled background per member. The active
    /// slot is the head of the action queue, or none while the screen scroll is moving or the head
    /// is not a player. Mode 7 draws framed panels 240 apart with face and name, mode 2 draws at
    /// the origin, and other modes stack rows 144 apart, with selCurPos active. Each call counts
    /// ply_stat_draw_flg down by one when not_flip_cnt is 0.
    /// </summary>
    private void ply_stat_one_draw_sub(GameLib app, int xx, int yy, int mode)
    {
        int slot;
        int ptn;
        int x;
        int y;
        int active;
        int curSlot;
        int chr;
        int slotMax;
        if (mode == 1)
        {
            curSlot = app.btl_act_que_tbl[0];
            if (shared_data.btl_scr_ofs_x != shared_data.btl_scr_ofs_x_sub || app.btl_act_que_tbl[0] >= app.btl_ply_max)
            {
                curSlot = -1;
            }
            slotMax = 4;
        }
        else
        {
            curSlot = app.selCurPos;
            slotMax = 4;
        }

        if (mode == 1)
        {
            for (slot = 0; slot < 4; slot++)
            {
                chr = app.scr_hensu[269 + slot];
                if (chr != -1)
                {
                    int winCol = 1;
                    // During target selection (btl_pha 6) every chosen target is highlighted.
                    // Otherwise only the acting player's slot is highlighted.
                    if (app.btl_pha == 6)
                    {
                        if (target_set_chk(app, slot) != 0)
                        {
                            winCol = 0;
                        }
                    }
                    else if (slot == curSlot && slot < app.btl_ply_max && app.act_chr_flg)
                    {
                        winCol = 0;
                    }
                    int colorPer;
                    int scaleW = 123788;
                    int scaleH = 154475;
                    // Converts the 16.16 scales to percentages: 123788 gives 189 and 154475 gives
                    // 236.
                    int perW = (scaleW * 100 + 58982) / 65535;
                    int perH = (scaleH * 100 + 58982) / 65535;
                    colorPer = 100;
                    if (winCol == 0)
                    {
                        colorPer = icade_col_par_get();
                    }
                    draw_ptn_sub2(app, win_col_ptn_tbl[winCol], xx + slot * 110 + 4, yy + 4, perW, perH, 0, 75, colorPer, 0, 0, 0, 0, 0, 0);
                }
            }
        }

        if (mode != 1)
        {
            for (slot = 0; slot < slotMax; slot++)
            {
                active = 0;
                chr = app.scr_hensu[269 + slot];
                if (mode == 7)
                {
                    x = xx + slot * 240;
                    y = yy;
                    if (chr >= 0)
                    {
                        window_draw(app, x, y, 240, 107, 16, 2, 100);
                        window_draw(app, x, y + 25, 240, 82, 16, 4, 100);
                        ptn = 314 + chr;
                        draw_ptn_sub2(app, ptn, x + 107, y + 7 - 2, 100, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0);
                        int barWidth = 4620;
                        draw_ptn_sub2(app, 130, x + 3, y + 24, barWidth, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0);
                        setFont(0, 18);
                        __setColor(app, 0xFFFFFF);
                        drawString_sub(app, get_chr_name(app, chr), x + 26, y + 6, 8);
                        setFont(0, 24);
                    }
                }
                else if (mode == 2)
                {
                    // Mode 2 puts each slot at the origin and leaves the placement to
                    // ply_stat_one_draw.
                    x = y = 0;
                }
                else
                {
                    x = xx;
                    y = yy + slot * 144;
                    if (chr >= 0)
                    {
                        // The mode tests here can never be true here, because modes 7 and 8 are
                        // handled above. In practice, any slot other than selCurPos is drawn
                        // inactive.
                        if (slot == curSlot && mode != 7 && mode != 8)
                        {
                            active = 1;
                        }
                    }
                }
                if (chr >= 0)
                {
                    ply_stat_one_draw(app, x, y, slot, mode, active);
                }
                if (mode == 7 && chr >= 0)
                {
                    window_draw(app, x, y, 240, 107, 1, 11, 100);
                }
            }
        }
        else
        {
            // Battle status is drawn in two passes, mode 1 for every member and then mode 12.
            // Everything in the second pass lands on top of all first-pass panels. Both passes use
            // the same highlight rule.
            bool selected;
            for (slot = 0; slot < slotMax; slot++)
            {
                active = 0;
                x = xx + slot * 110;
                y = yy;
                selected = false;
                if (app.btl_pha == 6)
                {
                    if (target_set_chk(app, slot) != 0)
                    {
                        selected = true;
                    }
                }
                else if (slot == curSlot && slot < app.btl_ply_max && app.act_chr_flg)
                {
                    selected = true;
                }
                if (selected)
                {
                    active = 1;
                }
                if (app.scr_hensu[269 + slot] >= 0)
                {
                    ply_stat_one_draw(app, x, y, slot, 1, active);
                }
            }
            for (slot = 0; slot < slotMax; slot++)
            {
                active = 0;
                x = xx + slot * 110;
                y = yy;
                if (app.scr_hensu[269 + slot] >= 0)
                {
                    selected = false;
                    if (app.btl_pha == 6)
                    {
                        if (target_set_chk(app, slot) != 0)
                        {
                            selected = true;
                        }
                    }
                    else if (slot == curSlot && slot < app.btl_ply_max && app.act_chr_flg)
                    {
                        selected = true;
                    }
                    if (selected)
                    {
                        active = 1;
                    }
                    ply_stat_one_draw(app, x, y, slot, 12, active);
                }
            }
        }

        if (app.ply_stat_draw_flg > 0 && app.not_flip_cnt == 0)
        {
            app.ply_stat_draw_flg--;
        }
    }
}
