namespace CurlysWeather.Enums
{
    public static class EffectIdLookup
    {
        // Effect objects are named as their EffectType constants. (ex. 905 is RAIN)
        public static string GetNameById(int id)
        {
            foreach (var field in typeof(EffectType).GetFields())
            {
                if (field.IsLiteral && (int)field.GetValue(null) == id)
                {
                    return field.Name;
                }
            }
            return null;
        }
    }
}
