/*
 * Keeps a list of UserTemplate settings templates, each pointing back to this list as its owner,
 * and moves them between three stores. Print-ticket entries JobData2 to JobData21 and property-bag
 * values Template01 to Template20 hold unshared templates in the first ten slots and shared ones
 * in the next ten. Driver data values T01 to T10 hold shared templates only. Saving writes
 * leftover slots as empty, which overwrites what they held. Property-bag reads mark templates
 * unshared, and driver-data reads mark them shared.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Controls;
using Milatec.Log;
using ObvoVio.PrinterExtension;
using ObvoVio.PrinterExtension.Helpers;
using ObvoVio.PrinterExtension.Lib.Types;
using ObvoVio.PrinterExtension.Localize;

namespace ObvoVio.DataMaps
{
    public class UserTemplateList : List<UserTemplate>
    {
        // --------------------------------------------------------------------------------

        private static readonly PrintTicketNamesMap printTicketNamesMap = new PrintTicketNamesMap();

        /// <summary>
        /// Slot limit per group: ten unshared and ten shared templates. This gives 20 print-ticket
        /// entries and 20 property-bag values, but only ten driver data values.
        /// </summary>
        public const int TemplateCountMax = 10;
        /// <summary>
        /// Read by each template through OwnerList to decide editability and icon; GetCopy carries
        /// it over to the new list.
        /// </summary>
        public bool HasRegistryWriteAccess;
        public const string PropertyBagStoragePrefix = "Template";
        
        /// <summary>
        /// Hides List.Add so that every template added through this type records the list as its
        /// owner. Adding through a List&lt;UserTemplate&gt; reference calls the base method and
        /// leaves OwnerList unset.
        /// </summary>
        new public void Add(UserTemplate template)
        {
            template.OwnerList = this;
            base.Add(template);
        }

        /// <summary>
        /// Same owner rule as Add; it applies only when called through a UserTemplateList
        /// reference.
        /// </summary>
        new public void Insert(int index, UserTemplate template)
        {
            template.OwnerList = this;
            base.Insert(index, template);
        }



        /// <summary>
        /// Deep copy: every template is copied with GetCopy and owned by the new list, so editing
        /// the copy leaves this list's templates unchanged.
        /// </summary>
        public UserTemplateList GetCopy()
        {
            UserTemplateList templateList = new UserTemplateList { HasRegistryWriteAccess = HasRegistryWriteAccess };
            foreach (var template in this)
            {
                templateList.Add(template.GetCopy());
            }
            return templateList;
        }

        // --------------------------------------------------------------------------------

        public void RetrieveFromPrintTicket()
        {
            try
            {
                // Starts at the "Template" group number, 2, so the loop below reads JobData2
                // through JobData21.
                int templateIndex = printTicketNamesMap.DataIndex(PropertyBagStoragePrefix);

                // Reads all 20 slots, unshared then shared, and adds only those the storer reports
                // as read. An exception stops the loop and keeps what was already added.
                for (int ti = 1; ti <= UserTemplateList.TemplateCountMax * 2; ti++)
                {
                    string t_name = printTicketNamesMap.PrintTicketName(templateIndex++);
                    
                    // A fresh template for each slot, so each added entry is a separate object.
                    UserTemplate template = new UserTemplate();
                    if (SettingsMapStorer.RetrieveFromPrintTicket(t_name, template))
                    {
                        Add(template);
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        public void SaveToPrintTicket(bool forceSaveRootItems = false)
        {
            try
            {
                // index chooses the entry name, starting at JobData2, while count tracks the slot
                // number from 1 to 20 across both groups.
                int index = printTicketNamesMap.DataIndex(PropertyBagStoragePrefix);
                int count = 1;

                // save unshared local templates

                while (count <= TemplateCountMax)
                {
                    // The enclosing while runs this foreach once because of the break after it.
                    // The inner check stops writing after ten unshared templates, and any further
                    // ones are not saved.
                    foreach (var template in this)
                    {
                        if (!template.IsShared)
                        {
                            if (count > TemplateCountMax)
                            {
                                break;
                            }

                            string name = printTicketNamesMap.PrintTicketName(index++);

                            SettingsMapStorer.SaveToPrintTicket(name, template);
                            count++;
                        }
                    }

                    break;
                }

                // if there's room, save empty unshared templates (for backwards compatability)

                while (count <= TemplateCountMax)
                {
                    string name = printTicketNamesMap.PrintTicketName(index++);

                    // Writing null clears each leftover unshared slot; for example, with three
                    // unshared templates, JobData5 to JobData11 are cleared.
                    SettingsMapStorer.SaveToPrintTicket(name, null);
                    count++;
                }

                // save shared templates

                if (forceSaveRootItems)
                {
                    // Shared templates are written only when forced, into slots 11 to 20
                    // (JobData12 to JobData21); without the flag those entries are left untouched.
                    while (count <= TemplateCountMax * 2)
                    {
                        foreach (var template in this)
                        {
                            if (template.IsShared)
                            {
                                if (count > (TemplateCountMax * 2))
                                {
                                    break;
                                }

                                string name = printTicketNamesMap.PrintTicketName(index++);

                                SettingsMapStorer.SaveToPrintTicket(name, template);
                                count++;
                            }
                        }

                        break;
                    }

                    // if there's room, save empty shared templates (for backwards compatability)

                    while (count <= TemplateCountMax * 2)
                    {
                        string name = printTicketNamesMap.PrintTicketName(index++);

                        // Clears the remaining shared slots; for example, with three unshared and
                        // two shared templates, JobData14 to JobData21 get null.
                        SettingsMapStorer.SaveToPrintTicket(name, null);
                        count++;
                    }
                }
            }

            catch (Exception)
            {
            }
        }


        public override string ToString()
        {
            StringBuilder SB = new StringBuilder();
            SB.Append("Template List: ");
            foreach (var template in this)
            {
                SB.Append("\n");
                SB.Append(template.ToString());
            }
            return SB.ToString();
        }

        // --------------------------------------------------------------------------------
        
        public void RetrieveFromPropertyBag(IPrinterPropertyBag propertyBag)
        {
            if (propertyBag == null)
            {
                return;
            }

            // One template object is reused for every slot, which is why each success adds a copy
            // rather than the object itself.
            var template = new UserTemplate();
            for (int t = 1; t <= UserTemplateList.TemplateCountMax; t++)
            {
                try
                {
                    // The two-digit D2 format gives the names Template01 to Template10.
                    string template_name = PropertyBagStoragePrefix + t.ToString("D2");
                    if (SettingsMapStorer.RetrieveFromPropertyBag(propertyBag, template_name, template))
                    {
                        // Templates read from the property bag are always marked unshared,
                        // whatever sharing flag their stored data held.
                        template.IsShared = false;
                        Add(template.GetCopy());
                    }
                }
                catch (Exception)
                {
                    // The first exception ends the loop, so later slots are not read.
                    break;
                }
            }
        }

        public void SaveToPropertyBag(IPrinterPropertyBag propertyBag, bool SaveShared = false)
        {
            if (propertyBag == null)
            {
                return;
            }

            try
            {
                // Serves as the running slot number for both groups, so shared templates continue
                // at Template11.
                int localTemplateCount = 1;

                // save unshared local templates

                while (localTemplateCount <= TemplateCountMax)
                {
                    foreach (var template in this)
                    {
                        if (!template.IsShared)
                        {
                            if (localTemplateCount > TemplateCountMax)
                            {
                                break;
                            }

                            string template_name = PropertyBagStoragePrefix + localTemplateCount.ToString("D2");
                            SettingsMapStorer.SaveToPropertyBag(propertyBag, template_name, template);

                            localTemplateCount++;
                        }
                    }

                    break;
                }


                // if there's room, save empty unshared templates (for backwards compatability)

                while (localTemplateCount <= TemplateCountMax)
                {
                    string template_name = PropertyBagStoragePrefix + localTemplateCount.ToString("D2");

                    // Empty strings overwrite unused unshared slots; for example, with four
                    // unshared templates, Template05 to Template10 become "".
                    propertyBag.SetString(template_name, "");
                    localTemplateCount++;
                }


                // save shared templates

                if (SaveShared)
                {
                    // Counts only shared templates to cap them at ten, while localTemplateCount
                    // keeps naming the slots.
                    var sharedTemplateCount = 1;

                    while (sharedTemplateCount <= UserTemplateList.TemplateCountMax)
                    {
                        foreach (var template in this)
                        {
                            if (template.IsShared)
                            {
                                if (sharedTemplateCount > UserTemplateList.TemplateCountMax)
                                {
                                    break;
                                }

                                // Named from localTemplateCount, which is 11 on entry here because
                                // the unshared section always fills slots 1 to 10.
                                string template_name = PropertyBagStoragePrefix + localTemplateCount.ToString("D2");

                                SettingsMapStorer.SaveToPropertyBag(propertyBag, template_name, template);

                                localTemplateCount++;
                                sharedTemplateCount++;
                            }
                        }

                        break;
                    }


                    // if there's room, save empty shared templates (for backwards compatability)

                    while (localTemplateCount <= TemplateCountMax * 2)
                    {
                        // Blanks whatever remains of Template11 to Template20.
                        string template_name = PropertyBagStoragePrefix + localTemplateCount.ToString("D2");

                        propertyBag.SetString(template_name, "");
                        localTemplateCount++;
                    }

                }
            }

            catch (Exception)
            {
            }
        }

        // --------------------------------------------------------------------------------

        public void SortListByName()
        {
            // Names are compared with StringNumericComparer for the current culture. An exception
            // from Sort is swallowed, and the list stays in whatever order Sort left it.
            IComparer<string> comparer = new Milatec.Sort.StringNumericComparer(CultureManager.CurrentCultureInfo);

            try
            {
                this.Sort((x, y) => comparer.Compare(x.Name, y.Name));
            }
            catch (Exception)
            {
            }
        }

        public static bool IsSameList(UserTemplateList listA, UserTemplateList listB)
        {
            // Lists with different counts can never match, so they are rejected before any copying
            // or sorting.
            if (listA.Count != listB.Count)
            {
                return false;
            }

            // Sorting works on copies, so neither caller's list is reordered.
            UserTemplateList _listA = listA.GetCopy();
            UserTemplateList _listB = listB.GetCopy();

            _listA.SortListByName();
            _listB.SortListByName();

            // After sorting by name, templates are compared pairwise, so the same templates in a
            // different order still count as the same list.
            var count = _listA.Count;
            for (int i = 0; i < count; i++)
            {
                if (!UserTemplate.HaveSameSettings(_listA[i], _listB[i]))
                {
                    return false;
                }
            }

            return true;
        }

        // --------------------------------------------------------------------------------

        public void RetreiveFromPrinterDriverData(IntPtr printerHandle)
        {
            if (printerHandle == IntPtr.Zero)
            {
                return;
            }

            IntPtr pProperties = IntPtr.Zero;

            try
            
            {
                // Two-call pattern: the first EnumPrinterDataExW call passes no buffer so that
                // needed receives the required byte count, its result is ignored, and the buffer
                // is then allocated at that size.
                UInt32 bufsize = 0;
                UInt32 needed = 0;
                UInt32 returned = 0;

                // Get the sizing required for the needed buffer
                //  and allocate the buffer

                const string keyName = "PrinterDriverData\\UITemplates";
                var res = NativeMethods.EnumPrinterDataExW(printerHandle, keyName, System.IntPtr.Zero, bufsize, ref needed, ref returned);

                pProperties = Marshal.AllocHGlobal((int)needed);

                // actually retrieve the data now that we have a buffer

                bufsize = needed;
                // The second call fills the buffer with an array of PRINTER_ENUM_VALUES entries
                // whose data pointers point into the same buffer, and returned receives the entry
                // count.
                res = NativeMethods.EnumPrinterDataExW(printerHandle, keyName, pProperties, bufsize, ref needed, ref returned);

                // 0 means success; with any other result nothing is added.
                if (res == 0)
                {
                    IntPtr offset = pProperties;
                    // Matches the registry string type REG_SZ; values of other types are skipped.
                    const UInt32 ValueTypeString = 1;

                    // Reused for every value; each successful parse adds a copy.
                    var template = new UserTemplate();
                    for ( var i = 0; i < (int)returned; i++)
                    {
                        // At most ten values are read, even if the key holds more.
                        if (i >= UserTemplateList.TemplateCountMax)
                        {
                            break;
                        }

                        NativeMethods.PRINTER_ENUM_VALUES info = new NativeMethods.PRINTER_ENUM_VALUES();
                        info = (NativeMethods.PRINTER_ENUM_VALUES)Marshal.PtrToStructure(offset, typeof(NativeMethods.PRINTER_ENUM_VALUES));

                        if (info.dwType == ValueTypeString)
                        {
                            var valueString = Marshal.PtrToStringUni(info.pData);
                            // Strings of length 0 or 1 are skipped, which covers the empty T01 to
                            // T10 values that SaveToPrinterPrinterDriverData writes for unused
                            // slots.
                            if (valueString.Length > 1)
                            {
                                // Only strings that parse and whose stored hash matches the
                                // recalculated one are added, and each one is marked as shared.
                                if (SettingsMapCompressor.RetrieveFromString(valueString, template))
                                {
                                    template.IsShared = true;
                                    Add(template.GetCopy());
                                }
                            }
                        }

                        // Advances by one structure size, since the entries sit one after another
                        // at the start of the buffer.
                        offset += Marshal.SizeOf(typeof(NativeMethods.PRINTER_ENUM_VALUES));
                    }
                }
            }
            catch (Exception e)
            {
                MilatecExceptionHandler.Show(e);
            }

            // Freed after the catch, so the buffer is released whether or not parsing threw; the
            // strings were already copied out by PtrToStringUni.
            if (pProperties != IntPtr.Zero)
            {
                Marshal.FreeHGlobal(pProperties);
            }
        }

        public void SaveToPrinterPrinterDriverData(IntPtr printerHandle)
        {
            if (printerHandle == IntPtr.Zero)
            {
                return;
            }

            // Values T01 to T10 are written under this key, holding shared templates only.
            const string keyName = "UITemplates";
            string valueName;

            // Save all shared template to the driver.

            int count = 1;
            string valueString = "";
            foreach (var template in this)
            {
                if (template.IsShared)
                {
                    // With more than ten shared templates, the extras are not written and the
                    // method returns before the empty-slot loop.
                    if (count > UserTemplateList.TemplateCountMax)
                    {
                        return;
                    }

                    valueName = "T" + count.ToString("D2");

                    // Compress the template

                    if (!SettingsMapCompressor.SaveToString(template, ref valueString))
                    {
                        // A template with a blank name fails SaveToString, so its slot is written
                        // as an empty string.
                        valueString = "";
                    }

                    PrinterDriverData.Set(printerHandle, valueString, valueName, keyName);
                    count++;
                }
            }

            // Write empty data to the printer driver.

            while (count <= UserTemplateList.TemplateCountMax)
            {
                if (count > UserTemplateList.TemplateCountMax)
                {
                    return;
                }

                // Blanks the remaining slots; for example, with three shared templates, T04 to T10
                // are written empty.
                valueName = "T" + count.ToString("D2");
                valueString = "";
                PrinterDriverData.Set(printerHandle, valueString, valueName, keyName);

                count++;
            }
        }

        // --------------------------------------------------------------------------------

        #region -- Calculated Properties ------------------------------

        public UInt32 SharedCount
        {
            get
            {
                // SharedCount and NotSharedCount together always equal Count.
                UInt32 count = 0;
                foreach (var template in this)
                {
                    if (template.IsShared)
                    {
                        count++;
                    }
                }
                return count;
            }
        }

        public UInt32 NotSharedCount
        {
            get
            {
                UInt32 count = 0;
                foreach (var template in this)
                {
                    if (!template.IsShared)
                    {
                        count++;
                    }
                }
                return count;
            }
        }

        /// <summary>
        /// Counts every unshared template, plus each shared one when the owning list has registry
        /// write access.
        /// </summary>
        public UInt32 EditableCount
        {
            get
            {
                UInt32 count = 0;
                foreach (var template in this)
                {
                    if (template.IsEditable)
                    {
                        count++;
                    }
                }
                return count;
            }
        }

        public UInt32 NotEditableCount
        {
            get
            {
                UInt32 count = 0;
                foreach (var template in this)
                {
                    if (!template.IsEditable)
                    {
                        count++;
                    }
                }
                return count;
            }
        }

        #endregion --------------------------------------------------
    }
}
