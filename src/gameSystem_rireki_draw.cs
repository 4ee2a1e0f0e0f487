/*
 * Draws the message history screen each frame and handles closing and scrolling it. A fade counter
 * (genFlg) runs first; after it reaches zero, stored lines are drawn in 32-pixel rows, scrolled by
 * the pixel offset itemIdxSta plus itemIdx. Scrolling comes from dragging (with inertia kept in
 * genCnt as a value scaled by 65535), from the analog bar, or from the up and down keys. Each path
 * clamps the offset so a 17-row window stays inside the stored messages.
 */
using UnityEngine;

#pragma warning disable 219, 162

public partial class gameSystem
{
	/// <summary>
	/// Bit tested against app.joy to pick the analog-bar scroll path.
	/// </summary>
	public const long _KEY_DIR_ANA_ALL3 = 1L << 52;
	private void rireki_draw(GameLib app)
	{
		int i, j, k;
		int x = 92, y = 382;
		int itemNum, itemCur, addnum, touch_req_max_work;
		int touch_req_dx_work, touch_req_dy_work, touch_req_dx_max, touch_req_dy_max, touch_req_flg;
		app.not_key_zero_cnt_time = 3;
		app.key_zero_cnt_time = 0;

		// メッセージ表示背景
		app.scr_msg_draw_cnt_old = app.scr_msg_draw_cnt = 0;

		// [補足]画面出力などのウィンドウ表示フラグを"履歴"へ
		shared_data.sys_window_flg &= ~1;
		shared_data.sys_window_flg |= 32;

		if (app.genFlg > 0) {

			app.genFlg--;
			// The background brightens as the counter falls: genFlg 9 gives (10-9)*7 = 7, and
			// genFlg 0 gives 70, the value the list view uses.
			fillRectGradationRGB(-screen_ofx, -screen_ofy, 
				screen_width, screen_height, 0, 0, 
				(10 - app.genFlg) * 7, (10 - app.genFlg) * 7, 
				0);
			if (app.genFlg == 0) {
				double_touch_init(false);
			}

		} else {

			// ゲーム画面内のメッセージ処理
			fillRectGradationRGB(-screen_ofx, -screen_ofy, 
				screen_width, screen_height, 0, 0, 
				70, 70, 
				0);

			// 先頭項目・表示オフセット・描画項目数
			itemNum = (app.itemIdxSta + app.itemIdx) / 32;
			// itemNum is the first visible message and itemCur the pixel offset within it, e.g. an
			// offset of 70 gives message 2 shifted up 6 pixels, so an 18th row is added to fill
			// the bottom gap.
			itemCur = (app.itemIdxSta + app.itemIdx) % 32;
			addnum = 17;
			if (itemCur != 0) {
				addnum++;
			}

			setClipPush();
			setClip(KEY_ALL_WORK_IDX, 28, 800, 12 * 46);

			// 名称・メッセージ表示
			for (i = 0; i < addnum; i++) {
				// Stops at the stored message count, so a short history draws fewer rows.
				if (i + itemNum >= app.scr_keep_msg_idx) {
					break;
				}
				__setColor(app, 0xffffff);
				// Lines with a name index other than -1 are speaker names.
				if (app.scr_keep_name_idx [i + itemNum] != -1) {
					// キャラクター名表示用のカラー(黄色)
					__setColor(app, 0xffff00);
				}
				// Subtracting itemCur slides rows by pixels, and the clip hides the cut-off parts.
				_drawString(app.scr_keep_msg[i + itemNum], 124, 28 + i * 32 - itemCur);
			}
			setClipPop();

			// アナログカーソル表示
			if (app.scr_keep_msg_idx >= 17) {
				draw_item_bar_analog(app, 892, x, y, app.scr_keep_msg_idx * 32, 17 * 32, app.itemIdxSta + app.itemIdx);

				// タッチ検知範囲
				drag_area_set(
					0, 
					0 - screen_ofx, 0 - screen_ofy, 
					860 + screen_ofx, screen_height, 
					0, 
					0, 0, 0, 0, 
					0, 0, 
					0);
			}

			// 戻る処理:決定キー入力
			app.sftKeyChg = 3;
			if ((app.joyTrg & _KEY_DIR_SOFT1) != 0) {

				// メッセージ送りSE:決定
				snd_req_sub(app, KEY_DIR_SC_DN, 1);
				// 履歴表示解除フラグ
				app.rireki_disp_flg = 0;
				// Soft keys are restored only when Scr_lock_chk allows it.
				if (Scr_lock_chk(app)) {
					// ソフトキー戻す
					app.sftKeyChg = 0;
					app.sftKeyChg2 = 41;
				}

			} else {

				touch_req_max_work = drag_ctrl(0, 
					out touch_req_dx_work, out touch_req_dy_work, 
					out touch_req_dx_max, out touch_req_dy_max, out touch_req_flg, 
					true, 7, 6);

				if (touch_req_dy_work != 0 || app.genCnt != 0) {

					if (app.genCnt != 0) {
						// A new drag has started, so the leftover inertia is dropped.
						if (-1 != drag_start_y[0]) {

							// ドラッグ中の慣性は破棄
							app.genCnt = 0;

						} else {

							// Inertia moves genCnt/65535 pixels against its sign and decays to 85%
							// per frame, e.g. -20*65535 scrolls +20 and leaves -17*65535, stopping
							// once under 6 pixels per frame.
							app.itemIdxSta += (app.genCnt * -1) / 65535;
							app.genCnt = ((app.genCnt * 85) / 100);
							if ((app.genCnt / 65535) <= 5 && (app.genCnt / 65535) >= -5) {
								app.genCnt = 0;
							}

						}
						// 指を離した時慣性を復帰する際ブレを補正
						if (app.itemIdxSta + app.itemIdx < 0) {
							// Clamping also zeroes inertia and resets the drag start so the next
							// drag measures from here.
							app.itemIdxSta = 0;
							app.itemIdx = 0;
							app.genCnt = 0;
							drag_ctrl_start_pos_set(0, 0, 0);
						} else if (app.itemIdxSta + app.itemIdx + (17 * 32) > (app.scr_keep_msg_idx * 32)) {
							app.itemIdxSta = (app.scr_keep_msg_idx * 32) - (17 * 32);
							app.itemIdx = 0;
							app.genCnt = 0;
							drag_ctrl_start_pos_set(0, 0, 0);
						}
					} else {
						// ドラッグ中
						touch_req_dy_work = (touch_req_dy_work * -1);
						// The drag delta is negated and held in itemIdx until release, so the base
						// offset is untouched mid-drag.
						app.itemIdx = (short)touch_req_dy_work;

						// ドラッグを離した時の操作
						if (touch_req_max_work == 0) {

							// ドラッグを離した時の移動量を固定
							app.itemIdxSta += app.itemIdx;
							// On release the delta is folded into itemIdxSta and clamped to the
							// range 0 to (count-17)*32.
							app.itemIdx = 0;
							if (app.itemIdxSta < 0) {
								app.itemIdxSta = 0;
							} else if (app.itemIdxSta + (17 * 32) > (app.scr_keep_msg_idx * 32)) {
								app.itemIdxSta = (app.scr_keep_msg_idx * 32) - (17 * 32);
							}

						} else if (touch_req_max_work == 1) {
							// 指を離した時慣性を復帰する際ブレを補正
							if (app.itemIdxSta + app.itemIdx < 0) {
								app.itemIdxSta = 0;
								app.itemIdx = 0;
								drag_ctrl_start_pos_set(0, 0, 0);
							} else if (app.itemIdxSta + app.itemIdx + (17 * 32) > (app.scr_keep_msg_idx * 32)) {
								app.itemIdxSta = (app.scr_keep_msg_idx * 32) - (17 * 32);
								app.itemIdx = 0;
								drag_ctrl_start_pos_set(0, 0, 0);
							}

						} else if (touch_req_max_work >= 6 && touch_req_max_work <= 9) {
							// 指を離した時慣性を保持(TOUCH_REQ_DRAG_U)
							app.genCnt = -((20 + ((touch_req_max_work - 6) * 10)) * 65535);
							// ドラッグを離した時の移動量を固定
							app.itemIdxSta += app.itemIdx;
							// Flick codes 6..9 give -(20..50)*65535 and codes 14..17 the positive
							// values; e.g. code 7 gives -30*65535, a +30 pixel step on the next
							// frame.
							app.itemIdx = 0;
						} else if (touch_req_max_work >= 14 && touch_req_max_work <= 17) {
							// 指を離した時慣性を保持(TOUCH_REQ_DRAG_D)
							app.genCnt = ((20 + ((touch_req_max_work - 14) * 10)) * 65535);
							// ドラッグを離した時の移動量を固定
							app.itemIdxSta += app.itemIdx;
							app.itemIdx = 0;
						}

					}

				} else if ((app.joy & _KEY_DIR_ANA_ALL3) != 0) {
					k = get_analog_item_bar_cur_pos(app, x + 32, y - 65, 0, 2);
					// The bar position is scaled to a 0..65535 fraction of the bar length y-65;
					// the full length maps to the last page.
					j = k * 65535 / (y - 65);
					app.itemIdxSta = (app.scr_keep_msg_idx - 17) * 32 * j / 65535;
					if (app.itemIdxSta < 0) {
						app.itemIdxSta = 0;
					}
				} else if (app.scr_keep_msg_idx > 17) {

					// カーソル上下にて項目送り
					if ((app.joyCnt & 1L) != 0) {

						// The up key moves one row and wraps from the top to the last page.
						if (app.itemIdxSta > 0) {
							app.itemIdxSta -= 32;
							if(app.itemIdxSta < 0){
								app.itemIdxSta = 0;
							}
						} else {
							app.itemIdxSta = (app.scr_keep_msg_idx - 17) * 32;
							if(app.itemIdxSta < 0){
								app.itemIdxSta = 0;
							}
						}
						app.itemIdx = 0;
					}else if ((app.joyCnt & 8L) != 0) {

						// The down key wraps from the last page back to the top.
						if (app.itemIdxSta + (17 * 32) == (app.scr_keep_msg_idx * 32)) {
							app.itemIdxSta = 0;
						} else {
							app.itemIdxSta += 32;
							if (app.itemIdxSta + (17 * 32) > (app.scr_keep_msg_idx * 32)) {
								app.itemIdxSta = (app.scr_keep_msg_idx * 32) - (17 * 32);
							}
						}
						app.itemIdx = 0;
					}
				}
			}
		}

		// 枠表示
		cock_waku_draw(app, 0);
	}

	/// <summary>
	/// Starts selection control 0 at sel with a fixed window width of 4.
	/// </summary>
	private void kakin_sel_ctrl_init(GameLib app, int sel) {

		int winW = 4;
		sel_ctrl_init(app, 0, sel, winW);
	}
}
