/*
 * String extension checks for a password, mobile number, email and PAN, each returning false at
 * the first rule that fails.
 */
using System;
using UnityEngine;

public static class ValidationsScript
{

	/// <summary>
	/// Length alone decides: eight characters or more.
	/// </summary>
	public static bool IsValidPassword(this string password)
	{
		if (password.Length < 8)
		{
			return false;
		}
		return true;
	}
	/// <summary>
	/// Exactly ten digits, not all zeros; char.IsDigit also accepts digits from other scripts.
	/// </summary>
	public static bool IsValidMobileNo(this string mobileNo)
	{
		if (mobileNo.Length != 10)
		{
			return false;
		}
		int counter = 0;
		for (int i = 0; i < mobileNo.Length; i++)
		{
			if (!char.IsDigit(mobileNo[i]))
			{
				return false; ;
			}
			if (mobileNo[i] == '0')
			{
				counter++;
			}
		}
		if (counter == mobileNo.Length)
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Needs exactly one '@' and a domain whose first two dot-separated labels are non-empty; the
	/// local part and later labels are not checked.
	/// </summary>
	public static bool IsValidEmail(this string email)
	{
		if (email.Length < 2)
		{
			return false;
		}

		if (!email.Contains("@"))
		{
			return false;
		}

		if (!email.Contains("."))
		{
			return false;
		}

		string[] seperatedEmail = email.Split('@');
		if (seperatedEmail.Length != 2)
		{
			return false;
		}

		string[] domainSeperatedEmail = seperatedEmail[1].Split('.');
		if (domainSeperatedEmail[0].Length <= 0)
		{
			return false;
		}
		if (domainSeperatedEmail.Length < 2 || domainSeperatedEmail[1].Length <= 0)
		{
			return false;
		}

		return true;
	}

	/// <summary>
	/// Ten letters or digits with at least one of each; their positions are not checked.
	/// </summary>
	public static bool IsValidPan(this string panNo)
	{
		if (panNo.Length != 10)
		{
			return false;
		}
		bool isDigitContain = false;
		bool isAlphabet = false;
		for (int i = 0; i < panNo.Length; i++)
		{
			if (char.IsDigit(panNo[i]))
			{
				isDigitContain = true;
			}
			else if (char.IsLetter(panNo[i]))
			{
				isAlphabet = true;
			}
			else
			{
				return false;
			}
		}

		if (!isAlphabet || !isDigitContain)
		{
			return false;
		}

		return true;
	}
}
