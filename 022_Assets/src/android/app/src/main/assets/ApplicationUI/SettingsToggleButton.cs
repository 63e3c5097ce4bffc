namespace ApplicationUI
{
    // ParentOption's toggle buttons, as indices of its button infos.
    public enum SettingsToggleButton
    {
        HearingProtection = 0,
        HDVideo = 1,
        NoSleepMode = 2,
        CellularData = 3
    }
}
