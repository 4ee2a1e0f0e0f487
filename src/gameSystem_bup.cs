public partial class gameSystem
{
	public int[] bup_pos_tbl;
	public int[][] bup_num_tbl;
	public short[] bup00_ptn;
	public short[] bup01_ptn;
	public short[] bup02_ptn;
	public short[] bup03_ptn;
	public short[] bup04_ptn;
	public short[] bup05_ptn;
	public short[] bup06_ptn;
	public short[] bup07_ptn;
	public short[] bup08_ptn;
	/// <summary>
	/// Clears the three slot records through bup_init, then deletes image slots 4 to 6 (one per
	/// position) and image slot 3.
	/// </summary>
	private void ctl_img_free(gameSystem.GameLib app)
	{
		bup_init(app);
		for (int i = 0; i < 3; i++)
		{
			image_delete(app, 4 + i);
		}
		image_delete(app, 3);
	}

	/// <summary>
	/// Resets all three positions to empty; bup_active_num 99 and bup_active_pos -1 are the values
	/// used when no position is active.
	/// </summary>
	private void bup_init(gameSystem.GameLib app)
	{
		for (int i = 0; i < 3; i++)
		{
			app.bupNum[i] = 0;
			app.bupOldNum[i] = app.bupImg[i] = 0;
			app.bupChr[i] = KEY_DIR_16;
			app.face_type[i] = 0;
			app.mouth_type[i] = 0;
			app.tere_type[i] = 0;
			app.face_sub_type[i] = 0;
			app.mouth_sub_type[i] = 0;
		}
		app.bup_active_num = 99;
		app.bup_active_pos = -1;
	}

	/// <summary>
	/// Passing num 0 clears a position instead, and pos 3 clears all three. Values 1 to 9 read row
	/// num-1 of bup_num_tbl, and any value from 10 up reads row 9. Columns 0, 2 and 3 of the row
	/// give bupNum, bupChr and an x offset.
	/// </summary>
	private void bup_set(gameSystem.GameLib app, int num, int pos)
	{
		int ofs_x = 0;
		app.map_rewrite_flg = 1;
		if (num != 0)
		{
			int row = num - 1;
			int old_num = app.bupNum[pos];
			if (num < 10)
			{
				app.bupNum[pos] = (sbyte)(bup_num_tbl[row][0]);
				app.bupChr[pos] = (sbyte)(bup_num_tbl[row][2]);
				ofs_x = bup_num_tbl[row][3];
				app.bup_active_pos = (short)(pos);
			}
			else
			{
				app.bupNum[pos] = (sbyte)(bup_num_tbl[9][0]);
				app.bupChr[pos] = (sbyte)(bup_num_tbl[9][2]);
				ofs_x = bup_num_tbl[9][3];
				app.bup_active_pos = -1;
			}
			// The image is reloaded only when num differs from what the position last loaded. For
			// 1 to 9, slot 4+pos is also reloaded only when the table's bupNum changed.
			if (app.bupImg[pos] != num)
			{
				if (num <= 9)
				{
					if (old_num != app.bupNum[pos])
					{
						image_delete(app, 4 + pos);
						if (num <= 1)
						{
							image_ptn_set_name_png(app, "set1", 4 + pos, this.bup00_ptn, 650, 0, 120);
						}
						else if (num <= 2)
						{
							image_ptn_set_name_png(app, "set1", 4 + pos, this.bup01_ptn, 697, 1, 120);
						}
						else if (num <= 3)
						{
							image_ptn_set_name_png(app, "set1", 4 + pos, this.bup02_ptn, 744, 2, 120);
						}
						else if (num <= 4)
						{
							image_ptn_set_name_png(app, "set1", 4 + pos, this.bup03_ptn, 791, 3, 120);
						}
						else if (num <= 5)
						{
							image_ptn_set_name_png(app, "set1", 4 + pos, this.bup04_ptn, 838, 4, 120);
						}
						else if (num <= 6)
						{
							image_ptn_set_name_png(app, "set1", 4 + pos, this.bup05_ptn, 885, 5, 120);
						}
						else if (num <= 7)
						{
							image_ptn_set_name_png(app, "set1", 4 + pos, this.bup06_ptn, 932, 6, 120);
						}
						else if (num <= 8)
						{
							image_ptn_set_name_png(app, "set1", 4 + pos, this.bup07_ptn, 979, 7, 120);
						}
						else if (num <= 9)
						{
							image_ptn_set_name_png(app, "set1", 4 + pos, this.bup08_ptn, 1026, 8, 120);
						}
					}
				}
				else
				{
					// This path always loads into slot 4, whatever pos is, with pattern 28+num-10,
					// so num 12 loads 30.
					image_ptn_set_name_png(app, "set1", 4, null, -1, 28 + num - 10, 120);
				}
				app.bupImg[pos] = (sbyte)(num);
				app.bupCnt[pos] = 0;
			}
			app.bupOldNum[pos] = (sbyte)(num);
			if (num < 10)
			{
				// The image is centred on the table x by subtracting half the width stored in
				// all_ptn entry bupNum*4+2, then shifted by the offset; with x 300, width 200 and
				// offset 10 this gives 210. Y places the image's bottom at 640+screen_ofy.
				app.bupPosX[pos] = (short)(this.bup_pos_tbl[pos] - (app.all_ptn[app.bupNum[pos] * 4 + 2] / 2 & 65535) + ofs_x);
				app.bupPosY[pos] = (short)(640 + this.screen_ofy - (app.all_ptn[app.bupNum[pos] * 4 + 3] & 65535));
			}
			else
			{
				// Centred on x 480 using the loaded width of slot 4.
				app.bupPosX[pos] = (short)(480 - Iget_image_width(4) / 2);
				app.bupPosY[pos] = 0;
			}
			app.cptDrw = (ushort)(app.cptDrw | 512);
		}
		else if (pos == 3)
		{
			for (int i = 0; i < 3; i++)
			{
				this.bup_clr(app, i);
			}
		}
		else
		{
			this.bup_clr(app, pos);
		}
	}

	private void bup_clr(gameSystem.GameLib app, int pos)
	{
		app.bupNum[pos] = 0;
		app.bupChr[pos] = KEY_DIR_16;
		app.bupOldNum[pos] = 0;
		app.bupImg[pos] = 0;
		if (app.bup_active_pos == pos)
		{
			app.bup_active_pos = -1;
		}
		for (int i = 0; i < 3; i++)
		{
			if (app.bupNum[i] != 0)
			{
				return;
			}
		}
		// Bit 512 is cleared only when all three positions are empty; -513 masks off just that
		// bit.
		app.cptDrw = (ushort)(app.cptDrw & -513);
	}

	/// <summary>
	/// Returns 1 only while the screen is locked or a message wait is pending and at least one
	/// position holds an image.
	/// </summary>
	private int bup_disp_chk(gameSystem.GameLib app)
	{
		int result = 0;
		if (this.Scr_lock_chk(app) || app.scr_msg_wait != 0)
		{
			for (int i = 0; i < 3; i++)
			{
				if (app.bupNum[i] != 0)
				{
					result = 1;
					break;
				}
			}
		}
		return result;
	}
}
