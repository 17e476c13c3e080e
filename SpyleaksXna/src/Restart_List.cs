/*
 * Maps a level id to a restart point: a display name, a map id and the starting x and y for the
 * player. Ids are grouped by hundreds: 0 to 10 form the demo set, and each block from 100 up to
 * 500 holds one level. Every call builds a new Restart_Data, so a caller may change the result
 * freely. An id with no case falls through the switch, which has no default, and returns a
 * Restart_Data holding whatever a new one holds. The fields set here are the same map_id, start_x
 * and start_y that Scene_Map.call_gameover reads from Globals.data_restart to set up the map and
 * place the player.
 */
namespace Spyleaks_Xna
{
    public static class Restart_List
    {
        public static Restart_Data start_data(int level_id)
        {
            Restart_Data rd = new Restart_Data();
            // Map ids follow no arithmetic rule from the level id (level 1-5 uses map 20 while 1-4
            // uses map 50), so a restart point can only be found by looking it up here.
            switch (level_id)
            {
            //DEMO
                case 0:
                    // The demo block runs from 0 to 10. It uses only map ids 123 to 136, and 0 to
                    // 8 follow the same stage pattern as a level block.
                    rd.name = "INTRO";
                    rd.map_id = 123;
                    rd.start_x = 5;
                    rd.start_y = 5;
                    break;
                // Demo 1 starts at the same x 15 and y 11 as level 1-1 and the END entry; start
                // positions are chosen per map and may repeat across entries.
                case 1:
                    rd.name = "DEMO 1";
                    rd.map_id = 124;
                    rd.start_x = 15;
                    rd.start_y = 11;
                    break;
                case 2:
                    rd.name = "DEMO 2";
                    rd.map_id = 125;
                    rd.start_x = 5;
                    rd.start_y = 11;
                    break;
                case 3:
                    rd.name = "DEMO 3";
                    rd.map_id = 126;
                    rd.start_x = 4;
                    rd.start_y = 11;
                    break;
                case 4:
                    rd.name = "DEMO 4";
                    rd.map_id = 127;
                    rd.start_x = 12;
                    rd.start_y = 11;
                    break;
                case 5:
                    rd.name = "DEMO 5";
                    rd.map_id = 128;
                    rd.start_x = 4;
                    rd.start_y = 4;
                    break;
                case 6:
                    rd.name = "DEMO C";
                    rd.map_id = 131;
                    rd.start_x = 20;
                    rd.start_y = 15;
                    break;
                case 7:
                    rd.name = "DEMO I";
                    rd.map_id = 129;
                    rd.start_x = 5;
                    rd.start_y = 5;
                    break;
                case 8:
                    rd.name = "DEMO E";
                    rd.map_id = 130;
                    rd.start_x = 4;
                    rd.start_y = 2;
                    break;
                // Ids 9 and 10 take the place of an outro in the demo block and are its last
                // entries, so id 11 is already outside the table.
                case 9:
                    rd.name = "END";
                    rd.map_id = 136;
                    rd.start_x = 15;
                    rd.start_y = 11;
                    break;
                // This is the highest demo id; 11 to 99 return the unset result.
                case 10:
                    rd.name = "BUY";
                    rd.map_id = 135;
                    rd.start_x = 4;
                    rd.start_y = 11;
                    break;
                    //LEVEL 1
                case 100:
                    rd.name = "INTRO 1";
                    rd.map_id = 61;
                    rd.start_x = 1;
                    rd.start_y = 1;
                    break;
                case 101:
                    rd.name = "LVL 1-1";
                    rd.map_id = 36;
                    rd.start_x = 15;
                    rd.start_y = 11;
                    break;
                case 102:
                    rd.name = "LVL 1-2";
                    rd.map_id = 43;
                    rd.start_x = 5;
                    rd.start_y = 11;
                    break;
                case 103:
                    rd.name = "LVL 1-3";
                    rd.map_id = 44;
                    rd.start_x = 4;
                    rd.start_y = 11;
                    break;
                case 104:
                    rd.name = "LVL 1-4";
                    rd.map_id = 50;
                    rd.start_x = 4;
                    rd.start_y = 11;
                    break;
                // Level 1-5 uses map 20, lower than the maps of 1-1 to 1-4. A new map for a stage
                // can be given any free map id, as long as this table points to it.
                case 105:
                    rd.name = "LVL 1-5";
                    rd.map_id = 20;
                    rd.start_x = 9;
                    rd.start_y = 11;
                    break;
                case 106:
                    rd.name = "LVL 1-C";
                    rd.map_id = 101;
                    rd.start_x = 15;
                    rd.start_y = 10;
                    break;
                // Level 1-I starts at 1, 1 like the intro and outro of the same block.
                case 107:
                    rd.name = "LVL 1-I";
                    rd.map_id = 62;
                    rd.start_x = 1;
                    rd.start_y = 1;
                    break;
                case 108:
                    rd.name = "LVL 1-E";
                    rd.map_id = 38;
                    rd.start_x = 4;
                    rd.start_y = 2;
                    break;
                // The outro ends the level 1 block; 110 to 199 fall through to the unset result.
                case 109:
                    rd.name = "OUTRO 1";
                    rd.map_id = 63;
                    rd.start_x = 1;
                    rd.start_y = 1;
                    break;
                    //LEVEL 2
                case 200:
                    // Level 2 repeats the layout of level 1 from 200 to 209, with its own maps and
                    // start points.
                    rd.name = "INTRO 2";
                    rd.map_id = 64;
                    rd.start_x = 1;
                    rd.start_y = 1;
                    break;
                case 201:
                    rd.name = "LVL 2-1";
                    rd.map_id = 35;
                    rd.start_x = 5;
                    rd.start_y = 11;
                    break;
                case 202:
                    rd.name = "LVL 2-2";
                    rd.map_id = 47;
                    rd.start_x = 12;
                    rd.start_y = 11;
                    break;
                case 203:
                    rd.name = "LVL 2-3";
                    rd.map_id = 48;
                    rd.start_x = 9;
                    rd.start_y = 11;
                    break;
                case 204:
                    rd.name = "LVL 2-4";
                    rd.map_id = 49;
                    rd.start_x = 4;
                    rd.start_y = 4;
                    break;
                case 205:
                    rd.name = "LVL 2-5";
                    rd.map_id = 18;
                    rd.start_x = 8;
                    rd.start_y = 11;
                    break;
                // Level 2-C starts at 4, 11, the same point as 2-C's neighbour stages in other
                // levels; each stage keeps its own values, so editing one entry affects no other.
                case 206:
                    rd.name = "LVL 2-C";
                    rd.map_id = 102;
                    rd.start_x = 4;
                    rd.start_y = 11;
                    break;
                case 207:
                    rd.name = "LVL 2-I";
                    rd.map_id = 65;
                    rd.start_x = 1;
                    rd.start_y = 1;
                    break;
                case 208:
                    rd.name = "LVL 2-E";
                    rd.map_id = 39;
                    rd.start_x = 4;
                    rd.start_y = 2;
                    break;
                case 209:
                    rd.name = "OUTRO 2";
                    rd.map_id = 66;
                    rd.start_x = 1;
                    rd.start_y = 1;
                    break;
                    //LEVEL 3
                case 300:
                    // Level 3 runs from 300 to 309 with the same stage layout.
                    rd.name = "INTRO 3";
                    rd.map_id = 67;
                    rd.start_x = 1;
                    rd.start_y = 1;
                    break;
                // Level 3-1 starts at 4, 2, the same point used by the E stages, though it is a
                // numbered stage.
                case 301:
                    rd.name = "LVL 3-1";
                    rd.map_id = 11;
                    rd.start_x = 4;
                    rd.start_y = 2;
                    break;
                case 302:
                    rd.name = "LVL 3-2";
                    rd.map_id = 14;
                    rd.start_x = 8;
                    rd.start_y = 11;
                    break;
                case 303:
                    rd.name = "LVL 3-3";
                    rd.map_id = 12;
                    rd.start_x = 7;
                    rd.start_y = 2;
                    break;
                case 304:
                    rd.name = "LVL 3-4";
                    rd.map_id = 19;
                    rd.start_x = 4;
                    rd.start_y = 4;
                    break;
                case 305:
                    rd.name = "LVL 3-5";
                    rd.map_id = 51;
                    rd.start_x = 4;
                    rd.start_y = 10;
                    break;
                case 306:
                    rd.name = "LVL 3-C";
                    rd.map_id = 104;
                    rd.start_x = 6;
                    rd.start_y = 11;
                    break;
                case 307:
                    rd.name = "LVL 3-I";
                    rd.map_id = 68;
                    rd.start_x = 1;
                    rd.start_y = 1;
                    break;
                case 308:
                    rd.name = "LVL 3-E";
                    rd.map_id = 40;
                    rd.start_x = 4;
                    rd.start_y = 2;
                    break;
                case 309:
                    rd.name = "OUTRO 3";
                    rd.map_id = 69;
                    rd.start_x = 1;
                    rd.start_y = 1;
                    break;
                    //LEVEL 4
                case 400:
                    // Level 4 runs from 400 to 409 with the same layout.
                    rd.name = "INTRO 4";
                    rd.map_id = 70;
                    rd.start_x = 1;
                    rd.start_y = 1;
                    break;
                case 401:
                    rd.name = "LVL 4-1";
                    rd.map_id = 53;
                    rd.start_x = 4;
                    rd.start_y = 2;
                    break;
                // Level 4-2 is the only entry that starts at y 6.
                case 402:
                    rd.name = "LVL 4-2";
                    rd.map_id = 54;
                    rd.start_x = 15;
                    rd.start_y = 6;
                    break;
                case 403:
                    rd.name = "LVL 4-3";
                    rd.map_id = 55;
                    rd.start_x = 4;
                    rd.start_y = 11;
                    break;
                case 404:
                    rd.name = "LVL 4-4";
                    rd.map_id = 81;
                    rd.start_x = 9;
                    rd.start_y = 11;
                    break;
                case 405:
                    rd.name = "LVL 4-5";
                    rd.map_id = 82;
                    rd.start_x = 5;
                    rd.start_y = 11;
                    break;
                case 406:
                    rd.name = "LVL 4-C";
                    rd.map_id = 105;
                    rd.start_x = 4;
                    rd.start_y = 11;
                    break;
                case 407:
                    rd.name = "LVL 4-I";
                    rd.map_id = 71;
                    rd.start_x = 1;
                    rd.start_y = 1;
                    break;
                case 408:
                    rd.name = "LVL 4-E";
                    rd.map_id = 41;
                    rd.start_x = 4;
                    rd.start_y = 2;
                    break;
                case 409:
                    rd.name = "OUTRO 4";
                    rd.map_id = 78;
                    rd.start_x = 1;
                    rd.start_y = 1;
                    break;
                    //LEVEL 5
                case 500:
                    // Level 5 runs from 500 to 510, one id longer than the other levels, because
                    // it ends with a finale.
                    rd.name = "INTRO 5";
                    rd.map_id = 73;
                    rd.start_x = 1;
                    rd.start_y = 1;
                    break;
                case 501:
                    rd.name = "LVL 5-1";
                    rd.map_id = 74;
                    rd.start_x = 4;
                    rd.start_y = 11;
                    break;
                case 502:
                    rd.name = "LVL 5-2";
                    rd.map_id = 83;
                    rd.start_x = 10;
                    rd.start_y = 11;
                    break;
                case 503:
                    rd.name = "LVL 5-3";
                    rd.map_id = 75;
                    rd.start_x = 5;
                    rd.start_y = 11;
                    break;
                case 504:
                    rd.name = "LVL 5-4";
                    rd.map_id = 76;
                    rd.start_x = 6;
                    rd.start_y = 11;
                    break;
                case 505:
                    rd.name = "LVL 5-5";
                    rd.map_id = 77;
                    rd.start_x = 5;
                    rd.start_y = 11;
                    break;
                case 506:
                    rd.name = "LVL 5-C";
                    rd.map_id = 21;
                    rd.start_x = 10;
                    rd.start_y = 11;
                    break;
                case 507:
                    rd.name = "LVL 5-I";
                    rd.map_id = 79;
                    rd.start_x = 1;
                    rd.start_y = 1;
                    break;
                // In level 5 the outro is 508 and the E stage is 509, the reverse of the order
                // used in levels 1 to 4 (x08 E, x09 outro); code that computes ids from the stage
                // pattern must special-case this block.
                case 508:
                    rd.name = "OUTRO 5";
                    rd.map_id = 94;
                    rd.start_x = 1;
                    rd.start_y = 1;
                    break;
                case 509:
                    rd.name = "LVL 5-E";
                    rd.map_id = 42;
                    rd.start_x = 4;
                    rd.start_y = 2;
                    break;
                // 510 is the highest id in the table; any larger id returns the unset result.
                case 510:
                    rd.name = "FINALE";
                    rd.map_id = 80;
                    rd.start_x = 1;
                    rd.start_y = 1;
                    break;
            }
            // The same object is returned whether or not a case matched, so a miss cannot be told
            // apart by a null check.
            return rd;
        }
    }
}
