/*
 * Represents one named settings template: a SettingsMap whose name defaults to "Template", linked
 * back to the UserTemplateList that holds it. Sharing is stored in the map as slot 0 of
 * TemplateShared. Editability and the display icon are computed from that flag together with the
 * owning list's registry write access. GetCopy produces a separate map with the same entries and
 * stored hash.
 */
using System.Text;
using System.Windows;

namespace ObvoVio.DataMaps
{
    public class UserTemplate : SettingsMap
    {
        // --------------------------------------------------------------------------------

        public UserTemplateList OwnerList;

        public UserTemplate() : base()
        {
            // Start with a default value
            Name = "Template";
        }

        #region -- Calculated Properties ------------------------------

        public bool IsShared
        {
            get
            {
                return GetBool(IsShared_DataName, IsShared_DataIndex);
            }

            set
            {
                SetBool(IsShared_DataName, IsShared_DataIndex, value);
            }
        }

        private const string IsShared_DataName = "TemplateShared";
        private const int IsShared_DataIndex = 0;

        /// <summary>
        /// A template not yet added to a list has no owner and reports no write access, which makes
        /// a shared template read-only.
        /// </summary>
        public bool HasRegistryWriteAccess
        {
            get
            {
                if (OwnerList == null)
                {
                    return false;
                }
                return OwnerList.HasRegistryWriteAccess;
            }
        }

        /// <summary>
        /// Only a shared template without write access is locked; every unshared template is
        /// editable.
        /// </summary>
        public bool IsEditable
        {
            get
            {
                if (IsShared)
                {
                    if (!HasRegistryWriteAccess)
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        #endregion --------------------------------------------------

        public override string ToString()
        {
            StringBuilder SB = new StringBuilder();
            SB.Append(base.ToString());
            SB.Append("\n\tIsShared: " + IsShared.ToString());
            SB.Append("\n\tHasRegistryWriteAccess: " + HasRegistryWriteAccess.ToString());
            SB.Append("\n\tIsEditable: " + IsEditable.ToString());
            return SB.ToString();            
        }

        public static DataTemplate EmptyIcon = new DataTemplate();
        public static DataTemplate SharedIcon = new DataTemplate();
        public static DataTemplate SharedNotIcon = new DataTemplate();
        public static DataTemplate SharedLockedIcon = new DataTemplate();

        /// <summary>
        /// Chooses among the four static icons by write access and sharing: with access it returns
        /// SharedIcon or SharedNotIcon, and without access SharedLockedIcon or EmptyIcon.
        /// </summary>
        public DataTemplate DisplayIcon
        {
            get
            {
                if (this.HasRegistryWriteAccess)
                {
                    if (!IsShared)
                    {
                        return UserTemplate.SharedNotIcon;
                    }
                    else
                    {
                        return UserTemplate.SharedIcon;
                    }
                }
                else
                {
                    if (!IsShared)
                    {
                        return UserTemplate.EmptyIcon;
                    }
                    else
                    {
                        return UserTemplate.SharedLockedIcon;
                    }
                }
            }
        }

        /// <summary>
        /// OwnerList is not copied; the copy gets an owner when it is added through
        /// UserTemplateList.Add.
        /// </summary>
        public UserTemplate GetCopy()
        {
            UserTemplate template = new UserTemplate();

            template.StoredHash = this.StoredHash;
            foreach (var item in this)
            {
                template.Add(item);
            }

            return template;
        }
    }
}
