/*
 * Evaluates a text Boolean expression of True and False literals, && and || operators, ! negation,
 * parentheses and spaces. Evaluate starts a shared position at zero. CalcEquation walks the string
 * once, recursing at each opening parenthesis and returning at the matching closing one, so every
 * level moves the same index. Operators apply strictly left to right, with no precedence between
 * && and ||.
 */
namespace JalraLia.NET.Common.Utils
{
    public class BooleanEvaluator
    {
        private enum Operation
        {
            none,
            and,
            or
        }

        /// <summary>
        /// With no pending operator, the new operand value2 is returned unchanged, which is how the
        /// first literal of a group sets the running result.
        /// </summary>
        private static bool Operate(Operation operation, bool value1, bool value2)
        {
            return operation switch
            {
                Operation.and => value1 & value2,
                Operation.or  => value1 | value2,
                _             => value2
            };
        }

        private static bool CalcEquation(string expression, ref int pos)
        {
            bool value1    = false;
            bool value2    = false;
            bool not       = false;
            var  operation = Operation.none;

            while (pos < expression.Length)
            {
                switch (expression[pos])
                {
                    case 'F':
                        // Here value2 holds the saved left operand, and not alone gives False or
                        // its negation as the right operand.
                        value1 = Operate(operation, value2, not);
                        not = false;
                        operation = Operation.none;
                        // Together with the loop's pos++, this skips the five characters of False;
                        // the T case below skips the four of True the same way.
                        pos += 4; // skip false
                        break;

                    case 'T':
                        value1 = Operate(operation, value2, !not);
                        operation = Operation.none;
                        not = false;
                        pos += 3; // skip true
                        break;

                    case '!':
                        not = !not;
                        break;

                    case '&':
                        operation = Operation.and;
                        value2 = value1;
                        // Together with the loop's pos++, this skips both characters of && or ||.
                        pos++;
                        break;

                    case '|':
                        operation = Operation.or;
                        value2 = value1;
                        pos++;
                        break;

                    case ')':
                        // Returns without advancing, so the caller's loop pos++ steps past the
                        // closing parenthesis.
                        return value1;

                    case '(':
                        pos++;
                        value1 = Operate(operation, value2, not ^ CalcEquation(expression, ref pos));
                        operation = Operation.none;
                        not = false;
                        break;

                    case ' ':
                        break;
                }
                pos++;
            }
            return value1;
        }

        public static bool Evaluate(string expression)
        {
            int pos = 0;
            return CalcEquation(expression, ref pos);
        }
    }
}
