/*
 * Describes one configurable field, with its data type, label, description, format, current value,
 * a numeric range and a list of options.
 */
namespace SolbeRa.Connect.Data.Contracts.Model
{
    public class CustomField
    {
        public int Id { get; set; }

        public string Name { get; set; }

        public string DataType { get; set; }

        public string Label { get; set; }

        public string Description { get; set; }

        public string Format { get; set; }

        public string Value { get; set; }

        public decimal MinValue { get; set; }

        public decimal MaxValue { get; set; }

        public List<string> Options { get; set; }

        /// <summary>
        /// Options starts as an empty list so callers can add to it without a null check, while
        /// MinValue and MaxValue start at 0.
        /// </summary>
        public CustomField()
        {
            Options = new List<string>();
        }
    }
}
