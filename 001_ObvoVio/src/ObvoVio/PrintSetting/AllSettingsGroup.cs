/*
 * Builds the complete print-settings tree: a root group named "All Settings" holding three
 * subgroups, Accounting, Basic and More, each filled with setting objects declared as fields here.
 * Each of the 24 setting fields is added to exactly one subgroup. Bulk calls on the root (load,
 * save, validate, templates, reset) therefore reach each setting once, going subgroup by subgroup
 * and, within each, in the order the settings were added. The fields stay public, so callers can
 * reach one particular setting directly while the root handles the bulk work.
 */
namespace ObvoVio.PrintSetting
{
    public class AllSettingsGroup : PrintSettingsGroup
    {
        /// <summary>
        /// Assigned in the constructor and null until then; each becomes a child of this root, so
        /// its Group property resolves to this object.
        /// </summary>
        public PrintSettingsGroup AccountingSettingsGroup;
        public PrintSettingsGroup MoreSettingsGroup;

        public PrintSettingsGroup BasicSettingsGroup;

        public AccountingUserSetting User =
            new AccountingUserSetting("User", "Dorrelor.User");

        /// <summary>
        /// Declared before Project but added to the accounting group after it; the Add order, not
        /// the declaration order, decides the order of processing and of ToString output.
        /// </summary>
        public AccountingSetting Department =
            new AccountingSetting("Department", "Dorrelor.Department");

        public AccountingSetting Project =
            new AccountingSetting("Project", "Dorrelor.Project");

        public AlignmentSetting AlignmentSetting = new AlignmentSetting();
        public CollationSetting CollationSetting = new CollationSetting();
        public ColorAdjustmentsSetting ColorAdjustmentsSetting = new ColorAdjustmentsSetting();
        public ColorModeSetting ColorMode = new ColorModeSetting();

        public ExitTraySetting ExitTray = new ExitTraySetting();

        public StringListSetting Folder =
            new StringListSetting("Folder", "Dorrelor.Presets.Folder");

        public MarginMethodSetting MarginMethodSetting = new MarginMethodSetting();
        public MarginSizeSetting MarginSizeSetting = new MarginSizeSetting();
        public MediaSourceSetting MediaSourceSetting = new MediaSourceSetting();

        public StringListSetting MediaType =
            new StringListSetting("MediaType", "Dorrelor.Media.Types");

        public MirrorSetting MirrorSetting = new MirrorSetting();

        public OrientationSetting OrientationSetting = new OrientationSetting
            {ExcludeFromUserTemplateAtPrintTime = true};

        public StringListSetting PsPreset =
            new StringListSetting("PsPreset", "Dorrelor.Presets.Ps");

        public QualityPresetSetting Quality = new QualityPresetSetting();
        public RemoveBorderSetting RemoveBorderSetting = new RemoveBorderSetting();

        /// <summary>
        /// Bounds are 1 to 1000 with 100 as the default; how a value outside them is treated is
        /// left to DoubleSetting.
        /// </summary>
        public DoubleSetting ScalingSetting = new DoubleSetting("Scaling")
        {
            Maximum = 1000,
            Minimum = 1,
            Default = 100
        };

        public SecurePrintSetting SecurePrint = new SecurePrintSetting();
        public SeparatorSetting SeparatorSetting = new SeparatorSetting();

        public StringListSetting Stamp =
            new StringListSetting("Stamp", "Dorrelor.Stamps");

        /// <summary>
        /// Allows 1 to 100 copies, with 1 as the default.
        /// </summary>
        public IntSetting CopiesSetting = new IntSetting("Copies", 1u)
        {
            PrintTicketSchemaName = "JobCopiesAllDocuments",
            Maximum = 100,
            Minimum = 1,
            Default = 1
        };

        public PageSizeSetting PageSizeSetting = new PageSizeSetting();


        /// <summary>
        /// Field initializers have already run when this body executes, so every Add below receives
        /// a constructed setting. Each subgroup is filled before it joins the root, and Add sets
        /// each item's Group to the group it joins.
        /// </summary>
        public AllSettingsGroup() : base("All Settings")
        {
            AccountingSettingsGroup = new PrintSettingsGroup("Accounting Settings");
            AccountingSettingsGroup.Add(User);
            AccountingSettingsGroup.Add(Project);
            AccountingSettingsGroup.Add(Department);
            Add(AccountingSettingsGroup);


            // The order of these calls is the order in which Basic settings are loaded, saved,
            // validated and listed.
            BasicSettingsGroup = new PrintSettingsGroup("Basic Settings");
            BasicSettingsGroup.Add(CopiesSetting);
            BasicSettingsGroup.Add(PageSizeSetting);
            BasicSettingsGroup.Add(OrientationSetting);
            BasicSettingsGroup.Add(ColorMode);
            BasicSettingsGroup.Add(Quality);
            BasicSettingsGroup.Add(PsPreset);
            BasicSettingsGroup.Add(MediaType);
            BasicSettingsGroup.Add(CollationSetting);
            Add(BasicSettingsGroup);

            MoreSettingsGroup = new PrintSettingsGroup("More Settings");
            MoreSettingsGroup.Add(AlignmentSetting);
            MoreSettingsGroup.Add(ExitTray);
            MoreSettingsGroup.Add(Folder);
            MoreSettingsGroup.Add(MediaSourceSetting);
            MoreSettingsGroup.Add(MirrorSetting);
            MoreSettingsGroup.Add(MarginMethodSetting);
            MoreSettingsGroup.Add(MarginSizeSetting);
            MoreSettingsGroup.Add(RemoveBorderSetting);
            MoreSettingsGroup.Add(ScalingSetting);
            MoreSettingsGroup.Add(SecurePrint);
            MoreSettingsGroup.Add(SeparatorSetting);
            MoreSettingsGroup.Add(Stamp);
            MoreSettingsGroup.Add(ColorAdjustmentsSetting);
            Add(MoreSettingsGroup);
        }
    }
}
