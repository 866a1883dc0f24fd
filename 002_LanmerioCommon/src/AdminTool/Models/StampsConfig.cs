/*
 * Holds one stamps campaign's settings and works out whether the current user may see its stamps,
 * raising PropertyChanged so bound views refresh. The constructor fixes the campaign settings, and
 * the per-feature flags are already masked by the active flag. SetSocialStatus then computes
 * ShowStampsToCurrentUser from the user's segments and employee flag, and the public feature flags
 * combine it with those settings. ProductDetailsInformerLinkedText turns the product informer's
 * anchor markup into plain text plus clickable link ranges.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Lanmerio.Common.Common;
using Lanmerio.Common.LoyaltyProgram.Models;
using LinkedText = Lanmerio.Common.Common.LinkedText;

namespace Lanmerio.Common.AdminTool.Models;

public class StampsConfig : INotifyPropertyChanged
{
    private string _expirationInformerText;
    private string _expirationInformerLink;
    private bool _active;
    private DateTime _startDate;
    private DateTime _endDate;
    private bool _showStampsToCurrentUser;

    public string ExpirationInformerText
    {
        get => _expirationInformerText;
        private set
        {
            // Setters compare first so PropertyChanged fires only on a real change; they run from
            // the constructor, before any handler can be attached.
            if (string.Equals(_expirationInformerText, value, StringComparison.Ordinal)) return;
            _expirationInformerText = value;
            OnPropertyChanged();
        }
    }

    public string ExpirationInformerLink
    {
        get => _expirationInformerLink;
        private set
        {
            if (string.Equals(_expirationInformerLink, value, StringComparison.Ordinal)) return;
            _expirationInformerLink = value;
            OnPropertyChanged();
        }
    }

    public bool Active
    {
        get => _active;
        private set
        {
            if (_active == value) return;
            _active = value;
            OnPropertyChanged();
        }
    }

    public DateTime StartDate
    {
        get => _startDate;
        private set
        {
            if (DateTime.Equals(_startDate, value)) return;
            _startDate = value;
            OnPropertyChanged();
        }
    }

    public DateTime EndDate
    {
        get => _endDate;
        private set
        {
            if (DateTime.Equals(_endDate, value)) return;
            _endDate = value;
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// These read-only flags hold only after SetSocialStatus has granted access; until then
    /// ShowStampsToCurrentUser is false and all three are false.
    /// </summary>
    public bool ShowStampsBalance => _showStampsBalanceCfg && ShowStampsToCurrentUser;
    public bool ShowStampsInHistory => _showStampsInHistoryCfg && ShowStampsToCurrentUser;
    /// <summary>
    /// Transfer also needs the balance setting, so it is never offered when the balance is hidden.
    /// </summary>
    public bool AllowStampsTransfer => _allowStampsTransferCfg && _showStampsBalanceCfg && ShowStampsToCurrentUser;
    
    public bool ShowStampsToCurrentUser
    {
        get => _showStampsToCurrentUser;
        private set
        {
            if (_showStampsToCurrentUser == value) return;
            _showStampsToCurrentUser = value;
            // The derived flags depend on this value, so their change notifications are raised
            // here too.
            OnPropertyChanged(nameof(ShowStampsBalance));
            OnPropertyChanged(nameof(ShowStampsInHistory));
            OnPropertyChanged(nameof(AllowStampsTransfer));
            OnPropertyChanged();
        }
    }
    
    /// <summary>
    /// Whitespace-only informer text counts as unavailable here, while
    /// ProductDetailsInformerLinkedText still builds text for it.
    /// </summary>
    public bool ProductDetailsInformerAvailable => !string.IsNullOrWhiteSpace(_productStampsInformer);

    public event PropertyChangedEventHandler? PropertyChanged;
    
    /// <summary>
    /// A null value for either audience flag denies access in SetSocialStatus.
    /// </summary>
    private readonly bool? _isForEmployees;
    private readonly bool? _isForSegment;
    private readonly string _segmentCode = string.Empty;
    private readonly bool _showStampsBalanceCfg;
    private readonly bool _showStampsInHistoryCfg;
    private readonly bool _allowStampsTransferCfg;
    private readonly string _productStampsInformer;

    public StampsConfig(string productStampsInformer, string expirationInformerText, string expirationInformerLink,
        string segmentCode, bool active, bool? isForEmployees, bool? isForSegment,
        DateTime startDate, DateTime endDate, bool showStampsAtHomeScreen, bool showStampsInHistory,
        bool allowStampsTransfer)
    {
        _productStampsInformer = productStampsInformer;
        // The end date is appended as day.month, so "Expires" with an end date of 5 March gives
        // "Expires 05.03".
        ExpirationInformerText = $"{expirationInformerText} {endDate:dd.MM}";
        ExpirationInformerLink = expirationInformerLink;
        _segmentCode = segmentCode;
        Active = active;
        _isForEmployees = isForEmployees;
        _isForSegment = isForSegment;
        StartDate = startDate;
        EndDate = endDate;
        // Each feature flag is stored already combined with active, so an inactive campaign turns
        // every feature off.
        _showStampsBalanceCfg = showStampsAtHomeScreen & active;
        _showStampsInHistoryCfg = showStampsInHistory & active;
        _allowStampsTransferCfg = allowStampsTransfer & active; 
    }
    
    public void SetSocialStatus(IEnumerable<string> segments, bool isEmployee)
    {
        // Null denies, false allows everyone, and true allows only employees; the segment check
        // follows the same rule using a match on _segmentCode.
        var hasRightAccessForEmployees = _isForEmployees.HasValue && (!_isForEmployees.Value || isEmployee);
        var hasRightAccessForSegment = _isForSegment.HasValue && (!_isForSegment.Value ||
                                   segments.Any(s => s.Equals(_segmentCode)));
        
        
        ShowStampsToCurrentUser = hasRightAccessForEmployees && hasRightAccessForSegment && Active;
        // These events are raised even when the value did not change, so listeners refresh after
        // every call.
        OnPropertyChanged(nameof(ShowStampsToCurrentUser));
        OnPropertyChanged(nameof(ShowStampsBalance));
        OnPropertyChanged(nameof(ShowStampsInHistory));
        OnPropertyChanged(nameof(AllowStampsTransfer));
    }
    
    public void SetSocialStatus(LoyaltyProgramSocialStatusResponse status)
    {
        // Maps the response's segment codes and its Value to the segment list and employee flag.
        SetSocialStatus(status.Segments.Select(s => s.Code), status.Value);
    }
    
    protected virtual void OnPropertyChanged([CallerMemberName] string? propertyName = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    /// <summary>
    /// Returns null when there is no informer text; otherwise the link actions line up with the
    /// link texts by index.
    /// </summary>
    public LinkedText? ProductDetailsInformerLinkedText(Action<string> linkAction)
    {
        if (string.IsNullOrEmpty(_productStampsInformer))
            return null;
        
        // Group 1 captures the href value and group 2 the anchor text; the trailing part consumes
        // the closing tag.
        var regex = new System.Text.RegularExpressions.Regex(
            @"<a\s[^>]*href\s*=\s*""([^""]*)""[^>]*>([^<]*)[^>]*>",
            System.Text.RegularExpressions.RegexOptions.None,
            TimeSpan.FromSeconds(60)
        );
        
        string input = _productStampsInformer;
        // Split keeps the captured groups, so the parts repeat as text, url, link text, and end
        // with the trailing text.
        string[] parts = regex.Split(input);
        
        string finalText = "";
        List<string> resultLinks = [];
        List<Action> resultLinksActions = [];

        // For Buy <a href="x">here</a> now, parts are "Buy ", "x", "here", " now", giving "Buy
        // here now", one link "here" and one action opening x.
        for (int i = 0; i < parts.Count(); i += 3)
        {
            finalText += parts[i];

            if (i + 2 < parts.Count()) 
            {
                finalText += parts[i + 2];
                resultLinks.Add(parts[i + 2]);
            }

            if (i + 1 >= parts.Count()) continue;
            
            string url = parts[i + 1];
            // url is declared inside the loop, so each action keeps its own address.
            resultLinksActions.Add(() => linkAction.Invoke(url));
        }

        return new LinkedText(finalText, resultLinks.ToArray(), resultLinksActions.ToArray());
    }
}
