namespace MbxMigConf
{
    /// <summary>
    /// The account InitPowerShellAndVerifyConnection checks (compared with an int). The Source form
    /// passes its server type: 0 the on-premises account, 1 the cloud account.
    /// </summary>
    internal enum AdminAccount
    {
        Source = 0,
        Target = 1
    }
}
