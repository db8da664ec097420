namespace SyriRen.Werks.Controls
{
    /// <summary>
    /// An accordion section whose items are all of type <typeparamref name="T"/>.
    /// </summary>
    public class AccordionSection<T> : AccordionSection where T : AccordionSectionItem
    {
        public AccordionSection(string text, SectionData data, string tooltip)
            : base(text, data, tooltip)
        {
        }

        public T[] GenericItems
        {
            get { return Items as T[]; }
            set { Items = value; }
        }
    }
}
