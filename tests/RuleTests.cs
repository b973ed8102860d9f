/*
 * Checks two helpers the settings and probing code rely on: the "1"/"0" text bool_to_text writes
 * and reads back, and regexp_class.reg_chu_kan returning the captured digits from ffprobe-style
 * text.
 */
using WpfApp5;
using Xunit;

public class RuleTests
{
    // save_config_file が書き、read_config_file が読み戻す "1"/"0"
    [Fact]
    public void Settings_values_round_trip_through_bool_to_text()
    {
        Assert.Equal("1", bool_to_text.to_st(true));
        Assert.Equal("0", bool_to_text.to_st(false));
        Assert.True(bool_to_text.to_bool("1"));
        Assert.False(bool_to_text.to_bool("0"));
        Assert.False(bool_to_text.to_bool("true"));
    }

    // ffprobe_audio / ffprobe_video と同じ呼び方でビットレートを取り出す
    [Fact]
    public void Bit_rate_is_taken_from_ffprobe_output()
    {
        string audio = "[STREAM]\r\nbit_rate=128000\r\n[/STREAM]\r\n";
        Assert.Equal("128000", regexp_class.reg_chu_kan(audio, "bit_rate=([0-9]+)"));
        Assert.Equal("", regexp_class.reg_chu_kan("[FORMAT]\nbit_rate=N/A\n[/FORMAT]\n", "bit_rate=([0-9]+)"));
        // A pattern with an unclosed group is expected to give an empty string rather than throw.
        Assert.Equal("", regexp_class.reg_chu_kan(audio, "bit_rate=([0-9]+"));
    }
}
