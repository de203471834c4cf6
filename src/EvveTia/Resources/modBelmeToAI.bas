Option Explicit

' Importiert von BelmeTo: fragt den KI-Dienst über die Klasse clsBelmeToAIClient.
' Beispiel im Direktfenster:  ? BelmeTo_AskAI("Was macht die Anweisung Option Explicit?")

' Gibt die Antwort des KI-Dienstes auf prompt zurück; bei einem Fehler dessen Beschreibung.
Public Function BelmeTo_AskAI(ByVal prompt As String, Optional ByVal model As String = "gpt-4o-mini") As String
    Dim client As clsBelmeToAIClient

    Set client = New clsBelmeToAIClient
    client.Model = model
    BelmeTo_AskAI = client.ChatCompletion(prompt)
    If Len(client.LastError) > 0 Then
        BelmeTo_AskAI = "Fehler: " & client.LastError
    End If
End Function
