using System;
using System.DirectoryServices;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using System.Security.Principal;
using System.Text;

namespace MbxMigLib
{
  public partial class MbxMigOperations
  {
    /// <summary>
    /// Changing the user's password attribute, and sets "Change Password at Next Logon".
    /// </summary>
    /// <param name="szMailbox"></param>
    /// <param name="szDomainName"></param>
    /// <returns></returns>
    public bool ChangePasswordAtNextLogon(string szMailbox, string szDomainName)
    {
      // This stays false unless the account is found and the update commits without throwing.
      bool bSuccessfullyExecuted = false;

      // Cleared first so that a message from an earlier call is never reported for this one.
      statusMessage = string.Empty;

      // The array order is fixed: index 0 is formatted into the bind path, index 1 is the user
      // name, and index 2 is the password.
      string[] szActiveDirecotryCredential = { cloudUserName, userName, password };

      // Write the domain name to the log.
      WriteLog(szDomainName);

      try
      {
        // *****
        // Connect to Active Directory, and search for the mailbox owner's account.
        // *****

        // Initialize a new isntance of the DirectoryEntry class.
        DirectoryEntry objDirectoryEntry = new DirectoryEntry((string)FormatOneValue(GetResourceString(11064), GetArrayValue(szActiveDirecotryCredential, 0).ToString()), GetArrayValue(szActiveDirecotryCredential, 1).ToString(), GetArrayValue(szActiveDirecotryCredential, 2).ToString(), AuthenticationTypes.Secure | AuthenticationTypes.Signing | AuthenticationTypes.Sealing);

        // Declare a new instance of the DirectorySearcher class.
        DirectorySearcher objDirectorySearcher = new DirectorySearcher(objDirectoryEntry);
        // The size limit is raised, but only the first match is ever used. If the filter matches
        // several accounts, the first one returned is the one changed, read or deleted.
        SetSearcherSizeLimit(objDirectorySearcher, int.MaxValue);

        // Set the filter attribute.
        SetSearcherFilter(objDirectorySearcher, ConcatThree(GetResourceString(11226), EscapeLdapFilterValue(szMailbox), GetResourceString(11354)));

        // Find the first occurance of the object that matches the filter expression.
        SearchResult objSearchResult = (SearchResult)FindOneResult(objDirectorySearcher);

        // Check for a valid SearchResult instance.
        if (objSearchResult == null)
        {
          // A missing account is not an exception. The method sets statusMessage, logs Information
          // and returns false, so callers must read statusMessage to tell this case apart from a
          // directory error.
          statusMessage = (string)FormatOneValue(GetResourceString(11526), szMailbox);

          // Define a new log entry, and add it to the log.
          if (logger != null)
          {
            WriteLogWithMessage(logger, Logging.actType.SystemOps, GetResourceString(11640), FormatOneValue(GetResourceString(4402), szMailbox), Logging.resType.Information, GetResourceString(4514));
          }

          // Indicate that the method was unsuccessful.
          bSuccessfullyExecuted = false;
        }

        else
        {
          // This entry is a separate object from the root entry, so it is committed, closed and
          // disposed on its own before the root is cleaned up.
          DirectoryEntry objDirectoryEntryResult = (DirectoryEntry)GetSearchResultEntry(objSearchResult);
          // Set the first value of the account attribute to 0.
          SetPropertyValueAt(GetPropertyByName(GetEntryProperties(objDirectoryEntryResult), GetResourceString(11710)), 0, 0);

          // Commit changes for objDirectoryEntry object instance.
          CommitDirectoryEntry(objDirectoryEntryResult);

          // Clean-up variables.
          CloseDirectoryEntry(objDirectoryEntryResult);

          // Clean-up variables.
          DisposeComponent(objDirectoryEntryResult);

          // Define a new log entry, and add it to the log.
          if (logger != null)
          {
            WriteLog(logger, Logging.actType.SystemOps, GetResourceString(11640), FormatOneValue(GetResourceString(4402), szMailbox), Logging.resType.Success);
          }

          // Indicate that the method was successful.
          bSuccessfullyExecuted = true;
        }

        // Clean-up variables.
        DisposeComponent(objDirectorySearcher);

        // Clean-up variables.
        CloseDirectoryEntry(objDirectoryEntry);

        // Clean-up variables.
        DisposeComponent(objDirectoryEntry);
      }

      // Catch any System.Exceptions that are thrown, and provide a means to have the calling method handle
      // conditions when/where applicable.
      catch (Exception e)
      {
        // Indicate that the method was unsuccessful.
        bSuccessfullyExecuted = false;

        // Any failure in binding, searching or committing lands here, so a false return covers all
        // of them.
        statusMessage = (string)GetExceptionMessage(e);
        // Define a new log entry, and add it to the log.
        if (logger != null)
        {
          WriteLogWithMessage(logger, Logging.actType.SystemOps, GetResourceString(11640), FormatOneValue(GetResourceString(4402), szMailbox), Logging.resType.Exception, statusMessage);
        }
      }

      // Write data from the internal log buffer to the log file.
      if (logger != null)
      {
        // The log is closed on every path, after the catch, so each call flushes its own entries
        // whether or not it succeeded.
        CloseLog(logger);
      }

      // False means the account was not found or an exception was caught, and statusMessage holds
      // the reason in both cases.
      return bSuccessfullyExecuted;
    }

    /// <summary>
    /// Gets the mailbox owner's Windows SID attribute from Active Directory.
    /// </summary>
    /// <param name="szMailbox"></param>
    /// <param name="szDomainName"></param>
    /// <returns></returns>
    public object GetObjectSid(string szMailbox, string szDomainName)
    {
      // Holds a value that represents the objectSid attribute.
      object objSid = null;

      // Cleared first so that a message from an earlier call is never reported for this one.
      statusMessage = string.Empty;

      // Unlike the other directory methods, this lookup binds with the source domain controller,
      // admin and password held in registryValues, not with the cloud user name and stored
      // credentials.
      string[] szActiveDirecotryCredential = { (string)GetSourceDC(registryValues), (string)GetSourceDCAdmin(registryValues), (string)GetSourceDCAdminPwd(registryValues) };

      // Write the domain name to the log.
      WriteLog(szDomainName);

      try
      {
        // *****
        // Connect to Active Directory, and search for the mailbox owner's account.
        // *****

        // Initialize a new isntance of the DirectoryEntry class.
        DirectoryEntry objDirectoryEntry = new DirectoryEntry((string)FormatOneValue(GetResourceString(11064), GetArrayValue(szActiveDirecotryCredential, 0).ToString()), GetArrayValue(szActiveDirecotryCredential, 1).ToString(), GetArrayValue(szActiveDirecotryCredential, 2).ToString(), AuthenticationTypes.Secure | AuthenticationTypes.Signing | AuthenticationTypes.Sealing);

        // Declare a new instance of the DirectorySearcher class.
        DirectorySearcher objDirectorySearcher = new DirectorySearcher(objDirectoryEntry);
        SetSearcherSizeLimit(objDirectorySearcher, int.MaxValue);

        // Set the filter attribute.
        SetSearcherFilter(objDirectorySearcher, ConcatThree(GetResourceString(11226), EscapeLdapFilterValue(szMailbox), GetResourceString(11354)));

        // Find the first occurance of the object that matches the filter expression.
        SearchResult objSearchResult = (SearchResult)FindOneResult(objDirectorySearcher);

        // Check for a valid SearchResult instance.
        if (objSearchResult == null)
        {
          statusMessage = (string)FormatOneValue(GetResourceString(11734), szMailbox);

          // Define a new log entry, and add it to the log.
          if (logger != null)
          {
            WriteLogWithMessage(logger, Logging.actType.SystemOps, GetResourceString(11808), FormatOneValue(GetResourceString(4402), szMailbox), Logging.resType.Information, GetResourceString(4514));
          }
        }

        else
        {
          // The SID is read from the first value of the attribute and returned as the raw object,
          // without being converted to a string.
          DirectoryEntry objDirectoryEntryResult = (DirectoryEntry)GetSearchResultEntry(objSearchResult);
          // Get the Mailbox owner's Windows SID from Active Directory.
          objSid = GetPropertyValueAt(GetPropertyByName(GetEntryProperties(objDirectoryEntryResult), GetResourceString(11838)), 0);

          // Clean-up variables.
          CloseDirectoryEntry(objDirectoryEntryResult);

          // Clean-up variables.
          DisposeComponent(objDirectoryEntryResult);

          // Define a new log entry, and add it to the log.
          if (logger != null)
          {
            WriteLog(logger, Logging.actType.SystemOps, GetResourceString(11808), FormatOneValue(GetResourceString(4402), szMailbox), Logging.resType.Success);
          }
        }

        // Clean-up variables.
        DisposeComponent(objDirectorySearcher);

        // Clean-up variables.
        CloseDirectoryEntry(objDirectoryEntry);

        // Clean-up variables.
        DisposeComponent(objDirectoryEntry);
      }

      // Catch any System.Exceptions that are thrown, and provide a means to have the calling method handle
      // conditions when/where applicable.
      catch (Exception e)
      {
        // On an exception objSid keeps its initial null.
        statusMessage = (string)GetExceptionMessage(e);
        // Define a new log entry, and add it to the log.
        if (logger != null)
        {
          WriteLogWithMessage(logger, Logging.actType.SystemOps, GetResourceString(11808), FormatOneValue(GetResourceString(4402), szMailbox), Logging.resType.Exception, statusMessage);
        }
      }

      // Write data from the internal log buffer to the log file.
      if (logger != null)
      {
        CloseLog(logger);
      }

      // Null is returned both when the account is not found and when an exception is caught. Only
      // statusMessage tells the two apart.
      return objSid;
    }

    /// <summary>
    /// Deletes the specific mailbox's attribute objects in Exchange and AD.
    /// </summary>
    /// <param name="szMailbox"></param>
    /// <param name="szDomainName"></param>
    /// <param name="szLegacyDN"></param>
    /// <returns></returns>
    public bool DeleteUser(string szMailbox, string szDomainName, ref string szLegacyDN)
    {
      // This method removes the specified mailbox's object from the respective Active Directory by deleting its
      // directory tree, and not by using a PowerShell cmdlet.

      bool bSuccessfullyExecuted = false;

      // Cleared first so that a message from an earlier call is never reported for this one.
      statusMessage = string.Empty;

      string[] szActiveDirecotryCredential = { cloudUserName, userName, password };

      // Write the domain name to the log.
      WriteLog(szDomainName);

      try
      {
        // *****
        // Connect to Active Directory, and search for the mailbox owner's account.
        // *****

        // Initialize a new isntance of the DirectoryEntry class.
        DirectoryEntry objDirectoryEntry = new DirectoryEntry((string)FormatOneValue(GetResourceString(11064), GetArrayValue(szActiveDirecotryCredential, 0).ToString()), GetArrayValue(szActiveDirecotryCredential, 1).ToString(), GetArrayValue(szActiveDirecotryCredential, 2).ToString(), AuthenticationTypes.Secure | AuthenticationTypes.Signing | AuthenticationTypes.Sealing);

        // Declare a new instance of the DirectorySearcher class.
        DirectorySearcher objDirectorySearcher = new DirectorySearcher(objDirectoryEntry);
        SetSearcherSizeLimit(objDirectorySearcher, int.MaxValue);

        // Set the filter attribute.
        SetSearcherFilter(objDirectorySearcher, ConcatThree(GetResourceString(11226), EscapeLdapFilterValue(szMailbox), GetResourceString(11354)));

        // Find the first occurance of the object that matches the filter expression.
        SearchResult objSearchResult = (SearchResult)FindOneResult(objDirectorySearcher);

        // Check for a valid SearchResult instance.
        if (objSearchResult == null)
        {
          statusMessage = (string)FormatOneValue(GetResourceString(11860), szMailbox);

          // Define a new log entry, and add it to the log.
          if (logger != null)
          {
            WriteLogWithMessage(logger, Logging.actType.SystemOps, GetResourceString(11930), FormatOneValue(GetResourceString(4402), szMailbox), Logging.resType.Information, GetResourceString(4514));
          }

          // Indicate that the method was unsuccessful.
          bSuccessfullyExecuted = false;
        }

        else
        {
          // Set the ref parm object's value.
          szLegacyDN = GetPropertyValue(GetPropertyByName(GetEntryProperties(GetSearchResultEntry(objSearchResult)), GetResourceString(11956))).ToString();

          // Remove the specific object from Active Directory.
          DeleteDirectoryTree(GetSearchResultEntry(objSearchResult));

          // Define a new log entry, and add it to the log.
          if (logger != null)
          {
            WriteLog(logger, Logging.actType.SystemOps, GetResourceString(11930), FormatOneValue(GetResourceString(4402), szMailbox), Logging.resType.Success);
          }

          // Indicate that the method was successful.
          bSuccessfullyExecuted = true;
        }

        // Clean-up variables.
        DisposeComponent(objDirectorySearcher);

        // Clean-up variables.
        CloseDirectoryEntry(objDirectoryEntry);

        // Clean-up variables.
        DisposeComponent(objDirectoryEntry);
      }

      // Catch any System.Exceptions that are thrown, and provide a means to have the calling method handle
      // conditions when/where applicable.
      catch (Exception e)
      {
        // Indicate that the method was unsuccessful.
        bSuccessfullyExecuted = false;

        // If the exception comes from the delete itself, szLegacyDN may already have been set even
        // though false is returned.
        statusMessage = (string)GetExceptionMessage(e);
        // Define a new log entry, and add it to the log.
        if (logger != null)
        {
          WriteLogWithMessage(logger, Logging.actType.SystemOps, GetResourceString(11930), FormatOneValue(GetResourceString(4402), szMailbox), Logging.resType.Exception, statusMessage);
        }
      }

      // Write data from the internal log buffer to the log file.
      if (logger != null)
      {
        CloseLog(logger);
      }

      return bSuccessfullyExecuted;
    }

    /// <summary>
    /// <p>Removes a user's mailbox from Exchange.</p>
    /// </summary>
    /// <param name="szMailbox">The mailbox that is to be removed.</param>
    /// <param name="szDomainName">The domain in which the mailbox resides.</param>
    /// <returns></returns>
    public bool RemoveUser(string szMailbox, string szDomainName)
    {
      // This method removes the specified mailbox by running a PowerShell command in a remote runspace.

      bool bSuccessfullyExecuted = false;

      // Cleared first so that a message from an earlier call is never reported for this one.
      statusMessage = string.Empty;

      // Write the domain name to the log.
      WriteLog(szDomainName);

      try
      {
        // Open the remote runspace to the target Exchange server.
        if (OpenRemoteRunspace((string)GetTargetExchangeAdmin(registryValues), (string)GetTargetExchangeAdminPwd(registryValues), (string)GetTargetExchange(registryValues), true) == false)
        {
          // Indicate that the method was unsuccessful.
          bSuccessfullyExecuted = false;

          // When the runspace fails to open, the error text comes from the engine, not from an
          // exception, and the remove command is never sent.
          statusMessage = (string)GetErrorMessage(powerShellEngine);
          if (logger != null)
          {
            WriteLogWithMessage(logger, Logging.actType.SystemOps, GetResourceString(4620), GetTargetExchange(registryValues), Logging.resType.Error, statusMessage);
          }
        }

        else
        {
          // Define a System.Management.Automation.Runspaces.Command variable to hold a command object.
          System.Management.Automation.Runspaces.Command objCmd = new System.Management.Automation.Runspaces.Command(GetResourceString(11992));

          // Add the required values to the command's parameters.
          AddCommandParameter(GetCommandParameters(objCmd), GetResourceString(4382), szMailbox);
          // This parameter is passed as a boolean literal, so the command runs the same way for
          // every mailbox.
          AddCommandParameter(GetCommandParameters(objCmd), GetResourceString(6574), false);

          // A null result from RunCommand counts as a failure, but it is logged as Information
          // with a status message rather than as an exception.
          if (RunCommand(objCmd) == null)
          {
            statusMessage = (string)FormatOneValue(GetResourceString(12026), szMailbox);

            if (logger != null)
            {
              WriteLogWithMessage(logger, Logging.actType.SystemOps, GetResourceString(11992), FormatOneValue(GetResourceString(7702), szMailbox), Logging.resType.Information, GetResourceString(4608));
            }

            // Indicate that the method was unsuccessful.
            bSuccessfullyExecuted = false;
          }

          else
          {
            if (logger != null)
            {
              WriteLog(logger, Logging.actType.SystemOps, GetResourceString(11992), FormatOneValue(GetResourceString(7702), szMailbox), Logging.resType.Success);
            }

            // Indicate that the method was successful.
            bSuccessfullyExecuted = true;
          }
        }
      }

      // Catch any System.Exceptions that are thrown, and provide a means to have the calling method handle
      // conditions when/where applicable.
      catch (Exception objException)
      {
        // Indicate that the method was unsuccessful.
        bSuccessfullyExecuted = false;

        // Any failure while opening the runspace or running the command lands here, and false is
        // returned.
        statusMessage = (string)GetExceptionMessage(objException);
        // Define a new log entry, and add it to the log.
        if (logger != null)
        {
          WriteLogWithMessage(logger, Logging.actType.SystemOps, GetResourceString(11992), FormatOneValue(GetResourceString(7702), szMailbox), Logging.resType.Exception, statusMessage);
        }
      }

      // Write data from the internal log buffer to the log file.
      if (logger != null)
      {
        CloseLog(logger);
      }

      return bSuccessfullyExecuted;
    }

    /// <summary>
    /// <para>Sets a new password for the mailbox owner.</para>
    /// </summary>
    /// <param name="szMailbox"></param>
    /// <param name="szMailboxPwd"></param>
    /// <param name="szDomainName"></param>
    /// <returns></returns>
    public bool ResetPassword(string szMailbox, string szMailboxPwd, string szDomainName)
    {
      // This method is used to set a password to a specified mailbox account.

      bool bSuccessfullyExecuted = false;

      // Cleared first so that a message from an earlier call is never reported for this one.
      statusMessage = string.Empty;

      string[] szActiveDirecotryCredential = { cloudUserName, userName, password };

      // Write the domain name to the log.
      WriteLog(szDomainName);

      try
      {
        // *****
        // Connect to Active Directory, and search for the mailbox owner's account.
        // *****

        // Initialize a new isntance of the DirectoryEntry class.
        DirectoryEntry objDirectoryEntry = new DirectoryEntry((string)FormatOneValue(GetResourceString(11064), GetArrayValue(szActiveDirecotryCredential, 0).ToString()), GetArrayValue(szActiveDirecotryCredential, 1).ToString(), GetArrayValue(szActiveDirecotryCredential, 2).ToString(), AuthenticationTypes.Secure | AuthenticationTypes.Signing | AuthenticationTypes.Sealing);
        // Declare a new instance of the DirectorySearcher class.
        DirectorySearcher objDirectorySearcher = new DirectorySearcher(objDirectoryEntry);
        SetSearcherSizeLimit(objDirectorySearcher, int.MaxValue);

        // The mailbox name is escaped before it goes between the two fixed filter parts, so its
        // characters cannot change the structure of the filter.
        SetSearcherFilter(objDirectorySearcher, ConcatThree(GetResourceString(11226), EscapeLdapFilterValue(szMailbox), GetResourceString(11354)));

        // Find the first occurance of the object that matches the filter expression.
        SearchResult objSearchResult = (SearchResult)FindOneResult(objDirectorySearcher);

        // Check for a valid SearchResult instance.
        if (objSearchResult == null)
        {
          // When no account is found, no password is set and false is returned.
          statusMessage = (string)FormatOneValue(GetResourceString(12090), szMailbox);

          // Define a new log entry, and add it to the log.
          if (logger != null)
          {
            WriteLogWithMessage(logger, Logging.actType.SystemOps, GetResourceString(12166), FormatOneValue(GetResourceString(4402), szMailbox), Logging.resType.Information, GetResourceString(4514));
          }

          // Indicate that the method was unsuccessful.
          bSuccessfullyExecuted = false;
        }

        else
        {
          // Retrieve the Active Directory user account..
          DirectoryEntry objDirectoryEntryResult = (DirectoryEntry)GetSearchResultEntry(objSearchResult);

          // Read the account's GUID so that the entry is bound.
          ToStringValue(GetDirectoryEntryGuid(objDirectoryEntryResult));

          // Define the password encoding type used when the password is set.
          PasswordEncodingMethod cEncodingMethodType = PasswordEncodingMethod.PasswordEncodingClear;

          // Set the password encoding type.
          SetPasswordEncoding(GetDirectoryEntryOptions(objDirectoryEntryResult), cEncodingMethodType);

          // Invoke the SetPassword method.
          InvokeDirectoryEntryMethod(objDirectoryEntryResult, GetResourceString(12198), new object[] {szMailboxPwd});

          // Commit changes for the user account object.
          CommitDirectoryEntry(objDirectoryEntryResult);

          // Define a new log entry, and add it to the log.
          if (logger != null)
          {
            // This is reached only after SetPassword and the commit have both returned without
            // throwing.
            WriteLog(logger, Logging.actType.SystemOps, GetResourceString(12166), FormatOneValue(GetResourceString(4402), szMailbox), Logging.resType.Success);
          }

          // Indicate that the method was successful.
          bSuccessfullyExecuted = true;
        }

        // Clean-up variables.
        DisposeComponent(objDirectorySearcher);

        // Clean-up variables.
        CloseDirectoryEntry(objDirectoryEntry);

        // Clean-up variables.
        DisposeComponent(objDirectoryEntry);
      }

      // Catch any System.Exceptions that are thrown, and provide a means to have the calling method handle
      // conditions when/where applicable.
      catch (Exception e)
      {
        // Indicate that the method was unsuccessful.
        bSuccessfullyExecuted = false;

        // Any failure in binding, searching or setting the password lands here, and false is
        // returned.
        statusMessage = (string)GetExceptionMessage(e);
        // Define a new log entry, and add it to the log.
        if (logger != null)
        {
          WriteLogWithMessage(logger, Logging.actType.SystemOps, GetResourceString(12166), FormatOneValue(GetResourceString(4402), szMailbox), Logging.resType.Exception, statusMessage);
        }
      }

      // Write data from the internal log buffer to the log file.
      if (logger != null)
      {
        CloseLog(logger);
      }

      return bSuccessfullyExecuted;
    }

    /// <summary>
    /// Gets the object's attribute value.
    /// </summary>
    /// <param name="objAdAttribute"></param>
    /// <param name="szAttributeName"></param>
    /// <returns></returns>
    private string GetMemberString(PSObject objAdAttribute, string szAttributeName)
    {
      // The result is never null. A missing object, a missing member or a null value all give an
      // empty string.
      string szAttributeValue = "";

      if (objAdAttribute != null)
      {
        if (objAdAttribute.Members[szAttributeName] != null)
        {
          // Check is the attribute has a valid object value assigned, and get the value as a string.
          if (objAdAttribute.Members[szAttributeName].Value != null)
          {
            // The value is converted with ToString, so non-string values come back in their
            // default text form.
            szAttributeValue = objAdAttribute.Members[szAttributeName].Value.ToString();
          }
        }
      }

      return szAttributeValue;
    }

    /// <summary>
    /// Escapes the characters that have a special meaning in an LDAP search filter.
    /// </summary>
    /// <param name="szValue">The value to be placed in the filter.</param>
    /// <returns>The escaped value.</returns>
    private static string EscapeLdapFilterValue(string szValue)
    {
      // Null and empty input are returned unchanged, so a null value stays null here.
      if (string.IsNullOrEmpty(szValue))
      {
        return szValue;
      }

      // The capacity is only a starting size. Each special character becomes three characters, so
      // "a*b" (3 chars) becomes "a\2ab" (5 chars).
      StringBuilder sbEscaped = new StringBuilder(szValue.Length);

      foreach (char c in szValue)
      {
        // Each special character is replaced by a backslash and its two-digit hex code, the escape
        // form used in LDAP search filters.
        switch (c)
        {
          // The backslash must be escaped as well. Otherwise a backslash in the input would be
          // read as the start of an escape sequence.
          case '\\':
            sbEscaped.Append("\\5c");
            break;
          case '*':
            sbEscaped.Append("\\2a");
            break;
          case '(':
            sbEscaped.Append("\\28");
            break;
          case ')':
            sbEscaped.Append("\\29");
            break;
          // A NUL character is escaped too, so it cannot cut the filter string short.
          case '\0':
            sbEscaped.Append("\\00");
            break;
          // All other characters, including non-ASCII ones, are copied unchanged.
          default:
            sbEscaped.Append(c);
            break;
        }
      }

      return sbEscaped.ToString();
    }
  }
}
