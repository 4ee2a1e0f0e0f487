/*
 * Queues 2D effect requests in a ten-slot table on the GameLib object and spawns them later. Each
 * slot holds an effect number, x, y and a delay count, and -1 in the first field marks it free.
 * draw_2d_req_init frees every slot, draw_2d_req fills free slots, and draw_2d_req_draw spawns due
 * entries.
 */
using UnityEngine;

public partial class gameSystem {

    private void draw_2d_req(GameLib app, int efe_no, int x, int y) {
        int i;

        // Numbers from 910 up select a row of anime_link_tbl, which expands into several effects,
        // each with its own delay.
        if(efe_no >= 910) {
            int j;

            int efe_no_link = efe_no - 910;
            // The row is read as pairs of effect number and delay, and ends at a -1 sentinel. A
            // negative effect number is turned positive.
            for(i=0; anime_link_tbl[efe_no_link][i*2+0] != -1; i++) {
                efe_no = anime_link_tbl[efe_no_link][i*2+0];
                if(efe_no < 0) {
                    efe_no *= -1;
                }

                // When all ten slots are taken, the request is dropped without notice.
                for(j=0; j<10; j++) {
                    if(app.draw_2d_req_efe_tbl[j][0] == -1) {
                        app.draw_2d_req_efe_tbl[j][0] = efe_no;
                        app.draw_2d_req_efe_tbl[j][1] = x;
                        app.draw_2d_req_efe_tbl[j][2] = y;
                        app.draw_2d_req_efe_tbl[j][3] = anime_link_tbl[efe_no_link][i*2+1];
                        req_efe_idx++;
                        break;
                    }
                }
            }

            return;
        }

        for(i=0; i<10; i++) {
            if(app.draw_2d_req_efe_tbl[i][0] == -1) {
                app.draw_2d_req_efe_tbl[i][0] = efe_no;
                app.draw_2d_req_efe_tbl[i][1] = x;
                app.draw_2d_req_efe_tbl[i][2] = y;
                app.draw_2d_req_efe_tbl[i][3] = 0;
                req_efe_idx++;
                break;
            }
        }
    }

    private void draw_2d_req_init(GameLib app) {
        for(int i=0; i<10; i++) {
            app.draw_2d_req_efe_tbl[i][0] = -1;
            app.draw_2d_req_efe_tbl[i][1] = -1;
            app.draw_2d_req_efe_tbl[i][2] = -1;
            app.draw_2d_req_efe_tbl[i][3] = 0;
        }
    }

    private void draw_2d_req_draw(GameLib app) {
        int i, tmp;

        // cam_layer is switched to 2 only while effects spawn, then restored.
        tmp = cam_layer;
        cam_layer = 2;

        gcam.camera.useOcclusionCulling = false;

        for(i=0; i<10; i++) {
            if(app.draw_2d_req_efe_tbl[i][0] != -1) {
                // An entry queued with delay 2 is counted down on two calls and spawns on the
                // third, which frees its slot.
                if(app.draw_2d_req_efe_tbl[i][3] == 0) {
                    efe_particle_set(app.draw_2d_req_efe_tbl[i][0],
                             app.draw_2d_req_efe_tbl[i][1],
                             app.draw_2d_req_efe_tbl[i][2],
                             0, 0, 1, 1, 0,
                             new Vector3(0,0,0),
                             new Vector3(0,0,0),
			     "2D");
                    app.draw_2d_req_efe_tbl[i][0] = -1;
                }
                else {
                    app.draw_2d_req_efe_tbl[i][3]--;
                }
            }
        }

        cam_layer = tmp;
    }
}
