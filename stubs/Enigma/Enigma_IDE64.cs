// Stand-in for the Enigma protector's Enigma_IDE64 (the licence and trial check of Calculate risk
// and Create report). It always refuses: no trial days, no registration key, check failed.
public static class Enigma_IDE64
{
    public static int EP_TrialDaysLeft()
    {
        return 0;
    }

    public static int EP_RegKeyDaysLeft()
    {
        return 0;
    }

    public static bool EP_CheckupIsEnigmaOk()
    {
        return false;
    }
}
