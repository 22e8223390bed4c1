namespace VirtualFile.Windows.Context
{
    /// <summary>
    /// The getter always returns true, whatever the stored field holds.
    /// </summary>
    internal partial class ValidateDataOperationContext : WindowsOperationContext, VirtualFile.Interface.OperationContext.IValidateDataOperationContext
    {
        private bool explicitHydration;
        public bool ExplicitHydration
        {
            get
            {
                return true;
            }
            private set
            {

            }
        }
    }
}
