Option Explicit

' Zählt die Wörter des aktiven Dokuments.
Public Function CountWords() As Long
    CountWords = ActiveDocument.Words.Count
End Function

Public Sub ShowWordCount()
    Dim n As Long
    n = CountWords()
    MsgBox "Das Dokument hat " & n & " Wörter."
End Sub

Public Function Gross(ByVal s As String) As String
    Dim i As Long
    For i = 1 To Len(s)
        Gross = Gross & UCase$(Mid$(s, i, 1))
    Next i
End Function
