/*
 * Lists the selectable backend environments. Production comes first, so it has value 0 and is what
 * default(Environment) returns.
 */
namespace Lanmerio.Common.Networking;

public enum Environment
{
    Production,
    Test,
    Dev,
    Stage_1,
    Stage_2,
    Stage_3,
    Stage_4,
    Stage_5,
    Stage_6,
    Stage_7,
    Stage_8,
    Stage_9,
    Stage_10,
    Stage_11,
    Stage_12,
    Stage_13,
    Stage_14,
    Stage_15,
    DevOps
}
