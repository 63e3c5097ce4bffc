namespace Utils.Serialization
{
	public static class ObjectMappers
	{
		/// <summary>
		/// An object mapper which maps all fields, even the private ones.
		/// </summary>
		public static readonly IObjectMapper
			AllFieldMapper		= new TypeFieldMapper(true, true);

		/// <summary>
		/// An object mapper which maps the private fields.
		/// </summary>
		public static readonly IObjectMapper
			PrivateFieldMapper	= new TypeFieldMapper(true, false);

		/// <summary>
		/// An object mapper which maps the public fields.
		/// </summary>
		public static readonly IObjectMapper
			PublicFieldMapper	= new TypeFieldMapper(false, true);

		/// <summary>
		/// An object mapper which maps all properties, even the private ones.
		/// </summary>
		public static readonly IObjectMapper
			AllPropertyMapper		= new TypePropertyMapper(true, true);

		/// <summary>
		/// An object mapper which maps the private properties.
		/// </summary>
		public static readonly IObjectMapper
			PrivatePropertyMapper	= new TypePropertyMapper(true, false);

		/// <summary>
		/// An object mapper which maps the public properties.
		/// </summary>
		public static readonly IObjectMapper
			PublicPropertyMapper	= new TypePropertyMapper(false, true);
	}
}
