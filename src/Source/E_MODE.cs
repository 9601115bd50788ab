namespace Alpha_Feed_Reader.Source
{
    //define modes of the settings dialogs
    public enum E_MODE
    {
        M_NEW,  //new catalog or canal
        M_EDIT  //edit an existing one
    };
}
