/*
 * Queues 2D draw requests into fixed-size per-request arrays: textured quads, filled quads,
 * triangles, lines built from rotated quads, and font glyphs. req_flush then turns the whole queue
 * into one Unity mesh, with one submesh and one material per run of compatible requests. Each
 * drawing method turns its arguments into three or four vertices with colours and, for images,
 * UVs, applying clipping, draw offsets and rotation, then bumps req_cnt. req_flush can sort the
 * requests by a key, groups neighbours that share flags and texture, and fills vertex, UV, colour
 * and index arrays. It gets its materials from makeMaterial, which caches shaders assembled from
 * the string tables. The clip rectangle, current colour, font size and offsets are shared state
 * that later draw calls read, and the request counters reset only at the end of req_flush.
 */
using System.Collections.Generic;
using UnityEngine;

public partial class gameSystem
{
  /// <summary>
  /// Current colour used by the overloads that take no colour; setColor writes it and
  /// drawString_sub restores it after drawing.
  /// </summary>
  public Color req_col2;
  /// <summary>
  /// Per-request vertex colours, one row per request slot; drawing writes up to four entries of row
  /// req_cnt.
  /// </summary>
  public Color[][] req_col = new Color[3000][];
  public Dictionary<int, string> dynamic_font_tex_dict;
  /// <summary>
  /// Maps the decimal-digit key built in makeMaterial to a slot in mtl_tbl.
  /// </summary>
  public Dictionary<long, int> mtl_dict;
  public Font[] tex_font_res = new Font[2];
  /// <summary>
  /// Material cache filled in order through mtl_idx, or refilled in place when makeMaterial is
  /// asked to reset an entry.
  /// </summary>
  public Material[] mtl_tbl = new Material[300];
  /// <summary>
  /// Texture slots addressed by texture number; tex_font_init puts the two font atlases in slots
  /// 198 and 199, which req_flush gives a different texture combine.
  /// </summary>
  public Texture2D[] tex_tbl = new Texture2D[200];
  public bool bold_flg;
  public bool[] cobj_data_del_flg = new bool[200];
  /// <summary>
  /// Set by deleteTexRec and cleared when a texture is created from bytes or loaded by
  /// makeTexture_png.
  /// </summary>
  public bool[] cobj_tex_del_flg = new bool[200];
  /// <summary>
  /// Added to every vertex by set_vert and to the pivot by roll_vert, after clipping has already
  /// been tested, so it shifts drawing without moving the clip rectangle.
  /// </summary>
  public float draw_ofx;
  public float draw_ofy;
  /// <summary>
  /// Subtracted from the position and added to the size of each drawImage quad before clipping,
  /// unlike pofs, which only insets texture coordinates in set_uv.
  /// </summary>
  public float draw_pofs;
  public float pofs;
  public int bold_col;
  public int bold_type;
  public int clip_h;
  public int clip_w;
  public int clip_x;
  public int clip_y;
  public int end_cam_layer;
  public int font_render_flg;
  public int g3d_req_cnt;
  public int mtl_idx;
  public int particle_req_cnt;
  /// <summary>
  /// Number of queued requests, which is also the next free slot and the z value set_vert gives to
  /// vertices; only req_flush resets it.
  /// </summary>
  public int req_cnt;
  public int save_clip_idx;
  public int tex_font_ed;
  public int tex_font_st;
  /// <summary>
  /// Per-submesh data filled by req_flush and indexed by submesh number: shared flags, texture,
  /// sort-key bits and triangle index count.
  /// </summary>
  public int[] mtl_flg = new int[3000];
  public int[] mtl_s = new int[3000];
  public int[] mtl_tcnt = new int[3000];
  public int[] mtl_tno = new int[3000];
  /// <summary>
  /// Per-request data indexed by request slot: flags, submesh number assigned during req_flush,
  /// texture number and vertex count (3 or 4).
  /// </summary>
  public int[] req_flg = new int[3000];
  public int[] req_mtl = new int[3000];
  public int[] req_tno = new int[3000];
  public int[] req_vcnt = new int[3000];
  /// <summary>
  /// Stack of saved clip rectangles, four ints each (x, y, w, h), with save_clip_idx as the next
  /// free entry.
  /// </summary>
  public int[][] save_clip = new int[10][];
  /// <summary>
  /// ShaderLab fragment tables that makeMaterial indexes with its arguments; bind_tbl[1] and
  /// combine_tbl appear only in textured materials.
  /// </summary>
  public string[] bind_tbl = { "", "Bind \"texcoord\", texcoord" };
  /// <summary>
  /// Index 0 is normal alpha blending and index 1 additive; req_flush takes the index from bits 4
  /// to 7 of the request flags.
  /// </summary>
  public string[] blend_tbl = { "Blend SrcAlpha OneMinusSrcAlpha", "Blend SrcAlpha One" };
  /// <summary>
  /// Index 0 multiplies texture by vertex colour; index 1 takes RGB from the vertex colour and
  /// alpha from texture times vertex colour, which req_flush uses for the font slots.
  /// </summary>
  public string[] combine_tbl = { "combine texture * primary", "combine primary, texture * primary" };
  public string[] cull_tbl = { "Cull Back", "Cull Off" };
  public string[] lighting_tbl = { "Lighting Off" };
  public string[] properties_tbl = { "" };
  /// <summary>
  /// Index 0 writes depth and index 1 does not; req_flush uses index 1 for submeshes whose key has
  /// the 0x2000000 bit.
  /// </summary>
  public string[] zwrite_tbl = { "ZWrite On", "ZWrite Off" };

  //更新リクエストを全て描画
  public void req_flush(int mode)
  {
    // Mode 0 sorts requests by a key before grouping; any other mode keeps submission order, so a
    // submesh breaks at every change of flags or texture, and every submesh is treated as
    // translucent.
    int i;
    int j;
    int ptr = 0;
    int ptr_tmp = -1;
    int ptr_tmp_cnt = 0;
    // meshFilter.mesh is the instance the renderer draws; it is cleared and rebuilt completely on
    // every flush.
    MeshRenderer meshRenderer = gobj2d.GetComponent<MeshRenderer>();
    MeshFilter meshFilter = gobj2d.GetComponent<MeshFilter>();
    Mesh mesh = meshFilter.mesh;
    int[] tmp_z = new int[1];

    dynamic_font_pos_recalc();

    //作り直し
    mesh.Clear();
    if (mode == 0)
    {
      // Builds one key per request: 0x2000000 when any vertex alpha is not 1 or the blend field
      // equals KEY_DIR_2, 0x1000000 plus the texture number shifted by KEY_DIR_SC_UP for textured
      // requests, and the request index in the low 12 bits that 0xFFF later extracts. Because the
      // index is the lowest field, requests with equal upper key bits end up adjacent and in
      // submission order after sorting.
      tmp_z = new int[req_cnt];
      for (i = 0; i < req_cnt; i++)
      {
        //メッシュ種類
        int key = 0;
        // k1 equal to 1 marks a textured request; k2 is the blend field in bits 4 to 7.
        int k1 = req_flg[i] & KEY_DIR_1;
        int k2 = req_flg[i] & 0xF0;

        //不透明フラグ
        for (j = 0; j < req_vcnt[i]; j++)
        {
          // One vertex with alpha other than 1 is enough to mark the whole request translucent.
          if (req_col[i][j].a != 1) { key |= 0x2000000; break; }
        }
        // Requests using KEY_DIR_2 as blend count as translucent even with fully opaque colours.
        if (k2 == KEY_DIR_2)
        {
          key |= 0x2000000;
        }

        //テクスチャ
        if (k1 == 1)
        {
          key |= 0x1000000;
          key |= req_tno[i] << KEY_DIR_SC_UP;
        }

        //リクエスト番号
        key |= i;
        tmp_z[i] = key;
      }

      //ソート
      System.Array.Sort(tmp_z);
    }

    //サブメッシュ数を調べる
    int pos = 0;
    // Grouping pass: walks requests in draw order, gives each the current submesh number and
    // totals vertices and indices. A submesh closes at the last request or when the next request
    // differs in flags or, for textured ones, in texture. Example: quad, triangle, quad with equal
    // flags and no texture make one submesh of 11 vertices and 6 + 3 + 6 = 15 indices.
    int next = 0;
    int mno = 0;
    int nowcnt = 0;
    int mesh_num = 0;
    for (i = 0; i < req_cnt; i++)
    {
      if (mode == 0)
      {
        pos = tmp_z[i] & 0xFFF;
        // On the last iteration next keeps its old value, which does not matter because the i ==
        // req_cnt - 1 test is checked first.
        if (i < req_cnt - 1) next = (tmp_z[i + 1] & 0xFFF);
      }
      else
      {
        pos = i;
        next = i + 1;
      }
      int k1 = req_flg[pos] & KEY_DIR_1;

      req_mtl[pos] = mno;
      mesh_num += req_vcnt[pos];
      // A quad split into two triangles needs 6 indices and a triangle needs 3.
      nowcnt += (req_vcnt[pos] - 2) * 3;

      if (i == req_cnt - 1 || req_flg[pos] != req_flg[next] || k1 == 1 && req_tno[pos] != req_tno[next])
      {
        mtl_tcnt[mno] = nowcnt;
        mtl_flg[mno] = req_flg[pos];
        mtl_tno[mno] = req_tno[pos];
        if (mode == 0)
        {
          // Keeps the high key bits; only 0x2000000 is read later, to pick ZWrite.
          mtl_s[mno] = (tmp_z[i] & 0x7F000000);
        }
        else
        {
          // Unsorted mode marks every submesh translucent, so all of them get ZWrite Off.
          mtl_s[mno] = 0x2000000;
        }
        mno++;
        nowcnt = 0;
      }
    }

    //「頂点数」x「サブメッシュ数」の配列を作成
    mesh.subMeshCount = mno;
    // Vertex arrays span all requests, while each submesh's index array gets exactly the count
    // gathered above, so the fill pass never has to grow them.
    Vector3[] vertices = new Vector3[mesh_num];
    Vector2[] uv = new Vector2[mesh_num];
    Color[] colors = new Color[mesh_num];
    int[][] triangles = new int[mno][];
    for (i = 0; i < mno; i++)
    {
      triangles[i] = new int[mtl_tcnt[i]];
    }
    Material[] materials = new Material[mno];

    //データ作成
    for (i = 0; i < req_cnt; i++)
    {
      if (mode == 0)
      {
        pos = tmp_z[i] & 0xFFF;
      }
      else
      {
        pos = i;
      }
      int k1 = req_flg[pos] & KEY_DIR_1;
      int k2 = req_flg[pos] & 0xF0;

      // ptr is the write position inside the current submesh's index array and restarts at 0 when
      // req_mtl changes. ptr_tmp_cnt is the running vertex offset across the whole mesh and never
      // restarts. This relies on the fill pass visiting requests in the same order as the grouping
      // pass, which keeps each submesh's requests contiguous.
      if (ptr_tmp != req_mtl[pos])
      {
        ptr = 0;
        ptr_tmp = req_mtl[pos];
      }

      for (j = 0; j < req_vcnt[pos]; j++)
      {
        vertices[ptr_tmp_cnt + j] = req_vert[pos][j];
      }

      //UV
      if (k1 == 1)
      {
        // Untextured requests leave their UV entries at the default (0,0).
        for (j = 0; j < req_vcnt[pos]; j++)
        {
          uv[ptr_tmp_cnt + j] = req_uv[pos][j];
        }
      }

      //カラー
      for (j = 0; j < req_vcnt[pos]; j++)
      {
        colors[ptr_tmp_cnt + j] = req_col[pos][j];
      }

      //trianglesの作成
      triangles[ptr_tmp][ptr + 0] = ptr_tmp_cnt;
      triangles[ptr_tmp][ptr + 1] = ptr_tmp_cnt + 1;
      triangles[ptr_tmp][ptr + 2] = ptr_tmp_cnt + 2;
      // Quad vertices run around the rectangle, so (0,1,2) and (2,3,0) split it along the 0-2
      // diagonal. Example: after a triangle at vertices 0 to 2, a quad writes 3,4,5,5,6,3 at index
      // positions 3 to 8.
      if (req_vcnt[pos] == 4)
      {
        triangles[ptr_tmp][ptr + 3] = ptr_tmp_cnt + 2;
        triangles[ptr_tmp][ptr + 4] = ptr_tmp_cnt + 3;
        triangles[ptr_tmp][ptr + 5] = ptr_tmp_cnt;
      }
      ptr_tmp_cnt += req_vcnt[pos];
      ptr += (req_vcnt[pos] - 2) * 3;
    }

    //合成
    mesh.vertices = vertices;
    mesh.uv = uv;
    mesh.colors = colors;

    //描画
    for (i = 0; i < mno; i++)
    {
      int k1 = mtl_flg[i] & KEY_DIR_1;
      int k2 = mtl_flg[i] & 0xF0;
      // The blend field becomes the blend_tbl index, and that table has entries only at 0 and 1.
      int blend = k2 >> 4;
      Material mat = null;

      //描画
      mesh.SetTriangles(triangles[i], i);

      //マテリアル設定
      int dword_idx;
      // The translucent bit selects zwrite_tbl: clear gives ZWrite On, set gives ZWrite Off.
      if ((mtl_s[i] & 0x2000000) == 0) dword_idx = 0;
      else dword_idx = 1;
      if (k1 == 1)
      {
        int i_bind;
        // Slots 198 and up hold the font atlases from tex_font_init and get combine_tbl[1], which
        // colours glyphs from the vertex colour.
        if (mtl_tno[i] < 198)
        {
          i_bind = 0;
        }
        else
        {
          i_bind = 1;
        }
        // Asks for no extra properties, the chosen ZWrite and blend, Cull Off, texture binding,
        // the chosen combine, lighting off, this texture and no reset; equal arguments return the
        // cached material.
        mat = makeMaterial(0, dword_idx, blend, 1, 1, i_bind, 0, mtl_tno[i], 0);
      }
      else
      {
        // Untextured submeshes share one material per ZWrite and blend pair, cached under texture
        // number 0.
        mat = makeMaterial(0, dword_idx, blend, 1, 0, 0, 0, 0, 0);
      }
      materials[i] = mat;
    }

    meshRenderer.materials = materials;

    //リクエスト初期化
    if (req_cnt > 0 || g3d_req_cnt > 0 || particle_req_cnt > 0)
    {
      // Counters reset only when something was queued, so cam_layer advances once per non-empty
      // flush; the slot contents stay and are overwritten by the next requests.
      req_cnt = 0;
      g3d_req_cnt = 0;
      particle_req_cnt = 0;
      cam_layer++;
    }
  }

  //------------------------------------------------
  //描画
  //------------------------------------------------

  //画像を描画_リクエスト
  private void drawImage(int tno, float x, float y, float u, float v, float w, float h, float sx, float sy, float roll, int rcx, int rcy, Color col0, Color col1, Color col2, Color col3, int flg, int hanten)
  {

    // Requests for an empty texture slot are dropped before any state changes.
    if (tex_tbl[tno] == null) return;

    //描画オフセット加算
    x -= draw_pofs;
    y -= draw_pofs;
    w += draw_pofs;
    h += draw_pofs;

    //クリップを計算
    if (clip_enable_flg == false || roll != 0) { /* クリップしない */ }
    else
    {
      // Clipping is skipped for rotated images. Overshoot in screen pixels is divided by the scale
      // to get source pixels. Example: x = 10, clip_x = 16, sx = 2 removes 3 source pixels: w -=
      // 3, u += 3, x = 16. When mirrored (hanten not 0), the screen's left edge shows the source's
      // right end, so a left cut leaves u alone and a right cut moves u instead.
      if (x < clip_x)
      {
        w -= (clip_x - x) / sx;
        if (hanten == 0) u += (clip_x - x) / sx;
        x = clip_x;
      }
      if (y < clip_y)
      {
        h -= (clip_y - y) / sy;
        v += (clip_y - y) / sy;
        y = clip_y;
      }
      if (x + w * sx > clip_x + clip_w)
      {
        if (hanten != 0) u += w - (clip_x + clip_w - x) / sx;
        w = (clip_x + clip_w - x) / sx;
      }
      if (y + h * sy > clip_y + clip_h)
      {
        h = (clip_y + clip_h - y) / sy;
      }

      //クリップで描画しない場合は終わる
      if (w <= 0 || h <= 0) return;
    }

    //４頂点の計算
    float x0 = x;
    float y0 = y;
    float x1 = x + w * sx;
    float y1 = y;
    float x2 = x + w * sx;
    float y2 = y + h * sy;
    float x3 = x;
    float y3 = y + h * sy;

    //公開リクエスト作成
    req_tno[req_cnt] = tno;
    set_vert(req_vert[req_cnt], x0, y0, x1, y1, x2, y2, x3, y3);
    // roll is in degrees and becomes 360 - roll for roll_vert; the pivot rcx, rcy is in source
    // pixels from the top-left corner and is scaled by sx, sy.
    if (roll != 0)
    {
      roll = 360 - roll;
      roll_vert(req_vert[req_cnt], roll, x + rcx * sx, y + rcy * sy);
    }
    set_uv(req_uv[req_cnt], tno, u, v, w, h, hanten);
    req_col[req_cnt][0] = col0;
    req_col[req_cnt][1] = col1;
    req_col[req_cnt][2] = col2;
    req_col[req_cnt][3] = col3;
    req_vcnt[req_cnt] = 4;
    // ORing in 1 is what makes req_flush's k1 == 1 test treat this request as textured and copy
    // its UVs.
    req_flg[req_cnt] = flg | 1;
    req_cnt++;
  }

  //四角を描画
  private void fillRect(float x, float y, float w, float h, int flg, Color col0, Color col1, Color col2, Color col3)
  {

    //クリップを計算
    if (clip_enable_flg)
    {
      // Same clipping as drawImage, but in screen units with no scale or UV. Example: x = 5, w =
      // 20, clip_x = 0, clip_w = 15 gives w = 10.
      if (x < clip_x)
      {
        w -= clip_x - x;
        x = clip_x;
      }
      if (y < clip_y)
      {
        h -= clip_y - y;
        y = clip_y;
      }
      if (x + w > clip_x + clip_w) w = clip_x + clip_w - x;
      if (y + h > clip_y + clip_h) h = clip_y + clip_h - y;
      //クリップで描画しない場合は終わる
      if (w <= 0 || h <= 0) return;
    }

    //４頂点の計算
    float x0 = x;
    float y0 = y;
    float x1 = x + w;
    float y1 = y;
    float x2 = x + w;
    float y2 = y + h;
    float x3 = x;
    float y3 = y + h;

    //公開リクエスト作成
    set_vert(req_vert[req_cnt], x0, y0, x1, y1, x2, y2, x3, y3);
    req_col[req_cnt][0] = col0;
    req_col[req_cnt][1] = col1;
    req_col[req_cnt][2] = col2;
    req_col[req_cnt][3] = col3;
    req_vcnt[req_cnt] = 4;
    req_flg[req_cnt] = flg | 0;
    req_cnt++;
  }

  //枠を描画
  private void drawRect(float x, float y, float w, float h, Color col)
  {
    // Edges sit at x + w and y + h, and drawLine does no clipping.
    drawLine(x, y, x + w, y, col);
    drawLine(x, y + h, x + w, y + h, col);
    drawLine(x, y, x, y + h, col);
    drawLine(x + w, y, x + w, y + h, col);
  }

  //三角を描画
  private void fillTriangle(float x0, float y0, float x1, float y1, float x2, float y2, int flg, Color col0, Color col1, Color col2)
  {
    // The additive blend constant is replaced by the KEY_DIR_2 value that req_flush reads as the
    // blend field; other flag values pass through unchanged.
    if (flg == Glb.Def.SPR_BLEND_ADD) flg = KEY_DIR_2;
    // set_vert also writes a fourth vertex at (0,0) plus the draw offset, but a req_vcnt of 3
    // keeps it out of the mesh.
    set_vert(req_vert[req_cnt], x0, y0, x1, y1, x2, y2, 0, 0);
    req_col[req_cnt][0] = col0;
    req_col[req_cnt][1] = col1;
    req_col[req_cnt][2] = col2;
    req_vcnt[req_cnt] = 3;
    req_flg[req_cnt] = flg | 0;
    req_cnt++;
  }

  //枠線三角を描画
  private void drawTriangle(float x0, float y0, float x1, float y1, float x2, float y2, int flg, Color col)
  {
    if (flg == Glb.Def.SPR_BLEND_ADD) flg = KEY_DIR_2;
    drawLine(x0, y0, x1, y1, col, 1, flg);
    drawLine(x1, y1, x2, y2, col, 1, flg);
    drawLine(x0, y0, x2, y2, col, 1, flg);
  }

  //線を描画
  private void drawLine(float x0, float y0, float x1, float y1, Color col, float h, int flg)
  {
    x0 += 0;
    x1 += 0;
    // The line is built as a horizontal bar of thickness h starting at (x0, y0) and then rotated
    // toward the end point; shifting y by h/2 - 0.5 centres thick bars on the line and is 0 for h
    // = 1.
    y0 -= h / 2 - 0.5f;
    y1 -= h / 2 - 0.5f;
    // Example: (0,0) to (3,4) gives w = 5 + 1.4 = 6.4 and roll = atan2(-4, 3) in degrees, about
    // -53.13, which roll_vert applies about (x0 + 0.5, y0 + h/2).
    float w = (float)System.Math.Sqrt((x1 - x0) * (x1 - x0) + (y1 - y0) * (y1 - y0)) + 1.4f;
    float x2 = x0 + w;
    float y2 = y0 + h;
    float roll = (float)(System.Math.Atan2(y0 - y1, x1 - x0) / (System.Math.PI / 180));
    //４頂点の計算
    float x3 = x0;
    float y3 = y0;
    float x4 = x0 + w;
    float y4 = y0;
    float x5 = x0 + w;
    float y5 = y0 + h;
    float x6 = x0;
    float y6 = y0 + h;

    //公開リクエスト作成
    set_vert(req_vert[req_cnt], x3, y3, x4, y4, x5, y5, x6, y6);
    if (roll != 0) roll_vert(req_vert[req_cnt], roll, x0 + 0.50f, y0 + h / 2);
    for (var i = 0; i < 4; i++)
    {
      req_col[req_cnt][i] = col;
    }
    req_vcnt[req_cnt] = 4;
    req_flg[req_cnt] = flg | 0;
    req_cnt++;
  }
  private void drawLine(float x0, float y0, float x1, float y1, Color col)
  {
    drawLine(x0, y0, x1, y1, col, 1, 0);
  }

  //クリップ
  private void setClip(int x, int y, int sx, int sy)
  {
    // Clamps to the screen, whose left and top limits are -screen_ofx and -screen_ofy. Example: x
    // = -20, screen_ofx = 8, sx = 100 gives x = -8 and sx = 88. A size of zero or less makes
    // clipped drawImage and fillRect calls draw nothing.
    if (x < -screen_ofx)
    {
      sx = sx + (x - (-screen_ofx));
      x = -screen_ofx;
    }
    if (y < -screen_ofy)
    {
      sy = sy + (y - (-screen_ofy));
      y = -screen_ofy;
    }
    if (x + sx > screen_width) sx = (screen_width - x);
    if (y + sy > screen_height) sy = (screen_height - y);
    //値記憶
    clip_x = x;
    clip_y = y;
    clip_w = sx;
    clip_h = sy;
  }
  private void setClip2(int x, int y, int sx, int sy)
  {
    //値記憶
    clip_x = x;
    clip_y = y;
    clip_w = sx;
    clip_h = sy;
  }
  private void setClipPush()
  {
    // Each push needs a matching pop; the stack holds 10 entries.
    save_clip[save_clip_idx][0] = clip_x;
    save_clip[save_clip_idx][1] = clip_y;
    save_clip[save_clip_idx][2] = clip_w;
    save_clip[save_clip_idx][3] = clip_h;
    save_clip_idx++;
  }
  private void setClipPop()
  {
    // Pop goes through setClip, so the saved rectangle is clamped again against the current screen
    // values.
    save_clip_idx--;
    setClip(save_clip[save_clip_idx][0], save_clip[save_clip_idx][1], save_clip[save_clip_idx][2], save_clip[save_clip_idx][3]);
  }

  //描画リクエスト終了
  public void req_end()
  {
    // Example: cam_layer 5 gives 4, while cam_layer 1 stays 1.
    int layer = cam_layer;
    if (layer > 1) layer--;
    end_cam_layer = layer;
  }

  //------------------------------------------------
  //色諸々
  //------------------------------------------------

  //色を変更
  private void setColor(int rgb)
  {
    // rgb is 0xRRGGBB with full alpha. Example: 0xFF8000 gives r = 1, g = 128/255 ≈ 0.502, b = 0.
    req_col2 = new Color(((float)((rgb >> 16) & 0xFF) / 255), ((float)((rgb >> 8) & 0xFF) / 255), ((float)(rgb & 0xFF) / 255), 1.0f);
  }
  private void setColor(int rgb, int a)
  {
    // Alpha here is 0 to 255, unlike fillRect_half and the gradation methods, which take 0 to 100.
    req_col2 = new Color(((float)((rgb >> 16) & 0xFF) / 255), ((float)((rgb >> 8) & 0xFF) / 255), ((float)(rgb & 0xFF) / 255), (float)a / 255);
  }
  //色を変更（文字の縁取り・影の後に戻す色として now_col に覚える）
  private void __setColor(GameLib app, int rgb = 0)
  {
    shared_data.now_col = rgb;
    setColor(rgb);
  }
  //縁取りの色
  private void setHutiColor(GameLib app, int rgb)
  {
    app.huti_col = rgb;
  }
  //影の色
  private void setShadowColor(GameLib app, int rgb)
  {
    app.shadow_col = rgb;
  }

  //------------------------------------------------
  //テクスチャ簡易読み込み表示
  //------------------------------------------------

  //取得
  private int ptn_getWidth(int num)
  {
    // Numbers from 200 up name entries in gameLibWork.all_ptn, four ints each in the order u, v,
    // width, height; lower numbers are texture slots. Example: num 203 reads width from
    // all_ptn[14].
    if (num >= 200)
    {
      num -= 200;
      return gameLibWork.all_ptn[num * 4 + 2];
    }
    else
    {
      return tex_getWidth(num);
    }
  }
  private int ptn_getHeight(int num)
  {
    if (num >= 200)
    {
      num -= 200;
      return gameLibWork.all_ptn[num * 4 + 3];
    }
    else
    {
      return tex_getHeight(num);
    }
  }

  //実行
  private void _drawImage_f(int num, int x, int y, float perx, float pery, float alpha, float rgb_alpha)
  {
    int i;
    float w;
    float h;
    float u;
    float v;
    float px;
    float py;
    if (num >= 200)
    {
      num -= 200;
      // A pattern entry reaches its texture through all_idx and then shared_data.all_img, and
      // draws the w by h sub-rectangle at (u, v).
      i = shared_data.all_img[gameLibWork.all_idx[num]];
      w = gameLibWork.all_ptn[num * 4 + 2];
      h = gameLibWork.all_ptn[num * 4 + 3];
      u = gameLibWork.all_ptn[num * 4 + 0];
      v = gameLibWork.all_ptn[num * 4 + 1];
      px = perx;
      py = pery;
    }
    else
    {
      i = num;
      w = ptn_getWidth(num);
      h = ptn_getHeight(num);
      u = 0;
      v = 0;
      px = perx;
      py = pery;
    }
    // rgb_alpha scales all three colour channels alike and alpha sets opacity; drawImage gets no
    // rotation, flags or mirroring.
    Color a = new Color(rgb_alpha, rgb_alpha, rgb_alpha, alpha);
    drawImage(i, x, y, u, v, w, h, px, py, 0, 0, 0, a, a, a, a, 0, 0);
  }
  private void _drawImage(int num, int x, int y, int perx, int pery, int alpha, int rgb_alpha)
  {
    // Integer arguments are percentages, so 100 means scale 1 and full colour and opacity.
    _drawImage_f(num, x, y, (float)perx / 100, (float)pery / 100, (float)alpha / 100, (float)rgb_alpha / 100);
  }
  private void _drawImage(int num, int x, int y, int perx, int pery)
  {
    _drawImage(num, x, y, perx, pery, 100, 100);
  }
  private void _drawImage(int num, int x, int y)
  {
    _drawImage(num, x, y, 100, 100);
  }
  private void _drawImageCenter(int num, int x, int y)
  {
    // Centres horizontally only; y stays the top edge.
    x = x - ptn_getWidth(num) / 2;
    _drawImage(num, x, y);
  }

  //フィル四角を描画
  private void fillRect(int x, int y, int w, int h, int flg)
  {
    fillRect(x, y, w, h, flg, req_col2, req_col2, req_col2, req_col2);
  }
  private void __fillRect(int x, int y, int w, int h)
  {
    fillRect(x, y, w, h, 0);
  }
  private void fillRect_half(int x, int y, int w, int h, int alpha)
  {
    // alpha is a percentage applied to the current colour.
    Color a = new Color(req_col2.r, req_col2.g, req_col2.b, (float)alpha / 100);
    fillRect(x, y, w, h, 0, a, a, a, a);
  }

  //フィル四角を描画
  private void fillRect_halfRGB(int x, int y, int w, int h, int rgb, int alpha, int blend)
  {
    float r = (float)((rgb >> 16) & 0xFF) / 255;
    float g = (float)((rgb >> 8) & 0xFF) / 255;
    float b = (float)((rgb >> 0) & 0xFF) / 255;
    Color col = new Color(r, g, b, (float)alpha / 255);
    int flg = 0;
    if (blend == Glb.Def.SPR_BLEND_ADD) flg = KEY_DIR_2;
    fillRect(x, y, w, h, flg, col, col, col, col);
  }

  //グラデーション
  private void fill_gradation(int x, int y, int w, int h, int rgb0, int rgb1, int alpha0, int alpha1, int blend, int vec)
  {
    // Alphas are percentages. vec 0 puts col0 on the two top vertices and col1 on the two at y +
    // h; other values put col0 on the left pair and col1 on the right pair.
    Color col0 = new Color(((float)((rgb0 >> 16) & 0xFF) / 255), ((float)((rgb0 >> 8) & 0xFF) / 255), ((float)(rgb0 & 0xFF) / 255), (float)alpha0 / 100);
    Color col1 = new Color(((float)((rgb1 >> 16) & 0xFF) / 255), ((float)((rgb1 >> 8) & 0xFF) / 255), ((float)(rgb1 & 0xFF) / 255), (float)alpha1 / 100);
    int flg = 0;
    if (blend == Glb.Def.SPR_BLEND_ADD) flg = KEY_DIR_2;
    if (vec == 0) fillRect(x, y, w, h, flg, col0, col0, col1, col1);
    else fillRect(x, y, w, h, flg, col0, col1, col1, col0);
  }

  //グラデーション２
  private void fill_gradation2(int x, int y, int w, int h, int rgb0, int rgb1, int rgb2, int alpha0, int alpha1, int alpha2, int blend)
  {
    // col0 goes to (x, y), col1 to both right-hand vertices and col2 to (x, y + h).
    Color col0 = new Color(((float)((rgb0 >> 16) & 0xFF) / 255), ((float)((rgb0 >> 8) & 0xFF) / 255), ((float)(rgb0 & 0xFF) / 255), (float)alpha0 / 100);
    Color col1 = new Color(((float)((rgb1 >> 16) & 0xFF) / 255), ((float)((rgb1 >> 8) & 0xFF) / 255), ((float)(rgb1 & 0xFF) / 255), (float)alpha1 / 100);
    Color col2 = new Color(((float)((rgb2 >> 16) & 0xFF) / 255), ((float)((rgb2 >> 8) & 0xFF) / 255), ((float)(rgb2 & 0xFF) / 255), (float)alpha2 / 100);
    int flg = 0;
    if (blend == Glb.Def.SPR_BLEND_ADD) flg = KEY_DIR_2;
    fillRect(x, y, w, h, flg, col0, col1, col1, col2);
  }

  //枠を描画
  private void drawRect(int x, int y, int w, int h)
  {
    drawRect(x, y, w, h, req_col2);
  }

  //線を描画
  private void drawLine(int x0, int y0, int x1, int y1)
  {
    drawLine(x0, y0, x1, y1, req_col2);
  }

  //ラインを描画
  private void drawLineWidth(int x, int y, int w)
  {
    // The end point is x + w - 1, so both start and end lie inside a span of w positions.
    drawLine(x, y, x + w - 1, y);
  }

  //ラインを描画
  private void drawLineHeight(int x, int y, int h)
  {
    drawLine(x, y, x, y + h - 1);
  }

  //フォント初期化
  private void font_init()
  {
    set_font_type(0);
  }

  //フォントタイプ設定
  private void set_font_type(int type)
  {
    switch (type)
    {
      case 0:
        // font_size depends on the japan flag; type values other than 0 and 1 leave it unchanged.
        if (japan)
        {
          font_size = KEY_DIR_6;
        }
        else
        {
          font_size = KEY_DIR_4;
        }
        break;
      case 1:
        if (japan)
        {
          font_size = 14;
        }
        else
        {
          font_size = KEY_DIR_SC_DN;
        }
        break;
    }
  }

  //フォントタイプ
  private void set_font_type_eng(int size)
  {
    if (japan == false) font_size = size;
  }

  //サイズ指定
  private void set_font_type2(int size)
  {
    if (japan)
    {
      font_size = size;
    }
    else
    {
      // Non-Japanese mode uses 4 less than the requested size.
      font_size = size - 4;
    }
  }

  //文字列を描画(規定文字数)
  private int drawString_sub(string str, int x, int y, bool write_flg, int moji_max)
  {
    string buff = System.String.Empty;
    int i;
    int cnt = 0;
    Color col = req_col2;

    // Null text returns 0 rather than x, so a caller using the result as the next x position gets
    // 0.
    if (str == null) return 0;

    //文字数の確認
    for (i = 0; i < str.Length; i++)
    {
      // At most moji_max characters are copied, and the loop stops at the first one past the
      // limit.
      char c = str[i];

      //書ける状態か確認する
      if (cnt < moji_max)
      {
        //書く
        buff += c;
        cnt++;
      }
      else
      {
        //中止
        break;
      }
    }

    //描画
    if (buff != System.String.Empty)
    {
      // With write_flg false this only measures; in both cases the return value is x advanced by
      // the width of the kept characters.
      if (write_flg) drawString_wt(buff, x, y);
      x += str_getWidth(buff);
    }

    // Restores the colour saved at entry so changes made while drawing do not carry over.
    req_col2 = col;

    return x;
  }
  private void drawString(string str, int x, int y)
  {
    drawString_sub(str, x, y, true, 255);
  }

  //文字列を描画(規定文字数)
  private void drawString_wt(string str, int x, int y)
  {
    //ボールド
    if (bold_flg && bold_type == 1)
    {
      // bold_col is 0xRRGGBB at full alpha; the four one-pixel offset copies are queued first, so
      // the main text comes later in request order.
      Color col = new Color(((float)((bold_col >> 16) & 0xFF) / 255), ((float)((bold_col >> 8) & 0xFF) / 255), ((float)(bold_col & 0xFF) / 255), (float)1.0);
      tex_font_req(str, x - 1, y, col);
      tex_font_req(str, x + 1, y, col);
      tex_font_req(str, x, y - 1, col);
      tex_font_req(str, x, y + 1, col);
    }
    tex_font_req(str, x, y, req_col2);
  }

  //文字列を描画(規定文字数)センター
  private void _drawStringCenter(string str, int x, int y)
  {
    x -= str_getWidth(str) / 2;
    drawString(str, x, y);
  }

  //文字列を描画(右寄せ)
  private void drawStringRight(string str, int x, int y)
  {
    x -= str_getWidth(str);
    drawString(str, x, y);
  }

  //テクスチャを作成
  private int makeTexture(int no, string name, int type)
  {
    // Empties the slot, then loads the file bytes into a 4x4 placeholder that LoadImage resizes;
    // type 0 gives point filtering and other values bilinear. Returns the slot, or -1 if any step
    // throws. Unlike the byte-array overload, it leaves cobj_tex_del_flg unchanged.
    int ret = -1;
    try
    {
      deleteTexture(no);
      if (type == 0)
      {
        tex_tbl[no] = new Texture2D(4, 4, TextureFormat.RGBA32, false);
        tex_tbl[no].filterMode = FilterMode.Point;
      }
      else
      {
        tex_tbl[no] = new Texture2D(4, 4, TextureFormat.RGBA32, false);
        tex_tbl[no].filterMode = FilterMode.Bilinear;
      }
      int size;
      tex_tbl[no].LoadImage(sysFile.fread_buff(name, out size, japan));
      ret = no;
    }
    catch (System.Exception)
    {
    }
    return ret;
  }

  //テクスチャを作成 メモリから
  private int makeTexture(int no, byte[] buff, int type)
  {
    // Works like the file overload but from bytes, and clears the slot's deletion mark on success.
    int ret = -1;
    try
    {
      deleteTexture(no);
      if (type == 0)
      {
        tex_tbl[no] = new Texture2D(4, 4, TextureFormat.RGBA32, false);
        tex_tbl[no].filterMode = FilterMode.Point;
      }
      else
      {
        tex_tbl[no] = new Texture2D(4, 4, TextureFormat.RGBA32, false);
        tex_tbl[no].filterMode = FilterMode.Bilinear;
      }
      tex_tbl[no].LoadImage(buff);
      cobj_tex_del_flg[no] = false;
      ret = no;
    }
    catch (System.Exception)
    {
    }
    return ret;
  }

  //テクスチャを作成 PNGを読む
  private void makeTexture_png_sub(int obj_idx, int tex_idx, string tex_name, int dblend, int flg, int reset_mode)
  {
    int i;
    int get_tex_idx = -1;
    // Searches all 200 recorded names in order and reuses the first exact match; only on a miss is
    // the image loaded into tex_idx with its name recorded there. The material is set in both
    // cases, pointing at whichever slot was chosen.
    for (i = 0; i < 200; i++)
    {
      if (string.Compare(keep_read_tex_name[i], tex_name) == 0)
      {
        get_tex_idx = i;
        break;
      }
    }
    if (get_tex_idx == -1)
    {
      makeTexture_png(tex_idx, tex_name, 1);
      keep_read_tex_name[tex_idx] = tex_name;
      get_tex_idx = tex_idx;
    }
    GSYS.set_material(obj_idx, get_tex_idx, dblend, flg, reset_mode);
  }

  //テクスチャを作成 PNGを読む
  private int makeTexture_png(int no, string name, int type)
  {
    int ret = -1;
    try
    {
      // Slots filled here hold loaded assets, so the old contents are released with
      // Resources.UnloadAsset rather than destroyed.
      deleteTexture2(no);
      string data_name = get_data_bundle_name(name);
      if (data_name != null)
      {
        // When get_data_bundle_name returns a path, the texture comes from that asset bundle,
        // which is unloaded with false so the loaded texture stays alive; otherwise it comes from
        // Resources. If either source yields nothing, the result is -1.
        AssetBundle asb = AssetBundle.CreateFromFile(data_name);
        tex_tbl[no] = asb.Load(name) as Texture2D;
        asb.Unload(false);
        if (tex_tbl[no] == null)
        {
          return -1;
        }
      }
      else
      {
        tex_tbl[no] = Resources.Load(name) as Texture2D;
        if (tex_tbl[no] == null)
        {
          return -1;
        }
      }
      cobj_tex_del_flg[no] = false;
      ret = no;
    }
    catch (System.Exception)
    {
    }
    return ret;
  }

  //テクスチャを削除
  public void deleteTexture(int no)
  {
    // Destroy suits textures created by makeTexture, while deleteTexture2 unloads loaded assets;
    // negative numbers are ignored.
    if (no >= 0 && tex_tbl[no] != null)
    {
      Object.Destroy(tex_tbl[no]);
      tex_tbl[no] = null;
    }
  }
  public void deleteTexture2(int no)
  {
    if (no >= 0 && tex_tbl[no] != null)
    {
      Resources.UnloadAsset(tex_tbl[no]);
      tex_tbl[no] = null;
    }
  }

  //テクスチャの横幅取得
  private int tex_getWidth(int no)
  {
    // Empty or negative slots report 0.
    if (no >= 0 && tex_tbl[no] != null)
    {
      return tex_tbl[no].width;
    }
    return 0;
  }

  //テクスチャの縦幅取得
  private int tex_getHeight(int no)
  {
    if (no >= 0 && tex_tbl[no] != null)
    {
      return tex_tbl[no].height;
    }
    return 0;
  }

  //オフセット
  private void set_pofs(float ofs)
  {
    // Only affects UVs through set_uv.
    pofs = ofs;
  }
  private void set_draw_ofs(float ofx, float ofy)
  {
    draw_ofx = ofx;
    draw_ofy = ofy;
  }

  //フォント読み込み
  private void tex_font_init()
  {
    // Each call creates fresh dictionaries, dropping earlier entries.
    dynamic_font_tex_dict = new Dictionary<int, string>();
    font_str_req_dict = new Dictionary<int, gameSystem.FontStrReqPos>();

    tex_font_st = 0;
    tex_font_ed = 0;

    for (int i = 0; i < 2; i++)
    {
      // Each font's atlas goes into tex_tbl slot 198 + i; req_flush checks those slots to pick the
      // font combine, and tex_font_req draws from slot 198.
      tex_font_res[i] = Resources.Load("font/ume-tgc5_" + i) as Font;
      tex_tbl[198 + i] = (Texture2D)tex_font_res[i].material.mainTexture;
    }

    font_render_flg = 0;
    for (int i = 0; i < 2; i++)
    {
      CharacterInfo chinfo;
      // font_render_flg becomes 1 when either font already has 'A' in its texture; while it is 0,
      // tex_font_req and str_getWidth request each character into font 0's texture before looking
      // it up.
      if (tex_font_res[i].GetCharacterInfo('A', out chinfo))
      {
        font_render_flg = 1;
        break;
      }
    }
  }

  //文字を書く
  private void tex_font_req(string str, float x, float y, Color col)
  {
    int i, j;
    // Glyphs scale against a 32-pixel base. Example: font_size 24 gives 0.75, so a glyph 20 wide
    // advances 15 and a missing one advances 24.
    float size = font_size / 32.0f;
    y = y;

    for (i = 0; i < str.Length; i++)
    {
      if (font_render_flg == 0)
      {
        tex_font_res[0].RequestCharactersInTexture(str.Substring(i, 1));
      }
      // Font 0 is tried first, and font 1 only when font 0 lacks the glyph.
      for (j = 0; j < 2; j++)
      {
        CharacterInfo chinfo;
        if (tex_font_res[j].GetCharacterInfo(str[i], out chinfo))
        {
          draw_dynamic_str_tex(198, x, y, size, size, col, 0, chinfo, j);

          // The ideographic space U+3000 advances a fixed 32 * size instead of its glyph width.
          if (str[i] == 0x3000) x += 32 * size;
          else x += chinfo.width * size;

          break;
        }
      }

      // j reaches 2 only when neither font had the glyph, and the pen still advances a full 32 *
      // size cell.
      if (j >= 2)
      {
        x += 32 * size;
      }
    }
  }

  //サイズ
  private int str_getWidth(string str)
  {
    int i, j;
    float size = font_size / 32.0f;
    float width = 0;

    for (i = 0; i < str.Length; i++)
    {
      if (font_render_flg == 0)
      {
        tex_font_res[0].RequestCharactersInTexture(str.Substring(i, 1));
      }
      for (j = 0; j < 2; j++)
      {
        CharacterInfo chinfo;
        if (tex_font_res[j].GetCharacterInfo(str[i], out chinfo))
        {
          // Sums unscaled widths, then scales once and rounds to nearest; unlike tex_font_req, it
          // adds nothing for characters neither font has and uses the glyph width for U+3000.
          width += chinfo.width;
          break;
        }
      }
    }
    return (int)((width) * size + 0.5f);
  }
  private int str_getHeight()
  {
    float size = font_size / 32.0f;
    // Example: font_size 24 gives (int)(24 + 0.5) = 24.
    return (int)(32 * size + 0.5f);
  }

  //-------------------------
  // サブルーチン
  //-------------------------

  //４頂点セット
  private void set_vert(Vector3[] vert, float x0, float y0, float x1, float y1, float x2, float y2, float x3, float y3)
  {
    // z is the request index, so each request gets its own depth in submission order.
    vert[0] = new Vector3(x0 + draw_ofx, y0 + draw_ofy, req_cnt);
    vert[1] = new Vector3(x1 + draw_ofx, y1 + draw_ofy, req_cnt);
    vert[2] = new Vector3(x2 + draw_ofx, y2 + draw_ofy, req_cnt);
    vert[3] = new Vector3(x3 + draw_ofx, y3 + draw_ofy, req_cnt);
  }

  //回転
  private void roll_vert(Vector3[] vert, float roll, float rcx, float rcy)
  {
    // Vertices already include the draw offset, so the pivot gets it too. Each vertex's offset
    // from the pivot is rotated by roll degrees: x' = cx + dx cos + dy sin, y' = cy - dx sin + dy
    // cos, and z is kept.
    rcx += draw_ofx;
    rcy += draw_ofy;
    for (var i = 0; i < 4; i++)
    {
      float x2 = vert[i].x - rcx;
      float y2 = vert[i].y - rcy;
      float x3 = (float)(rcx + (x2 * System.Math.Cos(toRadians((float)(roll))) + y2 * System.Math.Sin(toRadians((float)roll))));
      float y3 = (float)(rcy - (x2 * System.Math.Sin(toRadians((float)(roll))) - y2 * System.Math.Cos(toRadians((float)roll))));
      vert[i] = new Vector3(x3, y3, vert[i].z);
    }
  }

  //４UVセット
  private void set_uv(Vector2[] uv, int tno, float x, float y, float w, float h, int hanten)
  {
    // Pixel positions become 0..1 texture coordinates, with v flipped because Unity textures start
    // at the bottom-left; pofs insets each edge. Example: x = 0, w = 32, width 256, pofs 0.5 gives
    // u from 0.5/256 to 31.5/256.
    float uv_x0 = (x + pofs) / tex_tbl[tno].width;
    float uv_y0 = 1f - (y + pofs) / tex_tbl[tno].height;
    float uv_x1 = ((x + w) - pofs) / tex_tbl[tno].width;
    float uv_y1 = 1f - ((y + h) - pofs) / tex_tbl[tno].height;

    // A non-zero hanten swaps the left and right u values, mirroring the image horizontally.
    if (hanten == 0)
    {
      uv[0] = new Vector2(uv_x0, uv_y0);
      uv[1] = new Vector2(uv_x1, uv_y0);
      uv[2] = new Vector2(uv_x1, uv_y1);
      uv[3] = new Vector2(uv_x0, uv_y1);
    }
    else
    {
      uv[0] = new Vector2(uv_x1, uv_y0);
      uv[1] = new Vector2(uv_x0, uv_y0);
      uv[2] = new Vector2(uv_x0, uv_y1);
      uv[3] = new Vector2(uv_x1, uv_y1);
    }
  }

  //マテリアルを作る
  public Material makeMaterial(int properties_idx, int zwrite_idx, int dblend_idx, int cull_idx, int bind_idx, int combine_idx, int light_idx, int tno, int reset_mode)
  {
    // The key packs one decimal digit per setting above three digits for tno, so each index must
    // stay below 10 and tno below 1000 for keys to stay distinct. Example: zwrite 1, cull 1, bind
    // 1, tno 5, others 0 gives 11010 * 1000 + 5 = 11010005.
    Material mat;

    //問い合わせキー（各設定を10進数の桁で簡易化）
    long m_key = ((properties_idx + (long)zwrite_idx * 10 + (long)dblend_idx * 100 + (long)cull_idx * 1000 + (long)bind_idx * 10000 + (long)combine_idx * 100000 + (long)light_idx * 1000000) * 1000) + tno;

    //リセットかどうか
    int reset_mtl = -1;
    // A non-zero reset_mode drops the cached entry and remembers its slot, so the material is
    // rebuilt and stored back in that same slot.
    if (reset_mode != 0 && mtl_dict.ContainsKey(m_key))
    {
      int mtl_no = mtl_dict[m_key];
      reset_mtl = mtl_no;
      mtl_tbl[mtl_no] = null;
      mtl_dict.Remove(m_key);
    }

    //検索
    if (mtl_dict.ContainsKey(m_key))
    {
      //見つかった
      int mtl_no = mtl_dict[m_key];
      mat = mtl_tbl[mtl_no];
    }
    else
    {
      //見つからない
      string shader_name = "Shader \"Material\" {";
      // Assembles a legacy ShaderLab source from the tables; the texture property and SetTexture
      // stage appear only when bind_idx is 1, and AlphaTest Greater 0 discards fully transparent
      // pixels.
      if (bind_idx == 1)
      {
        shader_name += "\tProperties {" +
          "\t\t_MainTex (\"Texture\", 2D) = \"white\" {}" +
          "\t" + properties_tbl[properties_idx] +
        "\t}";
      }
      shader_name += "\tSubShader {" +
        "\t\tPass {" +
        "\t\t" + zwrite_tbl[zwrite_idx] +
        "\t\t" + blend_tbl[dblend_idx] +
        "\t\t" + cull_tbl[cull_idx] +
        "\t\t" + lighting_tbl[light_idx] +
        "\tZTest Less" + // 同じ深さのものは新しい方を手前に表示
        "\tAlphaTest Greater 0" + // 手前に表示されているの0よりも大きいとき表示
        "\t\t\tBindChannels {" +
        "\t\t\t\tBind \"Vertex\", vertex" +
        "\t\t\t\tBind \"Color\", color" +
        "\t\t\t" + bind_tbl[bind_idx] +
        "\t\t\t}";
      if (bind_idx == 1)
      {
        shader_name += "\t\t\tSetTexture [_MainTex] {" +
          "\t\t\t" + combine_tbl[combine_idx] +
        "\t\t\t}";
      }
      shader_name += "} } }";
      if (reset_mtl == -1)
      {
        // New materials take the next mtl_idx slot of the 300; deleteMaterial resets mtl_idx to 0.
        mtl_dict.Add(m_key, mtl_idx);
        mat = mtl_tbl[mtl_idx] = new Material(shader_name);
        mtl_idx++;
      }
      else
      {
        mtl_dict.Add(m_key, reset_mtl);
        mat = mtl_tbl[reset_mtl] = new Material(shader_name);
      }
    }

    //テクスチャ貼り
    if (bind_idx == 1)
    {
      // The texture is assigned on every call, cached or not, so the material picks up whatever
      // texture slot tno holds now.
      mat.mainTexture = (Texture)tex_tbl[tno];
    }
    return mat;
  }

  //マテリアルを消す
  private void deleteMaterial()
  {
    // Clears the cache and drops references without destroying the material objects.
    mtl_dict.Clear();
    mtl_idx = 0;
    for (int i = 0; i < 300; i++)
    {
      if (mtl_tbl[i] != null)
      {
        mtl_tbl[i] = null;
      }
    }
  }
  public void deleteGameObjectRec(int no)
  {
    // Only marks the object; nothing is destroyed here.
    if (GSYS.cobj_data_obj[no] != null)
    {
      cobj_data_del_flg[no] = true;
    }
  }
  public void deleteTexRec(int no)
  {
    // Only slots that currently hold a texture are marked.
    if (no >= 0 && tex_tbl[no] != null)
    {
      cobj_tex_del_flg[no] = true;
    }
  }
}
