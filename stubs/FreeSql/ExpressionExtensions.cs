// A stand-in for FreeSql, which the package registry does not serve: only the members that this
// library calls.
namespace System.Linq.Expressions
{
    public static class ExpressionExtensions
    {
        /// <summary>
        /// Joins two predicates on the same row with a logical and.
        /// </summary>
        public static Expression<Func<T, bool>> And<T>(this Expression<Func<T, bool>> exp1, Expression<Func<T, bool>> exp2)
        {
            return Expression.Lambda<Func<T, bool>>(
                Expression.AndAlso(exp1.Body, Expression.Invoke(exp2, exp1.Parameters)),
                exp1.Parameters);
        }
    }
}
