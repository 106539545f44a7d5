/*
 * Answers operation code 4134 by mapping an output quantity name to the key of its measure unit.
 * The caller puts the name in the "Quantity" parameter and reads the result from "MeasureUnit" on
 * the same query.
 */
using telrara.Executors;

namespace rsk.Executors
{
    public class rskQuantityExecutor : CExecutor
    {
        public override void initialize()
        {
            base.initialize();
            addOperationCode(4134);
        }

        public override bool isCreatable()
        {
            return true;
        }

        /// <summary>
        /// A null query, or any other code, does nothing.
        /// </summary>
        public override void execute(IQuery query)
        {
            if (query == null)
                return;

            if (query.OperationCode == 4134)
            {
                getMeasureUnitByQuantity(query);
            }
        }

        /// <summary>
        /// The comparisons ignore case but need an exact match, so "temperature" matches while a
        /// name with a trailing space does not. A missing Quantity defaults to an empty string. Any
        /// unrecognized name yields an empty MeasureUnit rather than an error. All four gas
        /// quantities map to the same per-cubic-metre key.
        /// </summary>
        private void getMeasureUnitByQuantity(IQuery query)
        {
            string quantity = query.getParameter<string>("Quantity", string.Empty);
            string measureUnit = string.Empty;

            if (quantity.Equals("TEMPERATURE", System.StringComparison.InvariantCultureIgnoreCase))
            {
                measureUnit = "MeasureUnitDegree";
            }
            else if (quantity.Equals("VISIBILITY", System.StringComparison.InvariantCultureIgnoreCase))
            {
                measureUnit = "MeasureUnitMeter";
            }
            else if (quantity.Equals("RADIATIVE HEAT FLUX GAS", System.StringComparison.InvariantCultureIgnoreCase))
            {
                measureUnit = "MeasureUnitKwtPerM2";
            }
            else if (quantity.Equals("OXYGEN", System.StringComparison.InvariantCultureIgnoreCase))
            {
                measureUnit = "MeasureUnitKgPerM3";
            }
            else if (quantity.Equals("CARBON DIOXIDE", System.StringComparison.InvariantCultureIgnoreCase))
            {
                measureUnit = "MeasureUnitKgPerM3";
            }
            else if (quantity.Equals("CARBON MONOXIDE", System.StringComparison.InvariantCultureIgnoreCase))
            {
                measureUnit = "MeasureUnitKgPerM3";
            }
            else if (quantity.Equals("HYDROGEN CHLORIDE", System.StringComparison.InvariantCultureIgnoreCase))
            {
                measureUnit = "MeasureUnitKgPerM3";
            }
            else if (quantity.Equals("HRR", System.StringComparison.InvariantCultureIgnoreCase))
            {
                measureUnit = "MeasureUnitKwt";
            }

            // MeasureUnit is always written, even when it is empty.
            query.setParameter("MeasureUnit", measureUnit);
        }
    }
}
