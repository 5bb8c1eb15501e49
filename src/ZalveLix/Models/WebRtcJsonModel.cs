/*
 * One class covers every stats entry type. Fields that a given entry lacks keep their defaults, 0
 * or null.
 */
namespace ZalveLix.Models;

/// <summary>WebRTC 统计报告中的一项（transport、候选对、候选、入站 RTP）</summary>
public class WebRtcJsonModel
{
    public string id { get; set; }
    public long timestamp { get; set; }
    public float bytesReceived { get; set; }
    public string selectedCandidatePairId { get; set; }
    public int packetsReceived { get; set; }
    public double currentRoundTripTime { get; set; }
    public string localCandidateId { get; set; }
    public string remoteCandidateId { get; set; }
    public double framesPerSecond { get; set; }
    public int frameWidth { get; set; }
    public int frameHeight { get; set; }
    public int packetsLost { get; set; }
    public string candidateType { get; set; }
    public string ip { get; set; }
    public int port { get; set; }
    public string relatedAddress { get; set; }
}
