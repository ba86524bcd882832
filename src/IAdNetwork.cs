/// <summary>
/// Minimal ad provider contract: initialize, report readiness, and show an ad.
/// </summary>
public interface IAdNetwork
{
    void Initialize();

    void Show();

    bool IsAdReady();
}
