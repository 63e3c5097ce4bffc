namespace CurlysWeather.Enums
{
    public static class EffectType
    {
        #region 마우스 끌고가기 이펙트
        public const int MOVER_HOT = 701;							// 뜨거운(100도 이상 ...)
        public const int MOVER_TORNADO = 702;						// 토네이도(풍속 160 이상)
        public const int MOVER_WIND_MAX = 703;						// 풍속 50~160
        public const int MOVER_SUNNY = 704;							// 해
        public const int MOVER_CLOUD1 = 705;						// 구름 1
        public const int MOVER_CLOUD2 = 706;						// 구름 2
        public const int MOVER_RAINY = 707;							// 비
        public const int MOVER_LIGHTNING = 708;						// 번개
        public const int MOVER_SNOW_TEMPERATURE_UPPER_MINUS_SIXTEEN = 709;			// 눈(온도 -16 이상)
        public const int MOVER_STAY_EXCEPT_WIND_MAX = 710;			// 바람 0~170 이탈한 경우
        public const int MOVER_RAINY_LIGHTNING = 711;				// 비 + 번개
        public const int MOVER_SUNNY_CLOUDY = 712;					// 맑음 + 구름
        #endregion

        #region 맥락키
        public const int LEAF = 901;								// 913. 낙엽
        public const int CLOUD1 = 902;								// 915. 구름
        public const int CLOUD2 = 903;								// 916. 구름
        public const int CLOUD3_RAIN = 904;							// 914. 비
        public const int RAIN = 905;								// 92. 비
        public const int THUNDER = 906;								// 93. 번개
        public const int SNOWFLAKE = 907;							// 94. 눈꽃
        public const int BLIZZARD = 908;							// 917. 눈보라
        public const int TORNADO = 909;								// 919. 토네이도
        public const int TYPHOON = 910;								// 918. 태풍
        public const int MOISTURE1 = 911;							// 95. 습기1
        public const int MOISTURE2 = 912;							// 96. 습기2
        #endregion
		
		public const int RAINBOW = 913;								// 913. 무지개

        public const int CLOUD4_LIGHTNING = 914;					// 비 + 번개
        public const int CLOUD5_SNOW = 915;							// 구름 + 눈
        public const int CLOUD6_BLIZZARD = 916;						// 구름 + 눈보라
		
        public const int DIM1 = 917;								// 어둡기 1단계
        public const int DIM2 = 918;								// 어둡기 2단계
        public const int DIM3 = 919;								// 어둡기 3단계
		
		public const int WHITEOPCACITY1 = 920;						// 반투명
        public const int HARDRAIN1_SLOW = 921;						// 강한 비(느린)
        public const int HARDRAIN2_FAST = 922;						// 강한 비(빠른)
        public const int CLOUD7_TYPHOON = 923;						// 구름 + 태풍
    }
}
