/*
 * Wraps the game's drawing, sound, random-number and save-record calls in gameSystem so they reach
 * the Unity-side helpers. Every drawing wrapper first doubles screen positions when
 * draw_pos_bai_flg is set, and for fills and rectangles the sizes too. It then adds
 * shared_data.sys_2d_ofs_x/y before calling drawImage, drawRect, fill_gradation or the string
 * drawers, while draw_cut_bai_flg separately doubles source cut rectangles. BGM, jingle and voice
 * requests pass only when their sys_save switch is on and sys_save[KEY_DIR_6] is zero. The
 * xorshift generator keeps its four-word state per slot in app.srnd_x/y/z/w and feeds the random
 * choices of battle voices. Records are files under mem_path, tried up to five times, and image
 * loaders fill shared_data.all_img, img_load_type and the all_idx/all_ptn tables that Iimage_free
 * clears.
 */
using UnityEngine;
using System;
using System.IO;
using Tab = Glb.GTbl;
using Def = Glb.Def;

public partial class gameSystem
{
    /// <summary>
    /// When nonzero, source cut rectangles are doubled before drawing; in the sprite calls the cut
    /// size and center values are doubled too. This is independent of draw_pos_bai_flg.
    /// </summary>
    public int draw_cut_bai_flg;
    /// <summary>
    /// When nonzero, every wrapper here doubles the screen position, and the fill and rectangle
    /// wrappers also double the width and height.
    /// </summary>
    public int draw_pos_bai_flg;
    // {monster, voice set} of the monsters with their own battle voices; none has.
    public int[] boss_voi_tbl_idx = { };
    // The battle voice set (btl_voi_start_tbl) of each of the eight characters.
    public int[] chr_voi_tbl_idx = { 0, 1, 2, 3, 4, 5, 6, 7 };
    /// <summary>
    /// Per image slot, parallel to shared_data.all_img: 1 marks a texture made by makeTexture_png,
    /// so Iimage_free releases it with deleteTexture2; 0 selects deleteTexture.
    /// </summary>
    public int[] img_load_type = new int[256];
    //------------------------------------------------------------------------------

    /*!***********************************************************************
	  @brief        矩形塗りつぶし描画
	  @param[in]    sx:X座標
	  @param[in]    sy:Y座標
	  @param[in]    szx:横サイズ
	  @param[in]    szy:縦サイズ
	  @param[in]    rgb:RGB色
	  @param[in]    alpha:アルファ
	  @param[in]    vec:方向
	  @retval       無し
	 *************************************************************************/
    private void fillRectGradationRGB(int sx, int sy, int szx, int szy, int rgb0, int rgb1, int alpha0, int alpha1, int vec)
    {
        // Doubling comes before the offset is added, so the offset itself is never doubled: sx 10
        // with sys_2d_ofs_x 40 gives 60.
        if (draw_pos_bai_flg != 0)
        {
            sx *= 2;
            sy *= 2;
            szx *= 2;
            szy *= 2;
        }

        sx += shared_data.sys_2d_ofs_x;
        sy += shared_data.sys_2d_ofs_y;
		// alpha_mode 1 selects additive blending; any other value draws with normal blending.
		if (shared_data.alpha_mode == 1)
			fill_gradation(sx, sy, szx, szy, rgb0, rgb1, alpha0, alpha1, Def.SPR_BLEND_ADD, vec);
		else
			fill_gradation(sx, sy, szx, szy, rgb0, rgb1, alpha0, alpha1, Def.SPR_BLEND_NORMAL, vec);

	}

    /*!***********************************************************************
	  @brief        矩形塗りつぶし描画２
	  @param[in]    sx:X座標
	  @param[in]    sy:Y座標
	  @param[in]    szx:横サイズ
	  @param[in]    szy:縦サイズ
	  @param[in]    rgb:RGB色
	  @param[in]    alpha:アルファ
	  @retval       無し
	 *************************************************************************/
    private void fillRectGradationRGB2(int sx, int sy, int szx, int szy, int rgb0, int rgb1, int rgb2, int alpha0, int alpha1, int alpha2)
    {
        if (draw_pos_bai_flg != 0)
        {
            sx *= 2;
            sy *= 2;
            szx *= 2;
            szy *= 2;
        }

        sx += shared_data.sys_2d_ofs_x;
        sy += shared_data.sys_2d_ofs_y;

        // Same scaling, offset and blend choice as fillRectGradationRGB, but with three colors and
        // alphas and no direction argument.
        if (shared_data.alpha_mode == 1)
            fill_gradation2(sx, sy, szx, szy, rgb0, rgb1, rgb2, alpha0, alpha1, alpha2, Def.SPR_BLEND_ADD);
        else
            fill_gradation2(sx, sy, szx, szy, rgb0, rgb1, rgb2, alpha0, alpha1, alpha2, Def.SPR_BLEND_NORMAL);
    }

    private void java_string_field_get(string field_name, int static_flg, string data)
	{
    }

    /*******************************************************************************************/
    /*!
	  @brief        SE再生停止
	  @retval       なし
	*/
	private void snd_stop(GameLib app, int ch)
	{
		// The channel goes straight to the driver with no settings check, so stopping works even
		// while sound is switched off.
		Slb.SndDrv.se_stop(ch);
	}

    /*******************************************************************************************/
    /*!
	  @brief        BGM再生開始
	  @param[in]    no: BGM番号
	  @retval       なし
	*/
	private void bgm_req(GameLib app, int no)
	{
		// Playback starts only when sys_save[2] is nonzero and sys_save[KEY_DIR_6] is zero. bgm_no
		// is stored either way, so the requested number is kept even when nothing plays.
		if (app.sys_save[2] != 0 && app.sys_save[KEY_DIR_6] == 0) {
			Slb.SndDrv.bgm_req(no);
		}
		shared_data.bgm_no = no;
	}

	private void jingle_play_chk()
    {
		// Gated by sys_save[KEY_DIR_12] plus the same KEY_DIR_6 check as the BGM and voice calls.
		if (gameLibWork.sys_save[KEY_DIR_12] != 0 && gameLibWork.sys_save[KEY_DIR_6] == 0)
		{
			Slb.SndDrv.jingle_play_chk();
		}
    }

    /*******************************************************************************************/
    /*!
	  @brief        ボイス再生停止
	  @retval       なし
	*/
	private void voi_stop(GameLib app)
	{
		Slb.SndDrv.voice_stop();
	}

    /*******************************************************************************************/
    /*!
      @brief        ボイス再生開始
      @param[in]    no: ボイス番号
      @retval       なし
    */
    private void voice_req(int no)
    {
        // sys_save[KEY_DIR_13] nonzero with KEY_DIR_6 zero gates voice_req, voice_req_trans,
        // voice_play_chk and btl_voi_data_set alike.
        if (gameLibWork.sys_save[KEY_DIR_13] != 0 && gameLibWork.sys_save[KEY_DIR_6] == 0)
        {
            // Numbers from Def.SeMax up are first registered from Tab.sample_table and
            // transferred; lower numbers go straight to voice_req. btl_voi_all_release frees the
            // SeMax to SeMax2 - 1 range.
            if(no >= Def.SeMax)
            { 
                Slb.SndDrv.voi_table_set(Tab.sample_table, no, 1);
                Slb.SndDrv.voi_trans();
            }

            Slb.SndDrv.voice_req(no);
        }
    }

    /*******************************************************************************************/
    /*!
      @brief        ボイスファイル転送開始と再生開始
      @param[in]    name: ボイス名
                    no: ボイス番号
      @retval       なし
    */
    private void voice_req_trans(string name, int no)
    {
        // Stays null when the data file is absent, which sends the load below to Resources
        // instead.
        AssetBundle bundle = null;

        if (gameLibWork.sys_save[KEY_DIR_13] != 0 && gameLibWork.sys_save[KEY_DIR_6] == 0)
        {
            // Stops the current voice before voice_data is replaced below.
            Slb.SndDrv.voice_stop();

            if(name == "evoi")
            {
                string path;
                // Voice numbers are split a hundred per file: no 123 gives data08.bin and asset
                // evoi_123, and no 45 gives data07.bin and evoi_045.
                string filename = string.Format("{0}{1:D2}.bin", "data", 7 + no / 100);
                string assetname = string.Format("evoi_{0:D3}", no);

                // storage_mode 1 reads from sdcard_path; any other value reads from mem_path.
                if(storage_mode == 1)
                    path = sdcard_path;
                else
                    path = mem_path;

                if (File.Exists(path + filename))
                {
					bundle = AssetBundle.CreateFromFile(path + filename);
                }

				try
				{
					// Cleared first, so a load that throws leaves voice_data null instead of the
					// previous clip. The empty catch swallows load errors.
					Slb.SndDrv.voice_data = null;
					// Raised after the old clip is dropped, as btl_voi_all_release and Iimage_free
					// also do after releasing data.
					GSYS.res_unload_req_flg = 1;
					if(bundle != null)
					{
						Slb.SndDrv.voice_data = bundle.Load(assetname) as AudioClip;
					}
					else
					{
						Slb.SndDrv.voice_data = Resources.Load(assetname) as AudioClip;
					}
				} catch(Exception) {
				}

				// Unload(false) releases the bundle but keeps the AudioClip already loaded from
				// it, so voice_data stays playable.
				if(bundle != null)
					bundle.Unload(false);

                // Reached even when neither source yields a clip, in which case voice_data is null
                // at this call.
                Slb.SndDrv.voice_req(-1);
            }
            else
            {
                // Other names build the asset name as name plus a three-digit number, e.g. btl
                // with no 7 gives btl_007.
                Slb.SndDrv.voi_trans_name(string.Format("{0}_{1:D3}", name, no));
                Slb.SndDrv.voice_req(-2);
            }
        }
    }

    /*******************************************************************************************/
    /*!
      @brief        ボイス再生中チェック
      @retval       なし
    */
    private void voice_play_chk()
    {
		if (gameLibWork.sys_save[KEY_DIR_13] != 0 && gameLibWork.sys_save[KEY_DIR_6] == 0)
		{
			Slb.SndDrv.voice_play_chk();
		}
    }

    /*******************************************************************************************/
    /*!
	  @brief        戦闘開始ボイスの情報テーブルを参照してインデックスを返す
	  @param[in]    boss_idx: ボスのインデックス（Def.BOSS_NO_MAGAMI ～ Def.BOSS_NO_MAX）
	  @retval       戦闘開始ボイスのインデックス（0 ～ 3）
	*/
	private int boss_voi_tbl_idx_get(int boss_idx)
	{
		int i, n;
		int tbl_idx = -1;

		// The table is flat {boss, voice set} pairs, so it holds Length / 2 pairs. The first
		// matching boss wins, and -1 means no entry; with the current empty table the result is
		// always -1.
		for(n = boss_voi_tbl_idx.Length / 2, i = 0; i < n; i++)
		{
			if(boss_voi_tbl_idx[i * 2] == boss_idx)
			{
				tbl_idx = boss_voi_tbl_idx[i * 2 + 1];
				break;
			}
		}
		
		return tbl_idx;
	}

	/// <summary>
	/// Voice set of party character chr_no (the number in scr_hensu[269 + slot]): the pair index
	/// into btl_voi_start_tbl, whose columns 2n and 2n + 1 give the first voice and the count.
	/// chr_voi_tbl_idx holds one entry per character number, as boss_voi_tbl_idx does for bosses.
	/// </summary>
	private int chr_voi_idx_get(GameLib app, int chr_no)
	{
		// No bounds check: chr_no must lie within the table, 0 to 7 with the current contents, or
		// the index throws.
		return chr_voi_tbl_idx[chr_no];
	}

    /*******************************************************************************************/
    /*!
      @brief        戦闘開始ボイスの再生情報をセット
      @param[in]    btl_no: バトルのインデックス（Const.h）
      @retval       なし
    */
    private void btl_voi_data_set(GameLib app, int btl_no)
	{
		// Reset first, so a switched-off voice setting or a fight without a boss entry leaves
		// index -1 and the flag false.
		app.btl_voi_boss_idx = -1;
		app.btl_in_boss_voi_flg = false;

		if (app.sys_save[KEY_DIR_13] != 0 && app.sys_save[KEY_DIR_6] == 0) {
			int i, j;
			int boss_tbl_idx = -1;

			// Enemy slots follow the player slots, so i - btl_ply_max indexes btl_emy_no from 0.
			// The first enemy that has a boss entry decides the voice.
			for(i = app.btl_ply_max; i < app.btl_chr_max; i++){
				boss_tbl_idx = boss_voi_tbl_idx_get(app.btl_emy_no[i - app.btl_ply_max]);
				if(boss_tbl_idx != -1)
					break;
			}

			if(boss_tbl_idx != -1){
				app.btl_voi_boss_idx = (sbyte)boss_tbl_idx;

				// A boss always gets the first voice of its pair (column 2n) plus 56, with no
				// random pick, and movement waits 35.
				app.btl_in_voi_idx = (short)(56 + btl_voi_start_tbl[0, boss_tbl_idx * 2]);
				app.btl_in_boss_voi_flg = true;					//boss戦闘ボイス使用フラグ
				app.btl_start_mov_wait = 35;
			} else {
				// About 20 in 100 draws use pair 8 (columns 16 and 17). Example: base 4 with count
				// 3 gives 56 + 4 + (0, 1 or 2), i.e. 60 to 62.
				if(srnd(app) % 100 < 20){
					app.btl_in_voi_idx = (short)(56 + btl_voi_start_tbl[0, 16] + srnd(app) % btl_voi_start_tbl[0, 17]);
				} else {
					// srnd % btl_ply_max picks a party slot, and scr_hensu[269 + slot] gives its
					// character number. Each srnd call advances the shared state, so the order of
					// these draws fixes the result.
					j = app.scr_hensu[269 + srnd(app) % app.btl_ply_max];
					i = chr_voi_idx_get(app, j);
					app.btl_in_voi_idx = (short)(56 + btl_voi_start_tbl[0, i * 2] + srnd(app) % btl_voi_start_tbl[0, i * 2 + 1]);
				}
				app.btl_in_boss_voi_flg = false;
			}

			// Registers only the chosen voice; btl_voi_all_release later frees the whole range it
			// lies in.
			Slb.SndDrv.voi_table_set(Tab.sample_table, app.btl_in_voi_idx, 1);
		}
	}

    /*******************************************************************************************/
    /*!
      @brief        戦闘ボイスの全データ開放
      @retval       なし
    */
    private void btl_voi_all_release()
    {
		for(int i = Def.SeMax; i < Def.SeMax2; i++)
			Slb.SndDrv.snd_dat_release(i);
		GSYS.res_unload_req_flg = 1;
    }

    /*******************************************************************************************/
    /*!
      @brief        ボイス再生中チェック
      @retval       true:再生中 / false:再生していない
    */
    private bool voice_isplay()
    {
        return Slb.SndDrv.voice_isplaying();
	}

	//---------------------------ライブラリ系
	private void _drawString(string str, int x, int y)
	{
		// Strings get position doubling and the offset, but have no size to scale.
		if(draw_pos_bai_flg != 0)
		{
			x *= 2;
			y *= 2;
		}

		x += shared_data.sys_2d_ofs_x;
		y += shared_data.sys_2d_ofs_y;

		drawString(str, x, y);
	}

	/// <summary>
	/// Here the wrapper has the plain name and forwards to _drawStringCenter, the reverse of
	/// _drawString and _drawStringRight.
	/// </summary>
	private void drawStringCenter(string str, int x, int y)
	{
		if(draw_pos_bai_flg != 0)
		{
			x *= 2;
			y *= 2;
		}

		x += shared_data.sys_2d_ofs_x;
		y += shared_data.sys_2d_ofs_y;

		_drawStringCenter(str, x, y);
	}

	private void _drawStringRight(string str, int x, int y)
	{
		if(draw_pos_bai_flg != 0)
		{
			x *= 2;
			y *= 2;
		}

		x += shared_data.sys_2d_ofs_x;
		y += shared_data.sys_2d_ofs_y;

		drawStringRight(str, x, y);
	}

	private void str_canvas_flush()
	{
		
	}

	//---------------------------乱数系

    /*!***********************************************************************
	  @brief        乱数取得
	 *************************************************************************/
	private int srnd(GameLib app)
	{
		long t;
		// One xorshift step on slot 0. t = x ^ (x << 11) is masked back to 32 bits, the words
		// shift down (x takes y, y takes z, z takes w), and w becomes w ^ (w >> 19) ^ t ^ (t >>
		// 8). The masks keep the right shifts within 32-bit values.
		t = app.srnd_x[0] ^ ((app.srnd_x[0] << 11) & 0xFFFFFFFF);
		app.srnd_x[0] = app.srnd_y[0];
		app.srnd_y[0] = app.srnd_z[0];
		app.srnd_z[0] = app.srnd_w[0];
		app.srnd_w[0] = app.srnd_w[0] ^ ((app.srnd_w[0] >> 19) & 0x1FFF) ^ (t ^ (t >> 8) & 0xFFFFFF);
		// Keeps the low 31 bits, so the result is never negative.
		return (int)(app.srnd_w[0] & 0x7FFFFFFF);
	}

    /*!***********************************************************************
      @brief        乱数取得
     *************************************************************************/
    private int srnd_i(GameLib app, long max)
    {
        long t;
        t = app.srnd_x[0] ^ ((app.srnd_x[0] << 11) & 0xFFFFFFFF);
        app.srnd_x[0] = app.srnd_y[0];
        app.srnd_y[0] = app.srnd_z[0];
        app.srnd_z[0] = app.srnd_w[0];
        app.srnd_w[0] = app.srnd_w[0] ^ ((app.srnd_w[0] >> 19) & 0x1FFF) ^ (t ^ (t >> 8) & 0xFFFFFF);
        // Same step as srnd on slot 0, but returns w % max; max must be nonzero or the modulo
        // throws.
        return (int)(app.srnd_w[0] % max);
    }

	private void set_seed(GameLib app, int idx, int seed)
	{
		// An index past the state arrays is ignored and the state is left unchanged.
		if(idx >= app.srnd_x.Length)
			return;
		
		// Each word comes from the previous one by multiplying by 1812433253 after folding in its
		// top bits, masked to 32 bits; y, z and w then add 1, 2 and 3.
		app.srnd_x[idx] = (1812433253L * (seed ^ (seed >> 30))) & 0xFFFFFFFF;
		app.srnd_y[idx] = ((1812433253L * (app.srnd_x[idx] ^ (app.srnd_x[idx] >> 30))) & 0xFFFFFFFF) + 1;
		app.srnd_z[idx] = ((1812433253L * (app.srnd_y[idx] ^ (app.srnd_y[idx] >> 30))) & 0xFFFFFFFF) + 2;
		app.srnd_w[idx] = ((1812433253L * (app.srnd_z[idx] ^ (app.srnd_z[idx] >> 30))) & 0xFFFFFFFF) + 3;
	}

    /// <summary>
    /// Sets all four words directly, e.g. to restore a sequence from stored state.
    /// </summary>
    private void set_seed(GameLib app, int idx, long seed_x, long seed_y, long seed_z, long seed_w)
    {
        if (idx >= app.srnd_x.Length)
            return;

        app.srnd_x[idx] = seed_x;
        app.srnd_y[idx] = seed_y;
        app.srnd_z[idx] = seed_z;
        app.srnd_w[idx] = seed_w;

    }

    /*!***********************************************************************
	  @brief        乱数取得
	 *************************************************************************/
    private int srnd_i(GameLib app, int idx, long max)
    {
        // An out-of-range slot returns 0 without advancing any state.
        if (idx >= app.srnd_x.Length)
            return 0;
        long t;
        t = app.srnd_x[idx] ^ ((app.srnd_x[idx] << 11) & 0xFFFFFFFF);
        app.srnd_x[idx] = app.srnd_y[idx];
        app.srnd_y[idx] = app.srnd_z[idx];
        app.srnd_z[idx] = app.srnd_w[idx];
        app.srnd_w[idx] = app.srnd_w[idx] ^ ((app.srnd_w[idx] >> 19) & 0x1FFF) ^ (t ^ (t >> 8) & 0xFFFFFF);

        // After every draw on slot 1, its four state words go to bdat_set at sys_save offsets 110,
        // 114, 118 and 122, four bytes apart.
        if (idx == 1)
        {
            bdat_set(app, app.sys_save, 110, (int)(app.srnd_x[1] & 0xFFFFFFFF), 4);
            bdat_set(app, app.sys_save, 114, (int)(app.srnd_y[1] & 0xFFFFFFFF), 4);
            bdat_set(app, app.sys_save, 118, (int)(app.srnd_z[1] & 0xFFFFFFFF), 4);
            bdat_set(app, app.sys_save, 122, (int)(app.srnd_w[1] & 0xFFFFFFFF), 4);
        }

        // Unlike srnd, the result comes from the full w with no 31-bit mask.
        return (int)(app.srnd_w[idx] % max);
	}


    /*!***********************************************************************
      @brief        BGM再生停止
	 *************************************************************************/
	private void bgm_stop(GameLib app)
	{
		// Stops the BGM channel and sets bgm_no to -1, whereas bgm_req keeps the requested number.
		Slb.SndDrv.se_stop(Slb.AudioTable.CH_BGM);
		shared_data.bgm_no = -1;
	}

    /*******************************************************************************************/
    /*!
	  @brief        指定された文字の横幅を返す
	  @param[in]    str: 文字列
	  @retval       横幅（dot）
	  
	*/
	private int get_str_width(string str)
	{
		return str_getWidth(str);
	}

    /*******************************************************************************************/
    /*!
	  @brief        平方根を求める
	  @param[in]    r: 被開平数
	  @retval       平方根
	  
	*/
	private int get_sqrt(GameLib app, long r)
	{
		return get_sqrt(r);
	}

	//----------------------------------------------画像系
	//上位呼び出し

    private void data_move_byte2byte(sbyte[] dbuf, sbyte[] sbuf, int dofs, int sofs, int size)
	{
		// Copies size bytes from sbuf[sofs] to dbuf[dofs]; as in the other two helpers, the
		// destination comes first.
		for(int i = sofs; i < sofs + size; i++)
			dbuf[dofs++] = sbuf[i];
	}

	private void data_move_short2byte(sbyte[] bbuf, short[] sbuf, int bofs, int sofs, int size)
	{
		for(int i = sofs; i < sofs + size; i++){
			// Each short becomes two bytes, low byte first: 0x1234 is written as 0x34 then 0x12,
			// so bofs advances by 2 * size.
			bbuf[bofs++] = (sbyte)((sbuf[i] >> 0) & 0xFF);
			bbuf[bofs++] = (sbyte)((sbuf[i] >> 8) & 0xFF);
		}
	}

	private void data_move_byte2short(short[] sbuf, sbyte[] bbuf, int sofs, int bofs, int size)
	{
		// The reverse of data_move_short2byte. & 0xFF undoes the sbyte sign, so bytes 0x34, 0x12
		// rebuild 0x1234; here sofs indexes the shorts and bofs the bytes.
		for(int i = sofs; i < sofs + size; i++)
			sbuf[i] = (short)(((bbuf[bofs++] & 0xFF) << 0) +
							  ((bbuf[bofs++] & 0xFF) << 8));
	}
	
	//下位呼び出し

    public int setRecordName(GameLib app, string name, sbyte[] data, int len)
	{
		byte[] savedata = new byte[len];
		int i, j;
		string filename;
		FileStream data_out = null;
		filename = name;

		// BlockCopy copies the raw sbyte bits into the byte buffer that FileStream needs.
		Buffer.BlockCopy(data, 0, savedata, 0, len);

		// Up to five attempts. An exception while writing or while closing sets j, and that
		// attempt is retried.
		for(i = 0; i < 5; i++){
			j = 0;

			try{
				data_out = new FileStream(mem_path + filename, FileMode.OpenOrCreate, FileAccess.Write);
				data_out.Write(savedata, 0, len);
			} catch(Exception) {
				j = 1;
			}
			finally {
				try{
					if(data_out != null){
						data_out.Close();
						data_out.Dispose();
					}
				} catch(Exception) {
					j = 1;
				}
			}

			if(j == 0)
				break;
		}

		// i reaches 5 only when no attempt broke out early, which yields -1; success returns len.
		if(i >= 5)
			return -1;

		return(len);
	}

    public int getRecordName(GameLib app, string name, sbyte[] data, int len)
	{
		byte[] savedata = null;
		int i, j, n, t, size;
		string filename = name;
		FileStream data_in = null;

		for(i = 0; i < 5; i++){
			t = 0;

			try{
				// The whole file is read into a new buffer each attempt. Read is looped because
				// one call may return fewer bytes than asked.
				data_in = new FileStream(mem_path + filename, FileMode.Open, FileAccess.Read);
				size = (int)data_in.Length;
				if(savedata != null)
					savedata = null;
				savedata = new byte[size];

				j = 0;
				while(size > 0){
					n = data_in.Read(savedata, j, size);
					j += n;
					size -= n;
				}
			} catch(Exception) {
				t = 1;
			}
			finally {
				if(data_in != null){
					data_in.Close();
					data_in.Dispose();
				}
			}

			if(t == 0)
				break;
		}

		if(i >= 5)
			return -1;

		// Copies at most len bytes and returns the count: a 300-byte file read with len 512 copies
		// 300 and returns 300, leaving the rest of data untouched.
		if(len > savedata.Length)
			len = savedata.Length;

		Buffer.BlockCopy(savedata, 0, data, 0, len);

		return(len);
	}

	private int setRecord(GameLib app, int num, sbyte[] data, int len)
	{
		FileStream data_out = null;
		byte[] savedata = new byte[len];
        int i, j;
        // The file name is savedata plus the number, e.g. num 2 gives savedata2 under mem_path;
        // the retry rules match setRecordName.
        string filename = string.Format("savedata{0}", num);

		Buffer.BlockCopy(data, 0, savedata, 0, len);

        for(i = 0; i < 5; i++)
		{
			j = 0;

			try
			{
				data_out = new FileStream(mem_path + filename, FileMode.OpenOrCreate, FileAccess.Write);
				data_out.Write(savedata, 0, len);
			}
			catch(Exception)
			{
				j = 1;
			}
			finally
			{
				try
				{
					if(data_out != null)
					{
						data_out.Close();
						data_out.Dispose();
					}
				}
				catch(Exception)
				{
					j = 1;
				}
			}

			if(j == 0)
				break;
		}

        if(i >= 5)
			return -1;

		return len;
	}

	private int getRecord(GameLib app, int num, sbyte[] data, int len)
	{
		FileStream data_in = null;
		byte[] savedata = null;
		int i, j, n, t, size;
        // Reads the savedata file that setRecord writes for the same num; the retry and length
        // rules match getRecordName.
        string filename = string.Format("savedata{0}", num);

        for(i = 0; i < 5; i++)
		{
			t = 0;

			try
			{
				data_in = new FileStream(mem_path + filename, FileMode.Open, FileAccess.Read);
				size = (int)data_in.Length;
				if(savedata != null)
					savedata = null;
				savedata = new byte[size];

				j = 0;
				while(size > 0){
					n = data_in.Read(savedata, j, size);
					j += n;
					size -= n;
				}
			}
			catch(Exception)
			{
				t = 1;
			}
			finally
			{
				if(data_in != null)
				{
					data_in.Close();
					data_in.Dispose();
				}
			}

			if(t == 0)
				break;
		}

		if(i >= 5)
			return -1;

		if(len > savedata.Length)
			len = savedata.Length;

		Buffer.BlockCopy(savedata, 0, data, 0, len);

		return(len);
	}

	private int java_get_bar_data(GameLib app, int name, sbyte[] buff, int pack, int ofs)
	{
		return 0;
	}

	/// <summary>
	/// The offset, plus offwidth/offheight, is added only when mode is nonzero; mode 0 draws at the
	/// raw, possibly doubled position. tex_idx -1 draws nothing.
	/// </summary>
	private void drawAtPointMapBuff_Write_id(int tex_idx, int x, int y, int wx, int wy, int szx, int szy, int mode)
	{
		if(draw_pos_bai_flg != 0)
		{
			x *= 2;
			y *= 2;
		}

		if(draw_cut_bai_flg != 0)
		{
			wx *= 2;
			wy *= 2;
			szx *= 2;
			szy *= 2;
		}

		if(mode != 0)
		{
			x += shared_data.sys_2d_ofs_x + shared_data.offwidth;
			y += shared_data.sys_2d_ofs_y + shared_data.offheight;
		}

		if(tex_idx != -1)
		{
			Color c = new Color(1f, 1f, 1f, 1f);
			drawImage(tex_idx, x, y, wx, wy, szx, szy, 1.0f, 1.0f, 0, 0, 0, c, c, c, c, 0, 0);
		}
	}

	//------------------------------------------画像系
    /*!***********************************************************************
	  @brief        矩形描画
	  @param[in]    x:X座標
	  @param[in]    y:Y座標
	  @param[in]    sx:横サイズ
	  @param[in]    sy:縦サイズ
	  @retval       無し
	 *************************************************************************/
	private void _drawRect(int x, int y, int sx, int sy)
	{
		// Unlike the sprite calls, the rectangle's size is doubled with its position.
		if(draw_pos_bai_flg != 0)
		{
			x *= 2;
			y *= 2;
			sx *= 2;
			sy *= 2;
		}

		x += shared_data.sys_2d_ofs_x;
		y += shared_data.sys_2d_ofs_y;

		drawRect(x, y, sx, sy);
	}

    /*!***********************************************************************
      @brief      指定画像解放
      @retval     無し
    */
    private void Iimage_free(int num)
	{
		// -1 marks an empty slot, so a second call on the same slot does nothing. img_load_type
		// picks the release call, and both fields are reset afterwards.
		if(shared_data.all_img[num] != -1)
		{
			if(img_load_type[num] == 1)
				deleteTexture2(shared_data.all_img[num]);
			else
			    deleteTexture(shared_data.all_img[num]);
			shared_data.all_img[num] = -1;
			img_load_type[num] = 0;
			GSYS.res_unload_req_flg = 1;
		}
	}

    private void spr_req_font_set(int no)
    {

    }

    private void set_tex_pofs(float _pofs)
    {
        pofs = _pofs;
    }

    private void tex_req_start(int num)
    {

    }

    private void tex_req_end()
    {

	}

	private void java_image_ptn_set_sub(GameLib app, int name, int imgIdx, short[] ptnTbl, int ptnIdx, int num, int pal, int pat_cnt, int cen_flg)
	{

	}

	private int java_image_set(sbyte[] buf, int imgIdx, int size)
	{
		// Frees the slot first. img_load_type stays 0 from that free, so this texture is later
		// released with deleteTexture, and the handle (possibly -1) is returned.
		Iimage_free(imgIdx);
		byte[] b = new byte[size];
		Buffer.BlockCopy(buf, 0, b, 0, size);
		shared_data.all_img[imgIdx] = makeTexture(imgIdx, b, 1);
		return shared_data.all_img[imgIdx];
	}

	/// <summary>
	/// An image number of -1 reports width 0 instead of querying a texture.
	/// </summary>
	private int Iget_image_width(int no)
	{
		if(no != -1)
			return tex_getWidth(no);
		return(0);
	}

	private int Iget_image_height(int no)
	{
		if(no != -1)
			return tex_getHeight(no);
		return(0);
	}

	/// <summary>
	/// cutx -1 selects the whole texture, with size read from it before any doubling. zoomx and
	/// zoomy are percentages, so 150 draws at 1.5 times. The sprite is drawn in plain white with no
	/// rotation.
	/// </summary>
	private void SprReq(int no, int x, int y, int cutx, int cuty, int sizex, int sizey, int cenx, int ceny, int zoomx, int zoomy, int turn, int pri, int flg)
	{
		if(draw_pos_bai_flg != 0)
		{
			x *= 2;
			y *= 2;
		}

		x += shared_data.sys_2d_ofs_x;
		y += shared_data.sys_2d_ofs_y;

		if(no != -1)
		{
			if(cutx == -1)
			{
				cutx = 0;
				cuty = 0;
				sizex = tex_getWidth(no);
				sizey = tex_getHeight(no);
			}

			if(draw_cut_bai_flg != 0)
			{
				cutx *= 2;
				cuty *= 2;
				sizex *= 2;
				sizey *= 2;
				cenx *= 2;
				ceny *= 2;
			}

			Color c = new Color(1f, 1f, 1f, 1f);
			drawImage(no, x , y, cutx, cuty, sizex, sizey, zoomx / 100.0f, zoomy / 100.0f, 0, 0, 0, c, c, c, c, 0, shared_data.sprite_hanten_flg);
		}
	}

	/// <summary>
	/// alpha and rgb_alpha are percentages where 100 means unchanged: rgb_alpha 50 scales all three
	/// channels to 0.5. The sprite rotates by turn about half the (possibly doubled) cut size.
	/// </summary>
	private void SprReqSub(int no, int x, int y, int cutx, int cuty, int sizex, int sizey, int cenx, int ceny, int zoomx, int zoomy, int turn, int pri, int flg, int alpha, int rgb_alpha)
	{
		if(draw_pos_bai_flg != 0)
		{
			x *= 2;
			y *= 2;
		}

		x += shared_data.sys_2d_ofs_x;
		y += shared_data.sys_2d_ofs_y;

		if(no != -1)
		{
			if(cutx == -1)
			{
				cutx = 0;
				cuty = 0;
				sizex = tex_getWidth(no);
				sizey = tex_getHeight(no);
			}

			if(draw_cut_bai_flg != 0)
			{
				cutx *= 2;
				cuty *= 2;
				sizex *= 2;
				sizey *= 2;
				cenx *= 2;
				ceny *= 2;
			}

			float pa = 1.0f;
			float pr = 1.0f, pg = 1.0f, pb = 1.0f;

			if(rgb_alpha != 100){
				float pp = ((float)rgb_alpha) / 100.0f;
				pr = pp; pg = pp; pb = pp;
			}
			if(alpha != 100){
				pa = ((float)alpha) / 100.0f;
			}

			// flg 4096 is sent as 16, while 8192 is sent unchanged and sets the channels to 0.3,
			// overriding rgb_alpha. Any other flg is sent as 0.
			if(flg == 4096){
				flg = 16;
			}
			else if(flg == 8192){
				float ppp = 0.3f;
				pr = ppp;
				pg = ppp;
				pb = ppp;
			} else {
				flg = 0;
			}

			Color color = new Color(pr, pg, pb, pa);

			drawImage(no, x, y, cutx, cuty, sizex, sizey, zoomx / 100.0f, zoomy / 100.0f, turn, sizex / 2, sizey / 2, color, color, color, color, flg, shared_data.sprite_hanten_flg);
		}
	}

	/// <summary>
	/// Zoom arrives as float factors and is passed unscaled, unlike SprReqSub.
	/// </summary>
	private void SprReqSubF(int no, int x, int y, int cutx, int cuty, int sizex, int sizey,
				int cenx, int ceny, float zoomx, float zoomy, int turn, int pri, int flg,
				int alpha, int rgb_alpha)
	{
		if(draw_pos_bai_flg != 0)
		{
			x *= 2;
			y *= 2;
		}

		x += shared_data.sys_2d_ofs_x;
		y += shared_data.sys_2d_ofs_y;

		if(no != -1)
		{
			if(cutx == -1)
			{
				cutx = 0;
				cuty = 0;
				sizex = tex_getWidth(no);
				sizey = tex_getHeight(no);
			}

			if(draw_cut_bai_flg != 0)
			{
				cutx *= 2;
				cuty *= 2;
				sizex *= 2;
				sizey *= 2;
				cenx *= 2;
				ceny *= 2;
			}

            float pa = 1.0f;

            float pr = 1.0f, pg = 1.0f, pb = 1.0f;
            
            if(rgb_alpha != 100)
            {
                float pp = ((float)rgb_alpha) / 100.0f;
                pr = pp;    pg = pp;    pb = pp;
            }

            // The flg mapping runs only when alpha is exactly 100; with any other alpha, flg is
            // passed through unchanged.
            if(alpha != 100)
            {
                pa = ((float)alpha) / 100.0f;
            }
            else
            {
                if(flg == 4096)
                {
                    flg = 16;
                }
                else if(flg == 8192)
                {
                    float ppp = 0.3f;
                    pr = ppp;
                    pg = ppp;
                    pb = ppp;
                }
                else
                    flg = 0;
            }

			Color color = new Color(pr, pg, pb, pa);

			drawImage(no, x, y, cutx, cuty, sizex, sizey, zoomx, zoomy, turn, sizex / 2, sizey / 2, color, color, color, color, flg, shared_data.sprite_hanten_flg);
		}
	}

	/// <summary>
	/// rgb is packed 0xRRGGBB, each byte divided by 255: 0xFF8000 gives (1, about 0.5, 0).
	/// </summary>
	private void SprReqSubRGB(int no, int x, int y, int cutx, int cuty, int sizex, int sizey,
			int cenx, int ceny, float zoomx, float zoomy, int turn, int pri, int flg,
			int alpha, int rgb)
	{
		if(draw_pos_bai_flg != 0)
		{
			x *= 2;
			y *= 2;
		}

		x += shared_data.sys_2d_ofs_x;
		y += shared_data.sys_2d_ofs_y;

		if(no != -1)
		{
			if(cutx == -1)
			{
				cutx = 0;
				cuty = 0;
				sizex = tex_getWidth(no);
				sizey = tex_getHeight(no);
			}

			if(draw_cut_bai_flg != 0)
			{
				cutx *= 2;
				cuty *= 2;
				sizex *= 2;
				sizey *= 2;
				cenx *= 2;
				ceny *= 2;
			}

			float pa = 1.0f;
			// With alpha 100, only 4096 maps to 16 and every other flg, 8192 included, becomes 0.
			// Any other alpha leaves flg unchanged.
			if(alpha != 100)
			{
				pa = ((float)alpha) / 100.0f;
			}
			else if(flg == 4096)
			{
				flg = 16;
			}
			else
				flg = 0;

			float r = ((float)(((rgb >> 16) & 0xFF))) / 255.0f;
			float g = ((float)(((rgb >> 8) & 0xFF))) / 255.0f;
			float b = ((float)(((rgb >> 0) & 0xFF))) / 255.0f;

			Color color = new Color(r, g, b, pa);

			drawImage(no, x, y, cutx, cuty, sizex, sizey, zoomx, zoomy, turn, sizex / 2, sizey / 2, color, color, color, color, flg, shared_data.sprite_hanten_flg);
		}
	}

	private void SprReqSubGrad(int no, int x, int y, int cutx, int cuty, int sizex, int sizey,
				int cenx, int ceny, int zoomx, int zoomy, int turn, int pri, int flg,
				int alpha, int alpha2, int rgb_alpha, int rgb_alpha2)
	{
		if(draw_pos_bai_flg != 0)
		{
			x *= 2;
			y *= 2;
		}

		x += shared_data.sys_2d_ofs_x;
		y += shared_data.sys_2d_ofs_y;

		if(no != -1)
		{
			if(cutx == -1)
			{
				cutx = 0;
				cuty = 0;
				sizex = tex_getWidth(no);
				sizey = tex_getHeight(no);
			}

			if(draw_cut_bai_flg != 0)
			{
				cutx *= 2;
				cuty *= 2;
				sizex *= 2;
				sizey *= 2;
				cenx *= 2;
				ceny *= 2;
			}

            float pa1 = 1.0f, pa2 = 1.0f;

            float pr1 = 1.0f, pg1 = 1.0f, pb1 = 1.0f;
            float pr2 = 1.0f, pg2 = 1.0f, pb2 = 1.0f;

            if(rgb_alpha != 100)
            {
                float pp = ((float)rgb_alpha) / 100.0f;
                pr1 = pp;    pg1 = pp;    pb1 = pp;
            }

            if(rgb_alpha2 != 100)
            {
                float pp = ((float)rgb_alpha2) / 100.0f;
                pr2 = pp;    pg2 = pp;    pb2 = pp;

            }

            // alpha2 is read only when alpha is not 100; with alpha 100, both ends are fully
            // opaque whatever alpha2 says.
            if(alpha != 100)
            {
				pa1 = ((float)alpha) / 100.0f;
				pa2 = ((float)alpha2) / 100.0f;
            }
            else
            {
                if(flg == 4096)
                {
                    flg = 16;
                }
                else if(flg == 8192)
                {
                    float ppp = 0.3f;
					pr1 = ppp;
					pg1 = ppp;
					pb1 = ppp;

					pr2 = ppp;
					pg2 = ppp;
					pb2 = ppp;
                }
                else
                    flg = 0;
            }

			// The first two corner colors passed to drawImage come from the first set, the last
			// two from the second.
			Color color = new Color(pr1, pg1, pb1, pa1);
			Color color2 = new Color(pr2, pg2, pb2, pa2);
			drawImage(no, x , y, cutx, cuty, sizex, sizey, zoomx / 100.0f, zoomy / 100.0f, turn, sizex / 2, sizey / 2, color, color, color2, color2, flg, shared_data.sprite_hanten_flg);
		}
	}

	/*!***********************************************************************
	  Image like, with a center (not blended by size ratio) (x1/2 using it).
	 *************************************************************************/
	private void IdrawImageNumCut(int num, int x, int y, int px, int py, int sx, int sy)
	{
		// num is an all_img slot, not a texture handle, and an empty slot (-1) draws nothing.
		int r;
		int cx, cy;
		Color c;
		float s = 1f;

		if(draw_pos_bai_flg != 0)
		{
			x *= 2;
			y *= 2;
		}

		if(draw_cut_bai_flg != 0)
		{
			px *= 2;
			py *= 2;
			sx *= 2;
			sy *= 2;
		}

		x += shared_data.sys_2d_ofs_x;
		y += shared_data.sys_2d_ofs_y;

		cx = cy = 0;

		// The low two bits of trans_mode times 90 give the rotation: 1 gives 90 and 3 gives 270
		// degrees, about the center of the cut. 0 means no rotation, with the center left at 0,0.
		r = ((gameLibWork.trans_mode) & 3);
		if(r != 0)
		{
			r *= 90;
			cx = sx / 2;
			cy = sy / 2;
		}

		if(shared_data.all_img[num] != -1)
		{
			c = new Color(1f, 1f, 1f, 1f);

			if(chr_draw_scale_half_flg != 0)
				s = 0.5f;

			drawImage(shared_data.all_img[num], x, y, px, py, sx, sy, s, s, r, cx, cy, c, c, c, c, 0, shared_data.sprite_hanten_flg);
		}
	}

	//-------------------------------------------
	//---------------------------------------------
	// パレット専用の LIBRARY込 (JAVA専用)
	//---------------------------------------------
	private void java_image_ptn_set_file(GameLib app, string file, int imgIdx, short[] ptnTbl, int ptnIdx, int pal, int cen_flg)
	{
		int i, j, l, n, m, size;
		// efe_tex_center is filled from shared_data.cut_cen_idx on, through the local k, which is
		// not written back.
		int k = shared_data.cut_cen_idx;

		string name;
		byte[] fileData;
		try
		{
			Iimage_free(imgIdx);

			// Any exception in this whole path is swallowed, leaving the slot freed or holding
			// whatever texture was made.
			fileData = sysFile.fread_buff(file, out size, japan);
			if(size > 0)
			{
				if(pal != 120)
				{
					// For pal other than 120, set_ plus 9999 + pal with at least three digits is
					// read, so pal 1 names set_10000. Its bytes overwrite fileData from offset 41.
					name = string.Format("set_{0:D3}", 9999+pal);
					byte[] imageSetData = sysFile.fread_buff(name, out size, japan);
					if(size > 0)
					{
						for(i = 0; i < size; i++)
							fileData[41 + i] = imageSetData[i];
					}
				}

				shared_data.all_img[imgIdx] = makeTexture(imgIdx, fileData, 1);

				m = shared_data.all_img[imgIdx];
				// Patterns are recorded only when a texture was made and ptnIdx is from 0 to 1180.
				// all_idx starts at ptnIdx and all_ptn at ptnIdx * 4.
				if(m != -1 && ptnTbl != null && ptnIdx != -1 && ptnIdx < 1181)
				{
					j = ptnIdx;				//all_idx
					l = ptnIdx * 4;		//all_ptn
					n = ptnTbl.Length;
					for(i = 0; i < n; i++){
						// With cen_flg, each pattern takes six shorts: four go to all_ptn and the
						// last two, halved, to efe_tex_center. Without it, patterns take four
						// shorts. Example: cen_flg 1, ptnIdx 10 and 12 shorts fill
						// all_idx[10..11], all_ptn[40..47] and four center values.
						if(cen_flg != 0){
							if(i % 6 == 0)
								app.all_idx[j++] = (sbyte)imgIdx;
							if(i % 6 < 4)
								app.all_ptn[l++] = ptnTbl[i];
							else
								shared_data.efe_tex_center[k++] = (short)(ptnTbl[i] / 2);
						} else {
							if(i % 4 == 0)
								app.all_idx[j++] = (sbyte)imgIdx;
							app.all_ptn[l++] = ptnTbl[i];
						}
					}
				}
			}
		} catch(Exception) {
		}
	}
	//---------------------------------------------

	//--------------------------------------------------------------------
	// PNG作成LIBRARY (JAVA専用)
	//--------------------------------------------------------------------
	private void java_image_ptn_set_file_png(GameLib app, string file, int imgIdx, short[] ptnTbl, int ptnIdx, int pal, int cen_flg)
	{
		int i, n, m;
		int k = shared_data.cut_cen_idx;

		try
		{
			Iimage_free(imgIdx);

			// Outside Japan, a file starting with set is first tried with an e prefix, falling
			// back to the plain name when that returns -1.
			if(!japan){
				if(file.IndexOf("set") == 0){
					shared_data.all_img[imgIdx] = makeTexture_png(imgIdx, "e" + file, 1);
					if(shared_data.all_img[imgIdx] == -1)
						shared_data.all_img[imgIdx] = makeTexture_png(imgIdx, file, 1);
				} else {
					shared_data.all_img[imgIdx] = makeTexture_png(imgIdx, file, 1);
				}
			} else {
				shared_data.all_img[imgIdx] = makeTexture_png(imgIdx, file, 1);
			}
			// Set to 1 even when makeTexture_png returned -1; Iimage_free ignores the type while
			// the slot holds -1.
			img_load_type[imgIdx] = 1;

			m = shared_data.all_img[imgIdx];
			// The pattern tables are filled exactly as in java_image_ptn_set_file, with the same
			// 1181 limit and six- or four-short records.
			if(m != -1 && ptnTbl != null && ptnIdx != -1 && ptnIdx < 1181)
			{
				int j = ptnIdx;				//all_idx
				int l = ptnIdx * 4;		//all_ptn
				for(i = 0, n = ptnTbl.Length; i < n; i++){
					if(cen_flg != 0){
						if(i % 6 == 0)
							app.all_idx[j++] = (sbyte)imgIdx;
						if(i % 6 < 4)
							app.all_ptn[l++] = ptnTbl[i];
						else
							shared_data.efe_tex_center[k++] = (short)(ptnTbl[i] / 2);
					} else {
						if(i % 4 == 0)
							app.all_idx[j++] = (sbyte)imgIdx;
						app.all_ptn[l++] = ptnTbl[i];
					}
				}
			}
		} catch(Exception) {
		}
	}
}

/* end */
