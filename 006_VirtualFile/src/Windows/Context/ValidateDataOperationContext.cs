namespace VirtualFile.Windows.Context
{
    /// <summary>
    /// Describes a data-validation request; ExplicitHydration tells whether the data was asked for
    /// explicitly rather than by a read.
    /// </summary>
    internal partial class ValidateDataOperationContext : WindowsOperationContext, VirtualFile.Interface.OperationContext.IValidateDataOperationContext
    {
        private bool explicitHydration;
        public bool ExplicitHydration
        {
            get
            {
                return this.explicitHydration;
            }
            private set
            {

            }
        }
    }
}
