-- Master database, built into persistentDataPath/50/00/md_001.smile (stubs/Server/SmileBuilder.cs).
-- Columns are those that ContentData.SqlStrings name; text columns are TEXT, the rest INTEGER.
-- All names are invented placeholders.

CREATE TABLE master_character (cid INTEGER PRIMARY KEY, last_name TEXT, first_name TEXT, description TEXT, description2 TEXT, charactor_color INTEGER, face_x INTEGER, face_y INTEGER);
INSERT INTO master_character VALUES
 (1, 'Alpha',   'Ann', 'Member one.',   'Likes mornings.', 16737945, 0, 120),
 (2, 'Beta',    'Bea', 'Member two.',   'Likes books.',     3368703, 0, 118),
 (3, 'Gamma',   'Gin', 'Member three.', 'Likes running.',  16763904, 0, 122),
 (4, 'Delta',   'Dee', 'Member four.',  'Likes cooking.',  10079232, 0, 119),
 (5, 'Epsilon', 'Eve', 'Member five.',  'Likes singing.',  10053375, 0, 121),
 (6, 'Zeta',    'Zoe', 'Member six.',   'Likes drawing.',  16750848, 0, 117);

CREATE TABLE master_music_attribute (no_music_attribute INTEGER PRIMARY KEY, name_music_attribute TEXT, color_music_attribute INTEGER);
INSERT INTO master_music_attribute VALUES (1, 'Sweet', 16737945), (2, 'Cool', 3368703), (3, 'Bright', 16763904);

-- Level patterns: need_exp_value is the experience that completes the level.
-- 1 = costumes (levels 1..3), 2 = goods (level 1 only).
CREATE TABLE master_level_pattern (id_level_pattern INTEGER, level INTEGER, need_exp_value INTEGER, PRIMARY KEY (id_level_pattern, level));
INSERT INTO master_level_pattern VALUES (1, 1, 100), (1, 2, 300), (1, 3, 600), (2, 1, 0);

-- Costumes, pid 1..4.
--  id_item 0 for cid 1: the standard outfit (UserItemData.TutorialEquipItem), per-character model (flag_individual 0).
--  id_item cid*10+pid for cid 1..6, levels 1..3: pid 1 and 4 rare 1, pid 2 rare 2, pid 3 rare 3,
--  so the tutorial accessory (pid 4, rare 1, level 1) is one of 14, 24, 34, 44, 54, 64.
CREATE TABLE master_costume (cid INTEGER, pid INTEGER, id_item INTEGER, level_item INTEGER, flag_individual INTEGER, no_music_attribute INTEGER, value_parameter INTEGER, rare INTEGER, value_sell INTEGER, name TEXT, description TEXT, level_max INTEGER, id_level_pattern INTEGER, PRIMARY KEY (cid, pid, id_item, level_item));
INSERT INTO master_costume VALUES
 (1, 1, 0, 1, 0, 1, 0, 1, 0, 'Standard top',       'The outfit everyone starts with.', 1, 1),
 (1, 2, 0, 1, 0, 1, 0, 1, 0, 'Standard skirt',     'The outfit everyone starts with.', 1, 1),
 (1, 3, 0, 1, 0, 1, 0, 1, 0, 'Standard shoes',     'The outfit everyone starts with.', 1, 1),
 (1, 4, 0, 1, 0, 1, 0, 1, 0, 'Standard accessory', 'The outfit everyone starts with.', 1, 1);
INSERT INTO master_costume
 SELECT c.cid, p.column1, c.cid * 10 + p.column1, l.column1, 1, (c.cid - 1) % 3 + 1, 100 * l.column1,
        CASE p.column1 WHEN 2 THEN 2 WHEN 3 THEN 3 ELSE 1 END, 50 * l.column1,
        'Costume ' || (c.cid * 10 + p.column1), 'A costume part.', 3, 1
 FROM master_character c, (VALUES (1), (2), (3), (4)) p, (VALUES (1), (2), (3)) l;

-- Goods, pid 11..14; cid 0 pid 0 are the currencies (DataUtility.GetItemDataType), named for notices and mails.
--  id_item 0 for cid 0: "no goods" (UserItemData.GetItem placeholder), rare 0 so the tutorial never draws it.
--  id_item cid*100+pid for cid 1..6, level 1: pid 11 and 12 rare 1, pid 13 rare 2, pid 14 rare 3.
CREATE TABLE master_goods (cid INTEGER, pid INTEGER, id_item INTEGER, level_item INTEGER, value_parameter INTEGER, rare INTEGER, value_sell INTEGER, point_up_value INTEGER, consumption_smile INTEGER, name TEXT, description TEXT, level_max INTEGER, id_level_pattern INTEGER, PRIMARY KEY (cid, pid, id_item, level_item));
INSERT INTO master_goods VALUES
 (0, 11, 0, 1, 0, 0, 0, 0, 0, 'None', 'Nothing equipped.', 1, 2),
 (0, 12, 0, 1, 0, 0, 0, 0, 0, 'None', 'Nothing equipped.', 1, 2),
 (0, 13, 0, 1, 0, 0, 0, 0, 0, 'None', 'Nothing equipped.', 1, 2),
 (0, 14, 0, 1, 0, 0, 0, 0, 0, 'None', 'Nothing equipped.', 1, 2),
 (0, 0, 0, 1, 0, 0, 0, 0, 0, 'Stamina', 'Stamina.', 1, 2),
 (0, 0, 1, 1, 0, 0, 0, 0, 0, 'Smile Heart', 'Smile hearts.', 1, 2),
 (0, 0, 2, 1, 0, 0, 0, 0, 0, 'Crystal', 'Crystals.', 1, 2);
INSERT INTO master_goods
 SELECT c.cid, p.column1, c.cid * 100 + p.column1, 1, 20 * p.column2, p.column2, 30 * p.column2, 10, 100,
        'Goods ' || (c.cid * 100 + p.column1), 'A fan goods item.', 1, 2
 FROM master_character c, (VALUES (11, 1), (12, 1), (13, 2), (14, 3)) p;

-- Mail: 1 notice without item, 2 crystal present (cid 0 is not an item for MasterMailData.IsItem), 3 goods present.
CREATE TABLE master_mail (id_mail INTEGER PRIMARY KEY, genre INTEGER, mail_title TEXT, mail_body TEXT, cid INTEGER, pid INTEGER, id_item INTEGER, num INTEGER);
INSERT INTO master_mail VALUES
 (1, 1, 'Welcome',         'Thank you for playing.',     0,  0,   0, 0),
 (2, 2, 'Crystal present', 'Here are some crystals.',    0,  0,   2, 5),
 (3, 2, 'Goods present',   'Here is a goods item.',      1, 11, 111, 1);

-- One song, mid 1, challenge levels 1..5.
CREATE TABLE master_music (mid INTEGER, challenge_level INTEGER, no_music_attribute INTEGER, title TEXT, description TEXT, lyric_writer TEXT, composer TEXT, arrangement TEXT, clear_score_d INTEGER, clear_score_c INTEGER, clear_score_b INTEGER, clear_score_a INTEGER, clear_score_s INTEGER, clear_score_ss INTEGER, use_stamina INTEGER, get_exp_failed INTEGER, get_exp_success_base INTEGER, music TEXT, intro_msec INTEGER, PRIMARY KEY (mid, challenge_level));
INSERT INTO master_music
 SELECT 1, l.column1, 1, 'First Song', 'A placeholder song.', 'Writer A', 'Composer B', 'Arranger C',
        10000 * l.column1, 20000 * l.column1, 30000 * l.column1, 40000 * l.column1, 50000 * l.column1, 60000 * l.column1,
        5 * l.column1, 5 * l.column1, 20 * l.column1, '001', 12000
 FROM (VALUES (1), (2), (3), (4), (5)) l;

-- need_exp_value: total experience that completes the rank.
CREATE TABLE master_rank (rank INTEGER PRIMARY KEY, need_exp_value INTEGER, up_value_stamina INTEGER, status_card INTEGER, num_take_photo INTEGER);
INSERT INTO master_rank VALUES (1, 100, 0, 1, 3), (2, 300, 1, 1, 3), (3, 600, 1, 2, 4);

-- Stories: the tutorial (999, 1) and chapter 1 (member 1), selection 1.
CREATE TABLE master_story (chapter INTEGER, selection INTEGER, index_title TEXT, story_title TEXT, filename_story TEXT, create_date TEXT, PRIMARY KEY (chapter, selection));
INSERT INTO master_story VALUES
 (999, 1, 'Prologue',  'The first day',  'sjs_0999_0001', '2014-01-01 00:00:00'),
 (1,   1, 'Episode 1', 'A new song',     'sjs_0001_0001', '2014-01-01 00:00:00');

-- Voices. Groups are ContentData.EnumVoiceGroup values.
-- cid 0 rows (music and effects): voice_data is unique among them, since MasterVoiceData(cid, voice_data)
-- looks up by cid and voice_data only. 2101 MenuBGM (001/002/004 are SceneChanger's BGM_HOME/LIVE/GATYA),
-- 2501 TopBGM (title), 2401 GatyaBGM (Shop), 2201 StoryBGM, 2202 StorySE, 5001 LiveResult.
CREATE TABLE master_voice (id_voice INTEGER PRIMARY KEY, cid INTEGER, voice_data TEXT, voice_group INTEGER, need_passion_charactor INTEGER);
INSERT INTO master_voice (cid, voice_data, voice_group, need_passion_charactor) VALUES
 (0, '001', 2101, 0), (0, '002', 2101, 0), (0, '004', 2101, 0),
 (0, '003', 2501, 0),
 (0, '005', 2401, 0),
 (0, '101', 2201, 0),
 (0, '201', 2202, 0),
 (0, '301', 5001, 0);
-- Character voices: one per character 1..6 for each group, voice_data = the group number.
-- 1..4 LiveVoice1..4 (chart voices); 1000 Common (home greeting); 2002 Splash = Divergence; 2003 Title = Login;
-- 2004 LoginBonus = VoiceCommon.LOGIN; 2203 StoryVoice; 2204 StorySelectVoice = MAIN_CLEAR_ALL; 2302 LiveStart = UNIT_SELECT;
-- 5003..5006 LiveEyecontact, LiveFullCombo, LiveSuccess, LiveFailed; 5101..5106 LiveCombo50..500;
-- 6001 Profile = VOICE_TITLE_CALL; 6002 ProfileSelect = VOICE_TITLE_START; 6101 Rankup = LiveRankUpChara; 6102 Unlock = ENTRY2.
-- 1000 is enough for the home pool: it always holds Common and queries with the selected cid.
INSERT INTO master_voice (cid, voice_data, voice_group, need_passion_charactor)
 SELECT c.cid, g.column1, g.column1, 0
 FROM master_character c, (VALUES (1), (2), (3), (4), (1000), (2002), (2003), (2004), (2203), (2204), (2302),
   (5003), (5004), (5005), (5006), (5101), (5102), (5103), (5104), (5105), (5106), (6001), (6002), (6101), (6102)) g
 ORDER BY g.column1, c.cid;
-- Tutorial guide voices (TutorialDialog asks for cid 7, groups 6201..6207; a missing one stalls its loading).
INSERT INTO master_voice (cid, voice_data, voice_group, need_passion_charactor) VALUES
 (7, '6201', 6201, 0), (7, '6202', 6202, 0), (7, '6203', 6203, 0), (7, '6204', 6204, 0),
 (7, '6205', 6205, 0), (7, '6206', 6206, 0), (7, '6207', 6207, 0);

CREATE TABLE master_weekly_challenge_class (no_class INTEGER PRIMARY KEY, name TEXT);
INSERT INTO master_weekly_challenge_class VALUES (1, 'Class C'), (2, 'Class B'), (3, 'Class A');
