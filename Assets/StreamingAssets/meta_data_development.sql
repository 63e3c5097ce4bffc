-- Curly's Weather meta data (SolvoVex.MetaData.Load): every table the loaders read, in its plainest working form.
-- Builds meta_data_development.db beside it: python3 -c "import sqlite3; c = sqlite3.connect('meta_data_development.db'); c.executescript(open('meta_data_development.sql').read())"
-- Weathers: 301 Sun, 302 Cloud1, 303 Cloud2, 304 Raindrop, 305 Lightning, 306 Snowflake, 307 Blizzard, 308 Tornado,
-- 309 Typhoon. Condition types: 0 whatever, 3 weather, 4 temperature (99 whatever), 5 wind level 401-404 (499 whatever).
-- Operators: 1 >, 2 >=, 3 <, 4 <=, 5 ==, 6 !=. A change value of 99 (temperature) or 499 (wind) changes nothing.
PRAGMA page_size = 1024;

-- The tables of the learning platform that the loaders read, a row each.
CREATE TABLE admin_role (admin_role_mid INTEGER);
INSERT INTO admin_role VALUES (1);
CREATE TABLE api_keys (api_keys_mid TEXT, comment TEXT);
INSERT INTO api_keys VALUES ('learningplatform-app', 'app');
CREATE TABLE asset_file (asset_file_mid INTEGER, name TEXT, is_platform_specific INTEGER, asset_type INTEGER, mime_type TEXT);
INSERT INTO asset_file VALUES (10, 'weather_scene', 1, 1, 'application/octet-stream');
CREATE TABLE asset_file_version (asset_file_version_mid INTEGER, asset_file_mid INTEGER, platform TEXT, version INTEGER, crc INTEGER, size INTEGER, compatibility_version INTEGER);
INSERT INTO asset_file_version VALUES (1, 10, 'Standalone', 1, 0, 0, 3);
CREATE TABLE bundle (bundle_mid TEXT, id INTEGER, current_version INTEGER, minimum_version INTEGER, maximum_version INTEGER);
INSERT INTO bundle VALUES ('curlys_weather', 10, 1, 1, 1);
CREATE TABLE content (content_mid INTEGER, learning_path_mid INTEGER, node_index INTEGER, index_in_node INTEGER, name TEXT, media_type INTEGER, media_subtype INTEGER, icon_file_id INTEGER, asset_file_mid_list TEXT, parameters TEXT);
INSERT INTO content VALUES (10, 1, 0, 0, 'Curly''s Weather', 4, 0, 0, '10', '');
CREATE TABLE course (course_mid INTEGER, legacy_id TEXT, subject_mid INTEGER, system_name TEXT, name TEXT, period INTEGER, icon_file_id INTEGER);
INSERT INTO course VALUES (1, 'science.weather', 1, 'weather', 'Weather', 30, 0);
CREATE TABLE course_country (course_country_mid TEXT);
INSERT INTO course_country VALUES ('KR');
CREATE TABLE error (error_mid INTEGER, enum_str TEXT);
INSERT INTO error VALUES (1104, 'APP_VERSION_TOO_OLD');
CREATE TABLE exercise_read (exercise_read_mid INTEGER, course_id TEXT, content_id TEXT, image_id TEXT, data_type TEXT, difficult INTEGER, answers TEXT, game_name TEXT, filename TEXT, question_type TEXT, comment TEXT);
INSERT INTO exercise_read VALUES (1, 'science.weather', '10', 'sun', 'image', 1, 'sun', 'weather', 'sun.png', 'choice', '');
CREATE TABLE language (language_mid TEXT, desc TEXT);
INSERT INTO language VALUES ('en', 'English');
CREATE TABLE learning_path (learning_path_mid INTEGER, course_mid INTEGER, name TEXT);
INSERT INTO learning_path VALUES (1, 1, 'Weather');
CREATE TABLE nd_realdata_assets_graphic_list (nd_realdata_assets_graphic_list_mid INTEGER, course TEXT, path TEXT, keywords TEXT, file_name_2d TEXT, file_name_3d_ TEXT, animation_file_name TEXT, fill_paint_2d_file_name TEXT, fill_paint_3d_file_name TEXT, puzzle_2d_file_name TEXT, tracing_file_name TEXT);
INSERT INTO nd_realdata_assets_graphic_list VALUES (1, 'weather', 'weather/sun', 'sun', 'sun_2d', '', '', '', '', '', '');
CREATE TABLE nd_realdata_assets_sound_list (nd_realdata_assets_sound_list_mid INTEGER, course TEXT, path TEXT, keywords TEXT, audio_pip TEXT, pip_sound_file_name TEXT, audio_bada TEXT, bada_sound_file_name TEXT, audio_curly TEXT, curly_sound_file_name TEXT, audio_pogo TEXT, pogo_sound_file_name TEXT, audio_jess TEXT, jess_sound_file_name TEXT);
INSERT INTO nd_realdata_assets_sound_list VALUES (1, 'weather', 'weather/sun', 'sun', '', '', '', '', 'Sunny', 'Curly_Sun', '', '', '', '');
CREATE TABLE product (product_mid TEXT, package_bundle TEXT, product_id TEXT);
INSERT INTO product VALUES ('1', 'com.galdevel.learningplatform', 'subscription.standard.month');
CREATE TABLE realdata_assets_graphic_list (realdata_assets_graphic_list_mid INTEGER, course TEXT, path TEXT, keywords TEXT, Sightword TEXT, Nemie TEXT, file_name_2d TEXT, update_data_2d TEXT, file_name_3d TEXT, update_data_3d TEXT, file_name_ani TEXT, update_data_ani TEXT);
INSERT INTO realdata_assets_graphic_list VALUES (1, 'weather', 'weather/rain', 'rain', 'rain', '', 'rain_2d', '', '', '', '', '');
CREATE TABLE realdata_assets_sound_list (realdata_assets_sound_list_mid INTEGER, course TEXT, path TEXT, keywords TEXT, audio_pip TEXT, pip_sound_file_name TEXT, audio_bada TEXT, bada_sound_file_name TEXT, audio_curly TEXT, curly_sound_file_name TEXT, audio_pogo TEXT, pogo_sound_file_name TEXT, audio_jess TEXT, jess_sound_file_name TEXT);
INSERT INTO realdata_assets_sound_list VALUES (1, 'weather', 'weather/rain', 'rain', '', '', '', '', 'Rainy', 'Curly_Raindrop', '', '', '', '');
CREATE TABLE resource_asset (resource_asset_mid TEXT, file_id INTEGER, dependency_list TEXT);
INSERT INTO resource_asset VALUES ('weather_effects', 10, '');
CREATE TABLE subject (subject_mid INTEGER, name TEXT, icon_file_id INTEGER);
INSERT INTO subject VALUES (1, 'Science', 0);
CREATE TABLE timezone (timezone_mid TEXT, desc TEXT);
INSERT INTO timezone VALUES ('+0900', 'Korea');

-- Curly's Weather.
-- A weather rule: the state before the change (current) and after it (change), and the result.
CREATE TABLE weather (weather_mid INTEGER, current_type INTEGER, current_operator INTEGER, current_value INTEGER, change_type INTEGER, change_operator INTEGER, change_value INTEGER, result_type INTEGER, result_value INTEGER);
INSERT INTO weather VALUES (1, 3, 5, 304, 4, 4, 0, 3, 306);

-- The weather changes by temperature and wind: the first row matching the weather, temperature and wind.
CREATE TABLE WeatherChange (weather_change_mid INTEGER, current_weather INTEGER, temperature_condition_operator INTEGER, temperature_condition_value INTEGER, wind_condition_operator INTEGER, wind_condition_value INTEGER, change_weather INTEGER);
INSERT INTO WeatherChange VALUES (1, 304, 4, 0, 5, 499, 306);
INSERT INTO WeatherChange VALUES (2, 306, 1, 0, 5, 499, 304);
INSERT INTO WeatherChange VALUES (3, 306, 5, 99, 2, 404, 307);
INSERT INTO WeatherChange VALUES (4, 307, 1, 0, 5, 499, 304);
INSERT INTO WeatherChange VALUES (5, 307, 5, 99, 4, 402, 306);

-- Temperature and wind follow a chosen weather when they match its conditions (keyed by the weather). The
-- conditions also let the Lightning, Tornado and Typhoon buttons be used.
CREATE TABLE TemperatureWindChangePerWeather (temperature_wind_change_per_weather_mid INTEGER, changed_weather INTEGER, temperature_condition_operator INTEGER, temperature_condition_value INTEGER, change_temperature_value INTEGER, wind_condition_operator INTEGER, wind_condition_value INTEGER, change_wind_value INTEGER);
INSERT INTO TemperatureWindChangePerWeather VALUES (305, 305, 1, 0, 99, 5, 499, 499);
INSERT INTO TemperatureWindChangePerWeather VALUES (306, 306, 1, 0, -5, 2, 404, 403);
INSERT INTO TemperatureWindChangePerWeather VALUES (307, 307, 1, -10, -15, 3, 404, 404);
INSERT INTO TemperatureWindChangePerWeather VALUES (308, 308, 5, 99, 99, 2, 403, 404);
INSERT INTO TemperatureWindChangePerWeather VALUES (309, 309, 2, 20, 99, 2, 403, 404);

-- Effects (EffectType ids): played while a group of their rows matches (rows of a group all), stopped otherwise.
CREATE TABLE effect (effect_mid INTEGER, id INTEGER, group_id INTEGER, current_type INTEGER, current_operator INTEGER, current_value INTEGER, condition_type INTEGER, condition_operator INTEGER, condition_value INTEGER);
INSERT INTO effect VALUES (1, 902, 1, 0, 5, 0, 3, 5, 302);
INSERT INTO effect VALUES (2, 903, 2, 0, 5, 0, 3, 5, 303);
INSERT INTO effect VALUES (3, 905, 3, 0, 5, 0, 3, 5, 304);
INSERT INTO effect VALUES (4, 905, 4, 0, 5, 0, 3, 5, 305);
INSERT INTO effect VALUES (5, 906, 5, 0, 5, 0, 3, 5, 305);
INSERT INTO effect VALUES (6, 907, 6, 0, 5, 0, 3, 5, 306);
INSERT INTO effect VALUES (7, 908, 7, 0, 5, 0, 3, 5, 307);
INSERT INTO effect VALUES (8, 909, 8, 0, 5, 0, 3, 5, 308);
INSERT INTO effect VALUES (9, 910, 9, 0, 5, 0, 3, 5, 309);
INSERT INTO effect VALUES (10, 901, 10, 0, 5, 0, 5, 2, 403);
INSERT INTO effect VALUES (11, 901, 10, 0, 5, 0, 4, 1, 0);

-- The weather information panel (keyed by the weather): name, text, narration clip, photo list.
CREATE TABLE WeatherInformation (weather_information_mid INTEGER, changed_weather INTEGER, weather_name TEXT, weather_text TEXT, narration_file TEXT, sprite_list_id TEXT);
INSERT INTO WeatherInformation VALUES (301, 301, 'Sunny', 'The sun is shining.\nIt is a good day to play outside.', 'Narration_Sun', 'photo_sun');
INSERT INTO WeatherInformation VALUES (302, 302, 'Partly Cloudy', 'A few clouds float in the sky.', 'Narration_Cloud1', 'photo_cloud');
INSERT INTO WeatherInformation VALUES (303, 303, 'Cloudy', 'Clouds cover the sky.\nIt may rain soon.', 'Narration_Cloud2', 'photo_cloud');
INSERT INTO WeatherInformation VALUES (304, 304, 'Rainy', 'Drops of water fall from the clouds.\nTake an umbrella!', 'Narration_Raindrop', 'photo_rain');
INSERT INTO WeatherInformation VALUES (305, 305, 'Thunderstorm', 'Lightning flashes and thunder roars.\nStay inside.', 'Narration_Lightning', 'photo_lightning');
INSERT INTO WeatherInformation VALUES (306, 306, 'Snowy', 'It is cold enough for snow.\nLet''s make a snowman!', 'Narration_Snowflake', 'photo_snow');
INSERT INTO WeatherInformation VALUES (307, 307, 'Blizzard', 'Strong wind blows the snow around.', 'Narration_Blizzard', 'photo_snow');
INSERT INTO WeatherInformation VALUES (308, 308, 'Tornado', 'A tornado is a spinning column of wind.', 'Narration_Tornado', 'photo_tornado');
INSERT INTO WeatherInformation VALUES (309, 309, 'Hurricane', 'A hurricane brings heavy rain and strong wind.', 'Narration_Typhoon', 'photo_typhoon');
VACUUM;
