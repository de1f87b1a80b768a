/*
 * Tests three diagnosis entries against controllers that Pendant builds from XML. Check returns
 * true when the diagnosis passes. ErrorDetails lists each problem found, and CheckText describes
 * the check.
 */
using DRAVEVIO.Robotics.Paint.Controller.IRC5;
using DRAVEVIO.Robotics.Paint.TPU;
using DRAVEVIO.Robotics.Paint.TPU.Screens.RobotBase;
using Xunit;

namespace Tests
{
  public class DiagnosisTests
  {
    [Fact]
    public void SystemFailureWhilePowerFail()
    {
      Pendant pendant = new Pendant();
      // The default fixture passes the check; it fails only after the state is set to PowerFail.
      ITpuTpuWndDiagnosisEntry entry = new DiagnosisSystemFailure();
      Assert.True(entry.Check());
      pendant.Controller.State = ControllerState.PowerFail;
      Assert.False(entry.Check());
      Assert.Equal("Checking the controller for a system failure", entry.CheckText);
      Assert.Equal("The controller is in system failure state (power fail). Restart the controller.", entry.ErrorDetails);
    }

    [Fact]
    public void MechanicalUnitsMissingOrNotOk()
    {
      // The Pendant object is not kept; the entry created next is expected to check the controller
      // this newest Pendant set up.
      new Pendant("<Controller/>");
      ITpuTpuWndDiagnosisEntry entry = new DiagnosisMechanicalUnit();
      Assert.False(entry.Check());
      Assert.Equal("No mechanical unit is defined.", entry.ErrorDetails);

      // A unit without a status passes. NotCalibrated and MotorUnitIdMismatch each add a line,
      // while NoRevData adds none to the expected text.
      new Pendant("<Controller><MechanicalUnit name='ROB_1'/><MechanicalUnit name='ROB_2' status='NotCalibrated'/>" +
        "<MechanicalUnit name='STN_1' status='MotorUnitIdMismatch'/><MechanicalUnit name='STN_2' status='NoRevData'/></Controller>");
      entry = new DiagnosisMechanicalUnit();
      Assert.False(entry.Check());
      // Carriage returns are removed, so the comparison does not depend on the line ending used
      // between entries.
      Assert.Equal("Mechanical unit ROB_2 is not calibrated.\nMechanical unit STN_1 has a missing or mismatching revolution counter.\n",
        entry.ErrorDetails.Replace("\r", ""));

      new Pendant("<Controller><MechanicalUnit name='ROB_1'/><MechanicalUnit name='ROB_2' status='UnActivated'/></Controller>");
      // A unit with the status UnActivated does not fail the check.
      Assert.True(((ITpuTpuWndDiagnosisEntry)new DiagnosisMechanicalUnit()).Check());
    }

    [Fact]
    public void SyntaxErrorsAndRapidErrorSignal()
    {
      Pendant pendant = new Pendant("<Controller><Task name='T_ROB1'/><Task name='T_ROB2'><SyntaxError module='Paint' line='12' text='Unknown identifier'/></Task>" +
        "<Signal name='doRapidError' value='1'/></Controller>");
      ITpuTpuWndDiagnosisEntry entry = new DiagnosisSyntaxErrors();
      Assert.False(entry.Check());
      Assert.False(pendant.Controller.Rapid.IsMaster);
      // Compared exactly: "\n" follows the heading, "\r\n" separates the entries, and the signal
      // line comes last. The failing check also leaves mastership unheld.
      Assert.Equal("The RAPID program has errors:\nPaint line 12: Unknown identifier\r\nA RAPID error is active (doRapidError).", entry.ErrorDetails);

      pendant = new Pendant("<Controller><Task name='T_ROB1'/><Signal name='doRapidError'/></Controller>");
      // Mastership is requested before the check, and the test expects it to be still held
      // afterwards.
      pendant.Controller.Rapid.RequestMaster();
      entry = new DiagnosisSyntaxErrors();
      Assert.True(entry.Check());
      Assert.True(pendant.Controller.Rapid.IsMaster);
      Assert.Equal("Checking the RAPID program", entry.CheckText);
    }
  }
}
