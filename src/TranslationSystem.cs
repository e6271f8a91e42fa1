/*
 * Interface text by TranslationPointer id. No translation table ships with the code, so every
 * language gives the key name of the id (110 gives "ButtonOK").
 */
namespace GameSystem
{
	public class TranslationSystem : BaseMonoSingleton<TranslationSystem>
	{
		/// <summary>
		/// The chosen language; TranslationManager's order, 0 is English.
		/// </summary>
		public int languageIndex;

		public string GetString(int id)
		{
			return ((TranslationPointer)id).ToString();
		}

		public string GetStringEnglish(int id)
		{
			return ((TranslationPointer)id).ToString();
		}
	}
}
