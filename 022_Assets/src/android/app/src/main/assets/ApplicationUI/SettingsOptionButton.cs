namespace ApplicationUI
{
    // ParentOption's options that have a help popup.
    public enum SettingsOptionButton
    {
        HearingProtection = 0,
        HDVideo = 1,
        PreventSleepMode = 2,
        Storage = 3,
        CellularData = 4
    }
}
