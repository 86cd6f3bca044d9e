/*
 * Holds print settings as a composite. A group keeps any IPrintSettingActions items, including
 * other groups, and forwards each bulk operation to them in the order they were added. Load, save,
 * template and reset calls catch an exception from one item, report it through
 * MilatecExceptionHandler.Show and go on with the next, so one failing setting does not stop the
 * rest. The validation calls also visit every item and combine the results, returning false if any
 * item fails.
 */
using System;
using System.Collections.Generic;
using ObvoVio.DataMaps;
using Milatec.Log;

namespace ObvoVio.PrintSetting
{
    public class PrintSettingsGroup : IPrintSettingActions
    {
        public readonly string GroupName = "";
        /// <summary>
        /// Insertion order is kept and is the processing order; there is no duplicate check, so an
        /// item added twice is visited twice by every bulk method.
        /// </summary>
        private readonly List<IPrintSettingActions> SettingsList = new List<IPrintSettingActions>();
        /// <summary>
        /// Parent set through the Group setter when the enclosing group calls Add; it stays null
        /// for the root.
        /// </summary>
        private PrintSettingsGroup _Group;

        public PrintSettingsGroup(string name)
        {
            GroupName = name;
        }

        public void Add(IPrintSettingActions item)
        {
            // Overwrites any earlier parent the item had.
            item.Group = this;
            SettingsList.Add(item);
        }

        public PrintSettingsGroup Group
        {
            // Returns the top of the chain, not the direct parent. For example, a subgroup whose
            // parent is the root returns root.Group, which is the root itself because the root's
            // _Group is null. The chain must end at a group without a parent for this recursion to
            // finish.
            get
            {
                if (_Group == null) return this;
                return _Group.Group;
            }
            set => _Group = value;
        }

        public override string ToString()
        {
            // A nested group puts its own multi-line text into a single tab-indented entry.
            var str = $"|~~~ PrintSettingsGroup {GroupName}:";
            foreach (var setting in SettingsList)
                str += $"\n\t{setting}";
            return str;
        }

        // Setting values from an attribute collection
        public virtual void RetrieveFromSettingsMap(SettingsMap settingsMap)
        {
            foreach (IPrintSettingActions setting in SettingsList)
                try
                {
                    setting.RetrieveFromSettingsMap(settingsMap);
                }
                catch (Exception e)
                {
                    MilatecExceptionHandler.Show(e);
                }
        }


        // Copying values to an attribute collection
        public virtual void SaveToSettingsMap(SettingsMap settingsMap)
        {
            foreach (IPrintSettingActions setting in SettingsList)
                try
                {
                    setting.SaveToSettingsMap(settingsMap);
                }
                catch (Exception e)
                {
                    MilatecExceptionHandler.Show(e);
                }
        }

        public virtual bool MakeValid()
        {
            // There is no short-circuit: every item gets its MakeValid call even after one fails,
            // and false means at least one item stayed invalid.
            var result = true;
            foreach (IPrintSettingActions setting in SettingsList)
                if (!setting.MakeValid())
                    result = false;
            return result;
        }

        public virtual bool IsValid()
        {
            var result = true;
            foreach (IPrintSettingActions setting in SettingsList)
                if (!setting.IsValid())
                    result = false;
            return result;
        }

        /// <summary>
        /// The template, null included, is passed to each item unchanged; what null means is left
        /// to the items.
        /// </summary>
        public virtual void InstallTemplate(SettingsMap template = null)
        {
            foreach (IPrintSettingActions setting in SettingsList)
                try
                {
                    setting.InstallTemplate(template);
                }
                catch (Exception e)
                {
                    MilatecExceptionHandler.Show(e);
                }
        }

        public virtual void ApplyTemplate()
        {
            foreach (IPrintSettingActions setting in SettingsList)
                try
                {
                    setting.ApplyTemplate();
                }
                catch (Exception e)
                {
                    MilatecExceptionHandler.Show(e);
                }
        }

        public virtual void SaveToTemplate(SettingsMap template)
        {
            // Unlike InstallTemplate, a null template ends the call before any item is visited.
            if (template == null) return;
            foreach (IPrintSettingActions setting in SettingsList)
                try
                {
                    setting.SaveToTemplate(template);
                }
                catch (Exception e)
                {
                    MilatecExceptionHandler.Show(e);
                }
        }

        public virtual void ResetOptions()
        {
            foreach (IPrintSettingActions setting in SettingsList)
                try
                {
                    setting.ResetOptions();
                }
                catch (Exception e)
                {
                    MilatecExceptionHandler.Show(e);
                }
        }
    }
}
