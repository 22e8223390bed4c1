namespace FenviDex
{
    public static class LangHelper
    {
        //plain constants of this build
        public static string Get(Res key)
        {
            switch (key)
            {
                case Res.updateModeStart:
                    return "up:";
                case Res.suffix:
                    return "_old";
                case Res.pipeName:
                    // The same name as AutoUpdaterModel.PipeName, so both ends of the pipe agree.
                    return WinSuperBrowserShared.Model.Updater.AutoUpdaterModel.PipeName;
            }
            // Any other Res value gives null.
            return null;
        }
    }
}
