/*
 * Binds one-way to the TranslationSource.Instance indexer: name "Title" becomes path "[Title]".
 */
using System.Windows.Data;

namespace TalleVio
{
    public class LocExtension : Binding
    {
        public LocExtension(string name) : base("[" + name + "]")
        {
            Mode = BindingMode.OneWay;
            Source = TranslationSource.Instance;
        }
    }
}
