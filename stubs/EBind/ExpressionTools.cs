// Stand-in for the EBind package (not served by the registry): reading and writing the members named in
// binding expressions, and subscribing to events by name.
using System;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace EBind;

/// <summary>
/// Reads and writes the fields and properties named by parameterless expression trees, and hooks an
/// argument-free callback to an event found by name. Evaluate walks a member chain from its root by
/// reflection and throws NullReferenceException at a null owner, while any other kind of node is
/// compiled into a Func&lt;object&gt; cached per node. TryGetMember turns that exception into
/// false, and SetMember then skips the assignment; when the owner is reached, SetMember converts
/// the value to the member's type before assigning it. SubscribeEvent compiles a delegate of the
/// event's own type that ignores its arguments, and returns a disposable that detaches it.
/// </summary>
internal static class ExpressionTools
{
    private static readonly ConditionalWeakTable<Expression, Func<object>> Compiled = new ConditionalWeakTable<Expression, Func<object>>();

    public static Expression StripConvert(Expression expression)
    {
        while (expression is UnaryExpression { NodeType: ExpressionType.Convert or ExpressionType.ConvertChecked } unary)
            expression = unary.Operand;
        return expression;
    }

    public static bool IsWritable(MemberExpression member) => member.Member switch
    {
        PropertyInfo property => property.CanWrite,
        FieldInfo field => !field.IsInitOnly && !field.IsLiteral,
        _ => false,
    };

    public static Func<object> CompileGetter(Expression expression) =>
        Expression.Lambda<Func<object>>(Expression.Convert(expression, typeof(object))).Compile();

    /// <summary>The value of an expression without parameters; throws when a null is met on a member path.</summary>
    public static object Evaluate(Expression expression)
    {
        switch (expression)
        {
            case null:
                return null;
            case ConstantExpression constant:
                return constant.Value;
            case MemberExpression member:
                var owner = member.Expression == null ? null : Evaluate(member.Expression);
                if (owner == null && member.Expression != null)
                    throw new NullReferenceException($"{member.Expression} is null.");
                return GetValue(member.Member, owner);
            default:
                return Compiled.GetValue(expression, CompileGetter)();
        }
    }

    public static bool TryGetMember(MemberExpression member, out object value)
    {
        try
        {
            value = Evaluate(member);
            return true;
        }
        catch (NullReferenceException)
        {
            value = null;
            return false;
        }
    }

    /// <summary>Assigns the member; nothing happens when its owner can't be reached (a null on the path).</summary>
    public static void SetMember(MemberExpression member, object value)
    {
        object owner = null;
        if (member.Expression != null)
        {
            try
            {
                owner = Evaluate(member.Expression);
            }
            catch (NullReferenceException)
            {
                return;
            }
            if (owner == null)
                return;
        }
        switch (member.Member)
        {
            case PropertyInfo property:
                property.SetValue(owner, ConvertValue(value, property.PropertyType));
                break;
            case FieldInfo field:
                field.SetValue(owner, ConvertValue(value, field.FieldType));
                break;
        }
    }

    private static object GetValue(MemberInfo member, object owner) => member switch
    {
        PropertyInfo property => property.GetValue(owner),
        FieldInfo field => field.GetValue(owner),
        _ => throw new NotSupportedException($"{member} is neither a property nor a field."),
    };

    private static object ConvertValue(object value, Type type)
    {
        if (value == null)
            return type.IsValueType && Nullable.GetUnderlyingType(type) == null ? Activator.CreateInstance(type) : null;
        if (type.IsInstanceOfType(value))
            return value;
        var target = Nullable.GetUnderlyingType(type) ?? type;
        if (target.IsEnum)
            return Enum.ToObject(target, value);
        if (target == typeof(string))
            return Convert.ToString(value, CultureInfo.CurrentCulture);
        if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(target))
            return Convert.ChangeType(value, target, CultureInfo.CurrentCulture);
        // An implicit conversion operator declared on either side, e.g. from a string to a text type.
        var op = target.GetMethods(BindingFlags.Public | BindingFlags.Static)
            .Concat(value.GetType().GetMethods(BindingFlags.Public | BindingFlags.Static))
            .FirstOrDefault(m => m.Name == "op_Implicit" && m.ReturnType == target
                && m.GetParameters().Length == 1 && m.GetParameters()[0].ParameterType.IsInstanceOfType(value));
        if (op != null)
            return op.Invoke(null, new[] { value });
        throw new InvalidCastException($"Cannot assign a {value.GetType()} to a member of type {type}.");
    }

    /// <summary>Adds handler to the public instance event eventName of target, whatever its delegate
    /// type (the event's arguments are ignored); null when target has no such event.</summary>
    public static IDisposable SubscribeEvent(object target, string eventName, Action handler)
    {
        var eventInfo = target.GetType().GetEvent(eventName, BindingFlags.Public | BindingFlags.Instance);
        if (eventInfo?.EventHandlerType == null)
            return null;
        var invoke = eventInfo.EventHandlerType.GetMethod("Invoke");
        if (invoke == null || invoke.ReturnType != typeof(void))
            return null;
        var parameters = invoke.GetParameters().Select(p => Expression.Parameter(p.ParameterType, p.Name)).ToArray();
        var body = Expression.Invoke(Expression.Constant(handler));
        var typedHandler = Expression.Lambda(eventInfo.EventHandlerType, body, parameters).Compile();
        eventInfo.AddEventHandler(target, typedHandler);
        return new Unsubscriber(() => eventInfo.RemoveEventHandler(target, typedHandler));
    }
}
