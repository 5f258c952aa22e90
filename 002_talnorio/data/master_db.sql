-- Master DB for the .NET build: the plainest schema that the SQL in 001_part/002_talnorio runs against,
-- with a small invented row set (no real game content). Run with: sqlite3 arpeggio.db < master_db.sql
-- Ids: ships 1001-1003 (player), 1004-1007 (player's skill ships: missile/torpedo, heal/Klein field, negate/raiden, passive/active decoy), 1901 (enemy/boss), 1904 (the stronger enemy of daily stage 13003), 1905 (the missile and torpedo enemy of the hard daily stage 13102), 138001-138004 (raid bosses of phase 1, as the raid page names them) and 1902-1903 (raid bosses of phases 2 and 3, the lead ships of the infinite run's first two waves, fleets 15001 and 2); crews 2001-2003; items 3001-3008, 110017-110020; packages 4001-4005;
-- randombox 5001; shop 6001-6008; chapter 11000 with stages 11001-11003, its hard chapter 11100 with stages 11101-11103; strategy maps 101-103
-- (map 103, stage 1-3: the boss fleet 3 on node 3, the bonus fleet 4 on node 4, its bonus in fleet_info bonus_type/bonus_amount);
-- skills (mentalmodel_skill) 1-4, 5-12 (the other active kinds), 13 (special), 14-21 (the passives, a node_prefab each), 22 (ship 1006's special: damage over time); currencies 1 gold, 2 diamond, 3 nanomaterial; reward types 1-5; ship building recipes 1-2.
PRAGMA foreign_keys = OFF;
BEGIN TRANSACTION;

CREATE TABLE "albums" (
  "AlbumId" INTEGER,
  "Title" TEXT,
  "ArtistId" INTEGER
);
INSERT INTO "albums" ("AlbumId", "Title", "ArtistId") VALUES (1, 'Sample', 1);

CREATE TABLE "attendance_reward_info" (
  "event_start" TEXT,
  "event_end" TEXT,
  "day" INTEGER,
  "reward_type" INTEGER,
  "reward_idx" INTEGER,
  "reward_count" INTEGER
);
INSERT INTO "attendance_reward_info" ("event_start", "event_end", "day", "reward_type", "reward_idx", "reward_count") VALUES ('2020-01-01 00:00:00', '2099-12-31 23:59:59', 1, 1, 101, 100);
INSERT INTO "attendance_reward_info" ("event_start", "event_end", "day", "reward_type", "reward_idx", "reward_count") VALUES ('2020-01-01 00:00:00', '2099-12-31 23:59:59', 2, 1, 100, 10);
INSERT INTO "attendance_reward_info" ("event_start", "event_end", "day", "reward_type", "reward_idx", "reward_count") VALUES ('2020-01-01 00:00:00', '2099-12-31 23:59:59', 3, 1, 102, 50);

CREATE TABLE "base_info" (
  "user_level" INTEGER,
  "idx" INTEGER,
  "gold" INTEGER,
  "explanation_text" TEXT
);
INSERT INTO "base_info" ("idx", "user_level", "gold", "explanation_text") VALUES (1, 1, 1000, 'base_explain_1');
INSERT INTO "base_info" ("idx", "user_level", "gold", "explanation_text") VALUES (2, 1, 2000, 'base_explain_2');
INSERT INTO "base_info" ("idx", "user_level", "gold", "explanation_text") VALUES (3, 3, 3000, 'base_explain_3');

CREATE TABLE "base_text" (
  "code" TEXT,
  "ko_kr" TEXT,
  "ja_jp" TEXT,
  "en_us" TEXT,
  "ch_zn" TEXT
);
INSERT INTO "base_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('base_explain_1', 'Base level 1', 'Base level 1', 'Base level 1', 'Base level 1');
INSERT INTO "base_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('base_explain_2', 'Base level 2', 'Base level 2', 'Base level 2', 'Base level 2');
INSERT INTO "base_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('base_explain_3', 'Base level 3', 'Base level 3', 'Base level 3', 'Base level 3');

CREATE TABLE "battledialog_info" (
  "low_durability_text" TEXT,
  "passive_skill_active_text" TEXT,
  "enter_sound" TEXT,
  "enter_sound_text" TEXT,
  "defeat_enemy" TEXT,
  "defeat_enemy_text" TEXT,
  "battle_defeated" TEXT,
  "battle_defeated_text" TEXT,
  "skill_button" TEXT,
  "skill_button_text" TEXT,
  "special_skill_button" TEXT,
  "special_skill_button_text" TEXT,
  "low_durability" TEXT,
  "passive_skill_active" TEXT,
  "idx" INTEGER
);
INSERT INTO "battledialog_info" ("idx", "low_durability_text", "passive_skill_active_text") VALUES (1, 'battle_low_hp_1', 'battle_passive_1');

CREATE TABLE "battledialog_text" (
  "code" TEXT,
  "ko_kr" TEXT,
  "ja_jp" TEXT,
  "en_us" TEXT,
  "ch_zn" TEXT
);
INSERT INTO "battledialog_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('battle_low_hp_1', 'Hull damaged!', 'Hull damaged!', 'Hull damaged!', 'Hull damaged!');
INSERT INTO "battledialog_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('battle_passive_1', 'Passive skill!', 'Passive skill!', 'Passive skill!', 'Passive skill!');

CREATE TABLE "challenge_info" (
  "reset_price1" INTEGER,
  "reset_price2" INTEGER,
  "reset_price3" INTEGER,
  "reset_price4" INTEGER,
  "reset_price5" INTEGER,
  "reset_price6" INTEGER,
  "reset_price7" INTEGER,
  "reset_price8" INTEGER,
  "reset_price9" INTEGER,
  "reset_price10" INTEGER,
  "open_value" INTEGER,
  "count" INTEGER,
  "open_type" TEXT,
  "name" TEXT,
  "open_text" TEXT
);
INSERT INTO "challenge_info" ("name", "open_type", "open_value", "open_text", "count", "reset_price1", "reset_price2", "reset_price3", "reset_price4", "reset_price5", "reset_price6", "reset_price7", "reset_price8", "reset_price9", "reset_price10") VALUES ('challenge_daily', 'clear', 11001, 'challenge_1', 3, 10, 20, 30, 40, 50, 60, 70, 80, 90, 100);
INSERT INTO "challenge_info" ("name", "open_type", "open_value", "open_text", "count", "reset_price1", "reset_price2", "reset_price3", "reset_price4", "reset_price5", "reset_price6", "reset_price7", "reset_price8", "reset_price9", "reset_price10") VALUES ('challenge_infinite', 'clear', 11001, 'challenge_2', 3, 10, 20, 30, 40, 50, 60, 70, 80, 90, 100);
INSERT INTO "challenge_info" ("name", "open_type", "open_value", "open_text", "count", "reset_price1", "reset_price2", "reset_price3", "reset_price4", "reset_price5", "reset_price6", "reset_price7", "reset_price8", "reset_price9", "reset_price10") VALUES ('challenge_simulation', 'clear', 11001, 'challenge_3', 3, 10, 20, 30, 40, 50, 60, 70, 80, 90, 100);
INSERT INTO "challenge_info" ("name", "open_type", "open_value", "open_text", "count", "reset_price1", "reset_price2", "reset_price3", "reset_price4", "reset_price5", "reset_price6", "reset_price7", "reset_price8", "reset_price9", "reset_price10") VALUES ('challenge_pvp', 'clear', 11001, 'challenge_4', 3, 10, 20, 30, 40, 50, 60, 70, 80, 90, 100);
INSERT INTO "challenge_info" ("name", "open_type", "open_value", "open_text", "count", "reset_price1", "reset_price2", "reset_price3", "reset_price4", "reset_price5", "reset_price6", "reset_price7", "reset_price8", "reset_price9", "reset_price10") VALUES ('challenge_plunder', 'clear', 11001, 'challenge_5', 3, 10, 20, 30, 40, 50, 60, 70, 80, 90, 100);
INSERT INTO "challenge_info" ("name", "open_type", "open_value", "open_text", "count", "reset_price1", "reset_price2", "reset_price3", "reset_price4", "reset_price5", "reset_price6", "reset_price7", "reset_price8", "reset_price9", "reset_price10") VALUES ('challenge_raid', 'clear', 11001, 'challenge_6', 3, 10, 20, 30, 40, 50, 60, 70, 80, 90, 100);

CREATE TABLE "chapter_info" (
  "nod_idx" TEXT,
  "chapter_text" TEXT,
  "difficulty" TEXT,
  "name" TEXT,
  "idx" INTEGER
);
INSERT INTO "chapter_info" ("idx", "nod_idx", "name", "chapter_text", "difficulty") VALUES (11000, 'road_1', 'chapter_name_11000', 'chapter_num_11000', 'normal');
INSERT INTO "chapter_info" ("idx", "nod_idx", "name", "chapter_text", "difficulty") VALUES (11100, 'road_1', 'chapter_name_11100', 'chapter_num_11100', 'hard');

CREATE TABLE "chapter_trophy_reward" (
  "chapter_idx" INTEGER,
  "number" INTEGER,
  "trophy_count" INTEGER,
  "reward_type" INTEGER,
  "reward_idx" INTEGER,
  "reward_count" INTEGER
);
INSERT INTO "chapter_trophy_reward" ("chapter_idx", "number", "trophy_count", "reward_type", "reward_idx", "reward_count") VALUES (11000, 1, 3, 1, 100, 10);
INSERT INTO "chapter_trophy_reward" ("chapter_idx", "number", "trophy_count", "reward_type", "reward_idx", "reward_count") VALUES (11000, 2, 6, 1, 100, 20);
INSERT INTO "chapter_trophy_reward" ("chapter_idx", "number", "trophy_count", "reward_type", "reward_idx", "reward_count") VALUES (11000, 3, 9, 1, 100, 30);
INSERT INTO "chapter_trophy_reward" ("chapter_idx", "number", "trophy_count", "reward_type", "reward_idx", "reward_count") VALUES (11100, 1, 3, 1, 100, 10);
INSERT INTO "chapter_trophy_reward" ("chapter_idx", "number", "trophy_count", "reward_type", "reward_idx", "reward_count") VALUES (11100, 2, 6, 1, 100, 20);
INSERT INTO "chapter_trophy_reward" ("chapter_idx", "number", "trophy_count", "reward_type", "reward_idx", "reward_count") VALUES (11100, 3, 9, 1, 100, 30);

CREATE TABLE "common_info" (
  "value" INTEGER,
  "title" TEXT,
  "value2" TEXT,
  "idx" INTEGER,
  "value1" TEXT
);
INSERT INTO "common_info" ("idx", "title", "value", "value1", "value2") VALUES (1, 'first_nickname', 0, '', 'ui_nickname_default');
INSERT INTO "common_info" ("idx", "title", "value", "value1", "value2") VALUES (2, 'count_max_pool_effect', 10, '', '');
INSERT INTO "common_info" ("idx", "title", "value", "value1", "value2") VALUES (3, 'count_max_pool_voice', 5, '', '');
INSERT INTO "common_info" ("idx", "title", "value", "value1", "value2") VALUES (4, 'count_max_check_same', 3, '', '');
INSERT INTO "common_info" ("idx", "title", "value", "value1", "value2") VALUES (5, 'battle_reward_mail_title', 0, '', 'ui_mail_battle_title');
INSERT INTO "common_info" ("idx", "title", "value", "value1", "value2") VALUES (6, 'battle_reward_mail_text', 0, '', 'ui_mail_battle_text');
INSERT INTO "common_info" ("idx", "title", "value", "value1", "value2") VALUES (7, 'chat_text_limit', 60, '', '');
INSERT INTO "common_info" ("idx", "title", "value", "value1", "value2") VALUES (8, 'day_reset_time', 5, '', '');
INSERT INTO "common_info" ("idx", "title", "value", "value1", "value2") VALUES (9, 'week_reset_time', 5, '', 'mon');
INSERT INTO "common_info" ("idx", "title", "value", "value1", "value2") VALUES (10, 'fleet_expand_cost', 100, '', '');
INSERT INTO "common_info" ("idx", "title", "value", "value1", "value2") VALUES (11, 'dock_expand_cost', 100, '', '');
INSERT INTO "common_info" ("idx", "title", "value", "value1", "value2") VALUES (12, 'minigame2_durability', 3, '', '');
INSERT INTO "common_info" ("idx", "title", "value", "value1", "value2") VALUES (13, 'pvp_opponent_cooltime', 60, '', '');
INSERT INTO "common_info" ("idx", "title", "value", "value1", "value2") VALUES (14, 'pvp_reset_time', 5, '', '');
INSERT INTO "common_info" ("idx", "title", "value", "value1", "value2") VALUES (15, 'pvpshop_reset_time', 5, '', '');
INSERT INTO "common_info" ("idx", "title", "value", "value1", "value2") VALUES (16, 'raidshop_reset_time', 5, '', '');
INSERT INTO "common_info" ("idx", "title", "value", "value1", "value2") VALUES (17, 'character_level_limit', 50, '', '');
INSERT INTO "common_info" ("idx", "title", "value", "value1", "value2") VALUES (18, 'crew_slot_count', 3, '', '');
INSERT INTO "common_info" ("idx", "title", "value", "value1", "value2") VALUES (19, 'building_ticket', 1, '', '');
INSERT INTO "common_info" ("idx", "title", "value", "value1", "value2") VALUES (20, 'crew', 100, '', '');
INSERT INTO "common_info" ("idx", "title", "value", "value1", "value2") VALUES (21, 'dmg_level_revision', 100, '', '');
INSERT INTO "common_info" ("idx", "title", "value", "value1", "value2") VALUES (22, 'event_final_reward_image', 37100, '', 'img_event_final_reward');
INSERT INTO "common_info" ("idx", "title", "value", "value1", "value2") VALUES (23, 'global_cooltime_special', 3000, '', '');
INSERT INTO "common_info" ("idx", "title", "value", "value1", "value2") VALUES (24, 'gold_amount_max', 999999, '', '');
INSERT INTO "common_info" ("idx", "title", "value", "value1", "value2") VALUES (25, 'infinitestage_time', 180, '', '');
INSERT INTO "common_info" ("idx", "title", "value", "value1", "value2") VALUES (26, 'minigame_flip_time', 3, '', '');
INSERT INTO "common_info" ("idx", "title", "value", "value1", "value2") VALUES (27, 'nanomaterial', 100, '', '');
INSERT INTO "common_info" ("idx", "title", "value", "value1", "value2") VALUES (28, 'nanomaterial_amount_max', 999999, '', '');
INSERT INTO "common_info" ("idx", "title", "value", "value1", "value2") VALUES (29, 'purchase_limit_15', 5000, '', '');
INSERT INTO "common_info" ("idx", "title", "value", "value1", "value2") VALUES (30, 'purchase_limit_19', 20000, '', '');
INSERT INTO "common_info" ("idx", "title", "value", "value1", "value2") VALUES (31, 'pvp_coin', 10, '', '');
INSERT INTO "common_info" ("idx", "title", "value", "value1", "value2") VALUES (32, 'pvp_limittime', 180, '', '');
INSERT INTO "common_info" ("idx", "title", "value", "value1", "value2") VALUES (33, 'pvp_reset_price', 50, '', '');
INSERT INTO "common_info" ("idx", "title", "value", "value1", "value2") VALUES (34, 'raid_coin', 10, '', '');
INSERT INTO "common_info" ("idx", "title", "value", "value1", "value2") VALUES (35, 'raid_reset_price', 50, '', '');
INSERT INTO "common_info" ("idx", "title", "value", "value1", "value2") VALUES (108, 'pvp_win_point', 30, '', '');
INSERT INTO "common_info" ("idx", "title", "value", "value1", "value2") VALUES (109, 'pvp_lose_point', -20, '', '');
INSERT INTO "common_info" ("idx", "title", "value", "value1", "value2") VALUES (36, 'tutorial_shipbuilding', 1, '', '');
INSERT INTO "common_info" ("idx", "title", "value", "value1", "value2") VALUES (37, 'voice_battle_damage_rate', 30, '', '');
INSERT INTO "common_info" ("idx", "title", "value", "value1", "value2") VALUES (38, 'voice_battle_skill_rate', 30, '', '');
INSERT INTO "common_info" ("idx", "title", "value", "value1", "value2") VALUES (39, 'setting_all_sound_volume', 0, '', '1');
INSERT INTO "common_info" ("idx", "title", "value", "value1", "value2") VALUES (40, 'setting_bgm_volume', 0, '', '1');
INSERT INTO "common_info" ("idx", "title", "value", "value1", "value2") VALUES (41, 'setting_voice_volume', 0, '', '1');
INSERT INTO "common_info" ("idx", "title", "value", "value1", "value2") VALUES (42, 'setting_effect_volume', 0, '', '1');
INSERT INTO "common_info" ("idx", "title", "value", "value1", "value2") VALUES (43, 'effect_bg_volume', 0, '', '0.5');
INSERT INTO "common_info" ("idx", "title", "value", "value1", "value2") VALUES (44, 'mental_model_R_grade', 3, '', '');
INSERT INTO "common_info" ("idx", "title", "value", "value1", "value2") VALUES (45, 'mental_model_SR_grade', 4, '', '');
INSERT INTO "common_info" ("idx", "title", "value", "value1", "value2") VALUES (46, 'mental_model_SSR_grade', 5, '', '');
INSERT INTO "common_info" ("idx", "title", "value", "value1", "value2") VALUES (47, 'reinforcement_exp_same_specialty', 1000, '', '');
INSERT INTO "common_info" ("idx", "title", "value", "value1", "value2") VALUES (48, 'reinforcement_exp_reinforcement_count', 1000, '', '');
INSERT INTO "common_info" ("idx", "title", "value", "value1", "value2") VALUES (49, 'reinforcement_exp_item_common', 100, '', '');
INSERT INTO "common_info" ("idx", "title", "value", "value1", "value2") VALUES (50, 'reinforcement_exp_item_rare', 200, '', '');
INSERT INTO "common_info" ("idx", "title", "value", "value1", "value2") VALUES (51, 'reinforcement_exp_item_epic', 400, '', '');
INSERT INTO "common_info" ("idx", "title", "value", "value1", "value2") VALUES (52, 'reinforcement_exp_item_unique', 800, '', '');
INSERT INTO "common_info" ("idx", "title", "value", "value1", "value2") VALUES (53, 'enhance_exp_same_character', 500, '', '');
INSERT INTO "common_info" ("idx", "title", "value", "value1", "value2") VALUES (54, 'enhance_exp_same_ship', 300, '', '');
INSERT INTO "common_info" ("idx", "title", "value", "value1", "value2") VALUES (55, 'enhance_exp_same_class', 200, '', '');
INSERT INTO "common_info" ("idx", "title", "value", "value1", "value2") VALUES (56, 'enhance_exp_level', 10, '', '');
INSERT INTO "common_info" ("idx", "title", "value", "value1", "value2") VALUES (57, 'enhance_exp_breakthrough', 100, '', '');
INSERT INTO "common_info" ("idx", "title", "value", "value1", "value2") VALUES (58, 'enhance_exp_default_grade_R', 100, '', '');
INSERT INTO "common_info" ("idx", "title", "value", "value1", "value2") VALUES (59, 'enhance_exp_default_grade_SR', 100, '', '');
INSERT INTO "common_info" ("idx", "title", "value", "value1", "value2") VALUES (60, 'enhance_exp_default_grade_SSR', 100, '', '');
INSERT INTO "common_info" ("idx", "title", "value", "value1", "value2") VALUES (61, 'reinforcement_exp_default_grade_N', 100, '', '');
INSERT INTO "common_info" ("idx", "title", "value", "value1", "value2") VALUES (62, 'reinforcement_exp_default_grade_R', 100, '', '');
INSERT INTO "common_info" ("idx", "title", "value", "value1", "value2") VALUES (63, 'reinforcement_exp_default_grade_SR', 100, '', '');
INSERT INTO "common_info" ("idx", "title", "value", "value1", "value2") VALUES (64, 'reinforcement_exp_default_grade_SSR', 100, '', '');
INSERT INTO "common_info" ("idx", "title", "value", "value1", "value2") VALUES (65, 'enhance_exp_item_common', 100, '', '');
INSERT INTO "common_info" ("idx", "title", "value", "value1", "value2") VALUES (66, 'enhance_exp_item_rare', 100, '', '');
INSERT INTO "common_info" ("idx", "title", "value", "value1", "value2") VALUES (67, 'enhance_exp_item_epic', 100, '', '');
INSERT INTO "common_info" ("idx", "title", "value", "value1", "value2") VALUES (68, 'enhance_exp_item_unique', 100, '', '');
INSERT INTO "common_info" ("idx", "title", "value", "value1", "value2") VALUES (69, 'enhance_cost_grade_R', 500, '', '');
INSERT INTO "common_info" ("idx", "title", "value", "value1", "value2") VALUES (70, 'enhance_cost_grade_SR', 500, '', '');
INSERT INTO "common_info" ("idx", "title", "value", "value1", "value2") VALUES (71, 'enhance_cost_grade_SSR', 500, '', '');
INSERT INTO "common_info" ("idx", "title", "value", "value1", "value2") VALUES (72, 'reinforcement_cost_grade_N', 500, '', '');
INSERT INTO "common_info" ("idx", "title", "value", "value1", "value2") VALUES (73, 'reinforcement_cost_grade_R', 500, '', '');
INSERT INTO "common_info" ("idx", "title", "value", "value1", "value2") VALUES (74, 'reinforcement_cost_grade_SR', 500, '', '');
INSERT INTO "common_info" ("idx", "title", "value", "value1", "value2") VALUES (75, 'reinforcement_cost_grade_SSR', 500, '', '');
INSERT INTO "common_info" ("idx", "title", "value", "value1", "value2") VALUES (76, 'breakthrough_cost_grade_R', 500, '', '');
INSERT INTO "common_info" ("idx", "title", "value", "value1", "value2") VALUES (77, 'breakthrough_cost_grade_SR', 500, '', '');
INSERT INTO "common_info" ("idx", "title", "value", "value1", "value2") VALUES (78, 'breakthrough_cost_grade_SSR', 500, '', '');
INSERT INTO "common_info" ("idx", "title", "value", "value1", "value2") VALUES (79, 'nanomaterial_level1', 10, '', '');
INSERT INTO "common_info" ("idx", "title", "value", "value1", "value2") VALUES (80, 'nanomaterial_level2', 20, '', '');
INSERT INTO "common_info" ("idx", "title", "value", "value1", "value2") VALUES (81, 'nanomaterial_level3', 30, '', '');
INSERT INTO "common_info" ("idx", "title", "value", "value1", "value2") VALUES (82, 'nanomaterial_level4', 40, '', '');
INSERT INTO "common_info" ("idx", "title", "value", "value1", "value2") VALUES (83, 'nanomaterial_level5', 50, '', '');
INSERT INTO "common_info" ("idx", "title", "value", "value1", "value2") VALUES (84, 'attack_autocannon_revision', 0, '', '');
INSERT INTO "common_info" ("idx", "title", "value", "value1", "value2") VALUES (85, 'attack_cannon_revision', 0, '', '');
INSERT INTO "common_info" ("idx", "title", "value", "value1", "value2") VALUES (86, 'attack_laser_revision', 0, '', '');
INSERT INTO "common_info" ("idx", "title", "value", "value1", "value2") VALUES (87, 'attack_missile_revision', 0, '', '');
INSERT INTO "common_info" ("idx", "title", "value", "value1", "value2") VALUES (88, 'attack_torpedo_revision', 0, '', '');
INSERT INTO "common_info" ("idx", "title", "value", "value1", "value2") VALUES (89, 'attack_heal_revision', 0, '', '');
INSERT INTO "common_info" ("idx", "title", "value", "value1", "value2") VALUES (90, 'attack_kleinfield_revision', 0, '', '');
INSERT INTO "common_info" ("idx", "title", "value", "value1", "value2") VALUES (91, 'attack_negate_revision', 0, '', '');
INSERT INTO "common_info" ("idx", "title", "value", "value1", "value2") VALUES (92, 'attack_raiden_revision', 0, '', '');
INSERT INTO "common_info" ("idx", "title", "value", "value1", "value2") VALUES (93, 'defense_autocannon_revision', 0, '', '');
INSERT INTO "common_info" ("idx", "title", "value", "value1", "value2") VALUES (94, 'defense_cannon_revision', 0, '', '');
INSERT INTO "common_info" ("idx", "title", "value", "value1", "value2") VALUES (95, 'defense_laser_revision', 0, '', '');
INSERT INTO "common_info" ("idx", "title", "value", "value1", "value2") VALUES (96, 'defense_missile_revision', 0, '', '');
INSERT INTO "common_info" ("idx", "title", "value", "value1", "value2") VALUES (97, 'defense_torpedo_revision', 0, '', '');
INSERT INTO "common_info" ("idx", "title", "value", "value1", "value2") VALUES (98, 'accuracy_revision', 0, '', '');
INSERT INTO "common_info" ("idx", "title", "value", "value1", "value2") VALUES (99, 'avoid_revision', 0, '', '');
INSERT INTO "common_info" ("idx", "title", "value", "value1", "value2") VALUES (100, 'BaseCritical_revision', 0, '', '');
INSERT INTO "common_info" ("idx", "title", "value", "value1", "value2") VALUES (101, 'BaseCriticalDmg_revision', 0, '', '');
INSERT INTO "common_info" ("idx", "title", "value", "value1", "value2") VALUES (102, 'operation_revision', 0, '', '');
INSERT INTO "common_info" ("idx", "title", "value", "value1", "value2") VALUES (103, 'luck_revision', 0, '', '');
INSERT INTO "common_info" ("idx", "title", "value", "value1", "value2") VALUES (104, 'aggro_revision', 0, '', '');
INSERT INTO "common_info" ("idx", "title", "value", "value1", "value2") VALUES (105, 'repair_revision', 0, '', '');
INSERT INTO "common_info" ("idx", "title", "value", "value1", "value2") VALUES (106, 'durability_revision', 0, '', '');
INSERT INTO "common_info" ("idx", "title", "value", "value1", "value2") VALUES (107, 'power_revision', 0, '', '');

CREATE TABLE "condition_info" (
  "condition_image_signal" TEXT,
  "condition_buff" TEXT,
  "condition_min" INTEGER,
  "condition_image" TEXT,
  "condition_max" INTEGER
);
INSERT INTO "condition_info" ("condition_min", "condition_max", "condition_image", "condition_image_signal", "condition_buff") VALUES (0, 49, 'cond_img_1', 'cond_sig_1', '0');
INSERT INTO "condition_info" ("condition_min", "condition_max", "condition_image", "condition_image_signal", "condition_buff") VALUES (50, 100, 'cond_img_2', 'cond_sig_2', '0');

CREATE TABLE "crew_info" (
  "img" TEXT,
  "face_2d" TEXT,
  "specialty" TEXT,
  "top_2d" TEXT,
  "match_ship" TEXT,
  "name" TEXT,
  "content" TEXT,
  "main_status1_type" TEXT,
  "main_status1_value" INTEGER,
  "main_status2_value" INTEGER,
  "sub_status1_value" INTEGER,
  "sub_status2_value" INTEGER,
  "idx" INTEGER,
  "head_2d" TEXT,
  "grade" TEXT,
  "face_circle_2d" TEXT,
  "main_status2_type" TEXT,
  "grade_num" INTEGER,
  "sub_status1_type" TEXT,
  "type" TEXT,
  "sub_status2_type" TEXT,
  "name_specialty" TEXT
);
INSERT INTO "crew_info" ("idx", "name", "content", "name_specialty", "specialty", "grade", "grade_num", "type", "img", "face_2d", "head_2d", "top_2d", "face_circle_2d", "match_ship", "main_status1_type", "main_status1_value", "main_status2_type", "main_status2_value", "sub_status1_type", "sub_status1_value", "sub_status2_type", "sub_status2_value") VALUES (2001, 'crew_2001', 'crew_desc_2001', 'specialty_01', '1', 'N', 4, '1', 'crew_img_2001', 'crew_face_2001', 'crew_head_2001', 'crew_top_2001', 'crew_circle_2001', '1001', 'accuracy', 10, 'avoid', 5, 'luck', 3, 'repair', 2);
INSERT INTO "crew_info" ("idx", "name", "content", "name_specialty", "specialty", "grade", "grade_num", "type", "img", "face_2d", "head_2d", "top_2d", "face_circle_2d", "match_ship", "main_status1_type", "main_status1_value", "main_status2_type", "main_status2_value", "sub_status1_type", "sub_status1_value", "sub_status2_type", "sub_status2_value") VALUES (2002, 'crew_2002', 'crew_desc_2002', 'specialty_02', '2', 'R', 3, '1', 'crew_img_2002', 'crew_face_2002', 'crew_head_2002', 'crew_top_2002', 'crew_circle_2002', '1001', 'accuracy', 10, 'avoid', 5, 'luck', 3, 'repair', 2);
INSERT INTO "crew_info" ("idx", "name", "content", "name_specialty", "specialty", "grade", "grade_num", "type", "img", "face_2d", "head_2d", "top_2d", "face_circle_2d", "match_ship", "main_status1_type", "main_status1_value", "main_status2_type", "main_status2_value", "sub_status1_type", "sub_status1_value", "sub_status2_type", "sub_status2_value") VALUES (2003, 'crew_2003', 'crew_desc_2003', 'specialty_03', '3', 'SR', 2, '1', 'crew_img_2003', 'crew_face_2003', 'crew_head_2003', 'crew_top_2003', 'crew_circle_2003', '1001', 'attack_cannon', 10, 'avoid', 5, 'luck', 3, 'repair', 2);

CREATE TABLE "crew_reinforcement_augment" (
  "main_status1_value" INTEGER,
  "main_status2_value" INTEGER,
  "sub_status1_value" INTEGER,
  "sub_status2_value" INTEGER,
  "crew_idx" INTEGER,
  "reinforcement_count" INTEGER
);
INSERT INTO "crew_reinforcement_augment" ("crew_idx", "reinforcement_count", "main_status1_value", "main_status2_value", "sub_status1_value", "sub_status2_value") VALUES (2001, 1, 2, 1, 1, 1);
INSERT INTO "crew_reinforcement_augment" ("crew_idx", "reinforcement_count", "main_status1_value", "main_status2_value", "sub_status1_value", "sub_status2_value") VALUES (2002, 1, 2, 1, 1, 1);
INSERT INTO "crew_reinforcement_augment" ("crew_idx", "reinforcement_count", "main_status1_value", "main_status2_value", "sub_status1_value", "sub_status2_value") VALUES (2003, 1, 2, 1, 1, 1);

CREATE TABLE "crew_text" (
  "code" TEXT,
  "ko_kr" TEXT,
  "ja_jp" TEXT,
  "en_us" TEXT,
  "ch_zn" TEXT
);
INSERT INTO "crew_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('crew_2001', 'Crew 2001', 'Crew 2001', 'Crew 2001', 'Crew 2001');
INSERT INTO "crew_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('crew_desc_2001', 'Crew 2001 profile', 'Crew 2001 profile', 'Crew 2001 profile', 'Crew 2001 profile');
INSERT INTO "crew_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('crew_2002', 'Crew 2002', 'Crew 2002', 'Crew 2002', 'Crew 2002');
INSERT INTO "crew_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('crew_desc_2002', 'Crew 2002 profile', 'Crew 2002 profile', 'Crew 2002 profile', 'Crew 2002 profile');
INSERT INTO "crew_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('crew_2003', 'Crew 2003', 'Crew 2003', 'Crew 2003', 'Crew 2003');
INSERT INTO "crew_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('crew_desc_2003', 'Crew 2003 profile', 'Crew 2003 profile', 'Crew 2003 profile', 'Crew 2003 profile');

CREATE TABLE "crewlevel_info" (
  "level" INTEGER,
  "experience_max" INTEGER
);
INSERT INTO "crewlevel_info" ("level", "experience_max") VALUES (0, 50);
INSERT INTO "crewlevel_info" ("level", "experience_max") VALUES (1, 100);
INSERT INTO "crewlevel_info" ("level", "experience_max") VALUES (2, 200);
INSERT INTO "crewlevel_info" ("level", "experience_max") VALUES (3, 300);
INSERT INTO "crewlevel_info" ("level", "experience_max") VALUES (4, 400);
INSERT INTO "crewlevel_info" ("level", "experience_max") VALUES (5, 500);

CREATE TABLE "currency_info" (
  "img" TEXT,
  "title" TEXT,
  "img_mailbox" TEXT,
  "name" TEXT,
  "content" TEXT,
  "idx" INTEGER,
  "grade" INTEGER
);
INSERT INTO "currency_info" ("idx", "name", "title", "content", "img", "img_mailbox", "grade") VALUES (101, 'currency_101', 'gold', 'currency_101_desc', 'icon_currency_101', 'mail_currency_101', 5);
INSERT INTO "currency_info" ("idx", "name", "title", "content", "img", "img_mailbox", "grade") VALUES (100, 'currency_100', 'diamond', 'currency_100_desc', 'icon_currency_100', 'mail_currency_100', 5);
INSERT INTO "currency_info" ("idx", "name", "title", "content", "img", "img_mailbox", "grade") VALUES (102, 'currency_102', 'nanomaterial', 'currency_102_desc', 'icon_currency_102', 'mail_currency_102', 5);
INSERT INTO "currency_info" ("idx", "name", "title", "content", "img", "img_mailbox", "grade") VALUES (104, 'currency_104', 'building_ticket', 'currency_104_desc', 'icon_currency_104', 'mail_currency_104', 5);
INSERT INTO "currency_info" ("idx", "name", "title", "content", "img", "img_mailbox", "grade") VALUES (105, 'currency_105', 'pvp_coin', 'currency_105_desc', 'icon_currency_105', 'mail_currency_105', 5);
INSERT INTO "currency_info" ("idx", "name", "title", "content", "img", "img_mailbox", "grade") VALUES (106, 'currency_106', 'raid_coin', 'currency_106_desc', 'icon_currency_106', 'mail_currency_106', 5);
INSERT INTO "currency_info" ("idx", "name", "title", "content", "img", "img_mailbox", "grade") VALUES (107, 'currency_107', 'cash', 'currency_107_desc', 'icon_currency_107', 'mail_currency_107', 5);

CREATE TABLE "currency_text" (
  "code" TEXT,
  "ko_kr" TEXT,
  "ja_jp" TEXT,
  "en_us" TEXT,
  "ch_zn" TEXT
);
INSERT INTO "currency_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('currency_101', 'Gold', 'Gold', 'Gold', 'Gold');
INSERT INTO "currency_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('currency_101_desc', 'Gold (currency)', 'Gold (currency)', 'Gold (currency)', 'Gold (currency)');
INSERT INTO "currency_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('currency_100', 'Diamond', 'Diamond', 'Diamond', 'Diamond');
INSERT INTO "currency_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('currency_100_desc', 'Diamond (currency)', 'Diamond (currency)', 'Diamond (currency)', 'Diamond (currency)');
INSERT INTO "currency_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('currency_102', 'Nanomaterial', 'Nanomaterial', 'Nanomaterial', 'Nanomaterial');
INSERT INTO "currency_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('currency_102_desc', 'Nanomaterial (currency)', 'Nanomaterial (currency)', 'Nanomaterial (currency)', 'Nanomaterial (currency)');
INSERT INTO "currency_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('currency_104', 'Building ticket', 'Building ticket', 'Building ticket', 'Building ticket');
INSERT INTO "currency_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('currency_104_desc', 'Building ticket (currency)', 'Building ticket (currency)', 'Building ticket (currency)', 'Building ticket (currency)');
INSERT INTO "currency_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('currency_105', 'PvP coin', 'PvP coin', 'PvP coin', 'PvP coin');
INSERT INTO "currency_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('currency_105_desc', 'PvP coin (currency)', 'PvP coin (currency)', 'PvP coin (currency)', 'PvP coin (currency)');
INSERT INTO "currency_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('currency_106', 'Raid coin', 'Raid coin', 'Raid coin', 'Raid coin');
INSERT INTO "currency_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('currency_106_desc', 'Raid coin (currency)', 'Raid coin (currency)', 'Raid coin (currency)', 'Raid coin (currency)');
INSERT INTO "currency_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('currency_107', 'Cash', 'Cash', 'Cash', 'Cash');

CREATE TABLE "cv_name_text" (
  "code" TEXT,
  "ko_kr" TEXT,
  "ja_jp" TEXT,
  "en_us" TEXT,
  "ch_zn" TEXT
);
INSERT INTO "cv_name_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('cv_1001', 'Voice actor 1001', 'Voice actor 1001', 'Voice actor 1001', 'Voice actor 1001');
INSERT INTO "cv_name_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('cv_1002', 'Voice actor 1002', 'Voice actor 1002', 'Voice actor 1002', 'Voice actor 1002');
INSERT INTO "cv_name_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('cv_1003', 'Voice actor 1003', 'Voice actor 1003', 'Voice actor 1003', 'Voice actor 1003');
INSERT INTO "cv_name_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('cv_1901', 'Voice actor 1901', 'Voice actor 1901', 'Voice actor 1901', 'Voice actor 1901');
INSERT INTO "cv_name_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('cv_1004', 'Voice actor 1004', 'Voice actor 1004', 'Voice actor 1004', 'Voice actor 1004');
INSERT INTO "cv_name_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('cv_1005', 'Voice actor 1005', 'Voice actor 1005', 'Voice actor 1005', 'Voice actor 1005');
INSERT INTO "cv_name_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('cv_1006', 'Voice actor 1006', 'Voice actor 1006', 'Voice actor 1006', 'Voice actor 1006');
INSERT INTO "cv_name_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('cv_1007', 'Voice actor 1007', 'Voice actor 1007', 'Voice actor 1007', 'Voice actor 1007');

CREATE TABLE "dailystage_info" (
  "idx" INTEGER,
  "name" TEXT,
  "goal" INTEGER,
  "img" TEXT,
  "user_exp" INTEGER,
  "ship_exp" INTEGER,
  "recommend_power" INTEGER
);
INSERT INTO "dailystage_info" ("idx", "name", "goal", "img", "user_exp", "ship_exp", "recommend_power") VALUES (13001, 'daily_name_1', 1, 'Textures/daily_1', 30, 40, 1500);
INSERT INTO "dailystage_info" ("idx", "name", "goal", "img", "user_exp", "ship_exp", "recommend_power") VALUES (13002, 'daily_name_2', 1, 'Textures/daily_2', 30, 40, 2000);
INSERT INTO "dailystage_info" ("idx", "name", "goal", "img", "user_exp", "ship_exp", "recommend_power") VALUES (13003, 'daily_name_3', 1, 'Textures/daily_3', 40, 60, 3000);
INSERT INTO "dailystage_info" ("idx", "name", "goal", "img", "user_exp", "ship_exp", "recommend_power") VALUES (13101, 'daily_name_hard_1', 1, 'Textures/daily_1', 50, 80, 4000);
INSERT INTO "dailystage_info" ("idx", "name", "goal", "img", "user_exp", "ship_exp", "recommend_power") VALUES (13102, 'daily_name_hard_2', 1, 'Textures/daily_2', 50, 80, 4500);
INSERT INTO "dailystage_info" ("idx", "name", "goal", "img", "user_exp", "ship_exp", "recommend_power") VALUES (13103, 'daily_name_hard_3', 1, 'Textures/daily_3', 60, 100, 5000);

CREATE TABLE "dormitoryslot_info" (
  "dia" INTEGER,
  "idx" INTEGER
);
INSERT INTO "dormitoryslot_info" ("idx", "dia") VALUES (1, 10);
INSERT INTO "dormitoryslot_info" ("idx", "dia") VALUES (2, 20);
INSERT INTO "dormitoryslot_info" ("idx", "dia") VALUES (3, 30);
INSERT INTO "dormitoryslot_info" ("idx", "dia") VALUES (4, 40);
INSERT INTO "dormitoryslot_info" ("idx", "dia") VALUES (5, 50);

CREATE TABLE "event_text" (
  "code" TEXT,
  "ko_kr" TEXT,
  "ja_jp" TEXT,
  "en_us" TEXT,
  "ch_zn" TEXT
);
INSERT INTO "event_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('maintain_event_text_00', 'All rewards received', 'All rewards received', 'All rewards received', 'All rewards received');
INSERT INTO "event_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('maintain_event_text_01', 'Stay logged in for rewards', 'Stay logged in for rewards', 'Stay logged in for rewards', 'Stay logged in for rewards');
INSERT INTO "event_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('recommend_text_1', 'Invite a friend', 'Invite a friend', 'Invite a friend', 'Invite a friend');
INSERT INTO "event_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('recommend_popup_1', 'Recommend reward', 'Recommend reward', 'Recommend reward', 'Recommend reward');
INSERT INTO "event_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('recommend_popup_2', 'Recommend reward 2', 'Recommend reward 2', 'Recommend reward 2', 'Recommend reward 2');
INSERT INTO "event_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('recommend_popup_3', 'Recommend reward 3', 'Recommend reward 3', 'Recommend reward 3', 'Recommend reward 3');
INSERT INTO "event_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('recommend_popup_4', 'Recommend reward 4', 'Recommend reward 4', 'Recommend reward 4', 'Recommend reward 4');
INSERT INTO "event_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('recommend_popup_5', 'Recommend reward 5', 'Recommend reward 5', 'Recommend reward 5', 'Recommend reward 5');
INSERT INTO "event_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('recommend_mail_title_1', 'Recommend reward', 'Recommend reward', 'Recommend reward', 'Recommend reward');
INSERT INTO "event_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('recommend_mail_text_1', 'Thank you for recommending.', 'Thank you for recommending.', 'Thank you for recommending.', 'Thank you for recommending.');

CREATE TABLE "eventmission_info" (
  "event_time" INTEGER,
  "type" TEXT,
  "idx" INTEGER,
  "mission_goal" TEXT,
  "name" TEXT,
  "mission_contents" TEXT,
  "reward1_type" INTEGER,
  "reward1_idx" INTEGER,
  "reward1_count" INTEGER,
  "reward2_type" INTEGER,
  "reward2_idx" INTEGER,
  "reward2_count" INTEGER,
  "reward3_type" INTEGER,
  "reward3_idx" INTEGER,
  "reward3_count" INTEGER,
  "goto" TEXT,
  "count" INTEGER
);
INSERT INTO "eventmission_info" ("idx", "type", "event_time", "name", "mission_goal", "mission_contents", "reward1_type", "reward1_idx", "reward1_count", "reward2_type", "reward2_idx", "reward2_count", "reward3_type", "reward3_idx", "reward3_count", "goto", "count") VALUES (1, '1', 1, 'event_mission_1', 'event_goal_1', '1', 1, 101, 50, 0, 0, 0, 0, 0, 0, 'mission', 1);
INSERT INTO "eventmission_info" ("idx", "type", "event_time", "name", "mission_goal", "mission_contents", "reward1_type", "reward1_idx", "reward1_count", "reward2_type", "reward2_idx", "reward2_count", "reward3_type", "reward3_idx", "reward3_count", "goto", "count") VALUES (2, '1', 1, 'event_mission_2', 'event_goal_2', '2', 1, 101, 50, 0, 0, 0, 0, 0, 0, 'mission', 1);
INSERT INTO "eventmission_info" ("idx", "type", "event_time", "name", "mission_goal", "mission_contents", "reward1_type", "reward1_idx", "reward1_count", "reward2_type", "reward2_idx", "reward2_count", "reward3_type", "reward3_idx", "reward3_count", "goto", "count") VALUES (37001, 'day1', 1, 'event_mission_1', 'event_goal_1', '1', 1, 101, 300, 1, 102, 20, 0, 0, 0, 'mission', 1);
INSERT INTO "eventmission_info" ("idx", "type", "event_time", "name", "mission_goal", "mission_contents", "reward1_type", "reward1_idx", "reward1_count", "reward2_type", "reward2_idx", "reward2_count", "reward3_type", "reward3_idx", "reward3_count", "goto", "count") VALUES (37002, 'day1', 1, 'event_mission_2', 'event_goal_2', '2', 1, 101, 100, 0, 0, 0, 0, 0, 0, 'mission', 3);
INSERT INTO "eventmission_info" ("idx", "type", "event_time", "name", "mission_goal", "mission_contents", "reward1_type", "reward1_idx", "reward1_count", "reward2_type", "reward2_idx", "reward2_count", "reward3_type", "reward3_idx", "reward3_count", "goto", "count") VALUES (37100, 'finalreward', 1, 'event_final_reward', 'event_goal_1', '1', 1, 101, 1000, 0, 0, 0, 0, 0, 0, '0', 2);

CREATE TABLE "eventtime_info" (
  "start" TEXT,
  "end" TEXT,
  "idx" INTEGER
);
INSERT INTO "eventtime_info" ("idx", "start", "end") VALUES (1, '2020-01-01 00:00:00', '2099-12-31 23:59:59');

CREATE TABLE "excavatordia_info" (
  "mineral_per_hour" INTEGER,
  "min_mineral" INTEGER,
  "idx" INTEGER,
  "base_level" INTEGER,
  "max_mineral" INTEGER,
  "gold" INTEGER,
  "time" INTEGER
);
INSERT INTO "excavatordia_info" ("idx", "base_level", "mineral_per_hour", "min_mineral", "max_mineral", "gold", "time") VALUES (0, 0, 0, 0, 0, 0, 0);
INSERT INTO "excavatordia_info" ("idx", "base_level", "mineral_per_hour", "min_mineral", "max_mineral", "gold", "time") VALUES (1, 1, 100, 10, 1000, 500, 60);
INSERT INTO "excavatordia_info" ("idx", "base_level", "mineral_per_hour", "min_mineral", "max_mineral", "gold", "time") VALUES (2, 2, 200, 10, 2000, 1000, 60);
INSERT INTO "excavatordia_info" ("idx", "base_level", "mineral_per_hour", "min_mineral", "max_mineral", "gold", "time") VALUES (3, 3, 300, 10, 3000, 1500, 60);

CREATE TABLE "excavatorgold_info" (
  "mineral_per_hour" INTEGER,
  "min_mineral" INTEGER,
  "idx" INTEGER,
  "base_level" INTEGER,
  "max_mineral" INTEGER,
  "gold" INTEGER,
  "time" INTEGER
);
INSERT INTO "excavatorgold_info" ("idx", "base_level", "mineral_per_hour", "min_mineral", "max_mineral", "gold", "time") VALUES (0, 0, 0, 0, 0, 0, 0);
INSERT INTO "excavatorgold_info" ("idx", "base_level", "mineral_per_hour", "min_mineral", "max_mineral", "gold", "time") VALUES (1, 1, 100, 10, 1000, 500, 60);
INSERT INTO "excavatorgold_info" ("idx", "base_level", "mineral_per_hour", "min_mineral", "max_mineral", "gold", "time") VALUES (2, 2, 200, 10, 2000, 1000, 60);
INSERT INTO "excavatorgold_info" ("idx", "base_level", "mineral_per_hour", "min_mineral", "max_mineral", "gold", "time") VALUES (3, 3, 300, 10, 3000, 1500, 60);

CREATE TABLE "excavatornano_info" (
  "mineral_per_hour" INTEGER,
  "min_mineral" INTEGER,
  "idx" INTEGER,
  "base_level" INTEGER,
  "max_mineral" INTEGER,
  "gold" INTEGER,
  "time" INTEGER
);
INSERT INTO "excavatornano_info" ("idx", "base_level", "mineral_per_hour", "min_mineral", "max_mineral", "gold", "time") VALUES (0, 0, 0, 0, 0, 0, 0);
INSERT INTO "excavatornano_info" ("idx", "base_level", "mineral_per_hour", "min_mineral", "max_mineral", "gold", "time") VALUES (1, 1, 100, 10, 1000, 500, 60);
INSERT INTO "excavatornano_info" ("idx", "base_level", "mineral_per_hour", "min_mineral", "max_mineral", "gold", "time") VALUES (2, 2, 200, 10, 2000, 1000, 60);
INSERT INTO "excavatornano_info" ("idx", "base_level", "mineral_per_hour", "min_mineral", "max_mineral", "gold", "time") VALUES (3, 3, 300, 10, 3000, 1500, 60);

CREATE TABLE "favorability_info" (
  "favorability_min" INTEGER,
  "favorability_image_signal" TEXT,
  "favorability_buff" TEXT,
  "favorability_max" INTEGER,
  "favorability_image_detail" TEXT,
  "favorability_voice" TEXT
);
INSERT INTO "favorability_info" ("favorability_min", "favorability_max", "favorability_image_signal", "favorability_image_detail", "favorability_voice", "favorability_buff") VALUES (0, 49, 'fav_sig_1', 'fav_detail_1', 'fav_voice_1', '0');
INSERT INTO "favorability_info" ("favorability_min", "favorability_max", "favorability_image_signal", "favorability_image_detail", "favorability_voice", "favorability_buff") VALUES (50, 100, 'fav_sig_2', 'fav_detail_2', 'fav_voice_2', '0');

CREATE TABLE "fleet_info" (
  "ship1_idx" INTEGER,
  "reward1_type" INTEGER,
  "boss_type" INTEGER,
  "limit_time" INTEGER,
  "idx" INTEGER,
  "reward1_idx" INTEGER,
  "reward1_count" INTEGER,
  "reward2_type" INTEGER,
  "reward2_idx" INTEGER,
  "reward2_count" INTEGER,
  "reward3_type" INTEGER,
  "reward3_idx" INTEGER,
  "reward3_count" INTEGER,
  "reward4_type" INTEGER,
  "reward4_idx" INTEGER,
  "reward4_count" INTEGER,
  "reward5_type" INTEGER,
  "reward5_idx" INTEGER,
  "reward5_count" INTEGER,
  "reward6_type" INTEGER,
  "reward6_idx" INTEGER,
  "reward6_count" INTEGER,
  "reward7_type" INTEGER,
  "reward7_idx" INTEGER,
  "reward7_count" INTEGER,
  "reward8_type" INTEGER,
  "reward8_idx" INTEGER,
  "reward8_count" INTEGER,
  "reward9_type" INTEGER,
  "reward9_idx" INTEGER,
  "reward9_count" INTEGER,
  "reward10_type" INTEGER,
  "reward10_idx" INTEGER,
  "reward10_count" INTEGER,
  "reward11_type" INTEGER,
  "reward11_idx" INTEGER,
  "reward11_count" INTEGER,
  "reward12_type" INTEGER,
  "reward12_idx" INTEGER,
  "reward12_count" INTEGER,
  "bonus_type" TEXT,
  "bonus_amount" INTEGER
);
INSERT INTO "fleet_info" ("idx", "ship1_idx", "boss_type", "limit_time", "reward1_type", "reward1_idx", "reward1_count", "reward2_type", "reward2_idx", "reward2_count", "reward3_type", "reward3_idx", "reward3_count", "reward4_type", "reward4_idx", "reward4_count", "reward5_type", "reward5_idx", "reward5_count", "reward6_type", "reward6_idx", "reward6_count", "reward7_type", "reward7_idx", "reward7_count", "reward8_type", "reward8_idx", "reward8_count", "reward9_type", "reward9_idx", "reward9_count", "reward10_type", "reward10_idx", "reward10_count", "reward11_type", "reward11_idx", "reward11_count", "reward12_type", "reward12_idx", "reward12_count") VALUES (1, 1901, 0, 300, 1, 101, 100, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0);
INSERT INTO "fleet_info" ("idx", "ship1_idx", "boss_type", "limit_time", "reward1_type", "reward1_idx", "reward1_count", "reward2_type", "reward2_idx", "reward2_count", "reward3_type", "reward3_idx", "reward3_count", "reward4_type", "reward4_idx", "reward4_count", "reward5_type", "reward5_idx", "reward5_count", "reward6_type", "reward6_idx", "reward6_count", "reward7_type", "reward7_idx", "reward7_count", "reward8_type", "reward8_idx", "reward8_count", "reward9_type", "reward9_idx", "reward9_count", "reward10_type", "reward10_idx", "reward10_count", "reward11_type", "reward11_idx", "reward11_count", "reward12_type", "reward12_idx", "reward12_count") VALUES (2, 1903, 0, 300, 1, 101, 100, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0);
INSERT INTO "fleet_info" ("idx", "ship1_idx", "boss_type", "limit_time", "reward1_type", "reward1_idx", "reward1_count", "reward2_type", "reward2_idx", "reward2_count", "reward3_type", "reward3_idx", "reward3_count", "reward4_type", "reward4_idx", "reward4_count", "reward5_type", "reward5_idx", "reward5_count", "reward6_type", "reward6_idx", "reward6_count", "reward7_type", "reward7_idx", "reward7_count", "reward8_type", "reward8_idx", "reward8_count", "reward9_type", "reward9_idx", "reward9_count", "reward10_type", "reward10_idx", "reward10_count", "reward11_type", "reward11_idx", "reward11_count", "reward12_type", "reward12_idx", "reward12_count") VALUES (3, 1901, 1, 300, 1, 101, 100, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0);
INSERT INTO "fleet_info" ("idx", "ship1_idx", "boss_type", "limit_time", "reward1_type", "reward1_idx", "reward1_count", "reward2_type", "reward2_idx", "reward2_count", "reward3_type", "reward3_idx", "reward3_count", "reward4_type", "reward4_idx", "reward4_count", "reward5_type", "reward5_idx", "reward5_count", "reward6_type", "reward6_idx", "reward6_count", "reward7_type", "reward7_idx", "reward7_count", "reward8_type", "reward8_idx", "reward8_count", "reward9_type", "reward9_idx", "reward9_count", "reward10_type", "reward10_idx", "reward10_count", "reward11_type", "reward11_idx", "reward11_count", "reward12_type", "reward12_idx", "reward12_count", "bonus_type", "bonus_amount") VALUES (4, 1901, 0, 300, 1, 101, 100, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 'recover', 3000);
INSERT INTO "fleet_info" ("idx", "ship1_idx", "boss_type", "limit_time", "reward1_type", "reward1_idx", "reward1_count", "reward2_type", "reward2_idx", "reward2_count", "reward3_type", "reward3_idx", "reward3_count", "reward4_type", "reward4_idx", "reward4_count", "reward5_type", "reward5_idx", "reward5_count", "reward6_type", "reward6_idx", "reward6_count", "reward7_type", "reward7_idx", "reward7_count", "reward8_type", "reward8_idx", "reward8_count", "reward9_type", "reward9_idx", "reward9_count", "reward10_type", "reward10_idx", "reward10_count", "reward11_type", "reward11_idx", "reward11_count", "reward12_type", "reward12_idx", "reward12_count") VALUES (13102, 1905, 0, 300, 1, 101, 100, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0);
INSERT INTO "fleet_info" ("idx", "ship1_idx", "boss_type", "limit_time", "reward1_type", "reward1_idx", "reward1_count", "reward2_type", "reward2_idx", "reward2_count", "reward3_type", "reward3_idx", "reward3_count", "reward4_type", "reward4_idx", "reward4_count", "reward5_type", "reward5_idx", "reward5_count", "reward6_type", "reward6_idx", "reward6_count", "reward7_type", "reward7_idx", "reward7_count", "reward8_type", "reward8_idx", "reward8_count", "reward9_type", "reward9_idx", "reward9_count", "reward10_type", "reward10_idx", "reward10_count", "reward11_type", "reward11_idx", "reward11_count", "reward12_type", "reward12_idx", "reward12_count") VALUES (13003, 1904, 0, 300, 2, 3001, 1, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0);
INSERT INTO "fleet_info" ("idx", "ship1_idx", "boss_type", "limit_time", "reward1_type", "reward1_idx", "reward1_count", "reward2_type", "reward2_idx", "reward2_count", "reward3_type", "reward3_idx", "reward3_count", "reward4_type", "reward4_idx", "reward4_count", "reward5_type", "reward5_idx", "reward5_count", "reward6_type", "reward6_idx", "reward6_count", "reward7_type", "reward7_idx", "reward7_count", "reward8_type", "reward8_idx", "reward8_count", "reward9_type", "reward9_idx", "reward9_count", "reward10_type", "reward10_idx", "reward10_count", "reward11_type", "reward11_idx", "reward11_count", "reward12_type", "reward12_idx", "reward12_count") VALUES (15001, 1902, 0, 300, 1, 101, 100, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0);

CREATE TABLE "food_info" (
  "buff_description" TEXT,
  "name" TEXT,
  "food_amount" INTEGER,
  "food_image_sprite" TEXT,
  "description" TEXT,
  "food_image_texture" TEXT,
  "idx" INTEGER,
  "currency_type" INTEGER,
  "currency_price" INTEGER
);
INSERT INTO "food_info" ("idx", "name", "description", "buff_description", "food_amount", "food_image_sprite", "food_image_texture", "currency_type", "currency_price") VALUES (1, 'ui_food_1', 'ui_food_desc_1', 'ui_food_buff_1', 1, 'food_sprite_1', 'food_tex_1', 101, 100);
INSERT INTO "food_info" ("idx", "name", "description", "buff_description", "food_amount", "food_image_sprite", "food_image_texture", "currency_type", "currency_price") VALUES (2, 'ui_food_2', 'ui_food_desc_2', 'ui_food_buff_2', 1, 'food_sprite_2', 'food_tex_2', 102, 100);

CREATE TABLE "food_text" (
  "code" TEXT,
  "ko_kr" TEXT,
  "ja_jp" TEXT,
  "en_us" TEXT,
  "ch_zn" TEXT
);
INSERT INTO "food_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_food_1', 'Ration', 'Ration', 'Ration', 'Ration');
INSERT INTO "food_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_food_desc_1', 'Feeds a ship for an hour', 'Feeds a ship for an hour', 'Feeds a ship for an hour', 'Feeds a ship for an hour');
INSERT INTO "food_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_food_2', 'Curry', 'Curry', 'Curry', 'Curry');
INSERT INTO "food_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_food_desc_2', 'Feeds a ship for an hour', 'Feeds a ship for an hour', 'Feeds a ship for an hour', 'Feeds a ship for an hour');

CREATE TABLE "foodstorage_info" (
  "food_max" INTEGER,
  "idx" INTEGER,
  "base_level" INTEGER,
  "storage_level" INTEGER,
  "currency_type" INTEGER,
  "currency_price" INTEGER,
  "time" INTEGER
);
INSERT INTO "foodstorage_info" ("idx", "storage_level", "base_level", "food_max", "currency_type", "currency_price", "time") VALUES (1, 1, 1, 10, 101, 100, 60);
INSERT INTO "foodstorage_info" ("idx", "storage_level", "base_level", "food_max", "currency_type", "currency_price", "time") VALUES (2, 2, 1, 20, 101, 200, 60);
INSERT INTO "foodstorage_info" ("idx", "storage_level", "base_level", "food_max", "currency_type", "currency_price", "time") VALUES (3, 3, 3, 30, 101, 300, 60);

CREATE TABLE "goal_info" (
  "type" TEXT,
  "value1_count" INTEGER,
  "description" TEXT,
  "idx" INTEGER
);
INSERT INTO "goal_info" ("idx", "type", "value1_count", "description") VALUES (1, '1', 1, 'goal_desc_1');
INSERT INTO "goal_info" ("idx", "type", "value1_count", "description") VALUES (2, '2', 2, 'goal_desc_2');
INSERT INTO "goal_info" ("idx", "type", "value1_count", "description") VALUES (3, '3', 3, 'goal_desc_3');
INSERT INTO "goal_info" ("idx", "type", "value1_count", "description") VALUES (4, 'mental_model', 1, 'simul_comment_need_1002');
INSERT INTO "goal_info" ("idx", "type", "value1_count", "description") VALUES (5, 'level', 1, 'simul_comment_need_level');
INSERT INTO "goal_info" ("idx", "type", "value1_count", "description") VALUES (6, 'stage_clear', 1, 'simul_comment_need_stage');

CREATE TABLE "hiddenstage_info" (
  "idx" INTEGER,
  "chapter_idx" INTEGER,
  "story_image" TEXT,
  "goal1" INTEGER,
  "story_begin" TEXT,
  "strategymap_idx" INTEGER,
  "story_end" TEXT,
  "name" TEXT,
  "goal2" INTEGER,
  "goal3" INTEGER,
  "tip_title" TEXT,
  "tip_text" TEXT,
  "recommend_power" INTEGER
);
INSERT INTO "hiddenstage_info" ("idx", "chapter_idx", "name", "story_image", "story_begin", "story_end", "strategymap_idx", "goal1", "goal2", "goal3", "tip_title", "tip_text", "recommend_power") VALUES (12001, 11000, 'hidden_name_1', '', '0', '0', 101, 1, 2, 3, 'hidden_tip_title', 'hidden_tip_text_11000', 2500);
INSERT INTO "hiddenstage_info" ("idx", "chapter_idx", "name", "story_image", "story_begin", "story_end", "strategymap_idx", "goal1", "goal2", "goal3", "tip_title", "tip_text", "recommend_power") VALUES (12002, 11000, 'hidden_name_2', '', '0', '0', 102, 1, 2, 3, 'hidden_tip_title', 'hidden_tip_text_11000', 3000);
INSERT INTO "hiddenstage_info" ("idx", "chapter_idx", "name", "story_image", "story_begin", "story_end", "strategymap_idx", "goal1", "goal2", "goal3", "tip_title", "tip_text", "recommend_power") VALUES (12003, 11000, 'hidden_name_3', '', '0', '0', 103, 1, 2, 3, 'hidden_tip_title', 'hidden_tip_text_11000', 3500);

CREATE TABLE "infinitestage_info" (
  "name" TEXT,
  "tacticsmap_idx" INTEGER,
  "next_idx" INTEGER,
  "idx" INTEGER,
  "fleet_idx" INTEGER
);
INSERT INTO "infinitestage_info" ("idx", "name", "tacticsmap_idx", "next_idx", "fleet_idx") VALUES (15001, 'infinite_name_1', 1, 15002, 15001);
INSERT INTO "infinitestage_info" ("idx", "name", "tacticsmap_idx", "next_idx", "fleet_idx") VALUES (15002, 'infinite_name_2', 1, 15003, 2);
INSERT INTO "infinitestage_info" ("idx", "name", "tacticsmap_idx", "next_idx", "fleet_idx") VALUES (15003, 'infinite_name_3', 1, 0, 13003);

CREATE TABLE "info_text" (
  "code" TEXT,
  "ko_kr" TEXT,
  "ja_jp" TEXT,
  "en_us" TEXT,
  "ch_zn" TEXT
);
INSERT INTO "info_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('info_1', 'Information', 'Information', 'Information', 'Information');
INSERT INTO "info_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('pvpinfo_fleet', 'Defence fleet', 'Defence fleet', 'Defence fleet', 'Defence fleet');
INSERT INTO "info_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('pvpinfo_fleetinfo', 'Your defence fleet meets the players who challenge you.', 'Your defence fleet meets the players who challenge you.', 'Your defence fleet meets the players who challenge you.', 'Your defence fleet meets the players who challenge you.');
INSERT INTO "info_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('pvpinfo_battle', 'Battle', 'Battle', 'Battle', 'Battle');
INSERT INTO "info_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('pvpinfo_battleinfo', 'Each battle takes a ticket; a win adds points, a loss takes some away.', 'Each battle takes a ticket; a win adds points, a loss takes some away.', 'Each battle takes a ticket; a win adds points, a loss takes some away.', 'Each battle takes a ticket; a win adds points, a loss takes some away.');
INSERT INTO "info_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('pvpinfo_reward', 'League rewards', 'League rewards', 'League rewards', 'League rewards');
INSERT INTO "info_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('pvpinfo_rewardinfo', 'At the end of a league your rank and tier decide the rewards.', 'At the end of a league your rank and tier decide the rewards.', 'At the end of a league your rank and tier decide the rewards.', 'At the end of a league your rank and tier decide the rewards.');
INSERT INTO "info_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('pvpinfo_shop', 'Shop', 'Shop', 'Shop', 'Shop');
INSERT INTO "info_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('pvpinfo_shopinfo', 'PvP coins buy the items on sale.', 'PvP coins buy the items on sale.', 'PvP coins buy the items on sale.', 'PvP coins buy the items on sale.');
INSERT INTO "info_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('pvpinfo_etc', 'Other', 'Other', 'Other', 'Other');
INSERT INTO "info_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('pvpinfo_etcinfo', 'Tickets are refilled every day.', 'Tickets are refilled every day.', 'Tickets are refilled every day.', 'Tickets are refilled every day.');

CREATE TABLE "initial_mail_info" (
  "idx" INTEGER,
  "mail_title" INTEGER,
  "mail_text" TEXT
);
INSERT INTO "initial_mail_info" ("idx", "mail_title", "mail_text") VALUES (1, 'initial_mail_title_1', 'initial_mail_text_1');

CREATE TABLE "initial_mail_text" (
  "code" TEXT,
  "ko_kr" TEXT,
  "ja_jp" TEXT,
  "en_us" TEXT,
  "ch_zn" TEXT
);
INSERT INTO "initial_mail_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('initial_mail_title_1', 'Welcome', 'Welcome', 'Welcome', 'Welcome');
INSERT INTO "initial_mail_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('initial_mail_text_1', 'Welcome aboard, Captain.', 'Welcome aboard, Captain.', 'Welcome aboard, Captain.', 'Welcome aboard, Captain.');

CREATE TABLE "item_grade_info" (
  "grade_iconFrame" TEXT,
  "grade_text" TEXT,
  "grade_nameFrame" TEXT,
  "grade_num" INTEGER
);
INSERT INTO "item_grade_info" ("grade_num", "grade_iconFrame", "grade_nameFrame", "grade_text") VALUES (1, 'frame_icon_1', 'frame_name_1', 'ui_grade_1');
INSERT INTO "item_grade_info" ("grade_num", "grade_iconFrame", "grade_nameFrame", "grade_text") VALUES (2, 'frame_icon_2', 'frame_name_2', 'ui_grade_2');
INSERT INTO "item_grade_info" ("grade_num", "grade_iconFrame", "grade_nameFrame", "grade_text") VALUES (3, 'frame_icon_3', 'frame_name_3', 'ui_grade_3');
INSERT INTO "item_grade_info" ("grade_num", "grade_iconFrame", "grade_nameFrame", "grade_text") VALUES (4, 'frame_icon_4', 'frame_name_4', 'ui_grade_4');
INSERT INTO "item_grade_info" ("grade_num", "grade_iconFrame", "grade_nameFrame", "grade_text") VALUES (5, 'frame_icon_5', 'frame_name_5', 'ui_grade_5');

CREATE TABLE "item_info" (
  "img" TEXT,
  "grade" INTEGER,
  "package_idx" INTEGER,
  "idx" INTEGER,
  "img_mailbox" TEXT,
  "category_name" TEXT,
  "include_crews" INTEGER,
  "category" INTEGER,
  "name" TEXT,
  "content" TEXT,
  "price" INTEGER,
  "etc_status" TEXT
);
INSERT INTO "item_info" ("idx", "name", "content", "grade", "category", "category_name", "img", "img_mailbox", "price", "etc_status", "package_idx", "include_crews") VALUES (3001, 'item_3001', 'item_desc_3001', 1, 3, 'expendable', 'icon_item_3001', 'mail_item_3001', 100, '1', 0, 0);
INSERT INTO "item_info" ("idx", "name", "content", "grade", "category", "category_name", "img", "img_mailbox", "price", "etc_status", "package_idx", "include_crews") VALUES (3002, 'item_3002', 'item_desc_3002', 2, 4, 'enhancement', 'icon_item_3002', 'mail_item_3002', 200, 'CA', 0, 0);
INSERT INTO "item_info" ("idx", "name", "content", "grade", "category", "category_name", "img", "img_mailbox", "price", "etc_status", "package_idx", "include_crews") VALUES (3003, 'item_3003', 'item_desc_3003', 3, 5, 'expendable', 'icon_item_3003', 'mail_item_3003', 300, 'CA', 4001, 0);
INSERT INTO "item_info" ("idx", "name", "content", "grade", "category", "category_name", "img", "img_mailbox", "price", "etc_status", "package_idx", "include_crews") VALUES (3004, 'item_3004', 'item_desc_3004', 1, 3, 'enhancement', 'icon_item_3004', 'mail_item_3004', 100, 'CA', 0, 0);
INSERT INTO "item_info" ("idx", "name", "content", "grade", "category", "category_name", "img", "img_mailbox", "price", "etc_status", "package_idx", "include_crews") VALUES (110017, 'item_110017', 'item_desc_110017', 4, 6, 'material', 'icon_item_110017', 'mail_item_110017', 400, '', 0, 0);
INSERT INTO "item_info" ("idx", "name", "content", "grade", "category", "category_name", "img", "img_mailbox", "price", "etc_status", "package_idx", "include_crews") VALUES (110018, 'item_110018', 'item_desc_110018', 5, 6, 'material', 'icon_item_110018', 'mail_item_110018', 400, '', 0, 0);
INSERT INTO "item_info" ("idx", "name", "content", "grade", "category", "category_name", "img", "img_mailbox", "price", "etc_status", "package_idx", "include_crews") VALUES (110019, 'item_110019', 'item_desc_110019', 5, 6, 'material', 'icon_item_110019', 'mail_item_110019', 400, '', 0, 0);
INSERT INTO "item_info" ("idx", "name", "content", "grade", "category", "category_name", "img", "img_mailbox", "price", "etc_status", "package_idx", "include_crews") VALUES (110020, 'item_110020', 'item_desc_110020', 5, 6, 'material', 'icon_item_110020', 'mail_item_110020', 800, '', 0, 0);
INSERT INTO "item_info" ("idx", "name", "content", "grade", "category", "category_name", "img", "img_mailbox", "price", "etc_status", "package_idx", "include_crews") VALUES (3008, 'item_3008', 'item_desc_3008', 4, 5, 'expendable', 'icon_item_3008', 'mail_item_3008', 0, '', 4005, 1);
INSERT INTO "item_info" ("idx", "name", "content", "grade", "category", "category_name", "img", "img_mailbox", "price", "etc_status", "package_idx", "include_crews") VALUES (3005, 'item_3005', 'item_desc_3005', 3, 5, 'expendable', 'icon_item_3005', 'mail_item_3005', 0, '', 4002, 0);
INSERT INTO "item_info" ("idx", "name", "content", "grade", "category", "category_name", "img", "img_mailbox", "price", "etc_status", "package_idx", "include_crews") VALUES (3006, 'item_3006', 'item_desc_3006', 3, 5, 'expendable', 'icon_item_3006', 'mail_item_3006', 0, '', 4003, 1);
INSERT INTO "item_info" ("idx", "name", "content", "grade", "category", "category_name", "img", "img_mailbox", "price", "etc_status", "package_idx", "include_crews") VALUES (3007, 'item_3007', 'item_desc_3007', 5, 5, 'expendable', 'icon_item_3007', 'mail_item_3007', 0, '', 4004, 0);
INSERT INTO "item_info" ("idx", "name", "content", "grade", "category", "category_name", "img", "img_mailbox", "price", "etc_status", "package_idx", "include_crews") VALUES (3101, 'item_3101', 'item_desc_3101', 3, 5, 'ui_item_category_3', 'icon_item_3101', 'mail_item_3101', 0, '', 4101, 0);
INSERT INTO "item_info" ("idx", "name", "content", "grade", "category", "category_name", "img", "img_mailbox", "price", "etc_status", "package_idx", "include_crews") VALUES (3102, 'item_3102', 'item_desc_3102', 4, 5, 'ui_item_category_3', 'icon_item_3102', 'mail_item_3102', 0, '', 4102, 0);
INSERT INTO "item_info" ("idx", "name", "content", "grade", "category", "category_name", "img", "img_mailbox", "price", "etc_status", "package_idx", "include_crews") VALUES (3103, 'item_3103', 'item_desc_3103', 5, 5, 'ui_item_category_3', 'icon_item_3103', 'mail_item_3103', 0, '', 4103, 0);
INSERT INTO "item_info" ("idx", "name", "content", "grade", "category", "category_name", "img", "img_mailbox", "price", "etc_status", "package_idx", "include_crews") VALUES (3009, 'item_3009', 'item_desc_3009', 3, 4, 'hyuga', 'icon_item_3009', 'mail_item_3009', 200, 'CA', 0, 0);
INSERT INTO "item_info" ("idx", "name", "content", "grade", "category", "category_name", "img", "img_mailbox", "price", "etc_status", "package_idx", "include_crews") VALUES (3010, 'item_3010', 'item_desc_3010', 2, 3, 'enhancement', 'icon_item_3010', 'mail_item_3010', 100, 'BC', 0, 0);

CREATE TABLE "item_text" (
  "code" TEXT,
  "ko_kr" TEXT,
  "ja_jp" TEXT,
  "en_us" TEXT,
  "ch_zn" TEXT
);
INSERT INTO "item_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('item_3001', 'Item 3001', 'Item 3001', 'Item 3001', 'Item 3001');
INSERT INTO "item_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('item_desc_3001', 'Item 3001 description', 'Item 3001 description', 'Item 3001 description', 'Item 3001 description');
INSERT INTO "item_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('item_3002', 'Item 3002', 'Item 3002', 'Item 3002', 'Item 3002');
INSERT INTO "item_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('item_desc_3002', 'Item 3002 description', 'Item 3002 description', 'Item 3002 description', 'Item 3002 description');
INSERT INTO "item_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('item_3003', 'Item 3003', 'Item 3003', 'Item 3003', 'Item 3003');
INSERT INTO "item_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('item_desc_3003', 'Item 3003 description', 'Item 3003 description', 'Item 3003 description', 'Item 3003 description');
INSERT INTO "item_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('item_3004', 'Item 3004', 'Item 3004', 'Item 3004', 'Item 3004');
INSERT INTO "item_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('item_desc_3004', 'Item 3004 description', 'Item 3004 description', 'Item 3004 description', 'Item 3004 description');
INSERT INTO "item_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('item_110017', 'Item 110017', 'Item 110017', 'Item 110017', 'Item 110017');
INSERT INTO "item_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('item_desc_110017', 'Item 110017 description', 'Item 110017 description', 'Item 110017 description', 'Item 110017 description');
INSERT INTO "item_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('item_110018', 'Ship core', 'Ship core', 'Ship core', 'Ship core');
INSERT INTO "item_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('item_desc_110018', 'Core of a new ship', 'Core of a new ship', 'Core of a new ship', 'Core of a new ship');
INSERT INTO "item_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('item_110019', 'Blueprint', 'Blueprint', 'Blueprint', 'Blueprint');
INSERT INTO "item_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('item_desc_110019', 'Plans of a new ship', 'Plans of a new ship', 'Plans of a new ship', 'Plans of a new ship');
INSERT INTO "item_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('item_110020', 'Special core', 'Special core', 'Special core', 'Special core');
INSERT INTO "item_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('item_desc_110020', 'Core of a named ship', 'Core of a named ship', 'Core of a named ship', 'Core of a named ship');
INSERT INTO "item_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('item_3008', 'Crew contract', 'Crew contract', 'Crew contract', 'Crew contract');
INSERT INTO "item_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('item_desc_3008', 'Hires one crew member', 'Hires one crew member', 'Hires one crew member', 'Hires one crew member');
INSERT INTO "item_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('item_3009', 'Hyuga core', 'Hyuga core', 'Hyuga core', 'Hyuga core');
INSERT INTO "item_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('item_desc_3009', 'Breaks a ship through its level gate', 'Breaks a ship through its level gate', 'Breaks a ship through its level gate', 'Breaks a ship through its level gate');
INSERT INTO "item_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('item_3010', 'Battlecruiser plating', 'Battlecruiser plating', 'Battlecruiser plating', 'Battlecruiser plating');
INSERT INTO "item_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('item_desc_3010', 'Enhances a ship', 'Enhances a ship', 'Enhances a ship', 'Enhances a ship');
INSERT INTO "item_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('item_3005', 'Supply pack', 'Supply pack', 'Supply pack', 'Supply pack');
INSERT INTO "item_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('item_desc_3005', 'Supply pack description', 'Supply pack description', 'Supply pack description', 'Supply pack description');
INSERT INTO "item_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('item_3006', 'Crew box', 'Crew box', 'Crew box', 'Crew box');
INSERT INTO "item_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('item_desc_3006', 'Crew box description', 'Crew box description', 'Crew box description', 'Crew box description');
INSERT INTO "item_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('item_3007', 'Diamond pack', 'Diamond pack', 'Diamond pack', 'Diamond pack');
INSERT INTO "item_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('item_desc_3007', 'Diamond pack description', 'Diamond pack description', 'Diamond pack description', 'Diamond pack description');
INSERT INTO "item_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('item_3101', 'League box III', 'League box III', 'League box III', 'League box III');
INSERT INTO "item_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('item_3102', 'League box II', 'League box II', 'League box II', 'League box II');
INSERT INTO "item_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('item_3103', 'League box I', 'League box I', 'League box I', 'League box I');

CREATE TABLE "login_maintain_reward_info" (
  "maintain_time_1" INTEGER,
  "maintain_time_2" INTEGER,
  "maintain_time_3" INTEGER,
  "maintain_time_4" INTEGER,
  "maintain_reward_type_1" INTEGER,
  "maintain_reward_type_2" INTEGER,
  "maintain_reward_type_3" INTEGER,
  "maintain_reward_type_4" INTEGER,
  "maintain_reward_idx_1" INTEGER,
  "maintain_reward_idx_2" INTEGER,
  "maintain_reward_idx_3" INTEGER,
  "maintain_reward_idx_4" INTEGER,
  "maintain_reward_count_1" INTEGER,
  "maintain_reward_count_2" INTEGER,
  "maintain_reward_count_3" INTEGER,
  "maintain_reward_count_4" INTEGER,
  "event_start" TEXT,
  "idx" INTEGER,
  "event_end" TEXT
);
INSERT INTO "login_maintain_reward_info" ("idx", "event_start", "event_end", "maintain_time_1", "maintain_reward_type_1", "maintain_reward_idx_1", "maintain_reward_count_1", "maintain_time_2", "maintain_reward_type_2", "maintain_reward_idx_2", "maintain_reward_count_2", "maintain_time_3", "maintain_reward_type_3", "maintain_reward_idx_3", "maintain_reward_count_3", "maintain_time_4", "maintain_reward_type_4", "maintain_reward_idx_4", "maintain_reward_count_4") VALUES (1, '2020-01-01 00:00:00', '2099-12-31 23:59:59', 600, 1, 101, 100, 1200, 1, 101, 200, 1800, 1, 101, 300, 2400, 1, 101, 400);

CREATE TABLE "lounge_info" (
  "base_level" INTEGER,
  "reward_type" INTEGER,
  "open_game" TEXT
);
INSERT INTO "lounge_info" ("open_game", "base_level", "reward_type") VALUES ('minimap_touch_game', 1, 101);
INSERT INTO "lounge_info" ("open_game", "base_level", "reward_type") VALUES ('matching_card_game', 1, 101);

CREATE TABLE "mentalmodel_skill" (
  "icon" TEXT,
  "value" INTEGER,
  "ongoing_time" INTEGER,
  "idx" INTEGER,
  "ammo_count" INTEGER,
  "research_idx" INTEGER,
  "value_type" INTEGER,
  "value_reference" TEXT,
  "type_ability" TEXT,
  "node_prefab" TEXT,
  "type_ability_target" INTEGER,
  "dot_count" INTEGER,
  "dot_interval" INTEGER,
  "is_stack" INTEGER,
  "area_size" INTEGER,
  "passive_condition" INTEGER,
  "passive_condition_value" INTEGER,
  "passive_rate" INTEGER,
  "cooltime" INTEGER,
  "name" TEXT,
  "content" TEXT
);
INSERT INTO "mentalmodel_skill" ("idx", "name", "content", "icon", "value", "ongoing_time", "ammo_count", "research_idx", "value_type", "value_reference", "type_ability", "node_prefab", "type_ability_target", "dot_count", "dot_interval", "is_stack", "area_size", "passive_condition", "passive_condition_value", "passive_rate", "cooltime") VALUES (1, 'skill_name_1', 'skill_desc_1', 'icon_skill_1', 100, 3000, 5, 1, 0, 'attack_cannon', 'attack_cannon', 'node_skill_1', 0, 0, 0, 0, 0, 0, 0, 0, 5000);
INSERT INTO "mentalmodel_skill" ("idx", "name", "content", "icon", "value", "ongoing_time", "ammo_count", "research_idx", "value_type", "value_reference", "type_ability", "node_prefab", "type_ability_target", "dot_count", "dot_interval", "is_stack", "area_size", "passive_condition", "passive_condition_value", "passive_rate", "cooltime") VALUES (2, 'skill_name_2', 'skill_desc_2', 'icon_skill_2', 100, 3000, 5, 1, 0, 'attack_laser', 'attack_laser', 'node_skill_2', 0, 0, 0, 0, 0, 0, 0, 0, 5000);
INSERT INTO "mentalmodel_skill" ("idx", "name", "content", "icon", "value", "ongoing_time", "ammo_count", "research_idx", "value_type", "value_reference", "type_ability", "node_prefab", "type_ability_target", "dot_count", "dot_interval", "is_stack", "area_size", "passive_condition", "passive_condition_value", "passive_rate", "cooltime") VALUES (3, 'skill_name_3', 'skill_desc_3', 'icon_skill_3', 100, 3000, 5, 1, 0, 'attack_missile', 'special', 'node_skill_3', 0, 0, 0, 0, 0, 0, 0, 0, 5000);
INSERT INTO "mentalmodel_skill" ("idx", "name", "content", "icon", "value", "ongoing_time", "ammo_count", "research_idx", "value_type", "value_reference", "type_ability", "node_prefab", "type_ability_target", "dot_count", "dot_interval", "is_stack", "area_size", "passive_condition", "passive_condition_value", "passive_rate", "cooltime") VALUES (4, 'skill_name_4', 'skill_desc_4', 'icon_skill_4', 100, 3000, 5, 1, 0, 'attack_torpedo', 'passive', 'node_skill_4', 0, 0, 0, 0, 0, 0, 0, 0, 5000);
INSERT INTO "mentalmodel_skill" ("idx", "name", "content", "icon", "value", "ongoing_time", "ammo_count", "research_idx", "value_type", "value_reference", "type_ability", "node_prefab", "type_ability_target", "dot_count", "dot_interval", "is_stack", "area_size", "passive_condition", "passive_condition_value", "passive_rate", "cooltime") VALUES (5, 'skill_name_5', 'skill_desc_5', 'icon_skill_5', 100, 3000, 5, 1, 0, 'attack_missile', 'attack_missile', 'node_skill_5', 1, 0, 0, 0, 0, 0, 0, 0, 3000);
INSERT INTO "mentalmodel_skill" ("idx", "name", "content", "icon", "value", "ongoing_time", "ammo_count", "research_idx", "value_type", "value_reference", "type_ability", "node_prefab", "type_ability_target", "dot_count", "dot_interval", "is_stack", "area_size", "passive_condition", "passive_condition_value", "passive_rate", "cooltime") VALUES (6, 'skill_name_6', 'skill_desc_6', 'icon_skill_6', 100, 3000, 5, 1, 0, 'attack_torpedo', 'attack_torpedo', 'node_skill_6', 1, 0, 0, 0, 0, 0, 0, 0, 3000);
INSERT INTO "mentalmodel_skill" ("idx", "name", "content", "icon", "value", "ongoing_time", "ammo_count", "research_idx", "value_type", "value_reference", "type_ability", "node_prefab", "type_ability_target", "dot_count", "dot_interval", "is_stack", "area_size", "passive_condition", "passive_condition_value", "passive_rate", "cooltime") VALUES (7, 'skill_name_7', 'skill_desc_7', 'icon_skill_7', 300, 3000, 5, 1, 0, 'attack_heal', 'attack_heal', 'node_skill_7', 5, 0, 0, 0, 0, 0, 0, 0, 3000);
INSERT INTO "mentalmodel_skill" ("idx", "name", "content", "icon", "value", "ongoing_time", "ammo_count", "research_idx", "value_type", "value_reference", "type_ability", "node_prefab", "type_ability_target", "dot_count", "dot_interval", "is_stack", "area_size", "passive_condition", "passive_condition_value", "passive_rate", "cooltime") VALUES (8, 'skill_name_8', 'skill_desc_8', 'icon_skill_8', 100, 5000, 5, 1, 0, 'attack_kleinfield', 'attack_kleinfield', 'node_skill_8', 5, 0, 0, 0, 0, 0, 0, 0, 3000);
INSERT INTO "mentalmodel_skill" ("idx", "name", "content", "icon", "value", "ongoing_time", "ammo_count", "research_idx", "value_type", "value_reference", "type_ability", "node_prefab", "type_ability_target", "dot_count", "dot_interval", "is_stack", "area_size", "passive_condition", "passive_condition_value", "passive_rate", "cooltime") VALUES (9, 'skill_name_9', 'skill_desc_9', 'icon_skill_9', 100, 5000, 5, 1, 0, 'attack_negate', 'attack_negate', 'node_skill_9', 3, 0, 0, 0, 0, 0, 0, 0, 3000);
INSERT INTO "mentalmodel_skill" ("idx", "name", "content", "icon", "value", "ongoing_time", "ammo_count", "research_idx", "value_type", "value_reference", "type_ability", "node_prefab", "type_ability_target", "dot_count", "dot_interval", "is_stack", "area_size", "passive_condition", "passive_condition_value", "passive_rate", "cooltime") VALUES (10, 'skill_name_10', 'skill_desc_10', 'icon_skill_10', 37, 3000, 5, 1, 0, 'attack_raiden', 'attack_raiden', 'node_skill_10', 1, 3, 500, 0, 0, 0, 0, 0, 3000);
INSERT INTO "mentalmodel_skill" ("idx", "name", "content", "icon", "value", "ongoing_time", "ammo_count", "research_idx", "value_type", "value_reference", "type_ability", "node_prefab", "type_ability_target", "dot_count", "dot_interval", "is_stack", "area_size", "passive_condition", "passive_condition_value", "passive_rate", "cooltime") VALUES (11, 'skill_name_11', 'skill_desc_11', 'icon_skill_11', 100, 5000, 5, 1, 0, 'attack_missile', 'summon_passivedecoy', 'node_skill_11', 3, 0, 0, 0, 0, 0, 0, 0, 3000);
INSERT INTO "mentalmodel_skill" ("idx", "name", "content", "icon", "value", "ongoing_time", "ammo_count", "research_idx", "value_type", "value_reference", "type_ability", "node_prefab", "type_ability_target", "dot_count", "dot_interval", "is_stack", "area_size", "passive_condition", "passive_condition_value", "passive_rate", "cooltime") VALUES (12, 'skill_name_12', 'skill_desc_12', 'icon_skill_12', 3000, 5000, 5, 1, 0, 'attack_missile', 'summon_activedecoy', 'node_skill_12', 3, 0, 0, 0, 0, 0, 0, 0, 3000);
INSERT INTO "mentalmodel_skill" ("idx", "name", "content", "icon", "value", "ongoing_time", "ammo_count", "research_idx", "value_type", "value_reference", "type_ability", "node_prefab", "type_ability_target", "dot_count", "dot_interval", "is_stack", "area_size", "passive_condition", "passive_condition_value", "passive_rate", "cooltime") VALUES (13, 'skill_name_13', 'skill_desc_13', 'icon_skill_13', 500, 3000, 5, 1, 0, 'attack_cannon', 'special', 'node_skill_13', 2, 0, 0, 0, 0, 0, 0, 0, 5000);
INSERT INTO "mentalmodel_skill" ("idx", "name", "content", "icon", "value", "ongoing_time", "ammo_count", "research_idx", "value_type", "value_reference", "type_ability", "node_prefab", "type_ability_target", "dot_count", "dot_interval", "is_stack", "area_size", "passive_condition", "passive_condition_value", "passive_rate", "cooltime") VALUES (14, 'skill_name_14', 'skill_desc_14', 'icon_skill_14', 20, 3000, 5, 1, 0, 'attack_cannon', 'passive', 'node_skill_14', 3, 0, 0, 0, 0, 1, 0, 100, 5000);
INSERT INTO "mentalmodel_skill" ("idx", "name", "content", "icon", "value", "ongoing_time", "ammo_count", "research_idx", "value_type", "value_reference", "type_ability", "node_prefab", "type_ability_target", "dot_count", "dot_interval", "is_stack", "area_size", "passive_condition", "passive_condition_value", "passive_rate", "cooltime") VALUES (15, 'skill_name_15', 'skill_desc_15', 'icon_skill_15', 20, 3000, 5, 1, 1, 'attack_cannon', 'passive', 'node_skill_15', 3, 0, 0, 0, 0, 1, 0, 100, 5000);
INSERT INTO "mentalmodel_skill" ("idx", "name", "content", "icon", "value", "ongoing_time", "ammo_count", "research_idx", "value_type", "value_reference", "type_ability", "node_prefab", "type_ability_target", "dot_count", "dot_interval", "is_stack", "area_size", "passive_condition", "passive_condition_value", "passive_rate", "cooltime") VALUES (16, 'skill_name_16', 'skill_desc_16', 'icon_skill_16', 50, 3000, 5, 1, 0, 'attack_cannon', 'passive', 'node_skill_16', 3, 0, 0, 0, 0, 1, 0, 100, 5000);
INSERT INTO "mentalmodel_skill" ("idx", "name", "content", "icon", "value", "ongoing_time", "ammo_count", "research_idx", "value_type", "value_reference", "type_ability", "node_prefab", "type_ability_target", "dot_count", "dot_interval", "is_stack", "area_size", "passive_condition", "passive_condition_value", "passive_rate", "cooltime") VALUES (17, 'skill_name_17', 'skill_desc_17', 'icon_skill_17', 100, 3000, 5, 1, 0, 'attack_cannon', 'passive', 'node_skill_17', 2, 0, 0, 0, 0, 1, 0, 100, 5000);
INSERT INTO "mentalmodel_skill" ("idx", "name", "content", "icon", "value", "ongoing_time", "ammo_count", "research_idx", "value_type", "value_reference", "type_ability", "node_prefab", "type_ability_target", "dot_count", "dot_interval", "is_stack", "area_size", "passive_condition", "passive_condition_value", "passive_rate", "cooltime") VALUES (18, 'skill_name_18', 'skill_desc_18', 'icon_skill_18', 20, 3000, 5, 1, 0, 'attack_cannon', 'passive', 'node_skill_18', 1, 0, 0, 0, 0, 1, 0, 100, 5000);
INSERT INTO "mentalmodel_skill" ("idx", "name", "content", "icon", "value", "ongoing_time", "ammo_count", "research_idx", "value_type", "value_reference", "type_ability", "node_prefab", "type_ability_target", "dot_count", "dot_interval", "is_stack", "area_size", "passive_condition", "passive_condition_value", "passive_rate", "cooltime") VALUES (19, 'skill_name_19', 'skill_desc_19', 'icon_skill_19', 20, 3000, 5, 1, 0, 'attack_cannon', 'passive', 'node_skill_19', 3, 0, 0, 0, 0, 5, 50, 100, 5000);
INSERT INTO "mentalmodel_skill" ("idx", "name", "content", "icon", "value", "ongoing_time", "ammo_count", "research_idx", "value_type", "value_reference", "type_ability", "node_prefab", "type_ability_target", "dot_count", "dot_interval", "is_stack", "area_size", "passive_condition", "passive_condition_value", "passive_rate", "cooltime") VALUES (20, 'skill_name_20', 'skill_desc_20', 'icon_skill_20', 80, 3000, 5, 1, 0, 'attack_cannon', 'passive', 'node_skill_20', 3, 0, 0, 0, 0, 1, 100, 100, 5000);
INSERT INTO "mentalmodel_skill" ("idx", "name", "content", "icon", "value", "ongoing_time", "ammo_count", "research_idx", "value_type", "value_reference", "type_ability", "node_prefab", "type_ability_target", "dot_count", "dot_interval", "is_stack", "area_size", "passive_condition", "passive_condition_value", "passive_rate", "cooltime") VALUES (21, 'skill_name_21', 'skill_desc_21', 'icon_skill_21', 20, 3000, 5, 1, 1, 'attack_cannon', 'passive', 'node_skill_21', 3, 0, 0, 0, 0, 5, 50, 100, 5000);
INSERT INTO "mentalmodel_skill" ("idx", "name", "content", "icon", "value", "ongoing_time", "ammo_count", "research_idx", "value_type", "value_reference", "type_ability", "node_prefab", "type_ability_target", "dot_count", "dot_interval", "is_stack", "area_size", "passive_condition", "passive_condition_value", "passive_rate", "cooltime") VALUES (22, 'skill_name_22', 'skill_desc_22', 'icon_skill_22', 50, 3000, 5, 1, 0, 'attack_raiden', 'special', 'node_skill_22', 1, 3, 500, 0, 0, 0, 0, 0, 5000);

CREATE TABLE "minigame1_info" (
  "max_time" INTEGER,
  "reward_count" INTEGER
);
INSERT INTO "minigame1_info" ("max_time", "reward_count") VALUES (10, 300);
INSERT INTO "minigame1_info" ("max_time", "reward_count") VALUES (20, 200);
INSERT INTO "minigame1_info" ("max_time", "reward_count") VALUES (30, 100);

CREATE TABLE "minigame1card_info" (
  "card_image_idx" INTEGER,
  "background_image_idx" TEXT
);
INSERT INTO "minigame1card_info" ("card_image_idx", "background_image_idx") VALUES (1, '255.0.0');
INSERT INTO "minigame1card_info" ("card_image_idx", "background_image_idx") VALUES (2, '0.255.0');
INSERT INTO "minigame1card_info" ("card_image_idx", "background_image_idx") VALUES (3, '0.0.255');
INSERT INTO "minigame1card_info" ("card_image_idx", "background_image_idx") VALUES (4, '255.255.0');
INSERT INTO "minigame1card_info" ("card_image_idx", "background_image_idx") VALUES (5, '255.0.255');
INSERT INTO "minigame1card_info" ("card_image_idx", "background_image_idx") VALUES (6, '0.255.255');
INSERT INTO "minigame1card_info" ("card_image_idx", "background_image_idx") VALUES (7, '255.128.0');
INSERT INTO "minigame1card_info" ("card_image_idx", "background_image_idx") VALUES (8, '128.0.255');
INSERT INTO "minigame1card_info" ("card_image_idx", "background_image_idx") VALUES (9, '255.255.255');

CREATE TABLE "minigame2time_info" (
  "idx" INTEGER,
  "time" INTEGER,
  "missile_duration" INTEGER,
  "missile_count" INTEGER,
  "missile_damage" INTEGER
);
INSERT INTO "minigame2time_info" ("idx", "time", "missile_duration", "missile_count", "missile_damage") VALUES (1, 20, 4, 1, 1);
INSERT INTO "minigame2time_info" ("idx", "time", "missile_duration", "missile_count", "missile_damage") VALUES (2, 40, 3, 2, 1);
INSERT INTO "minigame2time_info" ("idx", "time", "missile_duration", "missile_count", "missile_damage") VALUES (3, 60, 2, 3, 1);

CREATE TABLE "minigame2_info" (
  "score" INTEGER,
  "reward_count" INTEGER
);
INSERT INTO "minigame2_info" ("score", "reward_count") VALUES (0, 100);
INSERT INTO "minigame2_info" ("score", "reward_count") VALUES (10, 200);
INSERT INTO "minigame2_info" ("score", "reward_count") VALUES (20, 300);

CREATE TABLE "mission_contents" (
  "title" TEXT,
  "idx" INTEGER
);
INSERT INTO "mission_contents" ("idx", "title") VALUES (1, 'mission_contents_1');
INSERT INTO "mission_contents" ("idx", "title") VALUES (2, 'mission_contents_2');

CREATE TABLE "mission_info" (
  "type" TEXT,
  "last_achievement" INTEGER,
  "mission_image" TEXT,
  "idx" INTEGER,
  "name" TEXT,
  "mission_goal" TEXT,
  "reward1_type" INTEGER,
  "reward1_idx" INTEGER,
  "reward1_count" INTEGER,
  "reward2_type" INTEGER,
  "reward2_idx" INTEGER,
  "reward2_count" INTEGER,
  "reward3_type" INTEGER,
  "reward3_idx" INTEGER,
  "reward3_count" INTEGER,
  "goto" TEXT,
  "count" INTEGER,
  "mission_contents" TEXT
);
INSERT INTO "mission_info" ("idx", "type", "mission_image", "name", "mission_goal", "reward1_type", "reward1_idx", "reward1_count", "reward2_type", "reward2_idx", "reward2_count", "reward3_type", "reward3_idx", "reward3_count", "goto", "count", "mission_contents", "last_achievement") VALUES (1, 'main', 'mission_img_1', 'mission_name_1', 'mission_goal_1', 1, 101, 100, 0, 0, 0, 0, 0, 0, 'mission', 1, '1', 0);
INSERT INTO "mission_info" ("idx", "type", "mission_image", "name", "mission_goal", "reward1_type", "reward1_idx", "reward1_count", "reward2_type", "reward2_idx", "reward2_count", "reward3_type", "reward3_idx", "reward3_count", "goto", "count", "mission_contents", "last_achievement") VALUES (2, 'daily', 'mission_img_2', 'mission_name_2', 'mission_goal_2', 1, 101, 100, 0, 0, 0, 0, 0, 0, 'mission', 1, '2', 0);
INSERT INTO "mission_info" ("idx", "type", "mission_image", "name", "mission_goal", "reward1_type", "reward1_idx", "reward1_count", "reward2_type", "reward2_idx", "reward2_count", "reward3_type", "reward3_idx", "reward3_count", "goto", "count", "mission_contents", "last_achievement") VALUES (3, 'sub', 'mission_img_3', 'mission_name_3', 'mission_goal_3', 1, 100, 10, 0, 0, 0, 0, 0, 0, 'mission', 1, '1', 0);
INSERT INTO "mission_info" ("idx", "type", "mission_image", "name", "mission_goal", "reward1_type", "reward1_idx", "reward1_count", "reward2_type", "reward2_idx", "reward2_count", "reward3_type", "reward3_idx", "reward3_count", "goto", "count", "mission_contents", "last_achievement") VALUES (4, 'dailyprogress', 'mission_img_4', 'mission_name_4', 'mission_goal_4', 1, 101, 50, 0, 0, 0, 0, 0, 0, 'mission', 1, '2', 0);

CREATE TABLE "mission_text" (
  "code" TEXT,
  "ko_kr" TEXT,
  "ja_jp" TEXT,
  "en_us" TEXT,
  "ch_zn" TEXT
);
INSERT INTO "mission_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('mission_name_1', 'Mission 1', 'Mission 1', 'Mission 1', 'Mission 1');
INSERT INTO "mission_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('mission_goal_1', 'Clear stage 1', 'Clear stage 1', 'Clear stage 1', 'Clear stage 1');
INSERT INTO "mission_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('event_mission_1', 'Event mission 1', 'Event mission 1', 'Event mission 1', 'Event mission 1');
INSERT INTO "mission_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('event_goal_1', 'Event goal 1', 'Event goal 1', 'Event goal 1', 'Event goal 1');
INSERT INTO "mission_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('mission_contents_1', 'Contents 1', 'Contents 1', 'Contents 1', 'Contents 1');
INSERT INTO "mission_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('mission_name_2', 'Mission 2', 'Mission 2', 'Mission 2', 'Mission 2');
INSERT INTO "mission_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('mission_goal_2', 'Clear stage 2', 'Clear stage 2', 'Clear stage 2', 'Clear stage 2');
INSERT INTO "mission_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('event_mission_2', 'Event mission 2', 'Event mission 2', 'Event mission 2', 'Event mission 2');
INSERT INTO "mission_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('event_goal_2', 'Event goal 2', 'Event goal 2', 'Event goal 2', 'Event goal 2');
INSERT INTO "mission_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('event_final_reward', 'Event final reward', 'Event final reward', 'Event final reward', 'Event final reward');
INSERT INTO "mission_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('mission_contents_2', 'Contents 2', 'Contents 2', 'Contents 2', 'Contents 2');
INSERT INTO "mission_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('mission_name_3', 'Mission 3', 'Mission 3', 'Mission 3', 'Mission 3');
INSERT INTO "mission_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('mission_name_4', 'Mission 4', 'Mission 4', 'Mission 4', 'Mission 4');

CREATE TABLE "MM_text" (
  "code" TEXT,
  "ko_kr" TEXT,
  "ja_jp" TEXT,
  "en_us" TEXT,
  "ch_zn" TEXT,
  "mentalmodel_name" TEXT
);
INSERT INTO "MM_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('mm_1001', 'Mental model 1001', 'Mental model 1001', 'Mental model 1001', 'Mental model 1001');
INSERT INTO "MM_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('mm_content_1001', 'Profile 1001', 'Profile 1001', 'Profile 1001', 'Profile 1001');
INSERT INTO "MM_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('mm_1002', 'Mental model 1002', 'Mental model 1002', 'Mental model 1002', 'Mental model 1002');
INSERT INTO "MM_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('mm_content_1002', 'Profile 1002', 'Profile 1002', 'Profile 1002', 'Profile 1002');
INSERT INTO "MM_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('mm_1003', 'Mental model 1003', 'Mental model 1003', 'Mental model 1003', 'Mental model 1003');
INSERT INTO "MM_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('mm_content_1003', 'Profile 1003', 'Profile 1003', 'Profile 1003', 'Profile 1003');
INSERT INTO "MM_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('mm_1901', 'Mental model 1901', 'Mental model 1901', 'Mental model 1901', 'Mental model 1901');
INSERT INTO "MM_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('mm_content_1901', 'Profile 1901', 'Profile 1901', 'Profile 1901', 'Profile 1901');
INSERT INTO "MM_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('mm_1004', 'Mental model 1004', 'Mental model 1004', 'Mental model 1004', 'Mental model 1004');
INSERT INTO "MM_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('mm_content_1004', 'Profile 1004', 'Profile 1004', 'Profile 1004', 'Profile 1004');
INSERT INTO "MM_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('mm_1005', 'Mental model 1005', 'Mental model 1005', 'Mental model 1005', 'Mental model 1005');
INSERT INTO "MM_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('mm_content_1005', 'Profile 1005', 'Profile 1005', 'Profile 1005', 'Profile 1005');
INSERT INTO "MM_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('mm_1006', 'Mental model 1006', 'Mental model 1006', 'Mental model 1006', 'Mental model 1006');
INSERT INTO "MM_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('mm_content_1006', 'Profile 1006', 'Profile 1006', 'Profile 1006', 'Profile 1006');
INSERT INTO "MM_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('mm_1007', 'Mental model 1007', 'Mental model 1007', 'Mental model 1007', 'Mental model 1007');
INSERT INTO "MM_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('mm_content_1007', 'Profile 1007', 'Profile 1007', 'Profile 1007', 'Profile 1007');

CREATE TABLE "nanomaterial_info" (
  "class" TEXT,
  "grade" TEXT,
  "idx" INTEGER,
  "grade_consume" INTEGER,
  "nanomaterial_level1" INTEGER,
  "nanomaterial_level2" INTEGER,
  "nanomaterial_level3" INTEGER,
  "nanomaterial_level4" INTEGER,
  "nanomaterial_level5" INTEGER,
  "breakthrough_consume0" INTEGER,
  "breakthrough_consume1" INTEGER,
  "breakthrough_consume2" INTEGER,
  "breakthrough_consume3" INTEGER,
  "breakthrough_consume4" INTEGER,
  "breakthrough_consume5" INTEGER
);
INSERT INTO "nanomaterial_info" ("idx", "class", "grade", "grade_consume", "nanomaterial_level1", "nanomaterial_level2", "nanomaterial_level3", "nanomaterial_level4", "nanomaterial_level5", "breakthrough_consume0", "breakthrough_consume1", "breakthrough_consume2", "breakthrough_consume3", "breakthrough_consume4", "breakthrough_consume5") VALUES (1, 'CA', 'R', 10, 5, 10, 15, 20, 25, 0, 10, 20, 30, 40, 50);
INSERT INTO "nanomaterial_info" ("idx", "class", "grade", "grade_consume", "nanomaterial_level1", "nanomaterial_level2", "nanomaterial_level3", "nanomaterial_level4", "nanomaterial_level5", "breakthrough_consume0", "breakthrough_consume1", "breakthrough_consume2", "breakthrough_consume3", "breakthrough_consume4", "breakthrough_consume5") VALUES (2, 'CA', 'SR', 10, 5, 10, 15, 20, 25, 0, 10, 20, 30, 40, 50);
INSERT INTO "nanomaterial_info" ("idx", "class", "grade", "grade_consume", "nanomaterial_level1", "nanomaterial_level2", "nanomaterial_level3", "nanomaterial_level4", "nanomaterial_level5", "breakthrough_consume0", "breakthrough_consume1", "breakthrough_consume2", "breakthrough_consume3", "breakthrough_consume4", "breakthrough_consume5") VALUES (3, 'CA', 'SSR', 10, 5, 10, 15, 20, 25, 0, 10, 20, 30, 40, 50);
INSERT INTO "nanomaterial_info" ("idx", "class", "grade", "grade_consume", "nanomaterial_level1", "nanomaterial_level2", "nanomaterial_level3", "nanomaterial_level4", "nanomaterial_level5", "breakthrough_consume0", "breakthrough_consume1", "breakthrough_consume2", "breakthrough_consume3", "breakthrough_consume4", "breakthrough_consume5") VALUES (4, 'BC', 'R', 10, 5, 10, 15, 20, 25, 0, 10, 20, 30, 40, 50);
INSERT INTO "nanomaterial_info" ("idx", "class", "grade", "grade_consume", "nanomaterial_level1", "nanomaterial_level2", "nanomaterial_level3", "nanomaterial_level4", "nanomaterial_level5", "breakthrough_consume0", "breakthrough_consume1", "breakthrough_consume2", "breakthrough_consume3", "breakthrough_consume4", "breakthrough_consume5") VALUES (5, 'BC', 'SR', 10, 5, 10, 15, 20, 25, 0, 10, 20, 30, 40, 50);
INSERT INTO "nanomaterial_info" ("idx", "class", "grade", "grade_consume", "nanomaterial_level1", "nanomaterial_level2", "nanomaterial_level3", "nanomaterial_level4", "nanomaterial_level5", "breakthrough_consume0", "breakthrough_consume1", "breakthrough_consume2", "breakthrough_consume3", "breakthrough_consume4", "breakthrough_consume5") VALUES (6, 'BC', 'SSR', 10, 5, 10, 15, 20, 25, 0, 10, 20, 30, 40, 50);
INSERT INTO "nanomaterial_info" ("idx", "class", "grade", "grade_consume", "nanomaterial_level1", "nanomaterial_level2", "nanomaterial_level3", "nanomaterial_level4", "nanomaterial_level5", "breakthrough_consume0", "breakthrough_consume1", "breakthrough_consume2", "breakthrough_consume3", "breakthrough_consume4", "breakthrough_consume5") VALUES (7, 'SS', 'R', 10, 5, 10, 15, 20, 25, 0, 10, 20, 30, 40, 50);
INSERT INTO "nanomaterial_info" ("idx", "class", "grade", "grade_consume", "nanomaterial_level1", "nanomaterial_level2", "nanomaterial_level3", "nanomaterial_level4", "nanomaterial_level5", "breakthrough_consume0", "breakthrough_consume1", "breakthrough_consume2", "breakthrough_consume3", "breakthrough_consume4", "breakthrough_consume5") VALUES (8, 'SS', 'SR', 10, 5, 10, 15, 20, 25, 0, 10, 20, 30, 40, 50);
INSERT INTO "nanomaterial_info" ("idx", "class", "grade", "grade_consume", "nanomaterial_level1", "nanomaterial_level2", "nanomaterial_level3", "nanomaterial_level4", "nanomaterial_level5", "breakthrough_consume0", "breakthrough_consume1", "breakthrough_consume2", "breakthrough_consume3", "breakthrough_consume4", "breakthrough_consume5") VALUES (9, 'SS', 'SSR', 10, 5, 10, 15, 20, 25, 0, 10, 20, 30, 40, 50);

CREATE TABLE "order_event_page" (
  "open_order" INTEGER,
  "event_table_name" TEXT
);
INSERT INTO "order_event_page" ("open_order", "event_table_name") VALUES (1, 'attendance_reward_info');

CREATE TABLE "package_info" (
  "img" TEXT,
  "product_1_value" INTEGER,
  "product_1_type" INTEGER,
  "name" TEXT,
  "content" TEXT,
  "idx" INTEGER,
  "product_1_idx" INTEGER,
  "product_2_type" INTEGER,
  "product_2_idx" INTEGER,
  "product_2_value" INTEGER,
  "product_3_type" INTEGER,
  "product_3_idx" INTEGER,
  "product_3_value" INTEGER,
  "product_4_type" INTEGER,
  "product_4_idx" INTEGER,
  "product_4_value" INTEGER,
  "product_5_type" INTEGER,
  "product_5_idx" INTEGER,
  "product_5_value" INTEGER,
  "product_6_type" INTEGER,
  "product_6_idx" INTEGER,
  "product_6_value" INTEGER,
  "product_7_type" INTEGER,
  "product_7_idx" INTEGER,
  "product_7_value" INTEGER,
  "product_8_type" INTEGER,
  "product_8_idx" INTEGER,
  "product_8_value" INTEGER,
  "product_9_type" INTEGER,
  "product_9_idx" INTEGER,
  "product_9_value" INTEGER,
  "product_10_type" INTEGER,
  "product_10_idx" INTEGER,
  "product_10_value" INTEGER,
  "grade" INTEGER
);
INSERT INTO "package_info" ("idx", "name", "content", "img", "grade", "product_1_type", "product_1_idx", "product_1_value", "product_2_type", "product_2_idx", "product_2_value", "product_3_type", "product_3_idx", "product_3_value", "product_4_type", "product_4_idx", "product_4_value", "product_5_type", "product_5_idx", "product_5_value", "product_6_type", "product_6_idx", "product_6_value", "product_7_type", "product_7_idx", "product_7_value", "product_8_type", "product_8_idx", "product_8_value", "product_9_type", "product_9_idx", "product_9_value", "product_10_type", "product_10_idx", "product_10_value") VALUES (4001, 'package_4001', 'package_desc_4001', 'icon_package_4001', 3, 1, 101, 100, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0);
INSERT INTO "package_info" ("idx", "name", "content", "img", "grade", "product_1_type", "product_1_idx", "product_1_value", "product_2_type", "product_2_idx", "product_2_value", "product_3_type", "product_3_idx", "product_3_value", "product_4_type", "product_4_idx", "product_4_value", "product_5_type", "product_5_idx", "product_5_value", "product_6_type", "product_6_idx", "product_6_value", "product_7_type", "product_7_idx", "product_7_value", "product_8_type", "product_8_idx", "product_8_value", "product_9_type", "product_9_idx", "product_9_value", "product_10_type", "product_10_idx", "product_10_value") VALUES (4002, 'package_4002', 'package_desc_4002', 'icon_package_4002', 3, 1, 101, 500, 2, 3001, 2, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0);
INSERT INTO "package_info" ("idx", "name", "content", "img", "grade", "product_1_type", "product_1_idx", "product_1_value", "product_2_type", "product_2_idx", "product_2_value", "product_3_type", "product_3_idx", "product_3_value", "product_4_type", "product_4_idx", "product_4_value", "product_5_type", "product_5_idx", "product_5_value", "product_6_type", "product_6_idx", "product_6_value", "product_7_type", "product_7_idx", "product_7_value", "product_8_type", "product_8_idx", "product_8_value", "product_9_type", "product_9_idx", "product_9_value", "product_10_type", "product_10_idx", "product_10_value") VALUES (4003, 'package_4003', 'package_desc_4003', 'icon_package_4003', 3, 5, 5001, 1, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0);
INSERT INTO "package_info" ("idx", "name", "content", "img", "grade", "product_1_type", "product_1_idx", "product_1_value", "product_2_type", "product_2_idx", "product_2_value", "product_3_type", "product_3_idx", "product_3_value", "product_4_type", "product_4_idx", "product_4_value", "product_5_type", "product_5_idx", "product_5_value", "product_6_type", "product_6_idx", "product_6_value", "product_7_type", "product_7_idx", "product_7_value", "product_8_type", "product_8_idx", "product_8_value", "product_9_type", "product_9_idx", "product_9_value", "product_10_type", "product_10_idx", "product_10_value") VALUES (4004, 'package_4004', 'package_desc_4004', 'icon_package_4004', 5, 1, 100, 10, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0);
INSERT INTO "package_info" ("idx", "name", "content", "img", "grade", "product_1_type", "product_1_idx", "product_1_value", "product_2_type", "product_2_idx", "product_2_value", "product_3_type", "product_3_idx", "product_3_value", "product_4_type", "product_4_idx", "product_4_value", "product_5_type", "product_5_idx", "product_5_value", "product_6_type", "product_6_idx", "product_6_value", "product_7_type", "product_7_idx", "product_7_value", "product_8_type", "product_8_idx", "product_8_value", "product_9_type", "product_9_idx", "product_9_value", "product_10_type", "product_10_idx", "product_10_value") VALUES (4005, 'package_4005', 'package_desc_4005', 'icon_package_4005', 4, 3, 2002, 1, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0);
INSERT INTO "package_info" ("idx", "name", "content", "img", "grade", "product_1_type", "product_1_idx", "product_1_value", "product_2_type", "product_2_idx", "product_2_value", "product_3_type", "product_3_idx", "product_3_value", "product_4_type", "product_4_idx", "product_4_value", "product_5_type", "product_5_idx", "product_5_value", "product_6_type", "product_6_idx", "product_6_value", "product_7_type", "product_7_idx", "product_7_value", "product_8_type", "product_8_idx", "product_8_value", "product_9_type", "product_9_idx", "product_9_value", "product_10_type", "product_10_idx", "product_10_value") VALUES (4101, 'package_4101', 'package_desc_4101', 'icon_package_4101', 3, 1, 101, 1000, 2, 3001, 1, 1, 100, 10, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0);
INSERT INTO "package_info" ("idx", "name", "content", "img", "grade", "product_1_type", "product_1_idx", "product_1_value", "product_2_type", "product_2_idx", "product_2_value", "product_3_type", "product_3_idx", "product_3_value", "product_4_type", "product_4_idx", "product_4_value", "product_5_type", "product_5_idx", "product_5_value", "product_6_type", "product_6_idx", "product_6_value", "product_7_type", "product_7_idx", "product_7_value", "product_8_type", "product_8_idx", "product_8_value", "product_9_type", "product_9_idx", "product_9_value", "product_10_type", "product_10_idx", "product_10_value") VALUES (4102, 'package_4102', 'package_desc_4102', 'icon_package_4102', 3, 1, 101, 2000, 2, 3001, 2, 1, 100, 20, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0);
INSERT INTO "package_info" ("idx", "name", "content", "img", "grade", "product_1_type", "product_1_idx", "product_1_value", "product_2_type", "product_2_idx", "product_2_value", "product_3_type", "product_3_idx", "product_3_value", "product_4_type", "product_4_idx", "product_4_value", "product_5_type", "product_5_idx", "product_5_value", "product_6_type", "product_6_idx", "product_6_value", "product_7_type", "product_7_idx", "product_7_value", "product_8_type", "product_8_idx", "product_8_value", "product_9_type", "product_9_idx", "product_9_value", "product_10_type", "product_10_idx", "product_10_value") VALUES (4103, 'package_4103', 'package_desc_4103', 'icon_package_4103', 3, 1, 101, 3000, 2, 3001, 3, 1, 100, 30, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0);

CREATE TABLE "package_text" (
  "code" TEXT,
  "ko_kr" TEXT,
  "ja_jp" TEXT,
  "en_us" TEXT,
  "ch_zn" TEXT
);
INSERT INTO "package_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('package_4001', 'Starter package', 'Starter package', 'Starter package', 'Starter package');
INSERT INTO "package_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('package_desc_4001', 'A small package', 'A small package', 'A small package', 'A small package');
INSERT INTO "package_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('package_4005', 'Crew contract', 'Crew contract', 'Crew contract', 'Crew contract');
INSERT INTO "package_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('package_desc_4005', 'One crew member', 'One crew member', 'One crew member', 'One crew member');

CREATE TABLE "position_buff_info" (
  "icon" TEXT,
  "buff_type" INTEGER,
  "buff_value" INTEGER,
  "buff_value_type" INTEGER,
  "idx" INTEGER,
  "name" TEXT,
  "content" TEXT,
  "flavor_text" TEXT,
  "unlock_condition" TEXT,
  "unlock_condition_value" INTEGER,
  "unlock_condition_text" TEXT,
  "position_type" TEXT,
  "match1_type" TEXT,
  "match1_value" INTEGER,
  "match1_icon" TEXT,
  "match2_type" TEXT,
  "match2_value" INTEGER,
  "match2_icon" TEXT,
  "match3_type" TEXT,
  "match3_value" INTEGER,
  "match3_icon" TEXT
);
INSERT INTO "position_buff_info" ("idx", "name", "icon", "buff_type", "buff_value", "buff_value_type", "content", "flavor_text", "unlock_condition", "unlock_condition_value", "unlock_condition_text", "position_type", "match1_type", "match1_value", "match1_icon", "match2_type", "match2_value", "match2_icon", "match3_type", "match3_value", "match3_icon") VALUES (1, 'position_buff_1', 'icon_buff_1', 1, 10, 0, 'position_buff_content_1', 'position_buff_flavor_1', 'user_level', 1, 'position_buff_lock_level', 'fixed', 'character', 1003, 'match_icon_1003', 'none', 0, 'match_icon_none', 'none', 0, 'match_icon_none');
INSERT INTO "position_buff_info" ("idx", "name", "icon", "buff_type", "buff_value", "buff_value_type", "content", "flavor_text", "unlock_condition", "unlock_condition_value", "unlock_condition_text", "position_type", "match1_type", "match1_value", "match1_icon", "match2_type", "match2_value", "match2_icon", "match3_type", "match3_value", "match3_icon") VALUES (2, 'position_buff_2', 'icon_buff_2', 2, 10, 0, 'position_buff_content_2', 'position_buff_flavor_2', 'user_level', 10, 'position_buff_lock_level', 'flexible', 'none', 0, 'match_icon_none', 'none', 0, 'match_icon_none', 'none', 0, 'match_icon_none');

CREATE TABLE "position_buff_text" (
  "code" TEXT,
  "ko_kr" TEXT,
  "ja_jp" TEXT,
  "en_us" TEXT,
  "ch_zn" TEXT
);
INSERT INTO "position_buff_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('position_buff_1', 'Formation buff 1', 'Formation buff 1', 'Formation buff 1', 'Formation buff 1');
INSERT INTO "position_buff_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('position_buff_2', 'Formation buff 2', 'Formation buff 2', 'Formation buff 2', 'Formation buff 2');
INSERT INTO "position_buff_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('position_buff_content_1', 'Attack +%v0%%', 'Attack +%v0%%', 'Attack +%v0%%', 'Attack +%v0%%');
INSERT INTO "position_buff_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('position_buff_content_2', 'Defense +%v0%%', 'Defense +%v0%%', 'Defense +%v0%%', 'Defense +%v0%%');
INSERT INTO "position_buff_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('position_buff_flavor_1', 'Led by ship 1003', 'Led by ship 1003', 'Led by ship 1003', 'Led by ship 1003');
INSERT INTO "position_buff_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('position_buff_flavor_2', 'Any three ships', 'Any three ships', 'Any three ships', 'Any three ships');
INSERT INTO "position_buff_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('position_buff_lock_level', 'Opens at player level %v0%', 'Opens at player level %v0%', 'Opens at player level %v0%', 'Opens at player level %v0%');

CREATE TABLE "pvpleague_info" (
  "icon" TEXT,
  "name" TEXT,
  "pvp_group" TEXT,
  "target_rank" TEXT,
  "league_reward_idx" INTEGER,
  "target_rate" INTEGER
);
INSERT INTO "pvpleague_info" ("pvp_group", "name", "icon", "target_rank", "target_rate", "league_reward_idx") VALUES ('bronze', 'pvp_league_bronze', 'icon_league_bronze', '100', 10, 3101);
INSERT INTO "pvpleague_info" ("pvp_group", "name", "icon", "target_rank", "target_rate", "league_reward_idx") VALUES ('silver', 'pvp_league_silver', 'icon_league_silver', '200', 20, 3102);
INSERT INTO "pvpleague_info" ("pvp_group", "name", "icon", "target_rank", "target_rate", "league_reward_idx") VALUES ('gold', 'pvp_league_gold', 'icon_league_gold', '300', 30, 3103);

CREATE TABLE "pvptime_info" (
  "time" INTEGER,
  "multiple_power" REAL
);
INSERT INTO "pvptime_info" ("time", "multiple_power") VALUES (1, 1.0);
INSERT INTO "pvptime_info" ("time", "multiple_power") VALUES (5, 2.0);

CREATE TABLE "raid_boss_info" (
  "torpedo_playtime" INTEGER,
  "cannon_playtime" INTEGER,
  "durability" INTEGER,
  "name" TEXT,
  "idx" INTEGER,
  "defense_autocannon" INTEGER,
  "defense_cannon" INTEGER,
  "defense_laser" INTEGER,
  "defense_missile" INTEGER,
  "defense_torpedo" INTEGER,
  "cannon_speed" INTEGER,
  "luck" INTEGER,
  "accuracy" INTEGER,
  "avoid" INTEGER,
  "tacticsmap_idx" INTEGER,
  "raid_phase" INTEGER,
  "time_limit" INTEGER,
  "boss_model" TEXT,
  "boss_start" TEXT,
  "boss_sugra" TEXT,
  "weak_point_text" TEXT
);
INSERT INTO "raid_boss_info" ("idx", "name", "durability", "torpedo_playtime", "cannon_speed", "luck", "accuracy", "avoid", "tacticsmap_idx", "raid_phase", "time_limit", "boss_model", "boss_start", "boss_sugra", "weak_point_text", "defense_autocannon", "defense_cannon", "defense_laser", "defense_missile", "defense_torpedo") VALUES (138001, 'raid_boss_1901', 100000, 1000, 1000, 10, 100, 10, 1, 1, 300, 'raid_boss_model_1', 'raid_boss_start_1', 'raid_boss_sugra_1', 'raid_weak_1901', 50, 50, 50, 50, 50);
INSERT INTO "raid_boss_info" ("idx", "name", "durability", "torpedo_playtime", "cannon_speed", "luck", "accuracy", "avoid", "tacticsmap_idx", "raid_phase", "time_limit", "boss_model", "boss_start", "boss_sugra", "weak_point_text", "defense_autocannon", "defense_cannon", "defense_laser", "defense_missile", "defense_torpedo") VALUES (138002, 'raid_boss_1901', 100000, 1000, 1000, 10, 100, 10, 1, 1, 300, 'raid_boss_model_1', 'raid_boss_start_1', 'raid_boss_sugra_1', 'raid_weak_1901', 50, 50, 50, 50, 50);
INSERT INTO "raid_boss_info" ("idx", "name", "durability", "torpedo_playtime", "cannon_speed", "luck", "accuracy", "avoid", "tacticsmap_idx", "raid_phase", "time_limit", "boss_model", "boss_start", "boss_sugra", "weak_point_text", "defense_autocannon", "defense_cannon", "defense_laser", "defense_missile", "defense_torpedo") VALUES (138003, 'raid_boss_1901', 100000, 1000, 1000, 10, 100, 10, 1, 1, 300, 'raid_boss_model_1', 'raid_boss_start_1', 'raid_boss_sugra_1', 'raid_weak_1901', 50, 50, 50, 50, 50);
INSERT INTO "raid_boss_info" ("idx", "name", "durability", "torpedo_playtime", "cannon_speed", "luck", "accuracy", "avoid", "tacticsmap_idx", "raid_phase", "time_limit", "boss_model", "boss_start", "boss_sugra", "weak_point_text", "defense_autocannon", "defense_cannon", "defense_laser", "defense_missile", "defense_torpedo") VALUES (138004, 'raid_boss_1901', 100000, 1000, 1000, 10, 100, 10, 1, 1, 300, 'raid_boss_model_1', 'raid_boss_start_1', 'raid_boss_sugra_1', 'raid_weak_1901', 50, 50, 50, 50, 50);
INSERT INTO "raid_boss_info" ("idx", "name", "durability", "torpedo_playtime", "cannon_speed", "luck", "accuracy", "avoid", "tacticsmap_idx", "raid_phase", "time_limit", "boss_model", "boss_start", "boss_sugra", "weak_point_text", "defense_autocannon", "defense_cannon", "defense_laser", "defense_missile", "defense_torpedo") VALUES (1902, 'raid_boss_1902', 200000, 1000, 1000, 10, 100, 10, 1, 2, 300, 'raid_boss_model_1', 'raid_boss_start_1', 'raid_boss_sugra_1', 'raid_weak_1902', 50, 50, 50, 50, 50);
INSERT INTO "raid_boss_info" ("idx", "name", "durability", "torpedo_playtime", "cannon_speed", "luck", "accuracy", "avoid", "tacticsmap_idx", "raid_phase", "time_limit", "boss_model", "boss_start", "boss_sugra", "weak_point_text", "defense_autocannon", "defense_cannon", "defense_laser", "defense_missile", "defense_torpedo") VALUES (1903, 'raid_boss_1903', 300000, 1000, 1000, 10, 100, 10, 1, 3, 300, 'raid_boss_model_1', 'raid_boss_start_1', 'raid_boss_sugra_1', 'raid_weak_1903', 50, 50, 50, 50, 50);
UPDATE "raid_boss_info" SET "cannon_playtime" = 1000;

CREATE TABLE "raid_boss_pattern" (
  "idx" INTEGER,
  "priority" INTEGER,
  "phase" INTEGER,
  "run_condition" INTEGER,
  "run_condition_value" INTEGER,
  "run_interval" INTEGER,
  "target" INTEGER,
  "attack_type" TEXT,
  "attack_count" INTEGER,
  "attack_interval" INTEGER,
  "attack_damage" INTEGER
);
INSERT INTO "raid_boss_pattern" ("idx", "priority", "phase", "run_condition", "run_condition_value", "run_interval", "target", "attack_type", "attack_count", "attack_interval", "attack_damage") VALUES (1, 1, 1, 2, 0, 1000, 0, 'attack_cannon', 1, 1000, 500);

CREATE TABLE "raid_boss_text" (
  "code" TEXT,
  "ko_kr" TEXT,
  "ja_jp" TEXT,
  "en_us" TEXT,
  "ch_zn" TEXT
);
INSERT INTO "raid_boss_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('raid_boss_1901', 'Raid boss', 'Raid boss', 'Raid boss', 'Raid boss');
INSERT INTO "raid_boss_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('raid_weak_1901', 'Weak point: stern', 'Weak point: stern', 'Weak point: stern', 'Weak point: stern');
INSERT INTO "raid_boss_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('raid_boss_1902', 'Raid boss phase 2', 'Raid boss phase 2', 'Raid boss phase 2', 'Raid boss phase 2');
INSERT INTO "raid_boss_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('raid_weak_1902', 'Weak point: core', 'Weak point: core', 'Weak point: core', 'Weak point: core');
INSERT INTO "raid_boss_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('raid_boss_1903', 'Raid boss phase 3', 'Raid boss phase 3', 'Raid boss phase 3', 'Raid boss phase 3');
INSERT INTO "raid_boss_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('raid_weak_1903', 'Weak point: core', 'Weak point: core', 'Weak point: core', 'Weak point: core');
INSERT INTO "raid_boss_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('raid_league_1', 'Rank 1-10', 'Rank 1-10', 'Rank 1-10', 'Rank 1-10');
INSERT INTO "raid_boss_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('raid_league_2', 'Rank 11-100', 'Rank 11-100', 'Rank 11-100', 'Rank 11-100');
INSERT INTO "raid_boss_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('raid_league_3', 'Rank 101+', 'Rank 101+', 'Rank 101+', 'Rank 101+');

CREATE TABLE "raid_event_scene_info" (
  "prefab_name" TEXT,
  "play_phase" INTEGER
);
INSERT INTO "raid_event_scene_info" ("prefab_name", "play_phase") VALUES ('raid_scene_1', 1);

CREATE TABLE "raid_league_info" (
  "icon" TEXT,
  "name" TEXT,
  "league_reward_idx" INTEGER
);
INSERT INTO "raid_league_info" ("name", "icon", "league_reward_idx") VALUES ('raid_league_1', 'icon_raid_league_1', 3101);
INSERT INTO "raid_league_info" ("name", "icon", "league_reward_idx") VALUES ('raid_league_2', 'icon_raid_league_2', 3102);
INSERT INTO "raid_league_info" ("name", "icon", "league_reward_idx") VALUES ('raid_league_3', 'icon_raid_league_3', 3103);

CREATE TABLE "randombox_group_info" (
  "reward_type_idx" INTEGER,
  "reward_idx" INTEGER,
  "crew_grade" TEXT,
  "item_grade" INTEGER,
  "reward_rate" INTEGER,
  "randombox_group_idx" INTEGER
);
INSERT INTO "randombox_group_info" ("randombox_group_idx", "reward_type_idx", "reward_idx", "crew_grade", "item_grade", "reward_rate") VALUES (5001, 3, 2001, 'R', 0, 5000);
INSERT INTO "randombox_group_info" ("randombox_group_idx", "reward_type_idx", "reward_idx", "crew_grade", "item_grade", "reward_rate") VALUES (5001, 2, 3002, '', 2, 5000);

CREATE TABLE "randombox_info" (
  "name" TEXT,
  "content" TEXT,
  "idx" INTEGER,
  "img" TEXT
);
INSERT INTO "randombox_info" ("idx", "name", "content", "img") VALUES (5001, 'randombox_5001', 'randombox_desc_5001', 'icon_randombox_5001');

CREATE TABLE "randombox_text" (
  "code" TEXT,
  "ko_kr" TEXT,
  "ja_jp" TEXT,
  "en_us" TEXT,
  "ch_zn" TEXT
);
INSERT INTO "randombox_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('randombox_5001', 'Random box', 'Random box', 'Random box', 'Random box');
INSERT INTO "randombox_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('randombox_desc_5001', 'A random box', 'A random box', 'A random box', 'A random box');

CREATE TABLE "recommend_reward_info" (
  "recommend_popup_text" TEXT,
  "event_start" TEXT,
  "recommend_reward_type" INTEGER,
  "recommend_reward_idx" INTEGER,
  "recommend_reward_count" INTEGER,
  "recommend_text" TEXT,
  "idx" INTEGER,
  "event_end" TEXT,
  "recommend_mail_title" INTEGER,
  "recommend_mail_text" TEXT
);
INSERT INTO "recommend_reward_info" ("idx", "event_start", "event_end", "recommend_reward_type", "recommend_reward_idx", "recommend_reward_count", "recommend_text", "recommend_popup_text", "recommend_mail_title", "recommend_mail_text") VALUES (1, '2020-01-01 00:00:00', '2099-12-31 23:59:59', 1, 101, 100, 'recommend_text_1', 'recommend_popup_1', 'recommend_mail_title_1', 'recommend_mail_text_1');
INSERT INTO "recommend_reward_info" ("idx", "event_start", "event_end", "recommend_reward_type", "recommend_reward_idx", "recommend_reward_count", "recommend_text", "recommend_popup_text", "recommend_mail_title", "recommend_mail_text") VALUES (2, '2020-01-01 00:00:00', '2099-12-31 23:59:59', 1, 101, 200, 'recommend_text_1', 'recommend_popup_2', 'recommend_mail_title_1', 'recommend_mail_text_1');
INSERT INTO "recommend_reward_info" ("idx", "event_start", "event_end", "recommend_reward_type", "recommend_reward_idx", "recommend_reward_count", "recommend_text", "recommend_popup_text", "recommend_mail_title", "recommend_mail_text") VALUES (3, '2020-01-01 00:00:00', '2099-12-31 23:59:59', 1, 101, 300, 'recommend_text_1', 'recommend_popup_3', 'recommend_mail_title_1', 'recommend_mail_text_1');
INSERT INTO "recommend_reward_info" ("idx", "event_start", "event_end", "recommend_reward_type", "recommend_reward_idx", "recommend_reward_count", "recommend_text", "recommend_popup_text", "recommend_mail_title", "recommend_mail_text") VALUES (4, '2020-01-01 00:00:00', '2099-12-31 23:59:59', 1, 101, 400, 'recommend_text_1', 'recommend_popup_4', 'recommend_mail_title_1', 'recommend_mail_text_1');
INSERT INTO "recommend_reward_info" ("idx", "event_start", "event_end", "recommend_reward_type", "recommend_reward_idx", "recommend_reward_count", "recommend_text", "recommend_popup_text", "recommend_mail_title", "recommend_mail_text") VALUES (5, '2020-01-01 00:00:00', '2099-12-31 23:59:59', 1, 101, 500, 'recommend_text_1', 'recommend_popup_5', 'recommend_mail_title_1', 'recommend_mail_text_1');

CREATE TABLE "reward_info" (
  "table_name" TEXT,
  "title" TEXT,
  "idx" INTEGER,
  "img_type" TEXT,
  "img" TEXT
);
INSERT INTO "reward_info" ("idx", "table_name", "title", "img_type", "img") VALUES (1, 'currency_info', 'currency', 'sprite', 'img');
INSERT INTO "reward_info" ("idx", "table_name", "title", "img_type", "img") VALUES (2, 'item_info', 'item', 'sprite', 'img');
INSERT INTO "reward_info" ("idx", "table_name", "title", "img_type", "img") VALUES (3, 'crew_info', 'crew', 'sprite', 'img');
INSERT INTO "reward_info" ("idx", "table_name", "title", "img_type", "img") VALUES (4, 'package_info', 'package', 'sprite', 'img');
INSERT INTO "reward_info" ("idx", "table_name", "title", "img_type", "img") VALUES (5, 'randombox_info', 'randombox', 'sprite', 'img');

CREATE TABLE "route_info" (
  "node_X" INTEGER,
  "node_Y" INTEGER,
  "node_Z" INTEGER,
  "path_name" TEXT,
  "type" INTEGER
);
INSERT INTO "route_info" ("path_name", "type", "node_X", "node_Y", "node_Z") VALUES ('path_1', 0, 0, 0, 0);
INSERT INTO "route_info" ("path_name", "type", "node_X", "node_Y", "node_Z") VALUES ('path_1', 0, 10, 0, 5);
INSERT INTO "route_info" ("path_name", "type", "node_X", "node_Y", "node_Z") VALUES ('path_1', 0, 20, 0, 10);
INSERT INTO "route_info" ("path_name", "type", "node_X", "node_Y", "node_Z") VALUES ('path_1', 1, 0, 0, 0);
INSERT INTO "route_info" ("path_name", "type", "node_X", "node_Y", "node_Z") VALUES ('path_1', 1, 10, 0, 5);
INSERT INTO "route_info" ("path_name", "type", "node_X", "node_Y", "node_Z") VALUES ('path_1', 1, 20, 0, 10);
INSERT INTO "route_info" ("path_name", "type", "node_X", "node_Y", "node_Z") VALUES ('path_blue_0', 1, -30, 0, -50);
INSERT INTO "route_info" ("path_name", "type", "node_X", "node_Y", "node_Z") VALUES ('path_blue_0', 1, -30, 0, -40);
INSERT INTO "route_info" ("path_name", "type", "node_X", "node_Y", "node_Z") VALUES ('path_blue_0', 1, -27, 0, -33);
INSERT INTO "route_info" ("path_name", "type", "node_X", "node_Y", "node_Z") VALUES ('path_blue_0', 1, -20, 0, -30);
INSERT INTO "route_info" ("path_name", "type", "node_X", "node_Y", "node_Z") VALUES ('path_blue_0', 1, -13, 0, -33);
INSERT INTO "route_info" ("path_name", "type", "node_X", "node_Y", "node_Z") VALUES ('path_blue_0', 1, -10, 0, -40);
INSERT INTO "route_info" ("path_name", "type", "node_X", "node_Y", "node_Z") VALUES ('path_blue_0', 1, -13, 0, -47);
INSERT INTO "route_info" ("path_name", "type", "node_X", "node_Y", "node_Z") VALUES ('path_blue_0', 1, -20, 0, -50);
INSERT INTO "route_info" ("path_name", "type", "node_X", "node_Y", "node_Z") VALUES ('path_blue_0', 1, -27, 0, -47);
INSERT INTO "route_info" ("path_name", "type", "node_X", "node_Y", "node_Z") VALUES ('path_blue_0', 1, -30, 0, -40);
INSERT INTO "route_info" ("path_name", "type", "node_X", "node_Y", "node_Z") VALUES ('path_blue_1', 1, 0, 0, -50);
INSERT INTO "route_info" ("path_name", "type", "node_X", "node_Y", "node_Z") VALUES ('path_blue_1', 1, 0, 0, -40);
INSERT INTO "route_info" ("path_name", "type", "node_X", "node_Y", "node_Z") VALUES ('path_blue_1', 1, 3, 0, -33);
INSERT INTO "route_info" ("path_name", "type", "node_X", "node_Y", "node_Z") VALUES ('path_blue_1', 1, 10, 0, -30);
INSERT INTO "route_info" ("path_name", "type", "node_X", "node_Y", "node_Z") VALUES ('path_blue_1', 1, 17, 0, -33);
INSERT INTO "route_info" ("path_name", "type", "node_X", "node_Y", "node_Z") VALUES ('path_blue_1', 1, 20, 0, -40);
INSERT INTO "route_info" ("path_name", "type", "node_X", "node_Y", "node_Z") VALUES ('path_blue_1', 1, 17, 0, -47);
INSERT INTO "route_info" ("path_name", "type", "node_X", "node_Y", "node_Z") VALUES ('path_blue_1', 1, 10, 0, -50);
INSERT INTO "route_info" ("path_name", "type", "node_X", "node_Y", "node_Z") VALUES ('path_blue_1', 1, 3, 0, -47);
INSERT INTO "route_info" ("path_name", "type", "node_X", "node_Y", "node_Z") VALUES ('path_blue_1', 1, 0, 0, -40);
INSERT INTO "route_info" ("path_name", "type", "node_X", "node_Y", "node_Z") VALUES ('path_blue_2', 1, 30, 0, -50);
INSERT INTO "route_info" ("path_name", "type", "node_X", "node_Y", "node_Z") VALUES ('path_blue_2', 1, 30, 0, -40);
INSERT INTO "route_info" ("path_name", "type", "node_X", "node_Y", "node_Z") VALUES ('path_blue_2', 1, 33, 0, -33);
INSERT INTO "route_info" ("path_name", "type", "node_X", "node_Y", "node_Z") VALUES ('path_blue_2', 1, 40, 0, -30);
INSERT INTO "route_info" ("path_name", "type", "node_X", "node_Y", "node_Z") VALUES ('path_blue_2', 1, 47, 0, -33);
INSERT INTO "route_info" ("path_name", "type", "node_X", "node_Y", "node_Z") VALUES ('path_blue_2', 1, 50, 0, -40);
INSERT INTO "route_info" ("path_name", "type", "node_X", "node_Y", "node_Z") VALUES ('path_blue_2', 1, 47, 0, -47);
INSERT INTO "route_info" ("path_name", "type", "node_X", "node_Y", "node_Z") VALUES ('path_blue_2', 1, 40, 0, -50);
INSERT INTO "route_info" ("path_name", "type", "node_X", "node_Y", "node_Z") VALUES ('path_blue_2', 1, 33, 0, -47);
INSERT INTO "route_info" ("path_name", "type", "node_X", "node_Y", "node_Z") VALUES ('path_blue_2', 1, 30, 0, -40);
INSERT INTO "route_info" ("path_name", "type", "node_X", "node_Y", "node_Z") VALUES ('path_red_0', 1, -30, 0, 50);
INSERT INTO "route_info" ("path_name", "type", "node_X", "node_Y", "node_Z") VALUES ('path_red_0', 1, -30, 0, 40);
INSERT INTO "route_info" ("path_name", "type", "node_X", "node_Y", "node_Z") VALUES ('path_red_0', 1, -27, 0, 33);
INSERT INTO "route_info" ("path_name", "type", "node_X", "node_Y", "node_Z") VALUES ('path_red_0', 1, -20, 0, 30);
INSERT INTO "route_info" ("path_name", "type", "node_X", "node_Y", "node_Z") VALUES ('path_red_0', 1, -13, 0, 33);
INSERT INTO "route_info" ("path_name", "type", "node_X", "node_Y", "node_Z") VALUES ('path_red_0', 1, -10, 0, 40);
INSERT INTO "route_info" ("path_name", "type", "node_X", "node_Y", "node_Z") VALUES ('path_red_0', 1, -13, 0, 47);
INSERT INTO "route_info" ("path_name", "type", "node_X", "node_Y", "node_Z") VALUES ('path_red_0', 1, -20, 0, 50);
INSERT INTO "route_info" ("path_name", "type", "node_X", "node_Y", "node_Z") VALUES ('path_red_0', 1, -27, 0, 47);
INSERT INTO "route_info" ("path_name", "type", "node_X", "node_Y", "node_Z") VALUES ('path_red_0', 1, -30, 0, 40);
INSERT INTO "route_info" ("path_name", "type", "node_X", "node_Y", "node_Z") VALUES ('path_red_1', 1, 0, 0, 50);
INSERT INTO "route_info" ("path_name", "type", "node_X", "node_Y", "node_Z") VALUES ('path_red_1', 1, 0, 0, 40);
INSERT INTO "route_info" ("path_name", "type", "node_X", "node_Y", "node_Z") VALUES ('path_red_1', 1, 3, 0, 33);
INSERT INTO "route_info" ("path_name", "type", "node_X", "node_Y", "node_Z") VALUES ('path_red_1', 1, 10, 0, 30);
INSERT INTO "route_info" ("path_name", "type", "node_X", "node_Y", "node_Z") VALUES ('path_red_1', 1, 17, 0, 33);
INSERT INTO "route_info" ("path_name", "type", "node_X", "node_Y", "node_Z") VALUES ('path_red_1', 1, 20, 0, 40);
INSERT INTO "route_info" ("path_name", "type", "node_X", "node_Y", "node_Z") VALUES ('path_red_1', 1, 17, 0, 47);
INSERT INTO "route_info" ("path_name", "type", "node_X", "node_Y", "node_Z") VALUES ('path_red_1', 1, 10, 0, 50);
INSERT INTO "route_info" ("path_name", "type", "node_X", "node_Y", "node_Z") VALUES ('path_red_1', 1, 3, 0, 47);
INSERT INTO "route_info" ("path_name", "type", "node_X", "node_Y", "node_Z") VALUES ('path_red_1', 1, 0, 0, 40);
INSERT INTO "route_info" ("path_name", "type", "node_X", "node_Y", "node_Z") VALUES ('path_red_2', 1, 30, 0, 50);
INSERT INTO "route_info" ("path_name", "type", "node_X", "node_Y", "node_Z") VALUES ('path_red_2', 1, 30, 0, 40);
INSERT INTO "route_info" ("path_name", "type", "node_X", "node_Y", "node_Z") VALUES ('path_red_2', 1, 33, 0, 33);
INSERT INTO "route_info" ("path_name", "type", "node_X", "node_Y", "node_Z") VALUES ('path_red_2', 1, 40, 0, 30);
INSERT INTO "route_info" ("path_name", "type", "node_X", "node_Y", "node_Z") VALUES ('path_red_2', 1, 47, 0, 33);
INSERT INTO "route_info" ("path_name", "type", "node_X", "node_Y", "node_Z") VALUES ('path_red_2', 1, 50, 0, 40);
INSERT INTO "route_info" ("path_name", "type", "node_X", "node_Y", "node_Z") VALUES ('path_red_2', 1, 47, 0, 47);
INSERT INTO "route_info" ("path_name", "type", "node_X", "node_Y", "node_Z") VALUES ('path_red_2', 1, 40, 0, 50);
INSERT INTO "route_info" ("path_name", "type", "node_X", "node_Y", "node_Z") VALUES ('path_red_2', 1, 33, 0, 47);
INSERT INTO "route_info" ("path_name", "type", "node_X", "node_Y", "node_Z") VALUES ('path_red_2', 1, 30, 0, 40);

CREATE TABLE "scenario_text" (
  "code" TEXT,
  "ko_kr" TEXT,
  "ja_jp" TEXT,
  "en_us" TEXT,
  "ch_zn" TEXT,
  "name" TEXT,
  "name_table" TEXT,
  "voice" TEXT
);
INSERT INTO "scenario_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn", "name", "name_table", "voice") VALUES ('scenario_1', 'Sortie begins.', 'Sortie begins.', 'Sortie begins.', 'Sortie begins.', '', 'ship_text', '');

CREATE TABLE "ship_armor" (
  "autocannon_LightArmor" INTEGER,
  "autocannon_MiddleArmor" INTEGER,
  "autocannon_HeavyArmor" INTEGER,
  "cannon_LightArmor" INTEGER,
  "cannon_MiddleArmor" INTEGER,
  "cannon_HeavyArmor" INTEGER,
  "laser_LightArmor" INTEGER,
  "laser_MiddleArmor" INTEGER,
  "laser_HeavyArmor" INTEGER,
  "missile_LightArmor" INTEGER,
  "missile_MiddleArmor" INTEGER,
  "missile_HeavyArmor" INTEGER,
  "torpedo_LightArmor" INTEGER,
  "torpedo_MiddleArmor" INTEGER,
  "torpedo_HeavyArmor" INTEGER,
  "class" TEXT
);
INSERT INTO "ship_armor" ("class", "autocannon_LightArmor", "autocannon_MiddleArmor", "autocannon_HeavyArmor", "cannon_LightArmor", "cannon_MiddleArmor", "cannon_HeavyArmor", "laser_LightArmor", "laser_MiddleArmor", "laser_HeavyArmor", "missile_LightArmor", "missile_MiddleArmor", "missile_HeavyArmor", "torpedo_LightArmor", "torpedo_MiddleArmor", "torpedo_HeavyArmor") VALUES ('CA', 80, 80, 80, 80, 80, 80, 80, 80, 80, 80, 80, 80, 80, 80, 80);
INSERT INTO "ship_armor" ("class", "autocannon_LightArmor", "autocannon_MiddleArmor", "autocannon_HeavyArmor", "cannon_LightArmor", "cannon_MiddleArmor", "cannon_HeavyArmor", "laser_LightArmor", "laser_MiddleArmor", "laser_HeavyArmor", "missile_LightArmor", "missile_MiddleArmor", "missile_HeavyArmor", "torpedo_LightArmor", "torpedo_MiddleArmor", "torpedo_HeavyArmor") VALUES ('BC', 80, 80, 80, 80, 80, 80, 80, 80, 80, 80, 80, 80, 80, 80, 80);
INSERT INTO "ship_armor" ("class", "autocannon_LightArmor", "autocannon_MiddleArmor", "autocannon_HeavyArmor", "cannon_LightArmor", "cannon_MiddleArmor", "cannon_HeavyArmor", "laser_LightArmor", "laser_MiddleArmor", "laser_HeavyArmor", "missile_LightArmor", "missile_MiddleArmor", "missile_HeavyArmor", "torpedo_LightArmor", "torpedo_MiddleArmor", "torpedo_HeavyArmor") VALUES ('SS', 80, 80, 80, 80, 80, 80, 80, 80, 80, 80, 80, 80, 80, 80, 80);

CREATE TABLE "ship_breakthrough_augment" (
  "needed_level" INTEGER,
  "breakthrough_count" INTEGER,
  "expanded_level" INTEGER,
  "expanded_crew_slot" INTEGER,
  "breakthrough_exp" INTEGER,
  "ship_idx" INTEGER,
  "attack_autocannon" INTEGER,
  "attack_cannon" INTEGER,
  "attack_laser" INTEGER,
  "attack_missile" INTEGER,
  "attack_torpedo" INTEGER,
  "attack_heal" INTEGER,
  "attack_kleinfield" INTEGER,
  "attack_negate" INTEGER,
  "attack_raiden" INTEGER,
  "defense_autocannon" INTEGER,
  "defense_cannon" INTEGER,
  "defense_laser" INTEGER,
  "defense_missile" INTEGER,
  "defense_torpedo" INTEGER,
  "accuracy" INTEGER,
  "avoid" INTEGER,
  "BaseCritical" INTEGER,
  "BaseCriticalDmg" INTEGER,
  "operation" INTEGER,
  "luck" INTEGER,
  "aggro" INTEGER,
  "repair" INTEGER,
  "durability" INTEGER,
  "power" INTEGER
);
INSERT INTO "ship_breakthrough_augment" ("ship_idx", "breakthrough_count", "needed_level", "expanded_level", "expanded_crew_slot", "breakthrough_exp", "attack_autocannon", "attack_cannon", "attack_laser", "attack_missile", "attack_torpedo", "attack_heal", "attack_kleinfield", "attack_negate", "attack_raiden", "defense_autocannon", "defense_cannon", "defense_laser", "defense_missile", "defense_torpedo", "accuracy", "avoid", "BaseCritical", "BaseCriticalDmg", "operation", "luck", "aggro", "repair", "durability", "power") VALUES (1001, 1, 3, 10, 1, 1, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5);
INSERT INTO "ship_breakthrough_augment" ("ship_idx", "breakthrough_count", "needed_level", "expanded_level", "expanded_crew_slot", "breakthrough_exp", "attack_autocannon", "attack_cannon", "attack_laser", "attack_missile", "attack_torpedo", "attack_heal", "attack_kleinfield", "attack_negate", "attack_raiden", "defense_autocannon", "defense_cannon", "defense_laser", "defense_missile", "defense_torpedo", "accuracy", "avoid", "BaseCritical", "BaseCriticalDmg", "operation", "luck", "aggro", "repair", "durability", "power") VALUES (1001, 2, 20, 10, 1, 200, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5);
INSERT INTO "ship_breakthrough_augment" ("ship_idx", "breakthrough_count", "needed_level", "expanded_level", "expanded_crew_slot", "breakthrough_exp", "attack_autocannon", "attack_cannon", "attack_laser", "attack_missile", "attack_torpedo", "attack_heal", "attack_kleinfield", "attack_negate", "attack_raiden", "defense_autocannon", "defense_cannon", "defense_laser", "defense_missile", "defense_torpedo", "accuracy", "avoid", "BaseCritical", "BaseCriticalDmg", "operation", "luck", "aggro", "repair", "durability", "power") VALUES (1002, 1, 10, 10, 1, 100, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5);
INSERT INTO "ship_breakthrough_augment" ("ship_idx", "breakthrough_count", "needed_level", "expanded_level", "expanded_crew_slot", "breakthrough_exp", "attack_autocannon", "attack_cannon", "attack_laser", "attack_missile", "attack_torpedo", "attack_heal", "attack_kleinfield", "attack_negate", "attack_raiden", "defense_autocannon", "defense_cannon", "defense_laser", "defense_missile", "defense_torpedo", "accuracy", "avoid", "BaseCritical", "BaseCriticalDmg", "operation", "luck", "aggro", "repair", "durability", "power") VALUES (1002, 2, 20, 10, 1, 200, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5);
INSERT INTO "ship_breakthrough_augment" ("ship_idx", "breakthrough_count", "needed_level", "expanded_level", "expanded_crew_slot", "breakthrough_exp", "attack_autocannon", "attack_cannon", "attack_laser", "attack_missile", "attack_torpedo", "attack_heal", "attack_kleinfield", "attack_negate", "attack_raiden", "defense_autocannon", "defense_cannon", "defense_laser", "defense_missile", "defense_torpedo", "accuracy", "avoid", "BaseCritical", "BaseCriticalDmg", "operation", "luck", "aggro", "repair", "durability", "power") VALUES (1003, 1, 10, 10, 1, 100, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5);
INSERT INTO "ship_breakthrough_augment" ("ship_idx", "breakthrough_count", "needed_level", "expanded_level", "expanded_crew_slot", "breakthrough_exp", "attack_autocannon", "attack_cannon", "attack_laser", "attack_missile", "attack_torpedo", "attack_heal", "attack_kleinfield", "attack_negate", "attack_raiden", "defense_autocannon", "defense_cannon", "defense_laser", "defense_missile", "defense_torpedo", "accuracy", "avoid", "BaseCritical", "BaseCriticalDmg", "operation", "luck", "aggro", "repair", "durability", "power") VALUES (1003, 2, 20, 10, 1, 200, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5);
INSERT INTO "ship_breakthrough_augment" ("ship_idx", "breakthrough_count", "needed_level", "expanded_level", "expanded_crew_slot", "breakthrough_exp", "attack_autocannon", "attack_cannon", "attack_laser", "attack_missile", "attack_torpedo", "attack_heal", "attack_kleinfield", "attack_negate", "attack_raiden", "defense_autocannon", "defense_cannon", "defense_laser", "defense_missile", "defense_torpedo", "accuracy", "avoid", "BaseCritical", "BaseCriticalDmg", "operation", "luck", "aggro", "repair", "durability", "power") VALUES (1901, 1, 10, 10, 1, 100, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5);
INSERT INTO "ship_breakthrough_augment" ("ship_idx", "breakthrough_count", "needed_level", "expanded_level", "expanded_crew_slot", "breakthrough_exp", "attack_autocannon", "attack_cannon", "attack_laser", "attack_missile", "attack_torpedo", "attack_heal", "attack_kleinfield", "attack_negate", "attack_raiden", "defense_autocannon", "defense_cannon", "defense_laser", "defense_missile", "defense_torpedo", "accuracy", "avoid", "BaseCritical", "BaseCriticalDmg", "operation", "luck", "aggro", "repair", "durability", "power") VALUES (1901, 2, 20, 10, 1, 200, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5);

CREATE TABLE "ship_building_group" (
  "ship_idx" INTEGER,
  "group_num" INTEGER
);
INSERT INTO "ship_building_group" ("ship_idx", "group_num") VALUES (1001, 1);
INSERT INTO "ship_building_group" ("ship_idx", "group_num") VALUES (1002, 1);
INSERT INTO "ship_building_group" ("ship_idx", "group_num") VALUES (1003, 1);
INSERT INTO "ship_building_group" ("ship_idx", "group_num") VALUES (1901, 1);

-- Ship building recipes: the items a build takes (core and blueprint between count and max, three materials, the
-- currency cost), its time in seconds, and the ship it makes: ship_idx, else one of its ship_building_group drawn by
-- grade, the grade rates (per 10000) moving from rate_*_01 to _50 to _99 as the extra core and blueprint go from none to max.
CREATE TABLE "ship_building_info" (
  "idx" INTEGER,
  "tab_order" INTEGER,
  "is_event" INTEGER,
  "list_type" TEXT,
  "group_num" INTEGER,
  "ship_idx" INTEGER,
  "ship_class" TEXT,
  "preset_img" TEXT,
  "build_time" INTEGER,
  "core_type" INTEGER,
  "core_idx" INTEGER,
  "core_count" INTEGER,
  "core_max" INTEGER,
  "blueprint_type" INTEGER,
  "blueprint_idx" INTEGER,
  "blueprint_count" INTEGER,
  "blueprint_max" INTEGER,
  "material1_type" INTEGER,
  "material1_idx" INTEGER,
  "material1_count" INTEGER,
  "material2_type" INTEGER,
  "material2_idx" INTEGER,
  "material2_count" INTEGER,
  "material3_type" INTEGER,
  "material3_idx" INTEGER,
  "material3_count" INTEGER,
  "cost_type" INTEGER,
  "cost_idx" INTEGER,
  "cost_count" INTEGER,
  "rate_r_01" INTEGER,
  "rate_r_50" INTEGER,
  "rate_r_99" INTEGER,
  "rate_sr_01" INTEGER,
  "rate_sr_50" INTEGER,
  "rate_sr_99" INTEGER,
  "rate_ssr_01" INTEGER,
  "rate_ssr_50" INTEGER,
  "rate_ssr_99" INTEGER
);
INSERT INTO "ship_building_info" ("idx", "tab_order", "is_event", "list_type", "group_num", "ship_idx", "ship_class", "preset_img", "build_time", "core_type", "core_idx", "core_count", "core_max", "blueprint_type", "blueprint_idx", "blueprint_count", "blueprint_max", "material1_type", "material1_idx", "material1_count", "material2_type", "material2_idx", "material2_count", "material3_type", "material3_idx", "material3_count", "cost_type", "cost_idx", "cost_count", "rate_r_01", "rate_r_50", "rate_r_99", "rate_sr_01", "rate_sr_50", "rate_sr_99", "rate_ssr_01", "rate_ssr_50", "rate_ssr_99") VALUES (1, 1, 0, 'building_group', 1, 0, '0', 'Textures/shipbuilding/preset_01', 3600, 2, 110018, 10, 30, 2, 110019, 1, 3, 2, 110017, 5, 1, 102, 100, 0, 0, 0, 1, 101, 1000, 7000, 5000, 3000, 2500, 3500, 4500, 500, 1500, 2500);
INSERT INTO "ship_building_info" ("idx", "tab_order", "is_event", "list_type", "group_num", "ship_idx", "ship_class", "preset_img", "build_time", "core_type", "core_idx", "core_count", "core_max", "blueprint_type", "blueprint_idx", "blueprint_count", "blueprint_max", "material1_type", "material1_idx", "material1_count", "material2_type", "material2_idx", "material2_count", "material3_type", "material3_idx", "material3_count", "cost_type", "cost_idx", "cost_count", "rate_r_01", "rate_r_50", "rate_r_99", "rate_sr_01", "rate_sr_50", "rate_sr_99", "rate_ssr_01", "rate_ssr_50", "rate_ssr_99") VALUES (2, 2, 0, 'building', 0, 1003, 'SS', 'Textures/shipbuilding/preset_02', 7200, 2, 110020, 1, 1, 2, 110019, 1, 1, 2, 110017, 5, 1, 102, 300, 0, 0, 0, 1, 101, 3000, 0, 0, 0, 0, 0, 0, 0, 0, 0);

CREATE TABLE "ship_class_info" (
  "initial" TEXT,
  "idx" INTEGER
);
INSERT INTO "ship_class_info" ("idx", "initial") VALUES (1, 'CA');
INSERT INTO "ship_class_info" ("idx", "initial") VALUES (2, 'BC');
INSERT INTO "ship_class_info" ("idx", "initial") VALUES (3, 'SS');

CREATE TABLE "ship_info" (
  "model_2D_strategy" TEXT,
  "cannon_angle" INTEGER,
  "torpedo_speed" INTEGER,
  "autocannon_cooltime" INTEGER,
  "torpedo_playtime" INTEGER,
  "ship_name" TEXT,
  "img" TEXT,
  "ship_model_3d" TEXT,
  "MM_idle_animation01" TEXT,
  "MM_touch_animation01" TEXT,
  "MM_model_mainlobby_3d" TEXT,
  "mentalmodel_name" TEXT,
  "face_2d" TEXT,
  "class" TEXT,
  "TL_gacha" TEXT,
  "grade" TEXT,
  "armor" TEXT,
  "MM_model_3d" TEXT,
  "model_3D_warehouse" TEXT,
  "skill01_research_count" INTEGER,
  "MM_model_2d" TEXT,
  "same_character" TEXT,
  "decal_rgb" TEXT,
  "model_miniature" TEXT,
  "idx" INTEGER,
  "skill01_idx" INTEGER,
  "MM_victory_animation01" TEXT,
  "attack_autocannon" INTEGER,
  "attack_cannon" INTEGER,
  "attack_laser" INTEGER,
  "attack_missile" INTEGER,
  "attack_torpedo" INTEGER,
  "attack_heal" INTEGER,
  "attack_kleinfield" INTEGER,
  "attack_negate" INTEGER,
  "attack_raiden" INTEGER,
  "defense_autocannon" INTEGER,
  "defense_cannon" INTEGER,
  "defense_laser" INTEGER,
  "defense_missile" INTEGER,
  "defense_torpedo" INTEGER,
  "accuracy" INTEGER,
  "avoid" INTEGER,
  "BaseCritical" INTEGER,
  "BaseCriticalDmg" INTEGER,
  "cannon_count" INTEGER,
  "aggro" INTEGER,
  "luck" INTEGER,
  "model_skill" TEXT,
  "autocannon_count" INTEGER,
  "laser_count" INTEGER,
  "missile_count" INTEGER,
  "torpedo_count" INTEGER,
  "skill02_idx" INTEGER,
  "special_skill_idx" INTEGER,
  "passive_skill_idx" INTEGER,
  "operation" INTEGER,
  "autocannon_shotcount" INTEGER,
  "autocannon_shotdelay" INTEGER,
  "face_rectangle_2d" TEXT,
  "face_circle_mini_2d" TEXT,
  "laser_angle" INTEGER,
  "repair" INTEGER,
  "face_battle_2d" TEXT,
  "MM_idle_animation02" TEXT,
  "MM_touch_animation02" TEXT,
  "power" INTEGER,
  "grade_num" INTEGER,
  "head_2d" TEXT,
  "is_produceable" INTEGER,
  "bg_2D_ship" TEXT,
  "glow_rgb" TEXT,
  "skill02_research_count" INTEGER,
  "class_name" TEXT,
  "name" TEXT,
  "torpedo_angle" INTEGER,
  "move_speed" INTEGER,
  "mentalmodel_content" TEXT,
  "special_skill_research_count" INTEGER,
  "durability" INTEGER,
  "autocannon_angle" INTEGER,
  "search_ship" INTEGER,
  "passive_skill_research_count" INTEGER,
  "cv_name" TEXT,
  "autocannon_speed" INTEGER,
  "autocannon_playtime" INTEGER,
  "cannon_speed" INTEGER,
  "cannon_playtime" INTEGER,
  "laser_speed" INTEGER,
  "laser_playtime" INTEGER,
  "missile_speed" INTEGER,
  "missile_playtime" INTEGER,
  "missile_angle" INTEGER
);
INSERT INTO "ship_info" ("MM_model_mainlobby_3d", "idx", "ship_name", "mentalmodel_name", "mentalmodel_content", "name", "class_name", "cv_name", "class", "grade", "grade_num", "armor", "is_produceable", "same_character", "skill01_idx", "skill02_idx", "special_skill_idx", "passive_skill_idx", "skill01_research_count", "skill02_research_count", "special_skill_research_count", "passive_skill_research_count", "attack_autocannon", "attack_cannon", "attack_laser", "attack_missile", "attack_torpedo", "attack_heal", "attack_kleinfield", "attack_negate", "attack_raiden", "defense_autocannon", "defense_cannon", "defense_laser", "defense_missile", "defense_torpedo", "accuracy", "avoid", "BaseCritical", "BaseCriticalDmg", "operation", "luck", "aggro", "repair", "durability", "power", "autocannon_count", "autocannon_angle", "autocannon_speed", "autocannon_playtime", "cannon_count", "cannon_angle", "cannon_speed", "cannon_playtime", "laser_count", "laser_angle", "laser_speed", "laser_playtime", "missile_count", "missile_angle", "missile_speed", "missile_playtime", "torpedo_count", "torpedo_angle", "torpedo_speed", "torpedo_playtime", "autocannon_cooltime", "autocannon_shotcount", "autocannon_shotdelay", "move_speed", "search_ship") VALUES ('none', 1001, 'ship_1001', 'mm_1001', 'mm_content_1001', 'ship_1001', 'ui_class_CA', 'cv_1001', 'CA', 'R', 3, 2, 1, '1001', 1, 2, 3, 4, 0, 0, 0, 0, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 1000, 1000, 1, 30, 1000, 1000, 1, 30, 1000, 1000, 1, 30, 1000, 1000, 1, 30, 1000, 1000, 1, 30, 1000, 1000, 3000, 3, 100, 10, 100);
INSERT INTO "ship_info" ("MM_model_mainlobby_3d", "idx", "ship_name", "mentalmodel_name", "mentalmodel_content", "name", "class_name", "cv_name", "class", "grade", "grade_num", "armor", "is_produceable", "same_character", "skill01_idx", "skill02_idx", "special_skill_idx", "passive_skill_idx", "skill01_research_count", "skill02_research_count", "special_skill_research_count", "passive_skill_research_count", "attack_autocannon", "attack_cannon", "attack_laser", "attack_missile", "attack_torpedo", "attack_heal", "attack_kleinfield", "attack_negate", "attack_raiden", "defense_autocannon", "defense_cannon", "defense_laser", "defense_missile", "defense_torpedo", "accuracy", "avoid", "BaseCritical", "BaseCriticalDmg", "operation", "luck", "aggro", "repair", "durability", "power", "autocannon_count", "autocannon_angle", "autocannon_speed", "autocannon_playtime", "cannon_count", "cannon_angle", "cannon_speed", "cannon_playtime", "laser_count", "laser_angle", "laser_speed", "laser_playtime", "missile_count", "missile_angle", "missile_speed", "missile_playtime", "torpedo_count", "torpedo_angle", "torpedo_speed", "torpedo_playtime", "autocannon_cooltime", "autocannon_shotcount", "autocannon_shotdelay", "move_speed", "search_ship") VALUES ('none', 1002, 'ship_1002', 'mm_1002', 'mm_content_1002', 'ship_1002', 'ui_class_BC', 'cv_1002', 'BC', 'SR', 2, 2, 1, '1101', 1, 2, 3, 4, 0, 0, 0, 0, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 1000, 1000, 1, 30, 1000, 1000, 1, 30, 1000, 1000, 1, 30, 1000, 1000, 1, 30, 1000, 1000, 1, 30, 1000, 1000, 3000, 3, 100, 10, 100);
INSERT INTO "ship_info" ("MM_model_mainlobby_3d", "idx", "ship_name", "mentalmodel_name", "mentalmodel_content", "name", "class_name", "cv_name", "class", "grade", "grade_num", "armor", "is_produceable", "same_character", "skill01_idx", "skill02_idx", "special_skill_idx", "passive_skill_idx", "skill01_research_count", "skill02_research_count", "special_skill_research_count", "passive_skill_research_count", "attack_autocannon", "attack_cannon", "attack_laser", "attack_missile", "attack_torpedo", "attack_heal", "attack_kleinfield", "attack_negate", "attack_raiden", "defense_autocannon", "defense_cannon", "defense_laser", "defense_missile", "defense_torpedo", "accuracy", "avoid", "BaseCritical", "BaseCriticalDmg", "operation", "luck", "aggro", "repair", "durability", "power", "autocannon_count", "autocannon_angle", "autocannon_speed", "autocannon_playtime", "cannon_count", "cannon_angle", "cannon_speed", "cannon_playtime", "laser_count", "laser_angle", "laser_speed", "laser_playtime", "missile_count", "missile_angle", "missile_speed", "missile_playtime", "torpedo_count", "torpedo_angle", "torpedo_speed", "torpedo_playtime", "autocannon_cooltime", "autocannon_shotcount", "autocannon_shotdelay", "move_speed", "search_ship") VALUES ('none', 1003, 'ship_1003', 'mm_1003', 'mm_content_1003', 'ship_1003', 'ui_class_SS', 'cv_1003', 'SS', 'SSR', 1, 2, 1, '1201', 1, 2, 3, 4, 2, 0, 0, 0, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 1000, 1000, 1, 30, 1000, 1000, 1, 30, 1000, 1000, 1, 30, 1000, 1000, 1, 30, 1000, 1000, 1, 30, 1000, 1000, 3000, 3, 100, 10, 100);
INSERT INTO "ship_info" ("MM_model_mainlobby_3d", "idx", "ship_name", "mentalmodel_name", "mentalmodel_content", "name", "class_name", "cv_name", "class", "grade", "grade_num", "armor", "is_produceable", "same_character", "skill01_idx", "skill02_idx", "special_skill_idx", "passive_skill_idx", "skill01_research_count", "skill02_research_count", "special_skill_research_count", "passive_skill_research_count", "attack_autocannon", "attack_cannon", "attack_laser", "attack_missile", "attack_torpedo", "attack_heal", "attack_kleinfield", "attack_negate", "attack_raiden", "defense_autocannon", "defense_cannon", "defense_laser", "defense_missile", "defense_torpedo", "accuracy", "avoid", "BaseCritical", "BaseCriticalDmg", "operation", "luck", "aggro", "repair", "durability", "power", "autocannon_count", "autocannon_angle", "autocannon_speed", "autocannon_playtime", "cannon_count", "cannon_angle", "cannon_speed", "cannon_playtime", "laser_count", "laser_angle", "laser_speed", "laser_playtime", "missile_count", "missile_angle", "missile_speed", "missile_playtime", "torpedo_count", "torpedo_angle", "torpedo_speed", "torpedo_playtime", "autocannon_cooltime", "autocannon_shotcount", "autocannon_shotdelay", "move_speed", "search_ship") VALUES ('none', 1901, 'ship_1901', 'mm_1901', 'mm_content_1901', 'ship_1901', 'ui_class_BC', 'cv_1901', 'BC', 'SR', 2, 2, 0, '1301', 1, 2, 3, 4, 0, 0, 0, 0, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 1000, 1000, 1, 30, 1000, 1000, 1, 30, 1000, 1000, 1, 30, 1000, 1000, 1, 30, 1000, 1000, 1, 30, 1000, 1000, 3000, 3, 100, 10, 100);
INSERT INTO "ship_info" ("MM_model_mainlobby_3d", "idx", "ship_name", "mentalmodel_name", "mentalmodel_content", "name", "class_name", "cv_name", "class", "grade", "grade_num", "armor", "is_produceable", "same_character", "skill01_idx", "skill02_idx", "special_skill_idx", "passive_skill_idx", "skill01_research_count", "skill02_research_count", "special_skill_research_count", "passive_skill_research_count", "attack_autocannon", "attack_cannon", "attack_laser", "attack_missile", "attack_torpedo", "attack_heal", "attack_kleinfield", "attack_negate", "attack_raiden", "defense_autocannon", "defense_cannon", "defense_laser", "defense_missile", "defense_torpedo", "accuracy", "avoid", "BaseCritical", "BaseCriticalDmg", "operation", "luck", "aggro", "repair", "durability", "power", "autocannon_count", "autocannon_angle", "autocannon_speed", "autocannon_playtime", "cannon_count", "cannon_angle", "cannon_speed", "cannon_playtime", "laser_count", "laser_angle", "laser_speed", "laser_playtime", "missile_count", "missile_angle", "missile_speed", "missile_playtime", "torpedo_count", "torpedo_angle", "torpedo_speed", "torpedo_playtime", "autocannon_cooltime", "autocannon_shotcount", "autocannon_shotdelay", "move_speed", "search_ship") VALUES ('none', 138001, 'ship_1901', 'mm_1901', 'mm_content_1901', 'ship_1901', 'ui_class_BC', 'cv_1901', 'BC', 'SR', 2, 2, 0, '1401', 1, 2, 3, 4, 0, 0, 0, 0, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 1000, 1000, 1, 30, 1000, 1000, 1, 30, 1000, 1000, 1, 30, 1000, 1000, 1, 30, 1000, 1000, 1, 30, 1000, 1000, 3000, 3, 100, 10, 100);
INSERT INTO "ship_info" ("MM_model_mainlobby_3d", "idx", "ship_name", "mentalmodel_name", "mentalmodel_content", "name", "class_name", "cv_name", "class", "grade", "grade_num", "armor", "is_produceable", "same_character", "skill01_idx", "skill02_idx", "special_skill_idx", "passive_skill_idx", "skill01_research_count", "skill02_research_count", "special_skill_research_count", "passive_skill_research_count", "attack_autocannon", "attack_cannon", "attack_laser", "attack_missile", "attack_torpedo", "attack_heal", "attack_kleinfield", "attack_negate", "attack_raiden", "defense_autocannon", "defense_cannon", "defense_laser", "defense_missile", "defense_torpedo", "accuracy", "avoid", "BaseCritical", "BaseCriticalDmg", "operation", "luck", "aggro", "repair", "durability", "power", "autocannon_count", "autocannon_angle", "autocannon_speed", "autocannon_playtime", "cannon_count", "cannon_angle", "cannon_speed", "cannon_playtime", "laser_count", "laser_angle", "laser_speed", "laser_playtime", "missile_count", "missile_angle", "missile_speed", "missile_playtime", "torpedo_count", "torpedo_angle", "torpedo_speed", "torpedo_playtime", "autocannon_cooltime", "autocannon_shotcount", "autocannon_shotdelay", "move_speed", "search_ship") VALUES ('none', 138002, 'ship_1901', 'mm_1901', 'mm_content_1901', 'ship_1901', 'ui_class_BC', 'cv_1901', 'BC', 'SR', 2, 2, 0, '1501', 1, 2, 3, 4, 0, 0, 0, 0, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 1000, 1000, 1, 30, 1000, 1000, 1, 30, 1000, 1000, 1, 30, 1000, 1000, 1, 30, 1000, 1000, 1, 30, 1000, 1000, 3000, 3, 100, 10, 100);
INSERT INTO "ship_info" ("MM_model_mainlobby_3d", "idx", "ship_name", "mentalmodel_name", "mentalmodel_content", "name", "class_name", "cv_name", "class", "grade", "grade_num", "armor", "is_produceable", "same_character", "skill01_idx", "skill02_idx", "special_skill_idx", "passive_skill_idx", "skill01_research_count", "skill02_research_count", "special_skill_research_count", "passive_skill_research_count", "attack_autocannon", "attack_cannon", "attack_laser", "attack_missile", "attack_torpedo", "attack_heal", "attack_kleinfield", "attack_negate", "attack_raiden", "defense_autocannon", "defense_cannon", "defense_laser", "defense_missile", "defense_torpedo", "accuracy", "avoid", "BaseCritical", "BaseCriticalDmg", "operation", "luck", "aggro", "repair", "durability", "power", "autocannon_count", "autocannon_angle", "autocannon_speed", "autocannon_playtime", "cannon_count", "cannon_angle", "cannon_speed", "cannon_playtime", "laser_count", "laser_angle", "laser_speed", "laser_playtime", "missile_count", "missile_angle", "missile_speed", "missile_playtime", "torpedo_count", "torpedo_angle", "torpedo_speed", "torpedo_playtime", "autocannon_cooltime", "autocannon_shotcount", "autocannon_shotdelay", "move_speed", "search_ship") VALUES ('none', 138003, 'ship_1901', 'mm_1901', 'mm_content_1901', 'ship_1901', 'ui_class_BC', 'cv_1901', 'BC', 'SR', 2, 2, 0, '1601', 1, 2, 3, 4, 0, 0, 0, 0, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 1000, 1000, 1, 30, 1000, 1000, 1, 30, 1000, 1000, 1, 30, 1000, 1000, 1, 30, 1000, 1000, 1, 30, 1000, 1000, 3000, 3, 100, 10, 100);
INSERT INTO "ship_info" ("MM_model_mainlobby_3d", "idx", "ship_name", "mentalmodel_name", "mentalmodel_content", "name", "class_name", "cv_name", "class", "grade", "grade_num", "armor", "is_produceable", "same_character", "skill01_idx", "skill02_idx", "special_skill_idx", "passive_skill_idx", "skill01_research_count", "skill02_research_count", "special_skill_research_count", "passive_skill_research_count", "attack_autocannon", "attack_cannon", "attack_laser", "attack_missile", "attack_torpedo", "attack_heal", "attack_kleinfield", "attack_negate", "attack_raiden", "defense_autocannon", "defense_cannon", "defense_laser", "defense_missile", "defense_torpedo", "accuracy", "avoid", "BaseCritical", "BaseCriticalDmg", "operation", "luck", "aggro", "repair", "durability", "power", "autocannon_count", "autocannon_angle", "autocannon_speed", "autocannon_playtime", "cannon_count", "cannon_angle", "cannon_speed", "cannon_playtime", "laser_count", "laser_angle", "laser_speed", "laser_playtime", "missile_count", "missile_angle", "missile_speed", "missile_playtime", "torpedo_count", "torpedo_angle", "torpedo_speed", "torpedo_playtime", "autocannon_cooltime", "autocannon_shotcount", "autocannon_shotdelay", "move_speed", "search_ship") VALUES ('none', 138004, 'ship_1901', 'mm_1901', 'mm_content_1901', 'ship_1901', 'ui_class_BC', 'cv_1901', 'BC', 'SR', 2, 2, 0, '1701', 1, 2, 3, 4, 0, 0, 0, 0, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 1000, 1000, 1, 30, 1000, 1000, 1, 30, 1000, 1000, 1, 30, 1000, 1000, 1, 30, 1000, 1000, 1, 30, 1000, 1000, 3000, 3, 100, 10, 100);
INSERT INTO "ship_info" ("MM_model_mainlobby_3d", "idx", "ship_name", "mentalmodel_name", "mentalmodel_content", "name", "class_name", "cv_name", "class", "grade", "grade_num", "armor", "is_produceable", "same_character", "skill01_idx", "skill02_idx", "special_skill_idx", "passive_skill_idx", "skill01_research_count", "skill02_research_count", "special_skill_research_count", "passive_skill_research_count", "attack_autocannon", "attack_cannon", "attack_laser", "attack_missile", "attack_torpedo", "attack_heal", "attack_kleinfield", "attack_negate", "attack_raiden", "defense_autocannon", "defense_cannon", "defense_laser", "defense_missile", "defense_torpedo", "accuracy", "avoid", "BaseCritical", "BaseCriticalDmg", "operation", "luck", "aggro", "repair", "durability", "power", "autocannon_count", "autocannon_angle", "autocannon_speed", "autocannon_playtime", "cannon_count", "cannon_angle", "cannon_speed", "cannon_playtime", "laser_count", "laser_angle", "laser_speed", "laser_playtime", "missile_count", "missile_angle", "missile_speed", "missile_playtime", "torpedo_count", "torpedo_angle", "torpedo_speed", "torpedo_playtime", "autocannon_cooltime", "autocannon_shotcount", "autocannon_shotdelay", "move_speed", "search_ship") VALUES ('none', 1902, 'ship_1901', 'mm_1901', 'mm_content_1901', 'ship_1901', 'ui_class_BC', 'cv_1901', 'BC', 'SR', 2, 2, 0, '1801', 1, 2, 3, 4, 0, 0, 0, 0, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 1000, 1000, 1, 30, 1000, 1000, 1, 30, 1000, 1000, 1, 30, 1000, 1000, 1, 30, 1000, 1000, 1, 30, 1000, 1000, 3000, 3, 100, 10, 100);
INSERT INTO "ship_info" ("MM_model_mainlobby_3d", "idx", "ship_name", "mentalmodel_name", "mentalmodel_content", "name", "class_name", "cv_name", "class", "grade", "grade_num", "armor", "is_produceable", "same_character", "skill01_idx", "skill02_idx", "special_skill_idx", "passive_skill_idx", "skill01_research_count", "skill02_research_count", "special_skill_research_count", "passive_skill_research_count", "attack_autocannon", "attack_cannon", "attack_laser", "attack_missile", "attack_torpedo", "attack_heal", "attack_kleinfield", "attack_negate", "attack_raiden", "defense_autocannon", "defense_cannon", "defense_laser", "defense_missile", "defense_torpedo", "accuracy", "avoid", "BaseCritical", "BaseCriticalDmg", "operation", "luck", "aggro", "repair", "durability", "power", "autocannon_count", "autocannon_angle", "autocannon_speed", "autocannon_playtime", "cannon_count", "cannon_angle", "cannon_speed", "cannon_playtime", "laser_count", "laser_angle", "laser_speed", "laser_playtime", "missile_count", "missile_angle", "missile_speed", "missile_playtime", "torpedo_count", "torpedo_angle", "torpedo_speed", "torpedo_playtime", "autocannon_cooltime", "autocannon_shotcount", "autocannon_shotdelay", "move_speed", "search_ship") VALUES ('none', 1004, 'ship_1004', 'mm_1004', 'mm_content_1004', 'ship_1004', 'ui_class_SS', 'cv_1004', 'SS', 'SSR', 1, 2, 1, '2101', 5, 6, 13, 14, 0, 0, 0, 0, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 20000, 900, 1, 30, 1000, 1000, 1, 30, 1000, 1000, 1, 30, 1000, 1000, 1, 30, 20000, 1000, 1, 30, 20000, 1000, 3000, 3, 100, 10, 100);
INSERT INTO "ship_info" ("MM_model_mainlobby_3d", "idx", "ship_name", "mentalmodel_name", "mentalmodel_content", "name", "class_name", "cv_name", "class", "grade", "grade_num", "armor", "is_produceable", "same_character", "skill01_idx", "skill02_idx", "special_skill_idx", "passive_skill_idx", "skill01_research_count", "skill02_research_count", "special_skill_research_count", "passive_skill_research_count", "attack_autocannon", "attack_cannon", "attack_laser", "attack_missile", "attack_torpedo", "attack_heal", "attack_kleinfield", "attack_negate", "attack_raiden", "defense_autocannon", "defense_cannon", "defense_laser", "defense_missile", "defense_torpedo", "accuracy", "avoid", "BaseCritical", "BaseCriticalDmg", "operation", "luck", "aggro", "repair", "durability", "power", "autocannon_count", "autocannon_angle", "autocannon_speed", "autocannon_playtime", "cannon_count", "cannon_angle", "cannon_speed", "cannon_playtime", "laser_count", "laser_angle", "laser_speed", "laser_playtime", "missile_count", "missile_angle", "missile_speed", "missile_playtime", "torpedo_count", "torpedo_angle", "torpedo_speed", "torpedo_playtime", "autocannon_cooltime", "autocannon_shotcount", "autocannon_shotdelay", "move_speed", "search_ship") VALUES ('none', 1905, 'ship_1901', 'mm_1901', 'mm_content_1901', 'ship_1901', 'ui_class_BC', 'cv_1901', 'BC', 'SR', 2, 2, 0, '2501', 5, 6, 3, 4, 0, 0, 0, 0, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 20000, 1000, 1, 30, 1000, 1000, 1, 30, 1000, 1000, 1, 30, 1000, 1000, 1, 30, 20000, 1000, 1, 30, 20000, 1000, 3000, 3, 100, 10, 100);
INSERT INTO "ship_info" ("MM_model_mainlobby_3d", "idx", "ship_name", "mentalmodel_name", "mentalmodel_content", "name", "class_name", "cv_name", "class", "grade", "grade_num", "armor", "is_produceable", "same_character", "skill01_idx", "skill02_idx", "special_skill_idx", "passive_skill_idx", "skill01_research_count", "skill02_research_count", "special_skill_research_count", "passive_skill_research_count", "attack_autocannon", "attack_cannon", "attack_laser", "attack_missile", "attack_torpedo", "attack_heal", "attack_kleinfield", "attack_negate", "attack_raiden", "defense_autocannon", "defense_cannon", "defense_laser", "defense_missile", "defense_torpedo", "accuracy", "avoid", "BaseCritical", "BaseCriticalDmg", "operation", "luck", "aggro", "repair", "durability", "power", "autocannon_count", "autocannon_angle", "autocannon_speed", "autocannon_playtime", "cannon_count", "cannon_angle", "cannon_speed", "cannon_playtime", "laser_count", "laser_angle", "laser_speed", "laser_playtime", "missile_count", "missile_angle", "missile_speed", "missile_playtime", "torpedo_count", "torpedo_angle", "torpedo_speed", "torpedo_playtime", "autocannon_cooltime", "autocannon_shotcount", "autocannon_shotdelay", "move_speed", "search_ship") VALUES ('none', 1005, 'ship_1005', 'mm_1005', 'mm_content_1005', 'ship_1005', 'ui_class_SS', 'cv_1005', 'SS', 'SSR', 1, 2, 1, '2201', 7, 8, 13, 15, 0, 0, 0, 0, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 20000, 900, 1, 30, 1000, 1000, 1, 30, 1000, 1000, 1, 30, 1000, 1000, 1, 30, 1000, 1000, 1, 30, 1000, 1000, 3000, 3, 100, 10, 100);
INSERT INTO "ship_info" ("MM_model_mainlobby_3d", "idx", "ship_name", "mentalmodel_name", "mentalmodel_content", "name", "class_name", "cv_name", "class", "grade", "grade_num", "armor", "is_produceable", "same_character", "skill01_idx", "skill02_idx", "special_skill_idx", "passive_skill_idx", "skill01_research_count", "skill02_research_count", "special_skill_research_count", "passive_skill_research_count", "attack_autocannon", "attack_cannon", "attack_laser", "attack_missile", "attack_torpedo", "attack_heal", "attack_kleinfield", "attack_negate", "attack_raiden", "defense_autocannon", "defense_cannon", "defense_laser", "defense_missile", "defense_torpedo", "accuracy", "avoid", "BaseCritical", "BaseCriticalDmg", "operation", "luck", "aggro", "repair", "durability", "power", "autocannon_count", "autocannon_angle", "autocannon_speed", "autocannon_playtime", "cannon_count", "cannon_angle", "cannon_speed", "cannon_playtime", "laser_count", "laser_angle", "laser_speed", "laser_playtime", "missile_count", "missile_angle", "missile_speed", "missile_playtime", "torpedo_count", "torpedo_angle", "torpedo_speed", "torpedo_playtime", "autocannon_cooltime", "autocannon_shotcount", "autocannon_shotdelay", "move_speed", "search_ship") VALUES ('none', 1006, 'ship_1006', 'mm_1006', 'mm_content_1006', 'ship_1006', 'ui_class_SS', 'cv_1006', 'SS', 'SSR', 1, 2, 1, '2301', 9, 10, 13, 16, 0, 0, 0, 0, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 20000, 900, 1, 30, 1000, 1000, 1, 30, 1000, 1000, 1, 30, 1000, 1000, 1, 30, 1000, 1000, 1, 30, 1000, 1000, 3000, 3, 100, 10, 100);
INSERT INTO "ship_info" ("MM_model_mainlobby_3d", "idx", "ship_name", "mentalmodel_name", "mentalmodel_content", "name", "class_name", "cv_name", "class", "grade", "grade_num", "armor", "is_produceable", "same_character", "skill01_idx", "skill02_idx", "special_skill_idx", "passive_skill_idx", "skill01_research_count", "skill02_research_count", "special_skill_research_count", "passive_skill_research_count", "attack_autocannon", "attack_cannon", "attack_laser", "attack_missile", "attack_torpedo", "attack_heal", "attack_kleinfield", "attack_negate", "attack_raiden", "defense_autocannon", "defense_cannon", "defense_laser", "defense_missile", "defense_torpedo", "accuracy", "avoid", "BaseCritical", "BaseCriticalDmg", "operation", "luck", "aggro", "repair", "durability", "power", "autocannon_count", "autocannon_angle", "autocannon_speed", "autocannon_playtime", "cannon_count", "cannon_angle", "cannon_speed", "cannon_playtime", "laser_count", "laser_angle", "laser_speed", "laser_playtime", "missile_count", "missile_angle", "missile_speed", "missile_playtime", "torpedo_count", "torpedo_angle", "torpedo_speed", "torpedo_playtime", "autocannon_cooltime", "autocannon_shotcount", "autocannon_shotdelay", "move_speed", "search_ship") VALUES ('none', 1007, 'ship_1007', 'mm_1007', 'mm_content_1007', 'ship_1007', 'ui_class_SS', 'cv_1007', 'SS', 'SSR', 1, 2, 1, '2401', 11, 12, 13, 17, 0, 0, 0, 0, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 20000, 900, 1, 30, 1000, 1000, 1, 30, 1000, 1000, 1, 30, 1000, 1000, 1, 30, 1000, 1000, 1, 30, 20000, 1000, 3000, 3, 100, 10, 100);
INSERT INTO "ship_info" ("MM_model_mainlobby_3d", "idx", "ship_name", "mentalmodel_name", "mentalmodel_content", "name", "class_name", "cv_name", "class", "grade", "grade_num", "armor", "is_produceable", "same_character", "skill01_idx", "skill02_idx", "special_skill_idx", "passive_skill_idx", "skill01_research_count", "skill02_research_count", "special_skill_research_count", "passive_skill_research_count", "attack_autocannon", "attack_cannon", "attack_laser", "attack_missile", "attack_torpedo", "attack_heal", "attack_kleinfield", "attack_negate", "attack_raiden", "defense_autocannon", "defense_cannon", "defense_laser", "defense_missile", "defense_torpedo", "accuracy", "avoid", "BaseCritical", "BaseCriticalDmg", "operation", "luck", "aggro", "repair", "durability", "power", "autocannon_count", "autocannon_angle", "autocannon_speed", "autocannon_playtime", "cannon_count", "cannon_angle", "cannon_speed", "cannon_playtime", "laser_count", "laser_angle", "laser_speed", "laser_playtime", "missile_count", "missile_angle", "missile_speed", "missile_playtime", "torpedo_count", "torpedo_angle", "torpedo_speed", "torpedo_playtime", "autocannon_cooltime", "autocannon_shotcount", "autocannon_shotdelay", "move_speed", "search_ship") VALUES ('none', 1903, 'ship_1901', 'mm_1901', 'mm_content_1901', 'ship_1901', 'ui_class_BC', 'cv_1901', 'BC', 'SR', 2, 2, 0, '1901', 1, 2, 3, 4, 0, 0, 0, 0, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 1000, 1000, 1, 30, 1000, 1000, 1, 30, 1000, 1000, 1, 30, 1000, 1000, 1, 30, 1000, 1000, 1, 30, 20000, 1000, 3000, 3, 100, 10, 100);
INSERT INTO "ship_info" ("MM_model_mainlobby_3d", "idx", "ship_name", "mentalmodel_name", "mentalmodel_content", "name", "class_name", "cv_name", "class", "grade", "grade_num", "armor", "is_produceable", "same_character", "skill01_idx", "skill02_idx", "special_skill_idx", "passive_skill_idx", "skill01_research_count", "skill02_research_count", "special_skill_research_count", "passive_skill_research_count", "attack_autocannon", "attack_cannon", "attack_laser", "attack_missile", "attack_torpedo", "attack_heal", "attack_kleinfield", "attack_negate", "attack_raiden", "defense_autocannon", "defense_cannon", "defense_laser", "defense_missile", "defense_torpedo", "accuracy", "avoid", "BaseCritical", "BaseCriticalDmg", "operation", "luck", "aggro", "repair", "durability", "power", "autocannon_count", "autocannon_angle", "autocannon_speed", "autocannon_playtime", "cannon_count", "cannon_angle", "cannon_speed", "cannon_playtime", "laser_count", "laser_angle", "laser_speed", "laser_playtime", "missile_count", "missile_angle", "missile_speed", "missile_playtime", "torpedo_count", "torpedo_angle", "torpedo_speed", "torpedo_playtime", "autocannon_cooltime", "autocannon_shotcount", "autocannon_shotdelay", "move_speed", "search_ship") VALUES ('none', 1904, 'ship_1901', 'mm_1901', 'mm_content_1901', 'ship_1901', 'ui_class_BC', 'cv_1901', 'BC', 'SR', 2, 2, 0, '2001', 1, 2, 3, 4, 0, 0, 0, 0, 1000, 1000, 1000, 1000, 1000, 1000, 1000, 1000, 1000, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 20000, 1000, 1, 30, 1000, 1000, 1, 30, 1000, 1000, 1, 30, 1000, 1000, 1, 30, 1000, 1000, 1, 30, 1000, 1000, 3000, 3, 100, 10, 100);
-- Art of each ship (names only: the art is not here), read as text by the lobby, warehouse and battle.
UPDATE "ship_info" SET "img" = 'img_' || "idx", "ship_model_3d" = 'ship_model_3d_' || "idx", "MM_idle_animation01" = 'mm_idle_animation01_' || "idx", "MM_touch_animation01" = 'mm_touch_animation01_' || "idx", "face_2d" = 'face_2d_' || "idx", "TL_gacha" = 'tl_gacha_' || "idx", "MM_model_3d" = 'mm_model_3d_' || "idx", "model_3D_warehouse" = 'model_3d_warehouse_' || "idx", "MM_model_2d" = 'mm_model_2d_' || "idx", "MM_victory_animation01" = 'mm_victory_animation01_' || "idx", "model_skill" = 'model_skill_' || "idx", "face_rectangle_2d" = 'face_rectangle_2d_' || "idx", "face_circle_mini_2d" = 'face_circle_mini_2d_' || "idx", "MM_idle_animation02" = 'mm_idle_animation02_' || "idx", "MM_touch_animation02" = 'mm_touch_animation02_' || "idx", "head_2d" = 'head_2d_' || "idx", "bg_2D_ship" = 'bg_2d_ship_' || "idx" WHERE "face_2d" IS NULL;
-- The seeded ships' mental models in the lobby (the main page's character, the PvP defence fleet): a prefab each.
UPDATE "ship_info" SET "MM_model_mainlobby_3d" = 'Prefabs/scene_mainlobby/MentalModel/mm_mainlobby_' || "idx" WHERE "idx" IN (1001, 1002, 1003);
-- The enemy ships' passives (mentalmodel_skill 18-21): 1901 a roar of battle, 1904 a passive sonar, 1902 (the infinite
-- run's first wave) a rapid battle, 1903 (its second) an active sonar; ship 1006's special skill 22 strikes over time.
UPDATE "ship_info" SET "passive_skill_idx" = 21 WHERE "idx" = 1901;
UPDATE "ship_info" SET "passive_skill_idx" = 19 WHERE "idx" = 1904;
UPDATE "ship_info" SET "passive_skill_idx" = 20 WHERE "idx" = 1902;
UPDATE "ship_info" SET "passive_skill_idx" = 18 WHERE "idx" = 1903;
UPDATE "ship_info" SET "special_skill_idx" = 22 WHERE "idx" = 1006;

CREATE TABLE "ship_level_augment" (
  "autocannon_cooltime" INTEGER,
  "attack_cannon" INTEGER,
  "power" INTEGER,
  "attack_autocannon" INTEGER,
  "attack_laser" INTEGER,
  "attack_missile" INTEGER,
  "attack_torpedo" INTEGER,
  "attack_heal" INTEGER,
  "attack_kleinfield" INTEGER,
  "attack_negate" INTEGER,
  "attack_raiden" INTEGER,
  "defense_autocannon" INTEGER,
  "defense_cannon" INTEGER,
  "defense_laser" INTEGER,
  "defense_missile" INTEGER,
  "defense_torpedo" INTEGER,
  "accuracy" INTEGER,
  "avoid" INTEGER,
  "BaseCritical" INTEGER,
  "BaseCriticalDmg" INTEGER,
  "luck" INTEGER,
  "operation" INTEGER,
  "idx" INTEGER,
  "repair" INTEGER,
  "durability" INTEGER,
  "move_speed" INTEGER,
  "search_ship" INTEGER,
  "aggro" INTEGER
);
INSERT INTO "ship_level_augment" ("idx", "attack_autocannon", "attack_cannon", "attack_laser", "attack_missile", "attack_torpedo", "attack_heal", "attack_kleinfield", "attack_negate", "attack_raiden", "defense_autocannon", "defense_cannon", "defense_laser", "defense_missile", "defense_torpedo", "accuracy", "avoid", "BaseCritical", "BaseCriticalDmg", "operation", "luck", "aggro", "repair", "durability", "power", "move_speed", "search_ship", "autocannon_cooltime") VALUES (1001, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10);
INSERT INTO "ship_level_augment" ("idx", "attack_autocannon", "attack_cannon", "attack_laser", "attack_missile", "attack_torpedo", "attack_heal", "attack_kleinfield", "attack_negate", "attack_raiden", "defense_autocannon", "defense_cannon", "defense_laser", "defense_missile", "defense_torpedo", "accuracy", "avoid", "BaseCritical", "BaseCriticalDmg", "operation", "luck", "aggro", "repair", "durability", "power", "move_speed", "search_ship", "autocannon_cooltime") VALUES (1002, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10);
INSERT INTO "ship_level_augment" ("idx", "attack_autocannon", "attack_cannon", "attack_laser", "attack_missile", "attack_torpedo", "attack_heal", "attack_kleinfield", "attack_negate", "attack_raiden", "defense_autocannon", "defense_cannon", "defense_laser", "defense_missile", "defense_torpedo", "accuracy", "avoid", "BaseCritical", "BaseCriticalDmg", "operation", "luck", "aggro", "repair", "durability", "power", "move_speed", "search_ship", "autocannon_cooltime") VALUES (1003, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10);
INSERT INTO "ship_level_augment" ("idx", "attack_autocannon", "attack_cannon", "attack_laser", "attack_missile", "attack_torpedo", "attack_heal", "attack_kleinfield", "attack_negate", "attack_raiden", "defense_autocannon", "defense_cannon", "defense_laser", "defense_missile", "defense_torpedo", "accuracy", "avoid", "BaseCritical", "BaseCriticalDmg", "operation", "luck", "aggro", "repair", "durability", "power", "move_speed", "search_ship", "autocannon_cooltime") VALUES (1901, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10);
INSERT INTO "ship_level_augment" ("idx", "attack_autocannon", "attack_cannon", "attack_laser", "attack_missile", "attack_torpedo", "attack_heal", "attack_kleinfield", "attack_negate", "attack_raiden", "defense_autocannon", "defense_cannon", "defense_laser", "defense_missile", "defense_torpedo", "accuracy", "avoid", "BaseCritical", "BaseCriticalDmg", "operation", "luck", "aggro", "repair", "durability", "power", "move_speed", "search_ship", "autocannon_cooltime") VALUES (1904, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10);
INSERT INTO "ship_level_augment" ("idx", "attack_autocannon", "attack_cannon", "attack_laser", "attack_missile", "attack_torpedo", "attack_heal", "attack_kleinfield", "attack_negate", "attack_raiden", "defense_autocannon", "defense_cannon", "defense_laser", "defense_missile", "defense_torpedo", "accuracy", "avoid", "BaseCritical", "BaseCriticalDmg", "operation", "luck", "aggro", "repair", "durability", "power", "move_speed", "search_ship", "autocannon_cooltime") VALUES (1905, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10);
INSERT INTO "ship_level_augment" ("idx", "attack_autocannon", "attack_cannon", "attack_laser", "attack_missile", "attack_torpedo", "attack_heal", "attack_kleinfield", "attack_negate", "attack_raiden", "defense_autocannon", "defense_cannon", "defense_laser", "defense_missile", "defense_torpedo", "accuracy", "avoid", "BaseCritical", "BaseCriticalDmg", "operation", "luck", "aggro", "repair", "durability", "power", "move_speed", "search_ship", "autocannon_cooltime") VALUES (1902, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10);
INSERT INTO "ship_level_augment" ("idx", "attack_autocannon", "attack_cannon", "attack_laser", "attack_missile", "attack_torpedo", "attack_heal", "attack_kleinfield", "attack_negate", "attack_raiden", "defense_autocannon", "defense_cannon", "defense_laser", "defense_missile", "defense_torpedo", "accuracy", "avoid", "BaseCritical", "BaseCriticalDmg", "operation", "luck", "aggro", "repair", "durability", "power", "move_speed", "search_ship", "autocannon_cooltime") VALUES (1903, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10);
INSERT INTO "ship_level_augment" ("idx", "attack_autocannon", "attack_cannon", "attack_laser", "attack_missile", "attack_torpedo", "attack_heal", "attack_kleinfield", "attack_negate", "attack_raiden", "defense_autocannon", "defense_cannon", "defense_laser", "defense_missile", "defense_torpedo", "accuracy", "avoid", "BaseCritical", "BaseCriticalDmg", "operation", "luck", "aggro", "repair", "durability", "power", "move_speed", "search_ship", "autocannon_cooltime") VALUES (1004, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10);
INSERT INTO "ship_level_augment" ("idx", "attack_autocannon", "attack_cannon", "attack_laser", "attack_missile", "attack_torpedo", "attack_heal", "attack_kleinfield", "attack_negate", "attack_raiden", "defense_autocannon", "defense_cannon", "defense_laser", "defense_missile", "defense_torpedo", "accuracy", "avoid", "BaseCritical", "BaseCriticalDmg", "operation", "luck", "aggro", "repair", "durability", "power", "move_speed", "search_ship", "autocannon_cooltime") VALUES (1005, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10);
INSERT INTO "ship_level_augment" ("idx", "attack_autocannon", "attack_cannon", "attack_laser", "attack_missile", "attack_torpedo", "attack_heal", "attack_kleinfield", "attack_negate", "attack_raiden", "defense_autocannon", "defense_cannon", "defense_laser", "defense_missile", "defense_torpedo", "accuracy", "avoid", "BaseCritical", "BaseCriticalDmg", "operation", "luck", "aggro", "repair", "durability", "power", "move_speed", "search_ship", "autocannon_cooltime") VALUES (1006, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10);
INSERT INTO "ship_level_augment" ("idx", "attack_autocannon", "attack_cannon", "attack_laser", "attack_missile", "attack_torpedo", "attack_heal", "attack_kleinfield", "attack_negate", "attack_raiden", "defense_autocannon", "defense_cannon", "defense_laser", "defense_missile", "defense_torpedo", "accuracy", "avoid", "BaseCritical", "BaseCriticalDmg", "operation", "luck", "aggro", "repair", "durability", "power", "move_speed", "search_ship", "autocannon_cooltime") VALUES (1007, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10);

CREATE TABLE "ship_text" (
  "code" TEXT,
  "ko_kr" TEXT,
  "ja_jp" TEXT,
  "en_us" TEXT,
  "ch_zn" TEXT
);
INSERT INTO "ship_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ship_1001', 'Ship 1001', 'Ship 1001', 'Ship 1001', 'Ship 1001');
INSERT INTO "ship_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ship_1002', 'Ship 1002', 'Ship 1002', 'Ship 1002', 'Ship 1002');
INSERT INTO "ship_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ship_1003', 'Ship 1003', 'Ship 1003', 'Ship 1003', 'Ship 1003');
INSERT INTO "ship_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ship_1901', 'Ship 1901', 'Ship 1901', 'Ship 1901', 'Ship 1901');
INSERT INTO "ship_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ship_1004', 'Ship 1004', 'Ship 1004', 'Ship 1004', 'Ship 1004');
INSERT INTO "ship_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ship_1005', 'Ship 1005', 'Ship 1005', 'Ship 1005', 'Ship 1005');
INSERT INTO "ship_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ship_1006', 'Ship 1006', 'Ship 1006', 'Ship 1006', 'Ship 1006');
INSERT INTO "ship_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ship_1007', 'Ship 1007', 'Ship 1007', 'Ship 1007', 'Ship 1007');

CREATE TABLE "shiplevel_info" (
  "experience_max" INTEGER,
  "level" INTEGER
);
INSERT INTO "shiplevel_info" ("level", "experience_max") VALUES (1, 100);
INSERT INTO "shiplevel_info" ("level", "experience_max") VALUES (2, 200);
INSERT INTO "shiplevel_info" ("level", "experience_max") VALUES (3, 300);
INSERT INTO "shiplevel_info" ("level", "experience_max") VALUES (4, 400);
INSERT INTO "shiplevel_info" ("level", "experience_max") VALUES (5, 500);

CREATE TABLE "shop_info" (
  "platform" TEXT,
  "currency_type" INTEGER,
  "label" TEXT,
  "idx" INTEGER,
  "currency_price" INTEGER,
  "item_index" INTEGER,
  "shop_type" TEXT,
  "sale_price" INTEGER,
  "priority" INTEGER,
  "item_count" INTEGER,
  "is_limited" INTEGER,
  "limited_cycle" INTEGER,
  "limited_quantity" INTEGER,
  "is_random" INTEGER
);
INSERT INTO "shop_info" ("idx", "shop_type", "priority", "item_index", "item_count", "currency_type", "currency_price", "sale_price", "label", "is_limited", "limited_cycle", "limited_quantity", "is_random", "platform") VALUES (6001, 'dia_shop', 1, 3007, 1, 107, 6000, 0, '0', 0, 0, 0, 0, 'aos');
INSERT INTO "shop_info" ("idx", "shop_type", "priority", "item_index", "item_count", "currency_type", "currency_price", "sale_price", "label", "is_limited", "limited_cycle", "limited_quantity", "is_random", "platform") VALUES (6002, 'package_shop', 2, 3001, 1, 100, 20, 0, '0', 0, 0, 0, 0, 'aos');
INSERT INTO "shop_info" ("idx", "shop_type", "priority", "item_index", "item_count", "currency_type", "currency_price", "sale_price", "label", "is_limited", "limited_cycle", "limited_quantity", "is_random", "platform") VALUES (6003, 'gold_shop', 3, 3001, 1, 100, 30, 0, '0', 0, 0, 0, 0, 'aos');
INSERT INTO "shop_info" ("idx", "shop_type", "priority", "item_index", "item_count", "currency_type", "currency_price", "sale_price", "label", "is_limited", "limited_cycle", "limited_quantity", "is_random", "platform") VALUES (6004, 'pvp_shop', 4, 3001, 1, 100, 40, 0, '0', 0, 0, 0, 0, 'aos');
INSERT INTO "shop_info" ("idx", "shop_type", "priority", "item_index", "item_count", "currency_type", "currency_price", "sale_price", "label", "is_limited", "limited_cycle", "limited_quantity", "is_random", "platform") VALUES (6005, 'raid_shop', 5, 3001, 1, 100, 50, 0, '0', 0, 0, 0, 0, 'aos');
INSERT INTO "shop_info" ("idx", "shop_type", "priority", "item_index", "item_count", "currency_type", "currency_price", "sale_price", "label", "is_limited", "limited_cycle", "limited_quantity", "is_random", "platform") VALUES (6006, 'material_shop', 1, 3003, 1, 100, 10, 0, '0', 0, 0, 0, 0, 'all');
INSERT INTO "shop_info" ("idx", "shop_type", "priority", "item_index", "item_count", "currency_type", "currency_price", "sale_price", "label", "is_limited", "limited_cycle", "limited_quantity", "is_random", "platform") VALUES (6007, 'material_shop', 2, 3005, 1, 101, 800, 600, '0', 0, 0, 0, 0, 'all');
INSERT INTO "shop_info" ("idx", "shop_type", "priority", "item_index", "item_count", "currency_type", "currency_price", "sale_price", "label", "is_limited", "limited_cycle", "limited_quantity", "is_random", "platform") VALUES (6008, 'material_shop', 3, 3006, 1, 100, 30, 0, '0', 0, 0, 0, 1, 'all');
INSERT INTO "shop_info" ("idx", "shop_type", "priority", "item_index", "item_count", "currency_type", "currency_price", "sale_price", "label", "is_limited", "limited_cycle", "limited_quantity", "is_random", "platform") VALUES (6011, 'pvp_shop', 11, 3001, 2, 105, 20, 0, 'hot', 0, 0, 0, 0, 'aos');
INSERT INTO "shop_info" ("idx", "shop_type", "priority", "item_index", "item_count", "currency_type", "currency_price", "sale_price", "label", "is_limited", "limited_cycle", "limited_quantity", "is_random", "platform") VALUES (6012, 'pvp_shop', 12, 3002, 1, 105, 500, 0, '0', 0, 0, 0, 0, 'aos');
INSERT INTO "shop_info" ("idx", "shop_type", "priority", "item_index", "item_count", "currency_type", "currency_price", "sale_price", "label", "is_limited", "limited_cycle", "limited_quantity", "is_random", "platform") VALUES (6013, 'raid_shop', 13, 3001, 1, 106, 30, 0, 'new', 0, 0, 0, 0, 'aos');
INSERT INTO "shop_info" ("idx", "shop_type", "priority", "item_index", "item_count", "currency_type", "currency_price", "sale_price", "label", "is_limited", "limited_cycle", "limited_quantity", "is_random", "platform") VALUES (6014, 'raid_shop', 14, 3002, 1, 106, 80, 60, '0', 0, 0, 0, 0, 'aos');

CREATE TABLE "shop_name_text" (
  "code" TEXT,
  "ko_kr" TEXT,
  "ja_jp" TEXT,
  "en_us" TEXT,
  "ch_zn" TEXT
);
INSERT INTO "shop_name_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('shop_name_dia_shop', 'dia shop', 'dia shop', 'dia shop', 'dia shop');
INSERT INTO "shop_name_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('shop_name_package_shop', 'package shop', 'package shop', 'package shop', 'package shop');
INSERT INTO "shop_name_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('shop_name_gold_shop', 'gold shop', 'gold shop', 'gold shop', 'gold shop');
INSERT INTO "shop_name_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('shop_name_pvp_shop', 'pvp shop', 'pvp shop', 'pvp shop', 'pvp shop');
INSERT INTO "shop_name_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('shop_name_raid_shop', 'raid shop', 'raid shop', 'raid shop', 'raid shop');
INSERT INTO "shop_name_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('shop_name_material_shop', 'material shop', 'material shop', 'material shop', 'material shop');

CREATE TABLE "shop_type_info" (
  "shop_type" TEXT,
  "name_text" TEXT,
  "shop_icon" TEXT,
  "list_type" TEXT,
  "shop_order" INTEGER,
  "auto_package_open" INTEGER
);
INSERT INTO "shop_type_info" ("shop_type", "name_text", "shop_icon", "list_type", "shop_order", "auto_package_open") VALUES ('dia_shop', 'shop_name_dia_shop', 'icon_shop_dia_shop', '4', 1, 0);
INSERT INTO "shop_type_info" ("shop_type", "name_text", "shop_icon", "list_type", "shop_order", "auto_package_open") VALUES ('material_shop', 'shop_name_material_shop', 'icon_shop_material_shop', '3', 2, 0);
INSERT INTO "shop_type_info" ("shop_type", "name_text", "shop_icon", "list_type", "shop_order", "auto_package_open") VALUES ('package_shop', 'shop_name_package_shop', 'icon_shop_package_shop', '1', 0, 0);
INSERT INTO "shop_type_info" ("shop_type", "name_text", "shop_icon", "list_type", "shop_order", "auto_package_open") VALUES ('gold_shop', 'shop_name_gold_shop', 'icon_shop_gold_shop', '1', 0, 0);
INSERT INTO "shop_type_info" ("shop_type", "name_text", "shop_icon", "list_type", "shop_order", "auto_package_open") VALUES ('pvp_shop', 'shop_name_pvp_shop', 'icon_shop_pvp_shop', '1', 0, 0);
INSERT INTO "shop_type_info" ("shop_type", "name_text", "shop_icon", "list_type", "shop_order", "auto_package_open") VALUES ('raid_shop', 'shop_name_raid_shop', 'icon_shop_raid_shop', '1', 0, 0);

CREATE TABLE "simulationstage_info" (
  "tacticsmap_idx" INTEGER,
  "name" TEXT,
  "idx" INTEGER,
  "goal" INTEGER,
  "goal_value" TEXT,
  "comment1" TEXT,
  "comment2" TEXT,
  "recommend_power" INTEGER
);
INSERT INTO "simulationstage_info" ("idx", "name", "tacticsmap_idx", "goal", "goal_value", "comment1", "comment2", "recommend_power") VALUES (14001, 'simul_name_1', 1, 0, '', '', 'simul_comment_ready', 2000);
INSERT INTO "simulationstage_info" ("idx", "name", "tacticsmap_idx", "goal", "goal_value", "comment1", "comment2", "recommend_power") VALUES (14002, 'simul_name_2', 1, 6, '11001', 'simul_comment_need_stage', 'simul_comment_ready', 2500);
INSERT INTO "simulationstage_info" ("idx", "name", "tacticsmap_idx", "goal", "goal_value", "comment1", "comment2", "recommend_power") VALUES (14003, 'simul_name_3', 1, 4, '1101', 'simul_comment_need_1002', 'simul_comment_ready', 3500);

CREATE TABLE "skill_research" (
  "idx" INTEGER,
  "research_item01_idx" INTEGER,
  "research_item02_idx" INTEGER,
  "research_item03_idx" INTEGER,
  "research_item04_idx" INTEGER,
  "research_item05_idx" INTEGER,
  "research_item06_idx" INTEGER,
  "research_item07_idx" INTEGER,
  "research_item08_idx" INTEGER,
  "research_item09_idx" INTEGER,
  "research_item10_idx" INTEGER,
  "research_item11_idx" INTEGER,
  "research_item12_idx" INTEGER,
  "research_item13_idx" INTEGER,
  "research_item14_idx" INTEGER,
  "research_item15_idx" INTEGER
);
INSERT INTO "skill_research" ("idx", "research_item01_idx", "research_item02_idx", "research_item03_idx", "research_item04_idx", "research_item05_idx", "research_item06_idx", "research_item07_idx", "research_item08_idx", "research_item09_idx", "research_item10_idx", "research_item11_idx", "research_item12_idx", "research_item13_idx", "research_item14_idx", "research_item15_idx") VALUES (1, 1, 2, 1, 2, 1, 2, 1, 2, 1, 2, 1, 2, 1, 2, 1);

CREATE TABLE "skill_research_item" (
  "icon" TEXT,
  "research_value_type" TEXT,
  "research_value" INTEGER,
  "operation_type" INTEGER,
  "idx" INTEGER,
  "unit_text" TEXT,
  "research_material_count" INTEGER,
  "stat_name" TEXT,
  "name" TEXT
);
INSERT INTO "skill_research_item" ("idx", "icon", "research_value_type", "research_value", "operation_type", "unit_text", "research_material_count", "stat_name", "name") VALUES (1, 'icon_research_1', 'value', 10, 0, 'ui_unit_1', 1, 'ui_research_stat_1', 'research_name_1');
INSERT INTO "skill_research_item" ("idx", "icon", "research_value_type", "research_value", "operation_type", "unit_text", "research_material_count", "stat_name", "name") VALUES (2, 'icon_research_2', 'ongoing_time', 10, 0, 'ui_unit_2', 1, 'ui_research_stat_2', 'research_name_2');

CREATE TABLE "skill_research_text" (
  "code" TEXT,
  "ko_kr" TEXT,
  "ja_jp" TEXT,
  "en_us" TEXT,
  "ch_zn" TEXT
);
INSERT INTO "skill_research_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('research_name_1', 'Research 1', 'Research 1', 'Research 1', 'Research 1');
INSERT INTO "skill_research_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('research_name_2', 'Research 2', 'Research 2', 'Research 2', 'Research 2');

CREATE TABLE "skill_text" (
  "code" TEXT,
  "ko_kr" TEXT,
  "ja_jp" TEXT,
  "en_us" TEXT,
  "ch_zn" TEXT
);
INSERT INTO "skill_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('skill_name_1', 'Skill 1', 'Skill 1', 'Skill 1', 'Skill 1');
INSERT INTO "skill_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('skill_desc_1', 'Skill 1 description', 'Skill 1 description', 'Skill 1 description', 'Skill 1 description');
INSERT INTO "skill_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('skill_name_2', 'Skill 2', 'Skill 2', 'Skill 2', 'Skill 2');
INSERT INTO "skill_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('skill_desc_2', 'Skill 2 description', 'Skill 2 description', 'Skill 2 description', 'Skill 2 description');
INSERT INTO "skill_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('skill_name_3', 'Skill 3', 'Skill 3', 'Skill 3', 'Skill 3');
INSERT INTO "skill_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('skill_desc_3', 'Skill 3 description', 'Skill 3 description', 'Skill 3 description', 'Skill 3 description');
INSERT INTO "skill_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('skill_name_4', 'Skill 4', 'Skill 4', 'Skill 4', 'Skill 4');
INSERT INTO "skill_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('skill_desc_4', 'Skill 4 description', 'Skill 4 description', 'Skill 4 description', 'Skill 4 description');
INSERT INTO "skill_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('skill_name_5', 'Skill 5', 'Skill 5', 'Skill 5', 'Skill 5');
INSERT INTO "skill_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('skill_desc_5', 'Skill 5 description', 'Skill 5 description', 'Skill 5 description', 'Skill 5 description');
INSERT INTO "skill_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('skill_name_6', 'Skill 6', 'Skill 6', 'Skill 6', 'Skill 6');
INSERT INTO "skill_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('skill_desc_6', 'Skill 6 description', 'Skill 6 description', 'Skill 6 description', 'Skill 6 description');
INSERT INTO "skill_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('skill_name_7', 'Skill 7', 'Skill 7', 'Skill 7', 'Skill 7');
INSERT INTO "skill_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('skill_desc_7', 'Skill 7 description', 'Skill 7 description', 'Skill 7 description', 'Skill 7 description');
INSERT INTO "skill_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('skill_name_8', 'Skill 8', 'Skill 8', 'Skill 8', 'Skill 8');
INSERT INTO "skill_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('skill_desc_8', 'Skill 8 description', 'Skill 8 description', 'Skill 8 description', 'Skill 8 description');
INSERT INTO "skill_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('skill_name_9', 'Skill 9', 'Skill 9', 'Skill 9', 'Skill 9');
INSERT INTO "skill_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('skill_desc_9', 'Skill 9 description', 'Skill 9 description', 'Skill 9 description', 'Skill 9 description');
INSERT INTO "skill_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('skill_name_10', 'Skill 10', 'Skill 10', 'Skill 10', 'Skill 10');
INSERT INTO "skill_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('skill_desc_10', 'Skill 10 description', 'Skill 10 description', 'Skill 10 description', 'Skill 10 description');
INSERT INTO "skill_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('skill_name_11', 'Skill 11', 'Skill 11', 'Skill 11', 'Skill 11');
INSERT INTO "skill_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('skill_desc_11', 'Skill 11 description', 'Skill 11 description', 'Skill 11 description', 'Skill 11 description');
INSERT INTO "skill_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('skill_name_12', 'Skill 12', 'Skill 12', 'Skill 12', 'Skill 12');
INSERT INTO "skill_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('skill_desc_12', 'Skill 12 description', 'Skill 12 description', 'Skill 12 description', 'Skill 12 description');
INSERT INTO "skill_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('skill_name_13', 'Skill 13', 'Skill 13', 'Skill 13', 'Skill 13');
INSERT INTO "skill_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('skill_desc_13', 'Skill 13 description', 'Skill 13 description', 'Skill 13 description', 'Skill 13 description');
INSERT INTO "skill_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('skill_name_14', 'Skill 14', 'Skill 14', 'Skill 14', 'Skill 14');
INSERT INTO "skill_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('skill_desc_14', 'Skill 14 description', 'Skill 14 description', 'Skill 14 description', 'Skill 14 description');
INSERT INTO "skill_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('skill_name_15', 'Skill 15', 'Skill 15', 'Skill 15', 'Skill 15');
INSERT INTO "skill_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('skill_desc_15', 'Skill 15 description', 'Skill 15 description', 'Skill 15 description', 'Skill 15 description');
INSERT INTO "skill_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('skill_name_16', 'Skill 16', 'Skill 16', 'Skill 16', 'Skill 16');
INSERT INTO "skill_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('skill_desc_16', 'Skill 16 description', 'Skill 16 description', 'Skill 16 description', 'Skill 16 description');
INSERT INTO "skill_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('skill_name_17', 'Skill 17', 'Skill 17', 'Skill 17', 'Skill 17');
INSERT INTO "skill_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('skill_desc_17', 'Skill 17 description', 'Skill 17 description', 'Skill 17 description', 'Skill 17 description');
INSERT INTO "skill_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('skill_name_18', 'Skill 18', 'Skill 18', 'Skill 18', 'Skill 18');
INSERT INTO "skill_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('skill_desc_18', 'Skill 18 description', 'Skill 18 description', 'Skill 18 description', 'Skill 18 description');
INSERT INTO "skill_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('skill_name_19', 'Skill 19', 'Skill 19', 'Skill 19', 'Skill 19');
INSERT INTO "skill_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('skill_desc_19', 'Skill 19 description', 'Skill 19 description', 'Skill 19 description', 'Skill 19 description');
INSERT INTO "skill_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('skill_name_20', 'Skill 20', 'Skill 20', 'Skill 20', 'Skill 20');
INSERT INTO "skill_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('skill_desc_20', 'Skill 20 description', 'Skill 20 description', 'Skill 20 description', 'Skill 20 description');
INSERT INTO "skill_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('skill_name_21', 'Skill 21', 'Skill 21', 'Skill 21', 'Skill 21');
INSERT INTO "skill_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('skill_desc_21', 'Skill 21 description', 'Skill 21 description', 'Skill 21 description', 'Skill 21 description');
INSERT INTO "skill_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('skill_name_22', 'Skill 22', 'Skill 22', 'Skill 22', 'Skill 22');
INSERT INTO "skill_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('skill_desc_22', 'Skill 22 description', 'Skill 22 description', 'Skill 22 description', 'Skill 22 description');

CREATE TABLE "slang_text_list" (
  "code" TEXT,
  "ko_kr" TEXT,
  "ja_jp" TEXT,
  "en_us" TEXT,
  "ch_zn" TEXT
);
INSERT INTO "slang_text_list" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('slang_1', 'badword1', 'badword1', 'badword1', 'badword1');
INSERT INTO "slang_text_list" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('slang_2', 'badword2', 'badword2', 'badword2', 'badword2');

CREATE TABLE "specialty_text" (
  "code" TEXT,
  "ko_kr" TEXT,
  "ja_jp" TEXT,
  "en_us" TEXT,
  "ch_zn" TEXT
);
INSERT INTO "specialty_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('specialty_01', 'Specialty 1', 'Specialty 1', 'Specialty 1', 'Specialty 1');
INSERT INTO "specialty_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('specialty_02', 'Specialty 2', 'Specialty 2', 'Specialty 2', 'Specialty 2');
INSERT INTO "specialty_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('specialty_03', 'Specialty 3', 'Specialty 3', 'Specialty 3', 'Specialty 3');
INSERT INTO "specialty_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('specialty_04', 'Specialty 4', 'Specialty 4', 'Specialty 4', 'Specialty 4');
INSERT INTO "specialty_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('specialty_05', 'Specialty 5', 'Specialty 5', 'Specialty 5', 'Specialty 5');

CREATE TABLE "stage_info" (
  "chapter_idx" INTEGER,
  "name" TEXT,
  "stage_Text" TEXT,
  "idx" INTEGER,
  "chapter_text" TEXT,
  "story_image" TEXT,
  "goal1" INTEGER,
  "story_begin" TEXT,
  "strategymap_idx" INTEGER,
  "story_end" TEXT,
  "goal2" INTEGER,
  "goal3" INTEGER,
  "recommend_power" INTEGER
);
INSERT INTO "stage_info" ("idx", "chapter_idx", "name", "stage_Text", "chapter_text", "story_image", "story_begin", "story_end", "strategymap_idx", "goal1", "goal2", "goal3", "recommend_power") VALUES (11001, 11000, 'stage_name_11001', 'stage_text_11001', 'chapter_num_11000', 'story_img_11001', 'Prefabs/scene_global/dialogs/prefab_story_11001', '0', 101, 1, 2, 3, 1500);
INSERT INTO "stage_info" ("idx", "chapter_idx", "name", "stage_Text", "chapter_text", "story_image", "story_begin", "story_end", "strategymap_idx", "goal1", "goal2", "goal3", "recommend_power") VALUES (11002, 11000, 'stage_name_11002', 'stage_text_11002', 'chapter_num_11000', 'story_img_11002', '0', '0', 102, 1, 2, 3, 2000);
INSERT INTO "stage_info" ("idx", "chapter_idx", "name", "stage_Text", "chapter_text", "story_image", "story_begin", "story_end", "strategymap_idx", "goal1", "goal2", "goal3", "recommend_power") VALUES (11003, 11000, 'stage_name_11003', 'stage_text_11003', 'chapter_num_11000', 'story_img_11003', '0', '0', 103, 1, 2, 3, 2500);
INSERT INTO "stage_info" ("idx", "chapter_idx", "name", "stage_Text", "chapter_text", "story_image", "story_begin", "story_end", "strategymap_idx", "goal1", "goal2", "goal3", "recommend_power") VALUES (11101, 11100, 'stage_name_11101', 'stage_text_11001', 'chapter_num_11100', 'story_img_11001', '0', '0', 101, 1, 2, 3, 3000);
INSERT INTO "stage_info" ("idx", "chapter_idx", "name", "stage_Text", "chapter_text", "story_image", "story_begin", "story_end", "strategymap_idx", "goal1", "goal2", "goal3", "recommend_power") VALUES (11102, 11100, 'stage_name_11102', 'stage_text_11002', 'chapter_num_11100', 'story_img_11002', '0', '0', 102, 1, 2, 3, 3500);
INSERT INTO "stage_info" ("idx", "chapter_idx", "name", "stage_Text", "chapter_text", "story_image", "story_begin", "story_end", "strategymap_idx", "goal1", "goal2", "goal3", "recommend_power") VALUES (11103, 11100, 'stage_name_11103', 'stage_text_11003', 'chapter_num_11100', 'story_img_11003', '0', '0', 103, 1, 2, 3, 4000);

CREATE TABLE "stage_text" (
  "code" TEXT,
  "ko_kr" TEXT,
  "ja_jp" TEXT,
  "en_us" TEXT,
  "ch_zn" TEXT
);
INSERT INTO "stage_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('chapter_name_11000', 'First Sea', 'First Sea', 'First Sea', 'First Sea');
INSERT INTO "stage_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('chapter_num_11000', '1', '1', '1', '1');
INSERT INTO "stage_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('chapter_name_11100', 'First Sea (Hard)', 'First Sea (Hard)', 'First Sea (Hard)', 'First Sea (Hard)');
INSERT INTO "stage_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('chapter_num_11100', 'H1', 'H1', 'H1', 'H1');
INSERT INTO "stage_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('stage_name_11101', 'Hard 1-1', 'Hard 1-1', 'Hard 1-1', 'Hard 1-1');
INSERT INTO "stage_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('stage_name_11102', 'Hard 1-2', 'Hard 1-2', 'Hard 1-2', 'Hard 1-2');
INSERT INTO "stage_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('stage_name_11103', 'Hard 1-3', 'Hard 1-3', 'Hard 1-3', 'Hard 1-3');
INSERT INTO "stage_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('stage_name_11001', 'Stage 1-1', 'Stage 1-1', 'Stage 1-1', 'Stage 1-1');
INSERT INTO "stage_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('stage_text_11001', 'Stage 1', 'Stage 1', 'Stage 1', 'Stage 1');
INSERT INTO "stage_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('hidden_name_1', 'Hidden 1', 'Hidden 1', 'Hidden 1', 'Hidden 1');
INSERT INTO "stage_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('hidden_tip_title', 'Hidden stage', 'Hidden stage', 'Hidden stage', 'Hidden stage');
INSERT INTO "stage_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('hidden_tip_text_11000', 'Win every stage of First Sea to open it.', 'Win every stage of First Sea to open it.', 'Win every stage of First Sea to open it.', 'Win every stage of First Sea to open it.');
INSERT INTO "stage_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('goal_desc_1', 'Goal 1', 'Goal 1', 'Goal 1', 'Goal 1');
INSERT INTO "stage_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('stage_13001', 'Daily mode 1', 'Daily mode 1', 'Daily mode 1', 'Daily mode 1');
INSERT INTO "stage_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('daily_name_1', 'Daily 1', 'Daily 1', 'Daily 1', 'Daily 1');
INSERT INTO "stage_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('daily_name_hard_1', 'Daily 1 (Hard)', 'Daily 1 (Hard)', 'Daily 1 (Hard)', 'Daily 1 (Hard)');
INSERT INTO "stage_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('daily_name_hard_2', 'Daily 2 (Hard)', 'Daily 2 (Hard)', 'Daily 2 (Hard)', 'Daily 2 (Hard)');
INSERT INTO "stage_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('daily_name_hard_3', 'Daily 3 (Hard)', 'Daily 3 (Hard)', 'Daily 3 (Hard)', 'Daily 3 (Hard)');
INSERT INTO "stage_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('simul_name_1', 'Simulation 1', 'Simulation 1', 'Simulation 1', 'Simulation 1');
INSERT INTO "stage_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('infinite_name_1', 'Wave 1', 'Wave 1', 'Wave 1', 'Wave 1');
INSERT INTO "stage_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('stage_name_11002', 'Stage 1-2', 'Stage 1-2', 'Stage 1-2', 'Stage 1-2');
INSERT INTO "stage_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('stage_text_11002', 'Stage 2', 'Stage 2', 'Stage 2', 'Stage 2');
INSERT INTO "stage_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('hidden_name_2', 'Hidden 2', 'Hidden 2', 'Hidden 2', 'Hidden 2');
INSERT INTO "stage_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('goal_desc_2', 'Goal 2', 'Goal 2', 'Goal 2', 'Goal 2');
INSERT INTO "stage_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('stage_13002', 'Daily mode 2', 'Daily mode 2', 'Daily mode 2', 'Daily mode 2');
INSERT INTO "stage_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('daily_name_2', 'Daily 2', 'Daily 2', 'Daily 2', 'Daily 2');
INSERT INTO "stage_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('simul_name_2', 'Simulation 2', 'Simulation 2', 'Simulation 2', 'Simulation 2');
INSERT INTO "stage_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('infinite_name_2', 'Wave 2', 'Wave 2', 'Wave 2', 'Wave 2');
INSERT INTO "stage_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('stage_name_11003', 'Stage 1-3', 'Stage 1-3', 'Stage 1-3', 'Stage 1-3');
INSERT INTO "stage_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('stage_text_11003', 'Stage 3', 'Stage 3', 'Stage 3', 'Stage 3');
INSERT INTO "stage_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('hidden_name_3', 'Hidden 3', 'Hidden 3', 'Hidden 3', 'Hidden 3');
INSERT INTO "stage_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('goal_desc_3', 'Goal 3', 'Goal 3', 'Goal 3', 'Goal 3');
INSERT INTO "stage_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('stage_13003', 'Daily mode 3', 'Daily mode 3', 'Daily mode 3', 'Daily mode 3');
INSERT INTO "stage_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('daily_name_3', 'Daily 3', 'Daily 3', 'Daily 3', 'Daily 3');
INSERT INTO "stage_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('simul_name_3', 'Simulation 3', 'Simulation 3', 'Simulation 3', 'Simulation 3');
INSERT INTO "stage_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('infinite_name_3', 'Wave 3', 'Wave 3', 'Wave 3', 'Wave 3');
INSERT INTO "stage_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('challenge_1', 'Challenge 1', 'Challenge 1', 'Challenge 1', 'Challenge 1');
INSERT INTO "stage_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('challenge_2', 'Challenge 2', 'Challenge 2', 'Challenge 2', 'Challenge 2');
INSERT INTO "stage_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('challenge_3', 'Challenge 3', 'Challenge 3', 'Challenge 3', 'Challenge 3');
INSERT INTO "stage_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('challenge_4', 'Challenge 4', 'Challenge 4', 'Challenge 4', 'Challenge 4');
INSERT INTO "stage_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('challenge_5', 'Challenge 5', 'Challenge 5', 'Challenge 5', 'Challenge 5');
INSERT INTO "stage_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('challenge_6', 'Challenge 6', 'Challenge 6', 'Challenge 6', 'Challenge 6');
INSERT INTO "stage_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('simul_comment_done', 'simul comment done', 'simul comment done', 'simul comment done', 'simul comment done');
INSERT INTO "stage_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('simul_comment_ready', 'Ready to sortie', 'Ready to sortie', 'Ready to sortie', 'Ready to sortie');
INSERT INTO "stage_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('simul_comment_need_1002', 'Sortie with ship_1002', 'Sortie with ship_1002', 'Sortie with ship_1002', 'Sortie with ship_1002');
INSERT INTO "stage_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('simul_comment_need_level', 'Reach level 10', 'Reach level 10', 'Reach level 10', 'Reach level 10');
INSERT INTO "stage_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('simul_comment_need_stage', 'Clear Stage 1-1', 'Clear Stage 1-1', 'Clear Stage 1-1', 'Clear Stage 1-1');
INSERT INTO "stage_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('bonus_ship_attack', 'Bonus: attack +%v0%%', 'Bonus: attack +%v0%%', 'Bonus: attack +%v0%%', 'Bonus: attack +%v0%%');
INSERT INTO "stage_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('bonus_ship_defense', 'Bonus: defense +%v0%%', 'Bonus: defense +%v0%%', 'Bonus: defense +%v0%%', 'Bonus: defense +%v0%%');
INSERT INTO "stage_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('bonus_ship_recover', 'Bonus: durability +%v0%%', 'Bonus: durability +%v0%%', 'Bonus: durability +%v0%%', 'Bonus: durability +%v0%%');
INSERT INTO "stage_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('bonus_ship_time', 'Bonus: time +%v0%s', 'Bonus: time +%v0%s', 'Bonus: time +%v0%s', 'Bonus: time +%v0%s');
INSERT INTO "stage_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('pvp_league_bronze', 'Bronze', 'Bronze', 'Bronze', 'Bronze');
INSERT INTO "stage_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('raid_league_1', 'Raid league 1', 'Raid league 1', 'Raid league 1', 'Raid league 1');
INSERT INTO "stage_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('pvp_league_silver', 'Silver', 'Silver', 'Silver', 'Silver');
INSERT INTO "stage_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('raid_league_2', 'Raid league 2', 'Raid league 2', 'Raid league 2', 'Raid league 2');
INSERT INTO "stage_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('pvp_league_gold', 'Gold', 'Gold', 'Gold', 'Gold');
INSERT INTO "stage_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('raid_league_3', 'Raid league 3', 'Raid league 3', 'Raid league 3', 'Raid league 3');

CREATE TABLE "strategymap_info" (
  "map_prefab" TEXT,
  "idx" INTEGER
);
INSERT INTO "strategymap_info" ("idx", "map_prefab") VALUES (101, 'strategymap_1');
INSERT INTO "strategymap_info" ("idx", "map_prefab") VALUES (102, 'strategymap_2');
INSERT INTO "strategymap_info" ("idx", "map_prefab") VALUES (103, 'strategymap_3');

CREATE TABLE "strategymap_position" (
  "strategymap_idx" INTEGER,
  "number" INTEGER,
  "tacticsmap_idx" INTEGER,
  "story_begin" TEXT,
  "story_end" TEXT,
  "enemy_fleet" INTEGER,
  "idx" INTEGER,
  "position_x" REAL,
  "position_y" REAL,
  "buff_type" INTEGER,
  "buff_value" INTEGER,
  "start_point" INTEGER,
  "move_position1" INTEGER,
  "move_position2" INTEGER,
  "move_position3" INTEGER,
  "move_position4" INTEGER
);
INSERT INTO "strategymap_position" ("idx", "strategymap_idx", "number", "position_x", "position_y", "buff_type", "buff_value", "start_point", "enemy_fleet", "tacticsmap_idx", "story_begin", "story_end", "move_position1", "move_position2", "move_position3", "move_position4") VALUES (1, 101, 1, 10.0, 0.0, 0, 0, 1, 0, 1, '', '', 2, 0, 0, 0);
INSERT INTO "strategymap_position" ("idx", "strategymap_idx", "number", "position_x", "position_y", "buff_type", "buff_value", "start_point", "enemy_fleet", "tacticsmap_idx", "story_begin", "story_end", "move_position1", "move_position2", "move_position3", "move_position4") VALUES (2, 101, 2, 20.0, 0.0, 4, 10, 0, 0, 1, '', '', 1, 3, 0, 0);
INSERT INTO "strategymap_position" ("idx", "strategymap_idx", "number", "position_x", "position_y", "buff_type", "buff_value", "start_point", "enemy_fleet", "tacticsmap_idx", "story_begin", "story_end", "move_position1", "move_position2", "move_position3", "move_position4") VALUES (3, 101, 3, 30.0, 0.0, 0, 0, 2, 1, 1, '', '', 2, 0, 0, 0);
INSERT INTO "strategymap_position" ("idx", "strategymap_idx", "number", "position_x", "position_y", "buff_type", "buff_value", "start_point", "enemy_fleet", "tacticsmap_idx", "story_begin", "story_end", "move_position1", "move_position2", "move_position3", "move_position4") VALUES (4, 102, 1, 10.0, 0.0, 0, 0, 1, 0, 1, '', '', 2, 0, 0, 0);
INSERT INTO "strategymap_position" ("idx", "strategymap_idx", "number", "position_x", "position_y", "buff_type", "buff_value", "start_point", "enemy_fleet", "tacticsmap_idx", "story_begin", "story_end", "move_position1", "move_position2", "move_position3", "move_position4") VALUES (5, 102, 2, 20.0, 0.0, 0, 0, 0, 0, 1, '', '', 1, 3, 0, 0);
INSERT INTO "strategymap_position" ("idx", "strategymap_idx", "number", "position_x", "position_y", "buff_type", "buff_value", "start_point", "enemy_fleet", "tacticsmap_idx", "story_begin", "story_end", "move_position1", "move_position2", "move_position3", "move_position4") VALUES (6, 102, 3, 30.0, 0.0, 0, 0, 2, 1, 1, '', '', 2, 0, 0, 0);
INSERT INTO "strategymap_position" ("idx", "strategymap_idx", "number", "position_x", "position_y", "buff_type", "buff_value", "start_point", "enemy_fleet", "tacticsmap_idx", "story_begin", "story_end", "move_position1", "move_position2", "move_position3", "move_position4") VALUES (7, 103, 1, 10.0, 0.0, 0, 0, 1, 0, 1, '', '', 2, 0, 0, 0);
INSERT INTO "strategymap_position" ("idx", "strategymap_idx", "number", "position_x", "position_y", "buff_type", "buff_value", "start_point", "enemy_fleet", "tacticsmap_idx", "story_begin", "story_end", "move_position1", "move_position2", "move_position3", "move_position4") VALUES (8, 103, 2, 20.0, 0.0, 0, 0, 0, 0, 1, '', '', 1, 3, 4, 0);
INSERT INTO "strategymap_position" ("idx", "strategymap_idx", "number", "position_x", "position_y", "buff_type", "buff_value", "start_point", "enemy_fleet", "tacticsmap_idx", "story_begin", "story_end", "move_position1", "move_position2", "move_position3", "move_position4") VALUES (9, 103, 3, 30.0, 0.0, 0, 0, 2, 3, 1, '', '', 2, 0, 0, 0);
INSERT INTO "strategymap_position" ("idx", "strategymap_idx", "number", "position_x", "position_y", "buff_type", "buff_value", "start_point", "enemy_fleet", "tacticsmap_idx", "story_begin", "story_end", "move_position1", "move_position2", "move_position3", "move_position4") VALUES (10, 103, 4, 20.0, 10.0, 0, 0, 2, 4, 1, '', '', 2, 0, 0, 0);
-- The strategy map shows each ship as its miniature model, tinted with its decal and glow colours,
-- and its fleet card with the ship's strategy picture and battle face.
UPDATE "ship_info" SET "model_miniature" = 'Prefabs/scene_strategy/ship/miniature_' || "idx", "decal_rgb" = '255;255;255', "glow_rgb" = '255;255;255' WHERE "model_miniature" IS NULL;
UPDATE "ship_info" SET "model_2D_strategy" = COALESCE("model_2D_strategy", 'Textures/strategy/ship_' || "idx"), "face_battle_2d" = COALESCE("face_battle_2d", 'Textures/face/battle_' || "idx");

CREATE TABLE "tacticsmap_info" (
  "route_type_index" TEXT,
  "group_id" INTEGER,
  "model_3d" TEXT,
  "idx" INTEGER
);
INSERT INTO "tacticsmap_info" ("idx", "group_id", "model_3d", "route_type_index") VALUES (1, 1, 'tacticsmap_1', '1');
INSERT INTO "tacticsmap_info" ("idx", "group_id", "model_3d", "route_type_index") VALUES (2, 1, 'tacticsmap_2', '1');
INSERT INTO "tacticsmap_info" ("idx", "group_id", "model_3d", "route_type_index") VALUES (3, 1, 'tacticsmap_3', '1');

CREATE TABLE "tip_text_list" (
  "code" TEXT,
  "ko_kr" TEXT,
  "ja_jp" TEXT,
  "en_us" TEXT,
  "ch_zn" TEXT
);
INSERT INTO "tip_text_list" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('tip_1', 'Tip: check your fleet before sortie.', 'Tip: check your fleet before sortie.', 'Tip: check your fleet before sortie.', 'Tip: check your fleet before sortie.');
INSERT INTO "tip_text_list" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('tip_2', 'Tip: crews raise ship stats.', 'Tip: crews raise ship stats.', 'Tip: crews raise ship stats.', 'Tip: crews raise ship stats.');
INSERT INTO "tip_text_list" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('tip_3', 'Tip: clear stages to earn trophies.', 'Tip: clear stages to earn trophies.', 'Tip: clear stages to earn trophies.', 'Tip: clear stages to earn trophies.');

CREATE TABLE "tutorial_info" (
  "idx" INTEGER,
  "arg0" TEXT,
  "func" TEXT,
  "tutorial_block_func" INTEGER
);
INSERT INTO "tutorial_info" ("idx", "arg0", "func", "tutorial_block_func") VALUES (0, 'mainlobby_start_from_title', 'none', 'none');
INSERT INTO "tutorial_info" ("idx", "arg0", "func", "tutorial_block_func") VALUES (1, 'Prefabs/scene_global/dialogs/prefab_smalldlg_main_1', 'dialog', 'none');
INSERT INTO "tutorial_info" ("idx", "arg0", "func", "tutorial_block_func") VALUES (2, 'none', 'msg_timerstop', 'none');
INSERT INTO "tutorial_info" ("idx", "arg0", "func", "tutorial_block_func") VALUES (3, 'mainlobby_setformation', 'none', 'block_freeplay_1');
INSERT INTO "tutorial_info" ("idx", "arg0", "func", "tutorial_block_func") VALUES (4, 'none', 'unlock_shipbuilding', 'none');
INSERT INTO "tutorial_info" ("idx", "arg0", "func", "tutorial_block_func") VALUES (5, 'none', 'unlock_skilllap', 'none');
INSERT INTO "tutorial_info" ("idx", "arg0", "func", "tutorial_block_func") VALUES (6, 'none', 'unlock_battle_button', 'none');
INSERT INTO "tutorial_info" ("idx", "arg0", "func", "tutorial_block_func") VALUES (7, 'pvp_start', 'none', 'block_freeplay_2');
INSERT INTO "tutorial_info" ("idx", "arg0", "func", "tutorial_block_func") VALUES (8, 'simulationstage_start', 'none', 'block_freeplay_3');

CREATE TABLE "ui_text" (
  "code" TEXT,
  "ko_kr" TEXT,
  "ja_jp" TEXT,
  "en_us" TEXT,
  "ch_zn" TEXT
);
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_nickname_default', 'Captain', 'Captain', 'Captain', 'Captain');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_mail_battle_title', 'Battle reward', 'Battle reward', 'Battle reward', 'Battle reward');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_mail_battle_text', 'Your battle reward has arrived.', 'Your battle reward has arrived.', 'Your battle reward has arrived.', 'Your battle reward has arrived.');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_grade_1', 'Grade 1', 'Grade 1', 'Grade 1', 'Grade 1');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_grade_2', 'Grade 2', 'Grade 2', 'Grade 2', 'Grade 2');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_grade_3', 'Grade 3', 'Grade 3', 'Grade 3', 'Grade 3');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_grade_4', 'Grade 4', 'Grade 4', 'Grade 4', 'Grade 4');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_grade_5', 'Grade 5', 'Grade 5', 'Grade 5', 'Grade 5');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_unit_1', '%', '%', '%', '%');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_research_stat_1', 'Research 1', 'Research 1', 'Research 1', 'Research 1');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_unit_2', '%', '%', '%', '%');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_research_stat_2', 'Research 2', 'Research 2', 'Research 2', 'Research 2');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_class_CA', 'CA', 'CA', 'CA', 'CA');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_class_BC', 'BC', 'BC', 'BC', 'BC');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_class_SS', 'SS', 'SS', 'SS', 'SS');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('stat_text_accuracy', 'accuracy', 'accuracy', 'accuracy', 'accuracy');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('stat_text_avoid', 'avoid', 'avoid', 'avoid', 'avoid');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('stat_text_luck', 'luck', 'luck', 'luck', 'luck');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('stat_text_repair', 'repair', 'repair', 'repair', 'repair');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('stat_text_attack_cannon', 'attack_cannon', 'attack_cannon', 'attack_cannon', 'attack_cannon');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_item_category_1', 'Category 1', 'Category 1', 'Category 1', 'Category 1');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_item_category_2', 'Category 2', 'Category 2', 'Category 2', 'Category 2');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_item_category_3', 'Category 3', 'Category 3', 'Category 3', 'Category 3');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_item_category_4', 'Category 4', 'Category 4', 'Category 4', 'Category 4');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_food_1', 'Food 1', 'Food 1', 'Food 1', 'Food 1');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_food_desc_1', 'Food 1', 'Food 1', 'Food 1', 'Food 1');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_food_buff_1', 'Buff 1', 'Buff 1', 'Buff 1', 'Buff 1');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_food_2', 'Food 2', 'Food 2', 'Food 2', 'Food 2');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_food_desc_2', 'Food 2', 'Food 2', 'Food 2', 'Food 2');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_food_buff_2', 'Buff 2', 'Buff 2', 'Buff 2', 'Buff 2');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('stat_text_light_armor', 'Light armor', 'Light armor', 'Light armor', 'Light armor');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('stat_text_medium_armor', 'Medium armor', 'Medium armor', 'Medium armor', 'Medium armor');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('stat_text_heavy_armor', 'Heavy armor', 'Heavy armor', 'Heavy armor', 'Heavy armor');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_62', 'ui_62', 'ui_62', 'ui_62', 'ui_62');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_101', 'ui_101', 'ui_101', 'ui_101', 'ui_101');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_102', 'ui_102', 'ui_102', 'ui_102', 'ui_102');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_103', 'ui_103', 'ui_103', 'ui_103', 'ui_103');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_104', 'ui_104', 'ui_104', 'ui_104', 'ui_104');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_105', 'ui_105', 'ui_105', 'ui_105', 'ui_105');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_106', 'ui_106', 'ui_106', 'ui_106', 'ui_106');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_107', 'ui_107', 'ui_107', 'ui_107', 'ui_107');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_108', 'ui_108', 'ui_108', 'ui_108', 'ui_108');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_109', 'ui_109', 'ui_109', 'ui_109', 'ui_109');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_111', 'ui_111', 'ui_111', 'ui_111', 'ui_111');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_116', 'ui_116', 'ui_116', 'ui_116', 'ui_116');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_117', 'ui_117', 'ui_117', 'ui_117', 'ui_117');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_118', 'ui_118', 'ui_118', 'ui_118', 'ui_118');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_119', 'ui_119', 'ui_119', 'ui_119', 'ui_119');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_133', 'ui_133', 'ui_133', 'ui_133', 'ui_133');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_134', 'ui_134', 'ui_134', 'ui_134', 'ui_134');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_503', 'ui_503', 'ui_503', 'ui_503', 'ui_503');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_504', 'ui_504', 'ui_504', 'ui_504', 'ui_504');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_505', 'ui_505', 'ui_505', 'ui_505', 'ui_505');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_510', 'ui_510', 'ui_510', 'ui_510', 'ui_510');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_511', 'ui_511', 'ui_511', 'ui_511', 'ui_511');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_514', 'ui_514', 'ui_514', 'ui_514', 'ui_514');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_515', 'ui_515', 'ui_515', 'ui_515', 'ui_515');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_516', 'ui_516', 'ui_516', 'ui_516', 'ui_516');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_517', 'ui_517', 'ui_517', 'ui_517', 'ui_517');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_519', 'ui_519', 'ui_519', 'ui_519', 'ui_519');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_530', 'ui_530', 'ui_530', 'ui_530', 'ui_530');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_531', 'ui_531', 'ui_531', 'ui_531', 'ui_531');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_532', 'ui_532', 'ui_532', 'ui_532', 'ui_532');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_533', 'ui_533', 'ui_533', 'ui_533', 'ui_533');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_534', 'ui_534', 'ui_534', 'ui_534', 'ui_534');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_535', 'ui_535', 'ui_535', 'ui_535', 'ui_535');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_564', 'ui_564', 'ui_564', 'ui_564', 'ui_564');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_565', 'ui_565', 'ui_565', 'ui_565', 'ui_565');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_571', 'ui_571', 'ui_571', 'ui_571', 'ui_571');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_572', 'ui_572', 'ui_572', 'ui_572', 'ui_572');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_573', 'ui_573', 'ui_573', 'ui_573', 'ui_573');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_574', 'ui_574', 'ui_574', 'ui_574', 'ui_574');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_575', 'ui_575', 'ui_575', 'ui_575', 'ui_575');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_576', 'ui_576', 'ui_576', 'ui_576', 'ui_576');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_577', 'ui_577', 'ui_577', 'ui_577', 'ui_577');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_578', 'ui_578', 'ui_578', 'ui_578', 'ui_578');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_579', 'ui_579', 'ui_579', 'ui_579', 'ui_579');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_580', 'ui_580', 'ui_580', 'ui_580', 'ui_580');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_582', 'ui_582', 'ui_582', 'ui_582', 'ui_582');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_584', 'ui_584', 'ui_584', 'ui_584', 'ui_584');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_593', 'ui_593', 'ui_593', 'ui_593', 'ui_593');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_594', 'ui_594', 'ui_594', 'ui_594', 'ui_594');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_602', 'ui_602', 'ui_602', 'ui_602', 'ui_602');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_605', 'ui_605', 'ui_605', 'ui_605', 'ui_605');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_612', 'ui_612', 'ui_612', 'ui_612', 'ui_612');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_613', 'ui_613', 'ui_613', 'ui_613', 'ui_613');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_614', 'ui_614', 'ui_614', 'ui_614', 'ui_614');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_615', 'ui_615', 'ui_615', 'ui_615', 'ui_615');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_621', 'ui_621', 'ui_621', 'ui_621', 'ui_621');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_622', 'ui_622', 'ui_622', 'ui_622', 'ui_622');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_623', 'ui_623', 'ui_623', 'ui_623', 'ui_623');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_624', 'ui_624', 'ui_624', 'ui_624', 'ui_624');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_625', 'ui_625', 'ui_625', 'ui_625', 'ui_625');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_626', 'ui_626', 'ui_626', 'ui_626', 'ui_626');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_627', 'ui_627', 'ui_627', 'ui_627', 'ui_627');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_628', 'ui_628', 'ui_628', 'ui_628', 'ui_628');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_629', 'ui_629', 'ui_629', 'ui_629', 'ui_629');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_630', 'ui_630', 'ui_630', 'ui_630', 'ui_630');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_631', 'ui_631', 'ui_631', 'ui_631', 'ui_631');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_636', 'ui_636', 'ui_636', 'ui_636', 'ui_636');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_640', 'ui_640', 'ui_640', 'ui_640', 'ui_640');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_647', 'ui_647', 'ui_647', 'ui_647', 'ui_647');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_650', 'ui_650', 'ui_650', 'ui_650', 'ui_650');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_651', 'ui_651', 'ui_651', 'ui_651', 'ui_651');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_652', 'ui_652', 'ui_652', 'ui_652', 'ui_652');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_653', 'ui_653', 'ui_653', 'ui_653', 'ui_653');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_654', 'ui_654', 'ui_654', 'ui_654', 'ui_654');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_655', 'ui_655', 'ui_655', 'ui_655', 'ui_655');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_656', 'ui_656', 'ui_656', 'ui_656', 'ui_656');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_657', 'ui_657', 'ui_657', 'ui_657', 'ui_657');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_659', 'ui_659', 'ui_659', 'ui_659', 'ui_659');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_665', 'ui_665', 'ui_665', 'ui_665', 'ui_665');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_666', 'ui_666', 'ui_666', 'ui_666', 'ui_666');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_667', 'ui_667', 'ui_667', 'ui_667', 'ui_667');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_668', 'ui_668', 'ui_668', 'ui_668', 'ui_668');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_669', 'ui_669', 'ui_669', 'ui_669', 'ui_669');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_671', 'ui_671', 'ui_671', 'ui_671', 'ui_671');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_676', 'ui_676', 'ui_676', 'ui_676', 'ui_676');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_677', 'ui_677', 'ui_677', 'ui_677', 'ui_677');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_682', 'ui_682', 'ui_682', 'ui_682', 'ui_682');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_692', 'ui_692', 'ui_692', 'ui_692', 'ui_692');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_693', 'ui_693', 'ui_693', 'ui_693', 'ui_693');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_694', 'ui_694', 'ui_694', 'ui_694', 'ui_694');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_695', 'ui_695', 'ui_695', 'ui_695', 'ui_695');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_696', 'ui_696', 'ui_696', 'ui_696', 'ui_696');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_697', 'ui_697', 'ui_697', 'ui_697', 'ui_697');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_698', 'ui_698', 'ui_698', 'ui_698', 'ui_698');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_701', 'ui_701', 'ui_701', 'ui_701', 'ui_701');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_706', 'ui_706', 'ui_706', 'ui_706', 'ui_706');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_709', 'ui_709', 'ui_709', 'ui_709', 'ui_709');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_710', 'ui_710', 'ui_710', 'ui_710', 'ui_710');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_711', 'ui_711', 'ui_711', 'ui_711', 'ui_711');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_712', 'ui_712', 'ui_712', 'ui_712', 'ui_712');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_713', 'ui_713', 'ui_713', 'ui_713', 'ui_713');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_726', 'ui_726', 'ui_726', 'ui_726', 'ui_726');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_727', 'ui_727', 'ui_727', 'ui_727', 'ui_727');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_728', 'ui_728', 'ui_728', 'ui_728', 'ui_728');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_729', 'ui_729', 'ui_729', 'ui_729', 'ui_729');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_730', 'ui_730', 'ui_730', 'ui_730', 'ui_730');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_731', 'ui_731', 'ui_731', 'ui_731', 'ui_731');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_732', 'ui_732', 'ui_732', 'ui_732', 'ui_732');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_733', 'ui_733', 'ui_733', 'ui_733', 'ui_733');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_745', 'ui_745', 'ui_745', 'ui_745', 'ui_745');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_750', 'ui_750', 'ui_750', 'ui_750', 'ui_750');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_751', 'ui_751', 'ui_751', 'ui_751', 'ui_751');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_752', 'ui_752', 'ui_752', 'ui_752', 'ui_752');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_753', 'ui_753', 'ui_753', 'ui_753', 'ui_753');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_754', 'ui_754', 'ui_754', 'ui_754', 'ui_754');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_772', 'ui_772', 'ui_772', 'ui_772', 'ui_772');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_791', 'ui_791', 'ui_791', 'ui_791', 'ui_791');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_792', 'ui_792', 'ui_792', 'ui_792', 'ui_792');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_797', 'ui_797', 'ui_797', 'ui_797', 'ui_797');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_798', 'ui_798', 'ui_798', 'ui_798', 'ui_798');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_800', 'ui_800', 'ui_800', 'ui_800', 'ui_800');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_801', 'ui_801', 'ui_801', 'ui_801', 'ui_801');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_803', 'ui_803', 'ui_803', 'ui_803', 'ui_803');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_804', 'ui_804', 'ui_804', 'ui_804', 'ui_804');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_805', 'ui_805', 'ui_805', 'ui_805', 'ui_805');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_806', 'ui_806', 'ui_806', 'ui_806', 'ui_806');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_817', 'ui_817', 'ui_817', 'ui_817', 'ui_817');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_827', 'ui_827', 'ui_827', 'ui_827', 'ui_827');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_845', 'ui_845', 'ui_845', 'ui_845', 'ui_845');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_880', 'ui_880', 'ui_880', 'ui_880', 'ui_880');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_882', 'ui_882', 'ui_882', 'ui_882', 'ui_882');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_883', 'ui_883', 'ui_883', 'ui_883', 'ui_883');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_884', 'ui_884', 'ui_884', 'ui_884', 'ui_884');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_887', 'ui_887', 'ui_887', 'ui_887', 'ui_887');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_888', 'ui_888', 'ui_888', 'ui_888', 'ui_888');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_889', 'ui_889', 'ui_889', 'ui_889', 'ui_889');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_890', 'ui_890', 'ui_890', 'ui_890', 'ui_890');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_900', 'ui_900', 'ui_900', 'ui_900', 'ui_900');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_901', 'ui_901', 'ui_901', 'ui_901', 'ui_901');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_904', 'ui_904', 'ui_904', 'ui_904', 'ui_904');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_933', 'ui_933', 'ui_933', 'ui_933', 'ui_933');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_934', 'ui_934', 'ui_934', 'ui_934', 'ui_934');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_935', 'ui_935', 'ui_935', 'ui_935', 'ui_935');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_936', 'ui_936', 'ui_936', 'ui_936', 'ui_936');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_937', 'ui_937', 'ui_937', 'ui_937', 'ui_937');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_938', 'ui_938', 'ui_938', 'ui_938', 'ui_938');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_939', 'ui_939', 'ui_939', 'ui_939', 'ui_939');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_940', 'ui_940', 'ui_940', 'ui_940', 'ui_940');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_941', 'ui_941', 'ui_941', 'ui_941', 'ui_941');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_945', 'ui_945', 'ui_945', 'ui_945', 'ui_945');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_948', 'ui_948', 'ui_948', 'ui_948', 'ui_948');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_958', 'ui_958', 'ui_958', 'ui_958', 'ui_958');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_959', 'ui_959', 'ui_959', 'ui_959', 'ui_959');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_1001', 'ui_1001', 'ui_1001', 'ui_1001', 'ui_1001');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_1005', 'ui_1005', 'ui_1005', 'ui_1005', 'ui_1005');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_1007', 'ui_1007', 'ui_1007', 'ui_1007', 'ui_1007');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_1010', 'ui_1010', 'ui_1010', 'ui_1010', 'ui_1010');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_1012', 'ui_1012', 'ui_1012', 'ui_1012', 'ui_1012');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_1020', 'ui_1020', 'ui_1020', 'ui_1020', 'ui_1020');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_1024', 'ui_1024', 'ui_1024', 'ui_1024', 'ui_1024');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_1028', 'ui_1028', 'ui_1028', 'ui_1028', 'ui_1028');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_1031', 'ui_1031', 'ui_1031', 'ui_1031', 'ui_1031');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_1036', 'ui_1036', 'ui_1036', 'ui_1036', 'ui_1036');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_1039', 'ui_1039', 'ui_1039', 'ui_1039', 'ui_1039');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_1041', 'ui_1041', 'ui_1041', 'ui_1041', 'ui_1041');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_1048', 'ui_1048', 'ui_1048', 'ui_1048', 'ui_1048');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_1049', 'ui_1049', 'ui_1049', 'ui_1049', 'ui_1049');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_1069', 'ui_1069', 'ui_1069', 'ui_1069', 'ui_1069');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_1080', 'ui_1080', 'ui_1080', 'ui_1080', 'ui_1080');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_1081', 'ui_1081', 'ui_1081', 'ui_1081', 'ui_1081');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_1086', 'ui_1086', 'ui_1086', 'ui_1086', 'ui_1086');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_1095', 'ui_1095', 'ui_1095', 'ui_1095', 'ui_1095');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_1097', 'ui_1097', 'ui_1097', 'ui_1097', 'ui_1097');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_1098', 'ui_1098', 'ui_1098', 'ui_1098', 'ui_1098');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_1099', 'ui_1099', 'ui_1099', 'ui_1099', 'ui_1099');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_1100', 'ui_1100', 'ui_1100', 'ui_1100', 'ui_1100');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_1101', 'ui_1101', 'ui_1101', 'ui_1101', 'ui_1101');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_1106', 'ui_1106', 'ui_1106', 'ui_1106', 'ui_1106');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_1107', 'ui_1107', 'ui_1107', 'ui_1107', 'ui_1107');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_1109', 'ui_1109', 'ui_1109', 'ui_1109', 'ui_1109');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_1113', 'ui_1113', 'ui_1113', 'ui_1113', 'ui_1113');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_1114', 'ui_1114', 'ui_1114', 'ui_1114', 'ui_1114');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_1115', 'ui_1115', 'ui_1115', 'ui_1115', 'ui_1115');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_1121', 'ui_1121', 'ui_1121', 'ui_1121', 'ui_1121');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_1133', 'ui_1133', 'ui_1133', 'ui_1133', 'ui_1133');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_1148', 'ui_1148', 'ui_1148', 'ui_1148', 'ui_1148');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_1150', 'ui_1150', 'ui_1150', 'ui_1150', 'ui_1150');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_1153', 'ui_1153', 'ui_1153', 'ui_1153', 'ui_1153');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_1155', 'ui_1155', 'ui_1155', 'ui_1155', 'ui_1155');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_1156', 'ui_1156', 'ui_1156', 'ui_1156', 'ui_1156');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_1157', 'ui_1157', 'ui_1157', 'ui_1157', 'ui_1157');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_1158', 'ui_1158', 'ui_1158', 'ui_1158', 'ui_1158');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_1161', 'ui_1161', 'ui_1161', 'ui_1161', 'ui_1161');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_1165', 'ui_1165', 'ui_1165', 'ui_1165', 'ui_1165');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_1170', 'ui_1170', 'ui_1170', 'ui_1170', 'ui_1170');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_1171', 'ui_1171', 'ui_1171', 'ui_1171', 'ui_1171');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_1172', 'ui_1172', 'ui_1172', 'ui_1172', 'ui_1172');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_1176', 'ui_1176', 'ui_1176', 'ui_1176', 'ui_1176');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_1177', 'ui_1177', 'ui_1177', 'ui_1177', 'ui_1177');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_1178', 'ui_1178', 'ui_1178', 'ui_1178', 'ui_1178');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_1179', 'ui_1179', 'ui_1179', 'ui_1179', 'ui_1179');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_1180', 'ui_1180', 'ui_1180', 'ui_1180', 'ui_1180');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_1181', 'ui_1181', 'ui_1181', 'ui_1181', 'ui_1181');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_1187', 'ui_1187', 'ui_1187', 'ui_1187', 'ui_1187');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_1188', 'ui_1188', 'ui_1188', 'ui_1188', 'ui_1188');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_1191', 'ui_1191', 'ui_1191', 'ui_1191', 'ui_1191');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_1192', 'ui_1192', 'ui_1192', 'ui_1192', 'ui_1192');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_1193', 'ui_1193', 'ui_1193', 'ui_1193', 'ui_1193');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_1197', 'ui_1197', 'ui_1197', 'ui_1197', 'ui_1197');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_1198', 'ui_1198', 'ui_1198', 'ui_1198', 'ui_1198');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_1201', 'ui_1201', 'ui_1201', 'ui_1201', 'ui_1201');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_1202', 'ui_1202', 'ui_1202', 'ui_1202', 'ui_1202');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_1203', 'ui_1203', 'ui_1203', 'ui_1203', 'ui_1203');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_1205', 'ui_1205', 'ui_1205', 'ui_1205', 'ui_1205');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_1212', 'ui_1212', 'ui_1212', 'ui_1212', 'ui_1212');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_1213', 'ui_1213', 'ui_1213', 'ui_1213', 'ui_1213');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_1214', '%v1% food eaten in %v0%, %v2% exp earned', '%v1% food eaten in %v0%, %v2% exp earned', '%v1% food eaten in %v0%, %v2% exp earned', '%v1% food eaten in %v0%, %v2% exp earned');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_1218', 'ui_1218', 'ui_1218', 'ui_1218', 'ui_1218');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_1219', 'ui_1219', 'ui_1219', 'ui_1219', 'ui_1219');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_1220', 'ui_1220', 'ui_1220', 'ui_1220', 'ui_1220');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_1221', 'ui_1221', 'ui_1221', 'ui_1221', 'ui_1221');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_1222', 'ui_1222', 'ui_1222', 'ui_1222', 'ui_1222');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_1239', 'ui_1239', 'ui_1239', 'ui_1239', 'ui_1239');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_1240', 'ui_1240', 'ui_1240', 'ui_1240', 'ui_1240');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_1241', 'ui_1241', 'ui_1241', 'ui_1241', 'ui_1241');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_1242', 'ui_1242', 'ui_1242', 'ui_1242', 'ui_1242');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_1243', 'ui_1243', 'ui_1243', 'ui_1243', 'ui_1243');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_1244', 'ui_1244', 'ui_1244', 'ui_1244', 'ui_1244');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_1245', 'ui_1245', 'ui_1245', 'ui_1245', 'ui_1245');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_1246', 'ui_1246', 'ui_1246', 'ui_1246', 'ui_1246');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_1247', 'ui_1247', 'ui_1247', 'ui_1247', 'ui_1247');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_1248', 'ui_1248', 'ui_1248', 'ui_1248', 'ui_1248');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_1250', 'ui_1250', 'ui_1250', 'ui_1250', 'ui_1250');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_1251', 'ui_1251', 'ui_1251', 'ui_1251', 'ui_1251');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_1257', 'ui_1257', 'ui_1257', 'ui_1257', 'ui_1257');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_1258', 'ui_1258', 'ui_1258', 'ui_1258', 'ui_1258');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_1259', 'ui_1259', 'ui_1259', 'ui_1259', 'ui_1259');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_1260', 'ui_1260', 'ui_1260', 'ui_1260', 'ui_1260');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_1263', 'ui_1263', 'ui_1263', 'ui_1263', 'ui_1263');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_1265', 'ui_1265', 'ui_1265', 'ui_1265', 'ui_1265');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_1266', 'ui_1266', 'ui_1266', 'ui_1266', 'ui_1266');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_1268', 'ui_1268', 'ui_1268', 'ui_1268', 'ui_1268');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_1269', 'ui_1269', 'ui_1269', 'ui_1269', 'ui_1269');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_1270', 'ui_1270', 'ui_1270', 'ui_1270', 'ui_1270');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_1272', 'ui_1272', 'ui_1272', 'ui_1272', 'ui_1272');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_1282', 'ui_1282', 'ui_1282', 'ui_1282', 'ui_1282');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_1284', 'ui_1284', 'ui_1284', 'ui_1284', 'ui_1284');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_1285', 'ui_1285', 'ui_1285', 'ui_1285', 'ui_1285');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_1288', 'ui_1288', 'ui_1288', 'ui_1288', 'ui_1288');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_1289', 'ui_1289', 'ui_1289', 'ui_1289', 'ui_1289');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_1290', 'ui_1290', 'ui_1290', 'ui_1290', 'ui_1290');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_1291', 'ui_1291', 'ui_1291', 'ui_1291', 'ui_1291');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_1294', 'ui_1294', 'ui_1294', 'ui_1294', 'ui_1294');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_1295', 'ui_1295', 'ui_1295', 'ui_1295', 'ui_1295');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_1296', 'ui_1296', 'ui_1296', 'ui_1296', 'ui_1296');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_1298', 'ui_1298', 'ui_1298', 'ui_1298', 'ui_1298');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_1299', 'ui_1299', 'ui_1299', 'ui_1299', 'ui_1299');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_1302', 'ui_1302', 'ui_1302', 'ui_1302', 'ui_1302');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_1303', 'ui_1303', 'ui_1303', 'ui_1303', 'ui_1303');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_1304', 'ui_1304', 'ui_1304', 'ui_1304', 'ui_1304');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_1306', 'ui_1306', 'ui_1306', 'ui_1306', 'ui_1306');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_1307', 'ui_1307', 'ui_1307', 'ui_1307', 'ui_1307');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_1308', 'ui_1308', 'ui_1308', 'ui_1308', 'ui_1308');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_1316', 'ui_1316', 'ui_1316', 'ui_1316', 'ui_1316');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_1501', 'ui_1501', 'ui_1501', 'ui_1501', 'ui_1501');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('ui_1502', 'ui_1502', 'ui_1502', 'ui_1502', 'ui_1502');
INSERT INTO "ui_text" ("code", "ko_kr", "ja_jp", "en_us", "ch_zn") VALUES ('slang_filter_text', '***', '***', '***', '***');

CREATE TABLE "userlevel_info" (
  "experience_max" INTEGER,
  "max_nanomaterial" INTEGER,
  "level" INTEGER,
  "max_gold" INTEGER
);
INSERT INTO "userlevel_info" ("level", "experience_max", "max_gold", "max_nanomaterial") VALUES (1, 100, 100000, 10000);
INSERT INTO "userlevel_info" ("level", "experience_max", "max_gold", "max_nanomaterial") VALUES (2, 200, 200000, 20000);
INSERT INTO "userlevel_info" ("level", "experience_max", "max_gold", "max_nanomaterial") VALUES (3, 300, 300000, 30000);
INSERT INTO "userlevel_info" ("level", "experience_max", "max_gold", "max_nanomaterial") VALUES (4, 400, 400000, 40000);
INSERT INTO "userlevel_info" ("level", "experience_max", "max_gold", "max_nanomaterial") VALUES (5, 500, 500000, 50000);

CREATE TABLE "voice_info" (
  "title_sound1" TEXT,
  "load_data" TEXT,
  "enter_sound1" TEXT,
  "lack_nanomaterial" TEXT,
  "mission_button1" TEXT,
  "warehouse_button" TEXT,
  "lock_button" TEXT,
  "shipbuilding_button1" TEXT,
  "enhancement_success" TEXT,
  "strategy_victory" TEXT,
  "stage_fail1" TEXT,
  "victory_mvp_sound1" TEXT,
  "title_sound2" TEXT,
  "idx" INTEGER,
  "mission_button2" TEXT,
  "shipbuilding_button2" TEXT,
  "stage_fail2" TEXT,
  "victory_mvp_sound2" TEXT,
  "mission_button3" TEXT,
  "stage_fail3" TEXT,
  "victory_mvp_sound3" TEXT
);
INSERT INTO "voice_info" ("idx", "title_sound1", "title_sound2", "load_data", "enter_sound1", "lack_nanomaterial", "mission_button1", "mission_button2", "mission_button3", "warehouse_button", "lock_button", "shipbuilding_button1", "shipbuilding_button2", "enhancement_success", "strategy_victory", "stage_fail1", "stage_fail2", "stage_fail3", "victory_mvp_sound1", "victory_mvp_sound2", "victory_mvp_sound3") VALUES (1, 'voice_title_01', 'voice_title_02', 'voice_load_01', 'voice_enter_01', 'voice_lack_01', 'voice_mission_01', 'voice_mission_02', 'voice_mission_03', 'voice_warehouse_01', 'voice_lock_01', 'voice_build_01', 'voice_build_02', 'voice_enhance_01', 'voice_victory_01', 'voice_fail_01', 'voice_fail_02', 'voice_fail_03', 'voice_mvp_01', 'voice_mvp_02', 'voice_mvp_03');

COMMIT;
