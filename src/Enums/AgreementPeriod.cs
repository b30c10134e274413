/*
 * A two-value enum, with Old as 0 and New as 1.
 */
namespace KafkaSender.Enums;

public enum AgreementPeriod
{
    Old,
    New
}
