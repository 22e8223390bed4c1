namespace VirtualFile.Interface.ResultContext
{
    public interface IConfirmationResultContext : IResultContext
    {
        void ReturnConfirmationResult();

        void ReturnErrorResult();

        PartialConfirmationResult PartialMoveResult { get; }

        PartialConfirmationResult Partialdeletion { get; }
    }
}
