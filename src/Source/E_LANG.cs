namespace Alpha_Feed_Reader.Source
{
    //define list of languages
    public enum E_LANG
    {
        /// <summary>
        /// The first member, value zero, is the default language.
        /// </summary>
        L_EN,   //english language - Default
        L_PL    //polish language
    };
}
