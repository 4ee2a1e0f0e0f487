/*
 * Converts a battle character's viewport position into pixel anchor coordinates. The position
 * comes from the camera when a scene object exists, otherwise from cpos_tbl, and the center is
 * then raised by half the character's height.
 */
using UnityEngine;

public partial class gameSystem
{
    /// <summary>
    /// Viewport x,y pairs: entry n sits at indices 2n and 2n+1.
    /// </summary>
    public float[] cpos_tbl;
    /// <summary>
    /// Setup character's 2D ui position
    /// </summary>
    private void btl_chr_2d_pos_set ( GameLib app, int idx, int obj_idx )
    {
        Vector3 VarX0 = new Vector3(0, 0, 0);
        if (GSYS.cobj_data_obj[obj_idx] != null)
        {
            VarX0 = gcam.camera.WorldToViewportPoint(GSYS.cobj_data_obj[obj_idx].transform.position);
        }
        else if (idx < app.btl_ply_max)
        {
            VarX0.x = cpos_tbl[(idx * 2)];
            VarX0.y = cpos_tbl[(idx * 2) + 1];
        }
        else
        {
            // Indexes the table by the character's area, not by idx.
            VarX0.x = cpos_tbl[app.btl_chr_area[idx] * 2];
            VarX0.y = cpos_tbl[(app.btl_chr_area[idx] * 2) + 1];
        }
        app.btl_chr_down_x[idx] = (short)(VarX0.x * screen_width);
        // Viewport y grows upward, so 1 - y flips it to screen rows; y 0.25 at height 480 gives
        // 360.
        app.btl_chr_down_y[idx] = (short)((1f - VarX0.y) * screen_height);
        //ダウン座標をアンカー座標として扱うので、アンカー座標でへんすうに記録
        app.btl_chr_cen_x[idx] = app.btl_chr_down_x[idx];
        //最後に、トータル高の半分だけ上にずらす
        app.btl_chr_cen_y[idx] = (short)(app.btl_chr_down_y[idx] - (app.btl_chr_height[idx] >> 1));
    }

}
