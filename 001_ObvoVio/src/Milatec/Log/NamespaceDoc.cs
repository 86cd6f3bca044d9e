namespace Milatec.Log
{
    /// <summary>
    /// MilatecLog visual exception displayer and logging helper classes.
    /// </summary>
    ///     <para>
    ///         Namespace Milatec.Log contains
    ///         <list type="bullet">
    ///             <listheader>
    ///                 <term><i>Main classes</i></term>
    ///             </listheader>
    ///             <item>
    ///                 <term><see cref="Milatec.Log.MilatecExceptionHandler" />
    ///                 (class)</term>
    ///                 <description> Display in a window information about an
    ///                 exception and the place where it was shown.
    ///                 </description> </item>
    ///             <item>
    ///                 <term><see cref="Milatec.Log.MilatecLog" />
    ///                 (class)</term>
    ///                 <description> Helper class with methods for debug
    ///                 logging.
    ///                 </description> </item>
    ///             <item>
    ///                 <term><see cref="Milatec.Log.NamespaceDoc" />
    ///                 (NamespaceDoc class)</term>
    ///                 <description> Used to generate specific
    ///                 documentation for namespace Milatec.Log with the
    ///                 DocFx.
    ///                 </description>
    ///             </item>
    ///         </list>
    ///     </para>
    internal class NamespaceDoc
    {
        /// <summary>
        /// MilatecLog function and exception loggin library.
        /// </summary>
        public NamespaceDoc()
        {
        }
    }
}
