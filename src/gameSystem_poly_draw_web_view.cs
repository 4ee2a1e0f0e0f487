/*
 * Gathers assorted helpers for the game system. It resolves bundle file paths under the current
 * storage root and pads numbers and strings to fixed widths. It converts Shift-JIS bytes to text
 * through a table that sjis_tbl_set must load first, and reads and writes little-endian values in
 * byte buffers. It builds rectangles, ellipse sectors and rounded rectangles out of line and
 * triangle polygons, and draws the quit / return-to-title dialog. It also captures the screen,
 * switches the camera between full-device and letterboxed views, and drives native plugin calls
 * for the network check, news window and web view. Item counts are tallied into slots and sent in
 * one batch, after which the tally is reset.
 */
using UnityEngine;
using System;
using System.Text;

public partial class gameSystem
{
    /// <summary>
    /// Maps a Shift-JIS code to its Unicode character. The key is the single byte for one-byte
    /// codes, or the lead byte shifted left 8 and ORed with the trail byte. sjis_tbl_set fills it
    /// and sjis_to_unicode reads it.
    /// </summary>
    public System.Collections.Generic.Dictionary<int, char> uni = new System.Collections.Generic.Dictionary<int, char>();
    /// <summary>
    /// Result of the last Binding.netWorkCheck. network_act_chk returns this cached value without
    /// asking again unless its mode is 0.
    /// </summary>
    public bool network_act;
    public int analytics_item_cnt;
    /// <summary>
    /// 1 while a news window has been requested and not yet released. This makes news_window_ctrl
    /// send its request once and news_window_release act only after a request.
    /// </summary>
    public int news_flg;
    /// <summary>
    /// Web view state advanced by web_view_ctrl: 0 idle, 1 set by web_view_req, 2 view showing, 3
    /// no network.
    /// </summary>
    public int web_view_ctrl_pha;
    /// <summary>
    /// Margins in device pixels from the bottom (md), left (ml), right (mr) and top (mt) edges,
    /// computed by web_view_req and passed to GSYS.webViewReq.
    /// </summary>
    public int web_view_md;
    public int web_view_ml;
    public int web_view_mr;
    public int web_view_mt;
    /// <summary>
    /// Web view rectangle in game coordinates, kept for web_view_ctrl_draw to frame. Its x is
    /// shifted by -screen_ofx.
    /// </summary>
    public int web_view_window_h;
    public int web_view_window_w;
    public int web_view_window_x;
    public int web_view_window_y;
    /// <summary>
    /// Parallel tally slots: an item number and its running total. analytics_item_cnt counts the
    /// slots in use, and new items are dropped once all 101 are taken.
    /// </summary>
    public int[] analytics_item_req_idx = new int[101];
    public int[] analytics_item_req_val = new int[101];
    /// <summary>
    /// Two-element point buffer reused for each corner that drawRectPolyAng hands to spr_rotate2.
    /// </summary>
    public int[] e_pos = new int[2];
    /// <summary>
    /// Indexed by digit count in NumKeta. The entry is added to num and the first character of the
    /// resulting string is dropped.
    /// </summary>
    public int[] num_keta_tbl;
    // The GSP shop's purchases tallied for analytics (analytics_item_req): {item number, items in a set
    // (the divisor), the item number tallied}, ended by -1; the rows of kakin_item_para.
    public int[][] analytics_item_send_idx_tbl = { new int[] { 310, 1, 310 }, new int[] { 1, 10, 1 }, new int[] { -1 } };
    /// <summary>
    /// NumKeta prefixes this to the number and keeps the text from index 9 - width onward, so it
    /// must be at least that long.
    /// </summary>
    public string nums;
    public string web_view_url;
    /// <summary>
    /// Used in place of texture_tbl, with the same indexes, when japan is false.
    /// </summary>
    public string[] e_texture_tbl;
    // System textures loaded into slots 74-83 (buttons, pad, notice banner …).
    public string[] texture_tbl = { "sys_tex_00", "sys_tex_01", "sys_tex_02", "sys_tex_03", "sys_tex_04", "sys_tex_05", "sys_tex_06", "sys_tex_07", "sys_tex_08", "sys_tex_09" };
    // Images kept in the downloaded bundles data01, data02 ... (none: they load from Resources).
    public string[][] data_in_bundle_tbl = new string[0][];
    /// <summary>
    /// Returns the path of the dataNN.bin bundle holding fname. NN is the matching row index plus
    /// one, in two digits: a match in row 0 gives data01.bin. The path lies under sdcard_path when
    /// storage_mode is 1, else under mem_path. With the empty table this field is declared with,
    /// nothing matches and the method returns null.
    /// </summary>
    public string get_data_bundle_name(string fname)
    {
        int i, j;
        string st;

        if (storage_mode == 1)
            st = sdcard_path;
        else
            st = mem_path;

        for (i = 0; i < data_in_bundle_tbl.Length; i++)
        {
            for (j = 0; j < data_in_bundle_tbl[i].Length; j++)
            {
                // An exact name match wins. An entry starting with '@' is a pattern that matches
                // any fname containing the rest of the entry, but only when fname does not contain
                // "png".
                if (data_in_bundle_tbl[i][j] == fname)
                {
                    return string.Format("{0}{1}{2:D2}.bin", st, "data", (1 + i));
                }
                else if (data_in_bundle_tbl[i][j][0] == '@' && fname.IndexOf("png") < 0 && fname.IndexOf(data_in_bundle_tbl[i][j].Substring(1)) >= 0)
                {

                    return string.Format("{0}{1}{2:D2}.bin", st, "data", (1 + i));
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Always data00.bin under the same storage root that get_data_bundle_name uses.
    /// </summary>
    public string get_bgm_bundle_name()
    {
        string st;
        string name = string.Format("{0}{1:D2}.bin", "data", 0);

        if (storage_mode == 1)
            st = sdcard_path;
        else
            st = mem_path;

        return st + name;
    }

    /// <summary>
    /// Always data07.bin under the same storage root.
    /// </summary>
    public string get_bvoice_bundle_name()
    {
        string st;
        string name = string.Format("{0}{1:D2}.bin", "data", 7);

        if (storage_mode == 1)
            st = sdcard_path;
        else
            st = mem_path;

        return st + name;
    }

    private void vib_set()
    {
        gameLibWork.vib_cnt = 1;
    }

    private bool drawAtPointMapBuff_Write_id_init()
    {
        return true;
    }

    private void drawAtPointMapBuff_Write_id_end()
    {

    }

    private void SprReqSort(int st, int ed)
    {

    }

    private void SprReqTrans(int st, int ed, int mode)
    {

    }

    /// <summary>
    /// Pads str with spaces up to keta characters. A keta below 10 right-aligns, padding on the
    /// left. A keta of 10 or more left-aligns to width keta % 10. For example ("ab", 4) gives "
    /// ab" and ("ab", 14) gives "ab  ". Strings already that long come back unchanged.
    /// </summary>
    private string StrKeta(GameLib app, string str, int keta)
    {
        int i;
        int ketaf = 0;
        if (keta >= 10)
        {
            ketaf = 1;
            keta = keta % 10;
        }
        for (i = str.Length; i < keta; i++)
        {
            if (ketaf != 0)
            {
                str = str + " ";
            }
            else
            {
                str = " " + str;
            }
        }

        return str;
    }

    /// <summary>
    /// Formats num to a fixed width, using the same rule as StrKeta: a width of 10 or more selects
    /// the second style, with width keta % 10.
    /// </summary>
    private string NumKeta(GameLib app, int num, int keta)
    {
        int ketaf = 0;

        if (keta >= 10)
        {
            ketaf = 1;
            keta = keta % 10;
        }

        string strval;

        // First style: the decimal string of num plus num_keta_tbl[keta], with its first character
        // removed (kept whole when keta is 0). A negative num is made positive and loses one digit
        // of width, and the removed first character is replaced by '-'.
        if (ketaf == 0)
        {
            if (num < 0)
            {
                num *= -1;
                keta--;
                string str2 = string.Empty + (num + num_keta_tbl[keta]);
                str2 = string.Format("-{0}", str2.Substring(1));
                strval = str2;
            }
            else
            {
                string str2 = string.Empty + (num + num_keta_tbl[keta]);
                if (keta != 0)
                {
                    str2 = str2.Substring(1);
                }
                strval = str2;
            }
        }
        else
        {
            // Second style: nums followed by num, cut from index 9 - keta. A negative num lowers
            // keta by one, so the cut starts one character later.
            if (num < 0)
                keta--;

            string str2 = nums + num;
            str2 = str2.Substring(9 - keta);
            strval = str2;
        }

        return strval;
    }

    private void key_make(GameLib app)
    {
    }

    /// <summary>
    /// Doubles the coordinates when draw_pos_bai_flg is set, then adds the shared 2D offset before
    /// calling the three-argument drawString.
    /// </summary>
    private void drawString(string str, int x, int y, int pri, int buff_mode)
    {
        if (draw_pos_bai_flg != 0)
        {
            x *= 2;
            y *= 2;
        }
        x += shared_data.sys_2d_ofs_x;
        y += shared_data.sys_2d_ofs_y;

        drawString(str, x, y);
    }

    /// <summary>
    /// Loads the system texture for idx into texture slot 74 + idx and keeps its handle in
    /// sys_tex_font[idx]. The name comes from texture_tbl or e_texture_tbl by language, and idx 10
    /// gets "1" appended to its name.
    /// </summary>
    public void image_set_tbl(int idx)
    {
        string fname;
        if (japan)
        {
            fname = texture_tbl[idx];
        }
        else
        {
            fname = e_texture_tbl[idx];
        }
        if (idx == 10)
        {
            fname = fname + "1";
        }
        shared_data.sys_tex_font[idx] = makeTexture_png(74 + idx, fname, 1);
    }

    /// <summary>
    /// Loads system textures 0-9 into slots 74-83 through image_set_tbl.
    /// </summary>
    private void app_image_load()
    {
        for (int i = 0; i < 10; i++)
        {
            image_set_tbl(i);
        }
    }

    /// <summary>
    /// Frees the ten system textures and marks their handles -1. It raises res_unload_req_flg so
    /// the resource unload is requested.
    /// </summary>
    private void app_image_delate(GameLib app)
    {
        for (int i = 0; i < 10; i++)
        {
            deleteTexture2(shared_data.sys_tex_font[i]);
            shared_data.sys_tex_font[i] = -1;
            GSYS.res_unload_req_flg = 1;
        }
    }

    /// <summary>
    /// Finds the first empty tex_tbl slot from 74 to 196 and loads the idx texture there, choosing
    /// the name by language. It returns the handle, or -1 when every slot is in use.
    /// </summary>
    private int FontReq(int idx)
    {
        int j;
        int no = -1;

        for (j = 74; j < 197; j++)
        {
            if (tex_tbl[j] == null)
            {
                break;
            }
        }

        if (j < 197)
        {
            if (japan)
            {
                no = makeTexture(j, texture_tbl[idx], 1);
            }
            else
            {
                no = makeTexture(j, e_texture_tbl[idx], 1);
            }
        }

        return no;
    }

    private void FontFree(int no)
    {
        deleteTexture(no);
    }

    /// <summary>
    /// Draws pattern img_idx at a uniform zoom of size through draw_ptn_sub2. alpha_flg 1 draws at
    /// alpha KEY_DIR_ANA_ALL and 2 passes draw flag 4096.
    /// </summary>
    private void drawTex3D_old(GameLib _p_app, int img_idx, int x, int y, int z, int alpha_flg, int size, int ang, int hanten, int pri)
    {
        int ptn = img_idx * 4;
        int ptn2 = _p_app.all_idx[img_idx];

        int calpha = 100;
        int flg = 0;
        if (alpha_flg == 1)
        {
            calpha = KEY_DIR_ANA_ALL;
        }
        if (alpha_flg == 2)
        {
            flg = 4096;
        }

        // The flip flag is shared state, so it is set only around this one draw and cleared after
        // it; otherwise later sprites would also be flipped.
        if (hanten != 0)
        {
            shared_data.sprite_hanten_flg = 1;
        }
        draw_ptn_sub2(_p_app, img_idx, x, y, size, size, flg, calpha, 100, 0, 0, 0, 0, ang, pri);
        if (hanten != 0)
        {
            shared_data.sprite_hanten_flg = 0;
        }
    }

    /// <summary>
    /// Draws sprite pattern ptn from its atlas image. all_idx maps the pattern to an image, and
    /// all_ptn holds four ints per pattern (x, y, w, h of the source rectangle), so ptn 3 reads
    /// all_ptn[12..15]. ofx..ofh adjust that rectangle.
    /// </summary>
    private void draw_ptn_sub2(GameLib _p_app, int ptn, int x, int y, int zoomx, int zoomy, int flg, int alpha, int rgb_alpha,
                                   int ofx, int ofy, int ofw, int ofh, int deg, int pri)
    {
        int i1, x1, y1, w1, h1;

        int img = _p_app.all_idx[ptn];
        // An image handle of -1 means the texture is not loaded, so nothing is drawn.
        if (shared_data.all_img[img] == -1)
            return;

        i1 = ptn * 4;

        int zf;
        zf = 1;

        x1 = _p_app.all_ptn[i1 + 0] + ofx;
        y1 = _p_app.all_ptn[i1 + 1] + ofy;
        w1 = _p_app.all_ptn[i1 + 2] + ofw;
        h1 = _p_app.all_ptn[i1 + 3] + ofh;

        SprReqSub(shared_data.all_img[img], x, y, x1, y1,
            w1, h1, 0, 0, zf * zoomx, zf * zoomy, deg,
            pri, flg, alpha, rgb_alpha);
    }

    /// <summary>
    /// Same as draw_ptn_sub2 but with float zoom, passed on to SprReqSubF.
    /// </summary>
    private void draw_ptn_sub2f(GameLib _p_app, int ptn, int x, int y, float zoomx, float zoomy, int flg, int alpha, int rgb_alpha,
                                    int ofx, int ofy, int ofw, int ofh, int deg, int pri)
    {
        int i1, x1, y1, w1, h1;

        int img = _p_app.all_idx[ptn];
        if (shared_data.all_img[img] == -1)
            return;

        i1 = ptn * 4;

        int zf;
        zf = 1;

        x1 = _p_app.all_ptn[i1 + 0] + ofx;
        y1 = _p_app.all_ptn[i1 + 1] + ofy;
        w1 = _p_app.all_ptn[i1 + 2] + ofw;
        h1 = _p_app.all_ptn[i1 + 3] + ofh;

        SprReqSubF(shared_data.all_img[img], x, y, x1, y1,
            w1, h1, 0, 0, zoomx, zoomy, deg,
            pri, flg, alpha, rgb_alpha);
    }

    /// <summary>
    /// Maps alpha_mode to the fill flag: 0 gives 1 (half alpha), 1 gives 2 (additive), and any
    /// other mode gives 3.
    /// </summary>
    private void fillRectHalfAng(int x, int y, int z, int wh, int ht, int color, int ang)
    {
        if (shared_data.alpha_mode == 0)
        {
            fillRectPolyAng(x, y, z, wh, ht, color, 1, ang);
        }
        else if (shared_data.alpha_mode == 1)
        {
            fillRectPolyAng(x, y, z, wh, ht, color, 2, ang);
        }
        else
        {
            fillRectPolyAng(x, y, z, wh, ht, color, 3, ang);
        }
    }

    private void drawRectHalf(int x, int y, int z, int w, int h, int color, int ang)
    {
        drawRectPolyAng(x, y, z, w, h, color, 1, ang);
    }

    /// <summary>
    /// Rectangle outline with its corners listed clockwise from top-left. It can be rotated by ang
    /// degrees about its centre (x + w/2, y + h/2) before the four closing lines are drawn.
    /// </summary>
    private void drawRectPolyAng(int x, int y, int z, int w, int h, int color, int flg, int ang)
    {
        int[] hosu = new int[] { x, y, x + w, y, x + w, y + h, x, y + h };

        if (ang != 0)
        {
            // Brings ang into 0..359 before rotating. For example -90 becomes 270 and 450 becomes
            // 90.
            while (ang >= 360)
            {
                ang -= 360;
            }

            while (ang < 0)
            {
                ang += 360;
            }

            // Each corner is copied into e_pos, rotated in place by spr_rotate2, then copied back.
            e_pos[0] = hosu[0];
            e_pos[1] = hosu[1];
            spr_rotate2(ang, x + (w >> 1), y + (h >> 1), e_pos);
            hosu[0] = e_pos[0];
            hosu[1] = e_pos[1];

            e_pos[0] = hosu[2];
            e_pos[1] = hosu[3];
            spr_rotate2(ang, x + (w >> 1), y + (h >> 1), e_pos);
            hosu[2] = e_pos[0];
            hosu[3] = e_pos[1];

            e_pos[0] = hosu[4];
            e_pos[1] = hosu[5];
            spr_rotate2(ang, x + (w >> 1), y + (h >> 1), e_pos);
            hosu[4] = e_pos[0];
            hosu[5] = e_pos[1];

            e_pos[0] = hosu[6];
            e_pos[1] = hosu[7];
            spr_rotate2(ang, x + (w >> 1), y + (h >> 1), e_pos);
            hosu[6] = e_pos[0];
            hosu[7] = e_pos[1];
        }

        drawLinePoly(hosu[0], hosu[1], hosu[2], hosu[3], z, color, flg);
        drawLinePoly(hosu[2], hosu[3], hosu[4], hosu[5], z, color, flg);
        drawLinePoly(hosu[4], hosu[5], hosu[6], hosu[7], z, color, flg);
        drawLinePoly(hosu[6], hosu[7], hosu[0], hosu[1], z, color, flg);
    }


    /// <summary>
    /// Sector fill at half alpha for alpha_mode 0 and additive for 1. Any other mode draws nothing.
    /// </summary>
    private void fillCircleHalf(int rx, int ry, int cen_x, int cen_y, int z, int color, int fast_angle, int angle_max)
    {
        if (shared_data.alpha_mode == 0)
        {
            fillCirclePoly(rx, ry, cen_x, cen_y, z, color, fast_angle, angle_max, 1);
        }
        else if (shared_data.alpha_mode == 1)
        {
            fillCirclePoly(rx, ry, cen_x, cen_y, z, color, fast_angle, angle_max, 2);
        }
    }

    /// <summary>
    /// Filled ellipse sector about (cen_x, cen_y) from fast_angle to angle_max degrees, as a fan of
    /// triangles 10 degrees wide. Angles run clockwise on screen from the right: 0 right, 90 down,
    /// 180 left, 270 up. flg is passed on as the triangle blend (1 half alpha, 2 additive).
    /// </summary>
    private void fillCirclePoly(int rx, int ry, int cen_x, int cen_y, int z, int color, int fast_angle, int angle_max, int flg)
    {
        int ang, ang2;

        // Steps 10 degrees at a time and shortens the last step to end exactly at angle_max. For
        // example 0..25 draws 0-10, 10-20 and 20-25. cos_get and sin_get results are divided by
        // 65536 to scale the radius, and the integer division truncates toward zero.
        for (ang = fast_angle; ang < angle_max; ang = ang2)
        {
            ang2 = (ang + 10 < angle_max) ? ang + 10 : angle_max;
            fillTrianglePoly(cen_x, cen_y,
                cen_x + rx * cos_get(ang) / 65536, cen_y + ry * sin_get(ang) / 65536,
                cen_x + rx * cos_get(ang2) / 65536, cen_y + ry * sin_get(ang2) / 65536, z, color, flg);
        }
    }

    /// <summary>
    /// Two-colour form of fillCirclePoly: the sector shades from color at fast_angle to color2 at
    /// angle_max, each triangle taking the colour of its two rim points. flg 1 draws at half alpha,
    /// 2 additive, anything else opaque.
    /// </summary>
    private void fillCirclePoly2(int rx, int ry, int cen_x, int cen_y, int z, int color, int color2, float fast_angle, int angle_max, int flg)
    {
        // fast_angle is truncated to an int start angle.
        int ang, ang2, sta = (int)fast_angle;
        int blend = Glb.Def.SPR_BLEND_NORMAL;
        float a = 1.0f;
        Color col0, col1;

        if (flg == 1)
        {
            a = 0.5f;
        }
        else if (flg == 2)
        {
            blend = Glb.Def.SPR_BLEND_ADD;
        }
        // The loop runs only when sta < angle_max, so the span angle_max - sta passed to
        // circle_poly_col is never zero.
        for (ang = sta; ang < angle_max; ang = ang2)
        {
            ang2 = (ang + 10 < angle_max) ? ang + 10 : angle_max;
            // Each triangle's first rim point and the centre take the start-edge colour, and its
            // second rim point the end-edge colour. Positions are measured from the start angle.
            col0 = circle_poly_col(color, color2, ang - sta, angle_max - sta, a);
            col1 = circle_poly_col(color, color2, ang2 - sta, angle_max - sta, a);
            fillTriangle(cen_x, cen_y,
                cen_x + rx * cos_get(ang) / 65536, cen_y + ry * sin_get(ang) / 65536,
                cen_x + rx * cos_get(ang2) / 65536, cen_y + ry * sin_get(ang2) / 65536, blend, col0, col0, col1);
        }
    }

    // 0xRRGGBB の color から color2 へ pos/max の割合で寄せた色
    private Color circle_poly_col(int color, int color2, int pos, int max, float a)
    {
        // Each channel is mixed in integer arithmetic, so fractions are truncated. For example red
        // 0xFF toward 0x00 at pos 30 of max 90 gives 255 + (-255 * 30 / 90) = 170, while blue 0x00
        // toward 0xFF gives 85.
        float r = ((color >> 16) & 0xff) + (((color2 >> 16) & 0xff) - ((color >> 16) & 0xff)) * pos / max;
        float g = ((color >> 8) & 0xff) + (((color2 >> 8) & 0xff) - ((color >> 8) & 0xff)) * pos / max;
        float b = (color & 0xff) + ((color2 & 0xff) - (color & 0xff)) * pos / max;
        return new Color(r / 255.0f, g / 255.0f, b / 255.0f, a);
    }

    /// <summary>
    /// A round rectangle whose corner size equals its whole size, which gives the ellipse of radii
    /// rx, ry centred on (x, y).
    /// </summary>
    private void _fillCircle(int x, int y, int rx, int ry)
    {
        fillRoundRect(x - rx, y - ry, rx * 2, ry * 2, rx * 2, ry * 2);
    }

    /// <summary>
    /// Outline at half alpha for alpha_mode 0 and additive for 1. Any other mode draws nothing.
    /// </summary>
    private void drawCircleHalf(int rx, int ry, int cen_x, int cen_y, int z, int color, int fast_angle, int angle_max)
    {
        if (shared_data.alpha_mode == 0)
        {
            drawCirclePoly(rx, ry, cen_x, cen_y, z, color, fast_angle, angle_max, 1);
        }
        else if (shared_data.alpha_mode == 1)
        {
            drawCirclePoly(rx, ry, cen_x, cen_y, z, color, fast_angle, angle_max, 2);
        }
    }

    /// <summary>
    /// Ellipse arc outline, the same sector as fillCirclePoly drawn as 10-degree line segments.
    /// </summary>
    private void drawCirclePoly(int rx, int ry, int cen_x, int cen_y, int z, int color, int fast_angle, int angle_max, int flg)
    {
        int ang, ang2;

        for (ang = fast_angle; ang < angle_max; ang = ang2)
        {
            ang2 = (ang + 10 < angle_max) ? ang + 10 : angle_max;
            drawLinePoly(cen_x + rx * cos_get(ang) / 65536, cen_y + ry * sin_get(ang) / 65536,
                cen_x + rx * cos_get(ang2) / 65536, cen_y + ry * sin_get(ang2) / 65536, z, color, flg);
        }
    }

    private void _drawCircle(int x, int y, int rx, int ry)
    {
        drawRoundRect(x - rx, y - ry, rx * 2, ry * 2, rx * 2, ry * 2);
    }

    private void fillRoundRectHalf(int w, int h, int rw, int rh, int x, int y, int z, int color)
    {
        fillRoundRectPoly(w, h, rw, rh, x, y, z, color, 1);
    }

    /// <summary>
    /// Corner sizes are clamped to the box, and their halves (rx, ry) are the corner radii. Three
    /// strips fill the straight parts and four quarter sectors round the corners. For example
    /// w=100, h=40, rw=rh=20 gives strips (x+10, y, 80, 10), (x, y+10, 100, 20) and (x+10, y+30,
    /// 80, 10).
    /// </summary>
    private void fillRoundRectPoly(int w, int h, int rw, int rh, int x, int y, int z, int color, int flg)
    {
        int rx, ry;

        if (rw > w)
        {
            rw = w;
        }
        if (rh > h)
        {
            rh = h;
        }
        rx = rw / 2;
        ry = rh / 2;
        fillRectPoly(x + rx, y, z, w - rw, ry, color, flg);
        fillRectPoly(x, y + ry, z, w, h - rh, color, flg);
        fillRectPoly(x + rx, y + h - ry, z, w - rw, ry, color, flg);
        // The corner sectors are top-left 180-269, top-right 270-359, bottom-right 0-89 and
        // bottom-left 90-179. The two bottom centres sit one pixel higher.
        fillCirclePoly(rx, ry, x + rx, y + ry, z, color, 180, 269, flg);
        fillCirclePoly(rx, ry, x + w - rx, y + ry, z, color, 270, 359, flg);
        fillCirclePoly(rx, ry, x + w - rx, y + h - ry - 1, z, color, 0, 89, flg);
        fillCirclePoly(rx, ry, x + rx, y + h - ry - 1, z, color, 90, 179, flg);
    }

    private void drawRoundRectHalf(int w, int h, int rw, int rh, int x, int y, int z, int color)
    {
        drawRoundRectPoly(w, h, rw, rh, x, y, z, color, 1);
    }

    /// <summary>
    /// Outline form of fillRoundRectPoly. Four straight edges run between the corners, and quarter
    /// arcs are drawn with the same angles and centres as the fill.
    /// </summary>
    private void drawRoundRectPoly(int w, int h, int rw, int rh, int x, int y, int z, int color, int flg)
    {
        int rx, ry;

        if (rw > w)
        {
            rw = w;
        }
        if (rh > h)
        {
            rh = h;
        }
        rx = rw / 2;
        ry = rh / 2;
        drawLinePoly(x + rx, y, x + w - rx, y, z, color, flg);
        drawLinePoly(x + w, y + ry, x + w, y + h - ry, z, color, flg);
        drawLinePoly(x + w - rx, y + h, x + rx, y + h, z, color, flg);
        drawLinePoly(x, y + h - ry, x, y + ry, z, color, flg);
        drawCirclePoly(rx, ry, x + rx, y + ry, z, color, 180, 269, flg);
        drawCirclePoly(rx, ry, x + w - rx, y + ry, z, color, 270, 359, flg);
        drawCirclePoly(rx, ry, x + w - rx, y + h - ry - 1, z, color, 0, 89, flg);
        drawCirclePoly(rx, ry, x + rx, y + h - ry - 1, z, color, 90, 179, flg);
    }

    /// <summary>
    /// For alpha_mode 0 the 0xRRGGBB colour is drawn at half alpha with normal blend. For any other
    /// mode it is drawn opaque with additive blend.
    /// </summary>
    private void drawLineHalf(int x, int y, int x2, int y2, int z, int color)
    {
        if (shared_data.alpha_mode == 0)
        {
            drawLine(x, y, x2, y2, new Color((((float)((int)((color >> 16) & 0xff))) / 255.0f), (((float)((int)((color >> 8) & 0xff))) / 255.0f), (((float)((int)(color & 0xff))) / 255.0f), 0.5f), 1, Glb.Def.SPR_BLEND_NORMAL);
        }
        else
        {
            drawLine(x, y, x2, y2, new Color((((float)((int)((color >> 16) & 0xff))) / 255.0f), (((float)((int)((color >> 8) & 0xff))) / 255.0f), (((float)((int)(color & 0xff))) / 255.0f), 1), 1, Glb.Def.SPR_BLEND_ADD);
        }
    }

    /// <summary>
    /// Line from (x, y) to (x2, y2) in 0xRRGGBB. flg 1 draws at half alpha with normal blend and flg
    /// 2 opaque with additive blend, as drawLineHalf does; any other flg draws opaque.
    /// </summary>
    private void drawLinePoly(int x, int y, int x2, int y2, int z, int color, int flg)
    {
        float a = 1.0f;
        int blend = Glb.Def.SPR_BLEND_NORMAL;

        if (flg == 1)
        {
            a = 0.5f;
        }
        else if (flg == 2)
        {
            blend = Glb.Def.SPR_BLEND_ADD;
        }
        drawLine(x, y, x2, y2, new Color((((float)((int)((color >> 16) & 0xff))) / 255.0f), (((float)((int)((color >> 8) & 0xff))) / 255.0f), (((float)((int)(color & 0xff))) / 255.0f), a), 1, blend);
    }

    /// <summary>
    /// Doubles position and size when draw_pos_bai_flg is set, adds the 2D offset to the position
    /// only, and truncates all four to int for the int overload.
    /// </summary>
    private void drawRect(float x, float y, float w, float h)
    {
        if (draw_pos_bai_flg != 0)
        {
            x *= 2;
            y *= 2;
            w *= 2;
            h *= 2;
        }
        x += shared_data.sys_2d_ofs_x;
        y += shared_data.sys_2d_ofs_y;

        drawRect((int)x, (int)y, (int)w, (int)h);
    }

    /// <summary>
    /// Little-endian 16-bit read. The sum can reach 65535, and the cast to short wraps it, so bytes
    /// FF FF read as -1.
    /// </summary>
    private short get_s_data_buff(byte[] buff, int pos)
    {
        return (short)((buff[pos + 0] & 0xff) + (buff[pos + 1] << 8));
    }

    /// <summary>
    /// Writes the low byte then the high byte. Bits above 16 are dropped.
    /// </summary>
    private void set_s_data_buff(int data, byte[] buff, int pos)
    {
        int i;

        for (i = 0; i < 2; i++)
        {
            buff[pos + i] = (byte)((data >> i * 8) & 0xff);
        }
    }

    /// <summary>
    /// Little-endian 32-bit read. The top byte shifted by 24 sets the sign, so bytes 00 00 00 80
    /// read as int.MinValue.
    /// </summary>
    private int get_i_data_buff(byte[] buff, int pos)
    {
        return (buff[pos + 0] & 0xff) + ((buff[pos + 1] & 0xff) << 8) + ((buff[pos + 2] & 0xff) << 16) + (buff[pos + 3] << 24);
    }

    /// <summary>
    /// Writes four bytes, lowest first, as the inverse of get_i_data_buff.
    /// </summary>
    private void set_i_data_buff(int data, byte[] buff, int pos)
    {
        int i;

        for (i = 0; i < 4; i++)
        {
            buff[pos + i] = (byte)((data >> i * 8) & 0xff);
        }
    }

    /// <summary>
    /// Degrees to radians, so 180 gives π.
    /// </summary>
    private float toRadians(float f)
    {
        return (float)(f * Math.PI / 180);
    }

    private int j_abs(int num)
    {
        if (num < 0)
            num *= -1;
        return num;
    }

    /// <summary>
    /// Builds uni from the "sjis" file, whose text is hexadecimal tokens separated by tabs or line
    /// breaks. Tokens alternate: a Shift-JIS code, then the Unicode code point it maps to. Runs of
    /// separators are skipped because the builder is empty. For example "41\t41\n" stores uni[0x41]
    /// = 'A'.
    /// </summary>
    public void sjis_tbl_set()
    {
        int i;
        int hex = 0;
        int dirt;
        byte[] dataText = sysFile.fread_buff("sjis", out dirt, true);
        StringBuilder sb = new StringBuilder();
        int sjis = 0;
        char uh = (char)0;
        for (i = 0; i < dirt; i++)
        {
            if (dataText[i] != '\t' && dataText[i] != '\r' && dataText[i] != '\n')
            {
                sb.Append((char)dataText[i]);
            }
            else if (sb.Length > 0)
            {
                if (hex == 0)
                {
                    // Convert.ToInt32 with base 16 throws FormatException on a token that is not
                    // hex.
                    sjis = Convert.ToInt32(sb.ToString(), 16);
                    hex = 1;
                }
                else
                {
                    uh = (char)Convert.ToInt32(sb.ToString(), 16);
                    // Dictionary.Add throws ArgumentException on a code already present, so the
                    // table cannot be loaded twice into the same dictionary.
                    uni.Add(sjis, uh);
                    hex = 0;
                }
                sb.Length = 0;
            }
        }
        // A last token with no separator after it is taken as the Unicode value for the code read
        // before it.
        if (sb.Length > 0)
        {
            uh = (char)Convert.ToInt32(sb.ToString(), 16);
            uni.Add(sjis, uh);
        }
    }

    /// <summary>
    /// Decodes up to length bytes from start, stopping at the end of buff. Bytes whose code is
    /// missing from uni are dropped from the result.
    /// </summary>
    private string sjis_to_unicode(sbyte[] buff, int start, int length)
    {
        int i;
        int j;
        byte c;
        byte c2;
        StringBuilder sb = new StringBuilder();

        for (i = 0; (i < length) && ((start + i) < buff.Length); i++)
        {
            c = (byte)buff[start + i];
            // Bytes 0x80-0x9F and 0xE0-0xFF are lead bytes. They are combined with the next byte,
            // so 0x82 0xA0 looks up key 0x82A0. The casts turn sbyte values such as -126 back into
            // 0x82.
            if ((c >= 0x80)
                && ((c < 0xA0) || (0xE0 <= c)))
            {
                c2 = (byte)buff[start + i + 1];
                i++;
                j = ((c << 8) | c2);
                if (uni.ContainsKey(j))
                {
                    char u = (char)uni[j];
                    sb.Append(u);
                }
            }
            else
            {
                j = c;
                if (uni.ContainsKey(j))
                {
                    sb.Append(uni[j]);
                }
            }
        }
        return sb.ToString();
    }

    /// <summary>
    /// Runs the quit / return-to-title dialog from game_end_flg. At 2 it closes the news window,
    /// puts the cursor on button 1 and moves the flag to 3. At 3 it draws the dialog and reads
    /// input, and at 5 it runs the fade-out effect. Button 0 confirms and button 1 cancels, which
    /// sets the flag to 4.
    /// </summary>
    private void draw_end_dialog(GameLib app)
    {
        int i, flg, len, x, y;
        int adbtn_se_flg = 0;

        if (gameLibWork.game_end_flg == 2)
        {
            news_window_release();
            gameLibWork.end_idx = 1;
            icade_key_csr_init();
        }

        if (gameLibWork.game_end_flg >= 2)
        {
            app.sysTim++;
            app.curTim = app.sysTim % 3;


            if (gameLibWork.game_end_flg > 2)
            {
                setFont(0, KEY_DIR_10);

                /* 画面をクリア */
                __setColor(app, 0);
                _fillRect(0, 0, 960, 640);

                x = 150;
                y = 90;
                window_draw(app, 0, 205, 960, 230, 1, 4, 100);

                app.end_idx = (byte)icade_key_csr_get(app.end_idx);

                __setColor(app, 0xffffff);
                // Game phases 7, 5 and 6 ask whether to quit the app. Every other phase asks
                // whether to return to the title and adds a red note about loading time.
                if (app.gamPha == 7 || app.gamPha == 5 || app.gamPha == 6)
                {
                    if (japan)
                    {
                        drawStringCenter("ゲームを終了しますか？", 480, 227);
                    }
                    else
                    {
                        drawStringCenter("Quit the game?", 480, 227);
                    }
                }
                else
                {
                    if (japan)
                    {
                        drawStringCenter("タイトルに戻りますか？", 480, 227);
                    }
                    else
                    {
                        drawStringCenter("Return to the title?", 480, 227);
                    }

                    __setColor(app, 0xff0000);
                    if (japan)
                    {
                        drawStringCenter("ご利用端末や端末内環境によって、アプリの起動や中断からのゲーム再開時、", 480, 450);
                        drawStringCenter("データの読み込みに多少時間がかかる場合があります。", 480, 478);
                    }
                    else
                    {
                        drawStringCenter("Depending on your device, it may take a short while to load the data", 480, 450);
                        drawStringCenter("when starting or restarting the game.", 480, 478);
                    }
                }
                // Button i is placed at 8 + sel_btn_pos_tbl[0,0] + (1 - i) * sel_btn_pos_tbl[0,2]
                // and labelled ask_str[1 - i]. The selected button is highlighted only when
                // sys_save[KEY_DIR_17] is nonzero.
                for (i = 0; i < 2; i++)
                {
                    len = 0;
                    flg = 8;
                    __setColor(app, 0xffffff);

                    if (i == app.end_idx)
                    {
                        if (app.sys_save[KEY_DIR_17] != 0)
                        {
                            flg |= 0x4000;
                            __setColor(app, 0xffff00);
                        }
                    }

                    sys_key_req_num_tag(i, 1);

                    window_draw(app, 8 + sel_btn_pos_tbl[0, 0] + (1 - i) *
                        sel_btn_pos_tbl[0, 2], 328,
                        sel_btn_pos_tbl[0, 1], 70, flg, len, 100);

                    if (japan)
                    {
                        drawString_sub(app, ask_str[1 - i], 8 + sel_btn_pos_tbl[0, 0]
                    + (1 - i) * sel_btn_pos_tbl[0, 2] + sel_btn_pos_tbl[0, 1] / 2, 352, 9);
                    }
                    else
                    {
                        drawString_sub(app, e_ask_str[1 - i], 8 + sel_btn_pos_tbl[0, 0]
                    + (1 - i) * sel_btn_pos_tbl[0, 2] + sel_btn_pos_tbl[0, 1] / 2, 352, 9);
                    }

                    sys_key_req(14 + i, 8 + sel_btn_pos_tbl[0, 0] + (1 - i) * sel_btn_pos_tbl[0, 2], 328, sel_btn_pos_tbl[0, 1], 70,
                        1 /*black_bar_flg*/,
                        2 /*adbtn_se_flg*/);
                }

                if (app.game_end_flg != 5)
                {
                    // A press on a button other than the current one only moves the cursor, and
                    // plays the move sound when touch_mode is 0. When touch_mode is not 0,
                    // adbtn_se_flg stays 0, so the same press also confirms.
                    if ((app.joyTrg & 0xc000) != 0)
                    {
                        i = get_sc_key_idx(app.joyTrg & 0xc000);
                        if (app.end_idx != i)
                        {
                            app.end_idx = (byte)i;
                            icade_key_csr_set(app.end_idx);
                            if (touch_mode == 0)
                            {
                                snd_req_sub(app, KEY_DIR_SC_UP, 1);
                                adbtn_se_flg = 1;
                            }
                        }
                        if (app.end_idx == i && adbtn_se_flg == 0)
                        {
                            snd_req_sub(app, KEY_DIR_SC_DN, 1);
                            if (i == 0)
                            {
                                // Before quitting or leaving, btl_shouhi_agp_num is passed to
                                // sint_add on kakin_hensu, which is then saved and refreshed. The
                                // count is cleared so it is not applied twice.
                                if (app.battle_flg && app.btl_shouhi_agp_num != 0)
                                {
                                    sint_add(app, app.kakin_hensu, 0, app.btl_shouhi_agp_num);
                                    data_idx_save_short(app, app.kakin_hensu, 6, 0, app.kakin_hensu.Length);
                                    kakin_point_update(app);
                                    app.btl_shouhi_agp_num = 0;
                                }

                                if (app.gamPha == 7 || app.gamPha == 5 || app.gamPha == 6)
                                {
                                    Application.Quit();
                                }
                                else
                                {
                                    // Returning to the title starts effect 14 and waits in state 5
                                    // instead of switching at once.
                                    efe_set(app, 14, 5, 0, 0, 0);
                                    app.game_end_flg = 5;
                                }
                            }
                            else
                            {
                                //キャンセル選択終了
                                app.game_end_flg = 4;
                                if (app.gamPha == 7)
                                {
                                    //コンティニュー画面の網掛けが崩れることがあるので
                                    sys_key_work_init();
                                    check_dem_key_csr_pos_set(app.selNum, -1);
                                }
                            }
                        }
                    }
                }
                else
                {
                    disp_efe_ctrl(app);

                    // Bit 128 of efe_draw_flg means the effect has finished. The screen is then
                    // cleared, the menu reset if it was open, and the game moved to phase 5 with
                    // the dialog closed (flag 4).
                    if ((app.efe_draw_flg & 128) != 0)
                    {
                        __setColor(app, 0);
                        _fillRect(0, 0, 960, 640);
                        if (app.mnuFlg != 0)
                        {
                            menu_work_init();
                        }
                        app.gamPha = 5;
                        app.game_end_flg = 4;
                        app.efe_draw_flg = 0;
                    }
                    else
                    {
                        efe_draw(app);
                    }
                }
            }
            else
            {
                gameLibWork.game_end_flg = 3;
            }
        }
    }

    // Set local offset for draw
    private void set_draw_pofs(float _pofs)
    {
        draw_pofs = _pofs;
    }

    /// <summary>
    /// Clears to black, then draws sys_tex_font[10] stretched to 1136x768 and centred on the
    /// 960x640 screen at (-88, -64). Clipping is off during the draw so the overhang can be drawn.
    /// init_start_end frees this texture afterward.
    /// </summary>
    public void init_start_draw()
    {
        __setColor(gameLibWork, 0);
        _fillRect(0, 0, 960, 640);
        clip_enable_flg = false;
        SprReqSubF(shared_data.sys_tex_font[10],
                                 -((1136 - 960) / 2),
                                 -((768 - 640) / 2),
                                 -1,
                                 -1,
                                 -1,
                                 -1,
                                 0,
                                 0,
                                 1136f / Iget_image_width(shared_data.sys_tex_font[10]),
                                 768f / Iget_image_height(shared_data.sys_tex_font[10]),
                                 0,
                                 -1,
                                 0,
                                 100,
                                 100);
        clip_enable_flg = true;
    }

    public void init_start_end()
    {
        deleteTexture2(shared_data.sys_tex_font[10]);
        shared_data.sys_tex_font[10] = -1;
        GSYS.res_unload_req_flg = 1;
    }

    /// <summary>
    /// Sets mv_req_flg, then plays the movie full screen so that any input cancels it. It uses
    /// AspectFill when mv_nexus_flg is 0 and Fill otherwise.
    /// </summary>
    public void play_movie(string fname)
    {
        Glb.Wk.mv_req_flg = 1;

        if (Glb.Wk.mv_nexus_flg == 0)
        {
            Handheld.PlayFullScreenMovie(fname, Color.black, FullScreenMovieControlMode.CancelOnInput, FullScreenMovieScalingMode.AspectFill);
            Handheld.PlayFullScreenMovie(fname, Color.black, FullScreenMovieControlMode.CancelOnInput, FullScreenMovieScalingMode.AspectFill);
        }
        else
        {
            Handheld.PlayFullScreenMovie(fname, Color.black, FullScreenMovieControlMode.CancelOnInput, FullScreenMovieScalingMode.Fill);
            Handheld.PlayFullScreenMovie(fname, Color.black, FullScreenMovieControlMode.CancelOnInput, FullScreenMovieScalingMode.Fill);
        }
    }

    /// <summary>
    /// Reads the pixels currently rendered, at the camera's full pixel size, into an ARGB32
    /// texture. The texture is stored in tex_tbl[197], just past the 74-196 range FontReq fills.
    /// screen_capture_delete empties that slot.
    /// </summary>
    public void screen_capture()
    {
        //Texture2Dオブジェクトを作成
        Texture2D texture = new Texture2D((int)camera.pixelWidth, (int)camera.pixelHeight, TextureFormat.ARGB32, false);

        //表示されている画面範囲を指定
        texture.ReadPixels(new Rect(0, 0, camera.pixelWidth, camera.pixelHeight), 0, 0);

        //Apply
        texture.Apply();

        tex_tbl[197] = texture;
    }

    /// <summary>
    /// Points the 2D camera at the whole device, with orthographic size half the pixel height and
    /// centred, so one unit is one device pixel. Clipping is set to the full device while the
    /// capture is drawn.
    /// </summary>
    public void capture_draw_start()
    {
        //カメラオフセット設定
        gcam.camera.rect = new Rect(0, 0, 1, 1);

        //カメラ設定
        gcam.camera.orthographicSize = camera.pixelHeight / 2;
        gcam.transform.position = new Vector3(camera.pixelWidth / 2, camera.pixelHeight / 2, 3000);

        setClip2(0, 0, camera.pixelWidth, camera.pixelHeight);
    }

    /// <summary>
    /// Flushes pending draw requests, then puts back the letterboxed viewport of screen_width x
    /// screen_height scaled by view_scale and centred on the device. For example a 1136x640 device
    /// with a 960x640 screen at scale 1 gives a viewport starting 88 pixels in.
    /// </summary>
    public void capture_draw_end()
    {
        int cam_ofx;
        float w, h;

        float f = 0;
        float ch = 0;

        req_flush(1);
        g2d_req_init(layer_zoom[cam_layer]);

        w = screen_width * view_scale;
        h = screen_height * view_scale;
        f = (camera.pixelWidth - w) / 2;
        ch = ((camera.pixelHeight - h) / 2);

        cam_ofx = 0;

        //カメラオフセット設定
        gcam.camera.rect = new Rect((f + cam_ofx) / camera.pixelWidth, ch / camera.pixelHeight, w / camera.pixelWidth, h / camera.pixelHeight);

        //カメラ設定
        gcam.camera.orthographicSize = screen_height / 2;
        gcam.transform.position = new Vector3(screen_width / 2, screen_height / 2, 3000);

        setClip(0, 0, screen_width, screen_height);
    }

    public void screen_capture_delete()
    {
        tex_tbl[197] = null;
    }

    /// <summary>
    /// Each plugin call here is bracketed by priritec_plugin_reset and priritec_plugin_end.
    /// </summary>
    private int crack_chk()
    {
        int result = 0;

        Binding.priritec_plugin_reset();
        result = Binding.crack_chk();
        Binding.priritec_plugin_end();

        return result;
    }

    private int xplay_chk()
    {
        int result = 0;

        result = Binding.xplay_chk();

        return result;
    }

    private int xplay_key_chk()
    {
        return Binding.xplay_key_chk();
    }

    /// <summary>
    /// ネットワーク接続確認
    /// </summary>
    /// <param name="mode">0のとき接続状態を取得し直す</param>
    /// <returns></returns>
    private bool network_act_chk(int mode)
    {
        if (mode == 0)
        {
            network_act = Binding.netWorkCheck();
        }

        return network_act;
    }

    private int jump_web_page2(string url, string err_url)
    {
        int result = 0;

        Binding.priritec_plugin_reset();
        result = Binding.jump_web_page2(url, err_url);
        Binding.priritec_plugin_end();

        return result;
    }

    private void otoiawase_req()
    {
        Binding.priritec_plugin_reset();
        Binding.otoiawase_req("YOUR_APP_ID");
        Binding.priritec_plugin_end();
    }

    private void news_window_init()
    {
        news_flg = 0;
    }

    /// <summary>
    /// Requests the news window once per open, at view_x + 4 and 100 pixels above the camera's
    /// bottom edge. The plugin is reset here and ended only in news_window_release, so the two must
    /// be paired.
    /// </summary>
    private void news_window_ctrl()
    {
        if (news_flg == 0)
        {
            int x = (int)(view_x + 4);
            int y = camera.pixelHeight - 100;

            news_flg = 1;
            Binding.priritec_plugin_reset();
            Binding.news_req(x, y);
        }
    }

    private void news_window_release()
    {
        if (news_flg != 0)
        {
            Binding.news_release();
            Binding.priritec_plugin_end();
            news_flg = 0;

        }
    }

    /// <summary>
    /// Call once per frame after web_view_req. It returns 1 only on the frame the view is closed
    /// with the SOFT1 key, and 0 otherwise or when idle.
    /// </summary>
    private int web_view_ctrl(GameLib app)
    {
        int response_flg = 0;
        switch (web_view_ctrl_pha)
        {
            case 1:
                // Mode 0 asks the plugin for fresh network status. Without a connection the state
                // moves to 3 and the view is never opened.
                if (network_act_chk(0))
                {
                    GSYS.webViewReq(web_view_url, web_view_ml, web_view_mt, web_view_mr, web_view_md);
                    web_view_ctrl_pha = 2;
                }
                else
                {
                    web_view_ctrl_pha = 3;
                }
                break;
            case 2:
                if ((app.joyTrg & _KEY_DIR_SOFT1) != 0)
                {
                    GSYS.webViewExit();
                    response_flg = 1;
                    web_view_ctrl_pha = 0;
                }
                else if (Input.GetKeyDown(KeyCode.PageUp) || Input.GetKeyDown(KeyCode.UpArrow))
                {
                    GSYS.webViewPageUp();
                }
                else if (Input.GetKeyDown(KeyCode.PageDown) || Input.GetKeyDown(KeyCode.DownArrow))
                {
                    GSYS.webViewPageDown();
                }
                break;
            case 3:
                if ((app.joyTrg & _KEY_DIR_SOFT1) != 0)
                {
                    GSYS.webViewExit();
                    response_flg = 1;
                    web_view_ctrl_pha = 0;
                }
                break;
        }
        return response_flg;
    }

    /// <summary>
    /// Draws a backdrop of colour 0x99000000, 10 pixels larger on every side than the web view
    /// rectangle. In state 3 it adds a white panel with the connection error centred on it, raised
    /// by KEY_DIR_SC_UP.
    /// </summary>
    private void web_view_ctrl_draw(GameLib app)
    {
        int x, y, w, h, ofs;

        ofs = 10;
        w = web_view_window_w + ofs * 2;
        h = web_view_window_h + ofs * 2;
        x = web_view_window_x - ofs;
        y = web_view_window_y - ofs;

        fillRectRGB(x, y, w, h, unchecked((int)0x99000000), 0, 1);

        switch (web_view_ctrl_pha)
        {
            case 3:
                ofs = KEY_DIR_SC_UP;
                w = web_view_window_w;
                h = web_view_window_h;
                x = web_view_window_x;
                y = web_view_window_y;

                __setColor(app, 0xffffff);
                fillRect(x, y, w, h);

                __setColor(app, 0);
                if (japan)
                {
                    drawStringCenter("通信できませんでした。通信状況をご確認ください。", 480, y + h / 2 - ofs);
                }
                else
                {
                    drawStringCenter("Could not connect to the network. Please check your signal.", 480, y + h / 2 - ofs);
                }
                break;
        }
    }

    /// <summary>
    /// Turns a game-space rectangle into device-pixel margins for the native web view, allowing for
    /// view_scale and the letterbox offset. It only records them and sets state 1; web_view_ctrl
    /// opens the view on its next call.
    /// </summary>
    private void web_view_req(string url, int mx, int my, int mw, int mh)
    {
        int ml, mt, mr, md;
        int v = 0;
        int sw, sh;
        float fval;
        float vs, nx = 0, ny = 0, vx, vy, cw, ch;

        vs = view_scale;
        cw = Glb.Wk.main_camear.pixelWidth;
        ch = Glb.Wk.main_camear.pixelHeight;

        sw = screen_width;
        sh = screen_height;
        fval = (float)Math.Round(sw * vs);   // 960*Z
        nx = fval;
        fval = (float)Math.Round(sh * vs);// 640*Z
        ny = fval;
        // vx,vy : デバイスでの表示X座標とY座標の左上値
        vx = (cw - nx) / 2;
        if (vx < 0)
        {
            vx = 0;
        }
        vy = (ch - ny) / 2;
        if (vy < 0)
        {
            vy = 0;
        }

        //---------------------Left--------------------------//
        fval = (float)Math.Round(mx * vs);
        nx = fval;
        fval = (float)Math.Round((my + screen_ofy) * vs);
        ny = fval;
        // Worked case: device 1136x640, screen 960x640, scale 1, screen_ofy 0, rect (100, 50, 400,
        // 300) gives ml 188, mt 50, mr 1136 - (500 + 88) = 548 and md 640 - 350 = 290.
        ml = (int)(nx + (vx + 0));
        mt = (int)(ny + (vy + v));

        //---------------------Right--------------------------//
        fval = (float)Math.Round((mx + mw) * vs);	// X座標
        nx = fval - v;
        fval = (float)Math.Round((my + mh + screen_ofy) * vs);	// Y座標
        ny = fval - v;
        mr = (int)(cw - (nx + v + vx));
        md = (int)(ch - (ny + v + vy));//    右下

        web_view_window_x = mx + -screen_ofx;
        web_view_window_y = my;
        web_view_window_w = mw;
        web_view_window_h = mh;

        web_view_url = url;
        web_view_ml = ml;
        web_view_mt = mt;
        web_view_mr = mr;
        web_view_md = md;
        web_view_ctrl_pha = 1;
    }

    private void web_view_exit()
    {
        GSYS.webViewExit();
    }

    private void web_view_pageUp()
    {
        GSYS.webViewPageUp();
    }

    private void web_view_pageDown()
    {
        GSYS.webViewPageDown();
    }

    //----------------------------------------------
    // 集計用の配列を初期化する
    //----------------------------------------------
    private void analytics_item_init()
    {
        int i;

        // Empties all 101 tally slots. analytics_item_send calls this after sending.
        for (i = 0; i < 101; i++)
        {
            analytics_item_req_idx[i] = -1;
            analytics_item_req_val[i] = 0;
        }

        analytics_item_cnt = 0;
    }

    //----------------------------------------------
    // item_no と base_cnt が一致する analytics_item_send_idx_tbl[][] の位置を返す
    //----------------------------------------------
    private int analytics_item_send_idx_tbl_idx_get(int num, int base_cnt)
    {
        int i;
        int idx = -1;

        // Scans rows until one whose first value is -1. Both the item number and the set size must
        // match, so (1, 10) finds row 1, and any other pair returns -1.
        for (i = 0; analytics_item_send_idx_tbl[i][0] != -1; i++)
        {
            if ((analytics_item_send_idx_tbl[i][0] == num) && (analytics_item_send_idx_tbl[i][1] == base_cnt))
            {
                idx = i;
                break;
            }
        }

        return idx;
    }

    //----------------------------------------------
    // analytics_item_send_idx_tbl[][] に定義されている item 送信データを集計する
    //----------------------------------------------
    private void analytics_item_req(int num, int cnt, int base_cnt)
    {
        int i;
        int idx;
        int item_no;
        int divide_val;

        // A pair with no table row is ignored.
        idx = analytics_item_send_idx_tbl_idx_get(num, base_cnt);

        if (idx != -1)
        {
            item_no = analytics_item_send_idx_tbl[idx][2];
            divide_val = analytics_item_send_idx_tbl[idx][1];

            if (item_no != -1)
            {
                // 集計用のエリアから item_no と一致するものを探し
                // 見つかったらその位置を更新する
                // 見つからなかったら新規に item_no を登録する
                idx = -1;
                for (i = 0; i < analytics_item_cnt; i++)
                {
                    if (analytics_item_req_idx[i] == item_no)
                    {
                        idx = i;
                        break;
                    }
                }
                // A new item takes the next free slot. When all 101 are used, idx stays at 101 and
                // the count is dropped.
                if (idx == -1)
                {
                    idx = analytics_item_cnt;

                    // 集計用のエリアからオーバーした場合、登録できないが継続する
                    if (idx < 101)
                    {
                        analytics_item_req_idx[idx] = item_no;
                        analytics_item_req_val[idx] = 0;
                        analytics_item_cnt++;
                    }
                }

                // idx が外れていないかチェックしてから集計処理を行う
                if (idx < 101)
                {
                    // 倍数設定による計算
                    if (divide_val > 1)
                    {
                        // The count is divided by the set size with integer division. For example
                        // (1, 30, 10) adds 3 to item 1, and a count of 25 would add 2.
                        cnt /= divide_val;
                    }

                    analytics_item_req_val[idx] += cnt;
                }
            }
        }
    }

    //----------------------------------------------
    // 集計された analytics_item_req_idx[] と analytics_item_req_val[] を item 送信する
    //----------------------------------------------
    private void analytics_item_send(GameLib app)
    {
        int i;
        int item_no;
        int total_cnt;

        for (i = 0; i < analytics_item_cnt; i++)
        {
            item_no = analytics_item_req_idx[i];
            total_cnt = analytics_item_req_val[i];

            analytics_send_idx(app, item_no, total_cnt);
        }

        analytics_item_init();
    }
}
