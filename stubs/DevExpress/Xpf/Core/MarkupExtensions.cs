// Stand-in for the DevExpress WPF suite: the markup extensions of the core XAML namespace.
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Markup;

namespace DevExpress.Xpf.Core
{
    /// <summary>
    /// Names one of the suite's built-in images. The stand-in ships no images, so the value is null
    /// (the element shows its text or nothing).
    /// </summary>
    [MarkupExtensionReturnType(typeof(object))]
    public class DXImageExtension : MarkupExtension
    {
        public DXImageExtension()
        {
        }

        public DXImageExtension(string image)
        {
            Image = image;
        }

        public string Image { get; set; }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return null;
        }
    }

    /// <summary>One member of an enum, as listed by <see cref="EnumItemsSourceExtension"/>.</summary>
    public class EnumMemberInfo
    {
        public EnumMemberInfo(object id)
        {
            Id = id;
            Name = id.ToString();
        }

        public object Id { get; }

        public string Name { get; }

        public override string ToString()
        {
            return Name;
        }
    }

    /// <summary>
    /// The members of <see cref="EnumType"/> as a list of <see cref="EnumMemberInfo"/>. On an items
    /// control it shows <c>Name</c> and, where a value path is not set, selects by <c>Id</c>.
    /// </summary>
    public class EnumItemsSourceExtension : MarkupExtension
    {
        public Type EnumType { get; set; }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            var items = new List<EnumMemberInfo>();
            if (EnumType == null)
                return items;
            foreach (var value in Enum.GetValues(EnumType))
                items.Add(new EnumMemberInfo(value));

            var target = serviceProvider?.GetService(typeof(IProvideValueTarget)) as IProvideValueTarget;
            if (target?.TargetObject is Editors.LookUpEditBase edit)
            {
                if (string.IsNullOrEmpty(edit.DisplayMember))
                    edit.DisplayMember = nameof(EnumMemberInfo.Name);
                if (string.IsNullOrEmpty(edit.ValueMember))
                    edit.ValueMember = nameof(EnumMemberInfo.Id);
            }
            else if (target?.TargetObject is ItemsControl list && string.IsNullOrEmpty(list.DisplayMemberPath))
            {
                list.DisplayMemberPath = nameof(EnumMemberInfo.Name);
            }
            return items;
        }
    }
}
