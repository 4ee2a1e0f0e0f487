using UnityEngine;
using System;

#if UNITY_ANDROID
using Prime31;
#endif

public partial class gameSystem
{
    System.Collections.Generic.Dictionary<int, FontStrReqPos> font_str_req_dict;
    public GameObject gcam;
    public Vector2[][] req_uv = new Vector2[3000][];
    public Vector3[][] req_vert = new Vector3[3000][];
    public bool _disp_turn_flg;
    // The light on the fighters on each battle field (r, g, b, a).
    public float[][] btl_chr_amb_light_col_tbl = { new float[] { 1f, 1f, 1f, 1f } };
    public int cam_shake_time;
    public int[] cobj_ani_ed = new int[200];
    public int[] cobj_ani_st = new int[200];
    public int[] cobj_ani_stop = new int[200];
    public int[] cobj_ani_tim = new int[200];
    public string[] keep_read_tex_name = new string[200];
    void draw_dynamic_str_tex(int tno, float x, float y, float sx, float sy, Color col, int flg, CharacterInfo cinfo, int font_idx)
    {
        float w, h, al, ar, at, ab;

        float oc = 0.5f;
        al = cinfo.vert.x;
        at = cinfo.vert.y;
        w = cinfo.width;
        h = 32;
        x -= draw_pofs;
        y -= draw_pofs;
        w += draw_pofs;
        h += draw_pofs;

        Rect ar_uv = cinfo.uv;
        Rect ar_vert = cinfo.vert;
        bool ar_flipped = cinfo.flipped;

        x += ((float)ar_vert.x) * sx;
        y -= ((float)ar_vert.y) * sx;
        ar = x + ((float)ar_vert.width) * sx;
        ab = y - ((float)ar_vert.height) * sy;

        FontStrReqPos req_info = new FontStrReqPos();

        req_info.x = x;
        req_info.y = y;
        req_info.r = ar;
        req_info.b = ab;
        req_info.col = col;
        req_info.flg = flg;
        req_info.str = string.Copy(""+((char)cinfo.index));
        req_info.cx = clip_x;
        req_info.cy = clip_y;
        req_info.cw = clip_w;
        req_info.ch = clip_h;
        req_info.font_idx = font_idx;

        font_str_req_dict.Add(req_cnt, req_info);

        req_cnt++;
    }


    void dynamic_font_pos_recalc()
    {
        CharacterInfo cinfo;
        float up, dw, lf, le, oc = 0f;
        if (((uint)font_render_flg) == 0) {
            foreach (var info in font_str_req_dict.Values) {
                tex_font_res[info.font_idx].RequestCharactersInTexture(info.str);
            }
        }
        foreach (int key in font_str_req_dict.Keys) {
            FontStrReqPos req_info = font_str_req_dict[key];
            if (tex_font_res[req_info.font_idx].GetCharacterInfo(req_info.str[0], out cinfo)) {
                Rect ar_uv = cinfo.uv;
                oc = 0.5f;
                dw = up = lf = le = 0f;
                if (req_info.x < req_info.cx) { up = req_info.cx - req_info.x; req_info.x = req_info.cx; }
                if (req_info.y < req_info.cy) { le = req_info.cy - req_info.y; req_info.y = req_info.cy; }
                if (req_info.r > req_info.cx + req_info.cw) { dw = req_info.r - (req_info.cx + req_info.cw); req_info.r = req_info.cx + req_info.cw; }
                if (req_info.b > req_info.cy + req_info.ch) { lf = req_info.b - (req_info.cy + req_info.ch); req_info.b = req_info.cy + req_info.ch; }

                /*それぞれの文字の横幅取り出して対して、描画位置考慮して開始、終了座標かんがえる*/
                /*文字の原点を考慮する*/
                int ftex_no = 198 + req_info.font_idx;
                req_tno[key] = ftex_no;
                set_vert(req_vert[key], req_info.x, req_info.y, req_info.r, req_info.y, req_info.r, req_info.b + oc, req_info.x, req_info.b + oc);
                if (cinfo.flipped) {
                    oc = oc / tex_tbl[ftex_no].width;
                    if (up != 0) up = up / tex_tbl[ftex_no].height; else up = 0;
                    if (le != 0) le = le / tex_tbl[ftex_no].width; else le = 0;
                    if (dw != 0) dw = dw / tex_tbl[ftex_no].height; else dw = 0;
                    if (lf != 0) lf = lf / tex_tbl[ftex_no].width; else lf = 0;

                    req_uv[key][0] = new Vector2(ar_uv.x + ar_uv.width - le, ar_uv.y - up);
                    req_uv[key][1] = new Vector2(ar_uv.x + ar_uv.width - le, ar_uv.y + ar_uv.height + dw);
                    req_uv[key][2] = new Vector2(ar_uv.x - oc + lf, ar_uv.y + ar_uv.height + dw);
                    req_uv[key][3] = new Vector2(ar_uv.x - oc + lf, ar_uv.y - up);
                }
                else {
                    oc = oc / tex_tbl[ftex_no].height;
                    if (up != 0) up = up / tex_tbl[ftex_no].width; else up = 0;
                    if (le != 0) le = le / tex_tbl[ftex_no].height; else le = 0;
                    if (dw != 0) dw = dw / tex_tbl[ftex_no].width; else dw = 0;
                    if (lf != 0) lf = lf / tex_tbl[ftex_no].height; else lf = 0;

                    req_uv[key][0] = new Vector2(ar_uv.x + up, ar_uv.y + ar_uv.height + le);
                    req_uv[key][1] = new Vector2(ar_uv.x + ar_uv.width - dw, ar_uv.y + ar_uv.height + le);
                    req_uv[key][2] = new Vector2(ar_uv.x + ar_uv.width - dw, ar_uv.y + oc - lf);
                    req_uv[key][3] = new Vector2(ar_uv.x + up, ar_uv.y + oc - lf);
                }
                /*体色開始設定*/
                for (int i = 0; i < 4; i++) {
                    req_col[key][i] = req_info.col;
                }

                req_vcnt[key] = 4;
                req_flg[key] = req_info.flg | 1;
            }
        }
        font_str_req_dict.Clear();
    }

    //3D

    void g3d_init()
    {
    }

    void g3d_camera_init(float x, float y, float w, float h, float near, float far)
    {
        gcam.camera.depth = (float)cam_layer;
        gcam.camera.cullingMask = 1 << cam_layer;

        gcam.camera.rect = new Rect(x / camera.pixelWidth, y / camera.pixelHeight, w / camera.pixelWidth, h / camera.pixelHeight);
        gcam.camera.orthographic = false;
        gcam.camera.orthographicSize = 3.0f;
        gcam.camera.near = near;
        gcam.camera.far = far;

        //カメラの位置をリセットしてみる。
        gcam.camera.transform.position = new Vector3(0, 0f, 0f);
        gcam.camera.transform.rotation = new Quaternion(0f, 0f, 0f, 0f);
    }


    void g3d_req_init(float x, float y, float w, float h, float near, float far)
    {
        gcam = gcam_tbl[cam_layer];
        gobj2d = gobj2d_tbl[cam_layer];

        y = screen_height - (y + h);

        g3d_camera_init(view_x + x * view_scale, view_y + y * view_scale, w * view_scale, h * view_scale, near, far);

        gcam.SetActiveRecursively(true);

        gobj2d.SetActiveRecursively(true);
    }

    void set_vert(Vector3[] vert, float x0, float y0, float z0, float x1, float y1, float z1, float x2, float y2, float z2, float x3, float y3, float z3)
    {
        vert[0] = new Vector3(x0, y0, z0);
        vert[1] = new Vector3(x1, y1, z1);
        vert[2] = new Vector3(x2, y2, z2);
        vert[3] = new Vector3(x3, y3, z3);
    }


    void fillRect(Vector3 ver0, Vector3 ver1, Vector3 ver2, Vector3 ver3, int flg, Color col0, Color col1, Color col2, Color col3)
    {
        set_vert(req_vert[req_cnt], ver0.x, ver0.y, ver0.z, ver1.x, ver1.y, ver1.z, ver2.x, ver2.y, ver2.z, ver3.x, ver3.y, ver3.z);


        req_col[req_cnt][0] = col0;
        req_col[req_cnt][1] = col1;
        req_col[req_cnt][2] = col2;
        req_col[req_cnt][3] = col3;
        req_vcnt[req_cnt] = 4;
        req_flg[req_cnt] = flg | 0;
        req_cnt++;
    }

    void fillTriangle(Vector3 ver0, Vector3 ver1, Vector3 ver2, int flg, Color col0, Color col1, Color col2)
    {
        set_vert(req_vert[req_cnt], ver0.x, ver0.y, ver0.z, ver1.x, ver1.y, ver1.z, ver2.x, ver2.y, ver2.z, 0, 0, 0);


        req_col[req_cnt][0] = col0;
        req_col[req_cnt][1] = col1;
        req_col[req_cnt][2] = col2;
        req_vcnt[req_cnt] = 3;
        req_flg[req_cnt] = flg | 0;
        req_cnt++;
    }

    void drawLine(Vector3 ver0, Vector3 ver1, Color col0, Color col1, float h)
    {
        //ビューポートに変換
        ver0 = gcam.camera.WorldToViewportPoint(ver0);
        ver1 = gcam.camera.WorldToViewportPoint(ver1);

        float x0 = (ver0.x) * screen_width;
        float y0 = (1f - ver0.y) * screen_height;
        float x1 = (ver1.x) * screen_width;
        float y1 = (1f - ver1.y) * screen_height;

        x0 -= 0.5f;
        x1 -= 0.5f;
        y0 -= h / 2f;
        y1 -= h / 2f;

        //ライン画像を作成、回転に合わせ座標回転した物を作成
        float x2 = (float)(Math.Sqrt((x1 - x0) * (x1 - x0) + (y1 - y0) * (y1 - y0)))/*がっつり（ちょうど）の長さではなく２、３ドット大きくするのがお勧め*/+ 1;
        float x3 = x0 + x2;
        float y3 = y0 + h;

        float rot_angle = (float)(Math.Atan2(y0 - y1, x1 - x0) / (Math.PI / 180.0));
        set_vert(req_vert[req_cnt], x0, y0, x3, y0, x3, y3, x0, y3);
        if (rot_angle != 0) {
            roll_vert(req_vert[req_cnt], rot_angle, x0 + 0.5f, y0 + h / 2f);
        }

        req_vert[req_cnt][0] = gcam.camera.ViewportToWorldPoint(new Vector3(req_vert[req_cnt][0].x / screen_width, 1 - req_vert[req_cnt][0].y / screen_height, ver0.z));
        req_vert[req_cnt][1] = gcam.camera.ViewportToWorldPoint(new Vector3(req_vert[req_cnt][1].x / screen_width, 1 - req_vert[req_cnt][1].y / screen_height, ver1.z));
        req_vert[req_cnt][2] = gcam.camera.ViewportToWorldPoint(new Vector3(req_vert[req_cnt][2].x / screen_width, 1 - req_vert[req_cnt][2].y / screen_height, ver1.z));
        req_vert[req_cnt][3] = gcam.camera.ViewportToWorldPoint(new Vector3(req_vert[req_cnt][3].x / screen_width, 1 - req_vert[req_cnt][3].y / screen_height, ver0.z));

        req_col[req_cnt][0] = req_col[req_cnt][3] = col0;
        req_col[req_cnt][1] = req_col[req_cnt][2] = col1;
        req_vcnt[req_cnt] = 4;
        req_flg[req_cnt] = 0;
        req_cnt++;
    }

    void g3d_req(GameObject gobj)
    {
        if (gobj != null)
        {
			gobj.layer = cam_layer;
			for (int i = 0,i_max = gobj.GetComponentsInChildren<Transform>().Length; i < i_max; i++){
				gobj.GetComponentsInChildren<Transform>()[i].gameObject.layer = cam_layer;
			}
			for (int i = 0,i_max = gobj.GetComponentsInChildren<Renderer>().Length; i < i_max; i++){
				for(int j = 0;j < gobj.GetComponentsInChildren<Renderer>()[i].materials.Length;j++){
					gobj.GetComponentsInChildren<Renderer>()[i].materials[j].renderQueue = g3d_req_cnt;
				}
			}
            g3d_req_cnt++;
        }
    }

    void g3d_del_req(GameObject gobj) {
        if (gobj != null) {
			gobj.layer = 20;
			for (int i = 0,i_max = gobj.GetComponentsInChildren<Transform>().Length; i < i_max; i++){
				gobj.GetComponentsInChildren<Transform>()[i].gameObject.layer = 20;
			}
			for (int i = 0,i_max = gobj.GetComponentsInChildren<Renderer>().Length; i < i_max; i++){
				for(int j = 0;j < gobj.GetComponentsInChildren<Renderer>()[i].materials.Length;j++){
					gobj.GetComponentsInChildren<Renderer>()[i].materials[j].renderQueue = 200;
				}
			}
        }

    }

    void g3d_col_set_chr(GameLib app, int chr_idx, float r, float g, float b, float a, int max_ofs)
    {
        g3d_col_set_chr_sub(app, chr_idx, r, g, b, a, max_ofs, -1);
    }

    void g3d_col_set_chr_sub(GameLib app, int chr_idx, float r, float g, float b, float a, int max_ofs, int hako_idx)
    {
        int cobj, sub_cobj;

        float alpha_old = a;


        if (chr_idx < app.btl_ply_max + max_ofs)
        {
            cobj = 0 + app.scr_hensu[269 + chr_idx];				// PC
            g3d_col_set(cobj, new Color(btl_chr_amb_light_col_tbl[app.keep_btl_field][0] * r, btl_chr_amb_light_col_tbl[app.keep_btl_field][1] * g, btl_chr_amb_light_col_tbl[app.keep_btl_field][2] * b, btl_chr_amb_light_col_tbl[app.keep_btl_field][3] * a));

            if (GSYS.cobj_data_obj[14 + app.scr_hensu[269 + chr_idx] + (app.btl_chr_now_wep_idx[chr_idx] * 8)] != null)
            {
                sub_cobj = 14 + app.scr_hensu[269 + chr_idx] + (app.btl_chr_now_wep_idx[chr_idx] * 8);
                g3d_col_set(sub_cobj, new Color(btl_chr_amb_light_col_tbl[app.keep_btl_field][0] * r, btl_chr_amb_light_col_tbl[app.keep_btl_field][1] * g, btl_chr_amb_light_col_tbl[app.keep_btl_field][2] * b, btl_chr_amb_light_col_tbl[app.keep_btl_field][3] * a));
            }
        }
        else
        {
            cobj = 8 + chr_idx - app.btl_ply_max;				// 敵
            g3d_col_set(cobj, new Color(btl_chr_amb_light_col_tbl[app.keep_btl_field][0] * r, btl_chr_amb_light_col_tbl[app.keep_btl_field][1] * g, btl_chr_amb_light_col_tbl[app.keep_btl_field][2] * b, btl_chr_amb_light_col_tbl[app.keep_btl_field][3] * a));
        }






        if (max_ofs == 0 && app.shadow_use_flg == false)
        {
            if (chr_idx < app.btl_ply_max + max_ofs)
            {
                sub_cobj = 61 + app.scr_hensu[269 + chr_idx];
            }
            else
            {
                sub_cobj = 69 + chr_idx - app.btl_ply_max;
            }
            if ((app.btl_chr_flg2[chr_idx] & SYS_KEY_BUTTON_MOVE_END) != 0 && (app.btl_chr_flg2[chr_idx] & unchecked((int)(0x80000000))) == 0)
            {
                g3d_col_set(sub_cobj, new Color(1, 1, 1, 0));
            }
            else
            {
                g3d_col_set(sub_cobj, new Color(1, 1, 1, a * 0.7f));
            }
        }


        if (chr_idx - app.btl_ply_max != 5)
        {
            if (max_ofs == 0)
            {
                if (alpha_old == 0)
                {
                    if (GSYS.cobj_data_obj[cobj] != null)
                    {
                        Vector3 temp = GSYS.cobj_data_obj[cobj].transform.position;
                        temp.y = -7f;
                        GSYS.cobj_data_obj[cobj].transform.position = temp;
                    }

                }
                else
                {
                    if ((app.btl_chr_alpha_now[chr_idx] == 0) && (alpha_old != 0))
                    {
                        if (GSYS.cobj_data_obj[cobj] != null)
                        {
                            Vector3 temp = GSYS.cobj_data_obj[cobj].transform.position;
                            if (chr_idx < app.btl_ply_max)
                            {
                                temp.y = 0;
                            }
                            else
                            {
                                temp.y = emy_pos_get(app, chr_idx, app.btl_chr_area[chr_idx] - 4, 1);
                            }
                            GSYS.cobj_data_obj[cobj].transform.position = temp;
                        }
                    }
                }
                app.btl_chr_alpha_now[chr_idx] = alpha_old;
            }
        }
        else if (hako_idx != -1 && max_ofs == 0)
        {
            if (alpha_old == 0)
            {
                if (GSYS.cobj_data_obj[cobj] != null)
                {
                    Vector3 temp = GSYS.cobj_data_obj[cobj].transform.position;
                    temp.y = -7f;
                    GSYS.cobj_data_obj[cobj].transform.position = temp;
                }

            }
            else
            {
                if ((app.btl_chr_alpha_now[hako_idx] == 0) && (alpha_old != 0))
                {
                    if (GSYS.cobj_data_obj[cobj] != null)
                    {
                        Vector3 temp = GSYS.cobj_data_obj[cobj].transform.position;
                        temp.y = emy_pos_get(app, hako_idx, app.btl_chr_area[hako_idx] - 4, 1);
                        GSYS.cobj_data_obj[cobj].transform.position = temp;
                    }
                }
            }
        }
    }

    void g3d_col_set(int gobj_idx, Color col)
    {
        g3d_col_set_sub(GSYS.cobj_data_obj[gobj_idx], col);
    }

    void g3d_col_set_sub(GameObject obj, Color col)
    {
        if (obj != null)
        {
            int i, j;
            int imax, jmax;
			Renderer[] objRenderer = obj.GetComponentsInChildren<Renderer>();
			for(imax = objRenderer.Length,i=0;i<imax;i++){
				for(jmax = objRenderer[i].materials.Length,j=0;j<jmax;j++){
					objRenderer[i].materials[j].color = col;
				}
			}
        }
    }
	
    void g3d_animation(GameObject gobj,float time,bool loop)
    {
        if (gobj != null)
        {
            if (loop)
            {
                time = time % gobj.animation[gobj.animation.clip.name].length;
            }
			gobj.animation[gobj.animation.clip.name].time = time;
        }
    }

    void M_animate2(int cobj_num)
    {
        int time = cobj_ani_tim[cobj_num] + cobj_ani_st[cobj_num];
        if ((cobj_ani_st[cobj_num] + cobj_ani_tim[cobj_num]) >= cobj_ani_ed[cobj_num] &&
            cobj_ani_stop[cobj_num] != 0) {
            time = cobj_ani_ed[cobj_num];
        }
        M_animate2_sub(cobj_num, time, cobj_ani_loop_flg[cobj_num]);
    }

    void M_animate2_sub(int cobj_num, int time, bool loop)
    {
        // カウンタは30fps時を１フレームとするので ３０で割った値をセット
        float set_time = (float)time / (float)30;							// 1秒分で1フレ進むようにする
        g3d_animation(GSYS.cobj_data_obj[cobj_num], set_time, loop);
    }

    void draw3d_start_sub(int x, int y, int w, int h, float c_near, float c_far)
    {
        req_flush(1);
        if (_disp_turn_flg)
        {
        }
        g3d_req_init(x, y, w, h, c_near, c_far);
    }

    void draw3d_start(int x, int y, int w, int h)
    {
        draw3d_start_sub(x, y, w, h, 0.1f, 1000f);
    }

    void draw3d_end()
    {
        req_flush(1);
        g2d_req_init(1);
    }

    Vector3 draw3d_camera_pos_get()
    {
        return gcam.camera.transform.position;
    }

    Quaternion draw3d_camera_rot_get()
    {
        return gcam.camera.transform.rotation;
    }

    Vector3 shake_cam_chk(Vector3 cam_vec)
    {
        if (cam_shake_flg)
        {
            switch ((cam_shake_time / 2) & 3)
            {
                case 0:
                    cam_vec.y += 0.1f;
                    break;

                case 2:
                    cam_vec.x += 0.2f;
                    cam_vec.y -= 0.1f;
                    break;
            }
            cam_shake_time += 1;
        }

        return cam_vec;
    }

    void cam_aspect_chk()
    {
        float aspect_base = (float)screen_height / (float)screen_width;
        gcam.camera.rect = new Rect(0, 0, 1, 1);
        float aspect = gcam.camera.pixelHeight / gcam.camera.pixelWidth;
        if (aspect_base > aspect)
        {
            float scale = aspect / aspect_base;
            gcam.camera.rect = new Rect((1f - scale) * 0.5f, 0, scale, 1);
        }
        else
        {
            float scale = aspect_base / aspect;
            gcam.camera.rect = new Rect(0, (1f - scale) * 0.5f, 1, scale);
        }
    }

    void draw3d_camera2(Vector3 cam, Quaternion rot, Vector3 up, float fov)
    {
        gcam.camera.transform.position = shake_cam_chk(cam);

        gcam.camera.transform.up = up;
        gcam.camera.transform.rotation = rot;
        gcam.camera.fieldOfView = fov;

        cam_aspect_chk();
    }

    void draw3d_camera(Vector3 cam, Vector3 look, Vector3 up)
    {
        gcam.camera.transform.position = cam;
        gcam.camera.transform.up = up;
        gcam.camera.transform.LookAt(look);
    }

    void draw3d_camera(Matrix4x4 mat)
    {
        gcam.camera.worldToCameraMatrix = mat;
    }

    void M_postTranslate2(int cobj_num, float x, float y, float z)
    {
        if (GSYS.cobj_data_obj[cobj_num] != null)
        {
            GSYS.cobj_data_obj[cobj_num].transform.position = new Vector3(x, y, z);
        }
    }

    void M_postRotate2(int cobj_num, float x, float y, float z)
    {
        Vector3 r3 = new Vector3(x, y, z);
        if (GSYS.cobj_data_obj[cobj_num] != null)
        {
            GSYS.cobj_data_obj[cobj_num].transform.Rotate(r3);
        }
    }

    void M_postRotate(int cobj_num, float x, float y, float z)
    {
        Vector3 r3 = new Vector3(x, y, z);
        if (GSYS.cobj_data_obj[cobj_num] != null)
        {
            GSYS.cobj_data_obj[cobj_num].transform.rotation = Quaternion.Euler(r3);
        }
    }

    void M_postScale(int cobj_num, float x, float y, float z)
    {
        Vector3 r3 = new Vector3(x, y, z);
        if (GSYS.cobj_data_obj[cobj_num] != null)
        {
            GSYS.cobj_data_obj[cobj_num].transform.localScale = r3;
        }
    }

    void keep_read_tex_name_reset()
    {
        for (int i = 0; i < 200; i++)
        {
            keep_read_tex_name[i] = string.Empty;
        }
    }


    void set_material_sub(int obj_idx, int tex_idx, string tex_name, int dblend, int flg, int reset_mode)
    {
        int i, j = -1;
        for (i = 0; i < 200; i++)
        {
            if (String.Compare(keep_read_tex_name[i], tex_name) == 0)
            {
                j = i;
                break;
            }
        }
        if (j == -1)
        {
            makeTexture(tex_idx, tex_name, 1);
            keep_read_tex_name[tex_idx] = tex_name;
            j = tex_idx;
        }

        GSYS.set_material(obj_idx, j, dblend, flg, reset_mode);
    }


    int hard_shadow_chk(int mode)
    {
        string a;
        int chk = 1;
        if (mode == 0)
        {
            a = SystemInfo.operatingSystem;
            if (a.Contains("OS 2"))
            {	//ipage3,4return false
                chk = 0;
            }

            a = SystemInfo.graphicsDeviceName;

            if (a.Contains("Tegra"))
            {
                //android'sFis no shadow
                chk = 0;
            }
            if (a.Contains("Adreno (TM) 205") || a.Contains("Adreno (TM) 220") || a.Contains("Adreno (TM) 320") || a.Contains("Adreno (TM) 330") || a.Contains("Adreno (TM) 305"))
            {
                //android'sFis no shadow
                chk = 0;
            }
            if (a.Contains("PowerVR"))
            {
                //android'sFis no shadow
                chk = 0;
            }
        } else {}
    return chk;
    }

    void obj_shadow_stat_set(GameLib app, GameObject obj)
    {
        if (obj != null)
        {
            int i, imax;
			Renderer[] objRenderer = obj.GetComponentsInChildren<Renderer>();
			for(imax = objRenderer.Length,i=0;i < imax;i++){
				if (!app.shadow_use_flg){
					objRenderer[i].castShadows = false;
				}
				else {
					objRenderer[i].castShadows = true;
				}
				objRenderer[i].receiveShadows = false;
			}
        }
    }

}
