using System.Windows;
using System.Windows.Controls;

namespace K12SmartLessonForPad.ScreenDevice.DataTemplateSelectors
{
    /// <summary>
    /// 按 ITypeSelector.Type 选择数据模板：0 用 Type0Template，1 用 Type1Template
    /// </summary>
    public class TypeDataTemplateSelector : DataTemplateSelector
    {
        public DataTemplate Type0Template { get; set; }

        public DataTemplate Type1Template { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            ITypeSelector selector = item as ITypeSelector;
            if (selector == null)
            {
                return base.SelectTemplate(item, container);
            }

            switch (selector.Type)
            {
                case 1:
                    return Type1Template;
                default:
                    return Type0Template;
            }
        }
    }
}
