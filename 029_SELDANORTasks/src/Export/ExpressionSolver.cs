/*
 * Evaluates one column expression against one row. The row's values are copied and the export's
 * output parameters merged in, and the merged map is handed to the SolveExpression string
 * extension. The resulting text is evaluated with NCalc, and the method returns the result as a
 * string, or null when the text is blank or the result is null.
 */
using NCalc;
using SELDANOR.Common;
using SELDANOR.Common.Extensions;
using System.Collections.Generic;

namespace SELDANOR.Tasks.Export
{
    public class ExpressionSolver
    {
        Dictionary<string, string> outputParameters;
        public ExpressionSolver(FileRequestOutput fileOutput)
        {
            this.outputParameters = fileOutput.OutputParameters;
        }
        public string Solve(string expression, Dictionary<string, string> elements)
        {
            // Copying keeps the caller's row dictionary unchanged.
            var newElements = new Dictionary<string, string>(elements);

            if(outputParameters != null)
            {
                foreach (var kp in outputParameters.Keys)
                {
                    // An output parameter with the same name as a row column stops the export with
                    // a HandledException instead of overriding the column.
                    if (newElements.ContainsKey(kp))
                    {
                        throw new HandledException("Parametrul '" + kp + "' exista deja printre numele coloanelor venite din procedura stocata.");
                    }

                    newElements.Add(kp, outputParameters[kp]);
                }
            }

            expression = expression.SolveExpression(newElements);

            var result = string.IsNullOrWhiteSpace(expression) ? null : new Expression(expression).Evaluate();

            return result != null ? result.ToString() : null;
        }
    }
}
