/*
 * Test page holding a date-time captured at creation and a fractional number.
 */
using Microsoft.AspNetCore.Components;


namespace TalriNo.SharedUI.Pages.Tests;

[Route("/tests/culturetest")]
public partial class CultureTest
{
    private DateTime dt = DateTime.Now;
    private double number = 1999.69;
}
